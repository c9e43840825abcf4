/*
 * Builds the shop menu list from the LobbyShopMenu records once the UI panel refresh calls back. A
 * prefab named "item_00" takes the older path, which clones the prefab itself for each record and
 * then hides it. Otherwise each record names a child node of the prefab to use as its template,
 * and each clone gets its label, icon, default sound and button message.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


[locationUses(typeof(Purchase))]
public class VALVORIAShopMenu : VALVORIAShopBase
{
	public override void PostAction()
	{
		if (newpref.name == "item_00")
		{
			PostActionOldVersion();
			return;
		}

		base.PostAction();

		if (null == newpref) return;

		// Maps each itemnode name to its template child, so each node is searched for and hidden
		// only once, however many records share it.
		Dictionary<string, GameObject> items = new Dictionary<string, GameObject>();  // パネル毎の原型

		Action repositionAction = delegate() {
			
			foreach (LobbyShopMenu shopMenu in ILoadJsonUserDefault<LobbyShopMenu>.GetInstance().GetAll().Values)
			{
				// Records with an empty name are skipped, as is any clone that FactoryPrefab fails
				// to create.
				if (String.IsNullOrEmpty(shopMenu.name)) continue;

				if (!items.ContainsKey(shopMenu.itemnode))
				{
					Transform item = newpref.transform.Find(shopMenu.itemnode);
					if (item != null)
					{
						items.Add(shopMenu.itemnode, item.gameObject);
						item.gameObject.SetActive(false);
					}
				}
				
				GameObject createObj = FactoryPrefab.Create(items[shopMenu.itemnode], shopMenu.name);
				if (null == createObj) continue;

				this.setLabel(createObj.transform, "Label_name", shopMenu.label);

				this.SetSprite(createObj.transform, "icon", shopMenu.sprite_name);
				
				UtilityGame.AddDefaultSE(createObj);
				
				Attach_UIButtonMessage(createObj, shopMenu.button_message, shopMenu.url, shopMenu.trigger);
			}
		};
		
		LPDNGUI.refreshUIPanelStatic(LoadUri.getRootTransform(parent_transform).gameObject, () => repositionAction());
	}

	private void PostActionOldVersion()
	{
		base.PostAction();

		if (null == newpref) return;

		/* データベースの読込完了を待って表示 */
		Action repositionAction = delegate() {
			   
			foreach (KeyValuePair<string, LobbyShopMenu> item in ILoadJsonUserDefault<LobbyShopMenu>.GetInstance().GetAll())
			{
				LobbyShopMenu value = item.Value;
				if(String.IsNullOrEmpty(value.name)) continue;
				
				GameObject createObj = FactoryPrefab.Create(newpref, value.name);
				if (null == createObj) continue;

				this.setLabel(createObj.transform, "Label_name", value.label);
	
				SetSprite(createObj.transform, "icon", value.sprite_name);
				
				Attach_UIButtonMessage(createObj, value.button_message, value.url, value.trigger);
			}
		};

		LPDNGUI.refreshUIPanelStatic(LoadUri.getRootTransform(parent_transform).gameObject, () => repositionAction());

		// Hiding the prefab itself leaves only the clones visible.
		newpref.SetActive(false);
	}


}
