/*
 * Builds the debug "other" menu in the lobby. The template children item_00 and item_01 must both
 * exist, and the chara node, if found, gets its pilot icons set. Both templates are then hidden. A
 * Timer receives a readiness check plus repositionAction, which clones a template for each allowed
 * record, registers it with Lobby_OtherDebug and re-lays out the grid.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[locationUses(typeof(Lobby_OtherDebug))]
public class VALVORIAOtherMenuDebug : VALVORIADefault
{
	public override void PostAction ()
	{
		base.PostAction();

		Transform item00 = newpref.transform.Find("item_00");
		Transform item01 = newpref.transform.Find("item_01");

		if (item00 == null || item01 == null) {
			Debug.LogWarning("missing menu item @ item00: {0} // item01: {1}", item00, item01);
			return;
		}

		// The do/while(false) block lets a missing chara node break out early, skipping only the
		// icon setup.
		do {
			Transform chara = parent_transform.Find("chara");
			if (chara == null) break;

			// 大統領設定
			string presidentid = "11";
			UtilityUI.SetMstPilotIcon(chara.GetComponent<UISprite>(), presidentid, 1);
			Transform parts = chara.Find("chara_parts");
			Transform parts_02 = chara.Find("chara_parts_02");
			if (parts != null && parts_02 != null) {
				UtilityUI.SetMstPilotPartsIcon(parts.GetComponent<UISprite>(), presidentid, 1);
				UtilityUI.SetMstPilotPartsIcon(parts_02.GetComponent<UISprite>(), presidentid, 2);
			}
		} while (false);

		/* データベースの読込完了を待って表示 */
		Action repositionAction = delegate() {
			foreach (KeyValuePair<string, LobbyOtherMenusDebug> item in ILoadJsonUserDefault<LobbyOtherMenusDebug>.GetInstance().GetAll()) {
				LobbyOtherMenusDebug value = item.Value;
				// Rows whose debug value is above Debug_LoadPrefab_Level are left out: with level
				// 1, rows at 0 and 1 show, while a row at 2 does not.
				if (value.debug > LoaderSetting.instance.Debug_LoadPrefab_Level) continue; // debug table filter

				if(string.IsNullOrEmpty(value.name)) continue;

				Func<Transform> OtherMenu = delegate(){
					// item01 is used only when the row's button_item_name equals item01's name;
					// any other or empty name falls back to item00.
					return !string.IsNullOrEmpty(item.Value.button_item_name) && item.Value.button_item_name == item01.name ? item01 : item00;
				};

				GameObject createObj = FactoryPrefab.Create(OtherMenu().gameObject, value.name);

				LobbyOtherMenuItemDebug menuitem = createObj.AddComponent<LobbyOtherMenuItemDebug>();

				menuitem.debugitem = item.Value;

				LocationEntityBase<Lobby_OtherDebug>.getInstance().menus.Add(menuitem);
				
				if (null == createObj) continue;

				UILabel label = createObj.GetComponentInChildren<UILabel>();
				label.text = value.label.Trim();

				SetSprite(createObj.transform, "icon", value.sprite_name);
			
				UtilityGame.AddDefaultSE(createObj);
				
				Attach_UIButtonMessage(createObj, value.button_message, value.url, value.trigger);
			}
			// These calls run after all clones exist, so the grid and scroll view take the new
			// items into account.
			parent_transform.GetComponentInChildren<UIGrid>().Reposition();
			parent_transform.GetComponentInChildren<UIScrollView>().UpdatePosition();
		};
		
		item00.gameObject.SetActive(false);
		item01.gameObject.SetActive(false);
		
		LocationEntityBase<Lobby_OtherDebug>.getInstance().gameObject.AddComponent<Timer>().setTaskName("wait repositionAction").WaitForCallback (delegate() {
			// The check is true while the loader is missing or not yet loaded, or while the
			// profile instance is absent.
			return 
				!ILoadJsonUserDefault<LobbyOtherMenusDebug>.GetInstance() 
				|| !ILoadJsonUserDefault<LobbyOtherMenusDebug>.GetInstance().isLoaded()
				|| !ParameterUserProfile.instance;
		}, 0.01f, repositionAction);
	}
}

/// <summary>
/// Attached to each created debug menu item to keep the row it was built from.
/// </summary>
public class LobbyOtherMenuItemDebug : MonoBehaviour {
	public LobbyOtherMenusDebug debugitem;
}
