/*
 * Builds the lobby "Other" menu. PostAction needs both template rows, item_00 and item_01, and
 * stops with a warning if either is missing. It sets the character icon and hides both templates.
 * A Timer then waits for the LobbyOtherMenus data and runs repositionAction, which clones a
 * template for each eligible menu entry, fills it in and repositions the grid. Each clone gets a
 * LobbyOtherMenuItem and is registered in Lobby_Other.menus.
 */
using UnityEngine;

using System;
using System.IO;


public class VALVORIAOtherMenu : VALVORIADefault
{
	public override void PostAction() {
		base.PostAction();

		Transform item00 = newpref.transform.Find("item_00");
		Transform item01 = newpref.transform.Find("item_01");
		if (!item00 || !item01)
		{
			Debug.LogWarning("missing menu item @ item00: {0} // item01: {1}", item00, item01);
			return;
		}

		Transform character = parent_transform.Find("chara");
		if (character != null)
		{
			string tmpid = "11";
			UtilityUI.SetMstPilotIcon(character.GetComponent<UISprite>(), tmpid, 1);
			Transform parts00 = character.Find("chara_parts");
			Transform parts01 = character.Find("chara_parts_02");
			// Both parts icons are set only when both child objects exist.
			if (parts00 && parts01)
			{
				UtilityUI.SetMstPilotPartsIcon(parts00.GetComponent<UISprite>(), tmpid, 1);
				UtilityUI.SetMstPilotPartsIcon(parts01.GetComponent<UISprite>(), tmpid, 2);
			}
		}

		Action repositionAction = () =>
			{
				foreach(var item in ILoadJsonUserDefault<LobbyOtherMenus>.GetInstance().GetAll())
				{
					var element = item.Value;
					// Entries are skipped when their debug level is above the configured prefab
					// debug level, when their name is empty, or when they are marked pc_only.
					if(element.debug > LoaderSetting.instance.Debug_LoadPrefab_Level) continue;
					
					if (String.IsNullOrEmpty(element.name)) continue;
					if (element.pc_only) continue;
			
					// item01 is chosen only when button_item_name is non-empty and equals item01's
					// name. Every other entry uses item00.
					Func<Transform> selected = () => String.IsNullOrEmpty(item.Value.button_item_name) || item.Value.button_item_name != item01.name ? item00 : item01;
					GameObject pref_obj = FactoryPrefab.Create(selected().gameObject, element.name);

					if (selected().name == item01.name)
					{
						// The item01 variant renames its notice label and binds it to the
						// user-profile parameter, so it shows a count.
						var notice = pref_obj.transform.Find("notice/Label");
						notice.name = "num_requestfriend_item";
						ParameterUserProfile.instance.AttachParameter(new VALVORIASendMessageTelegram(){gameObject = notice.gameObject});
					}
					
					var menuitem = pref_obj.AddComponent<LobbyOtherMenuItem>();
					menuitem.item = item.Value;
					LocationEntityBase<Lobby_Other>.getInstance().menus.Add(menuitem);
			
					if(null == pref_obj)
					{
						continue;
					}

								
					UILabel label = pref_obj.GetComponentInChildren<UILabel>();
					label.text  =  element.label.Trim();

					SetSprite(pref_obj.transform, "icon", element.sprite_name);

					UtilityGame.AddDefaultSE(pref_obj);
					Attach_UIButtonMessage(pref_obj, element.button_message, element.url, element.trigger);
				}
				parent_transform.GetComponentInChildren<UIGrid>().Reposition();
				parent_transform.GetComponentInChildren<UIScrollView>().UpdatePosition();
			};

        item00.gameObject.SetActive(false);
        item01.gameObject.SetActive(false);

		// The condition reports true while the menu data is missing or not yet loaded. It is
		// checked every 0.01 seconds, and repositionAction is the callback.
		LocationEntityBase<Lobby_Other>.getInstance().gameObject.AddComponent<Timer>().setTaskName("wait repositionAction").WaitForCallback(() =>
			{
				return ILoadJsonUserDefault<LobbyOtherMenus>.GetInstance() == null || !ILoadJsonUserDefault<LobbyOtherMenus>.GetInstance().isLoaded();
			}, 0.01f, repositionAction);
	}
}

public class LobbyOtherMenuItem : MonoBehaviour
{
	/// <summary>
	/// Holds the menu entry a row was built from, so code reading Lobby_Other.menus can reach its
	/// settings.
	/// </summary>
	public LobbyOtherMenus item;
}
