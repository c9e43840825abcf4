/*
 * Fills the lobby hint list from the LobbyOtherHint settings. callGetHint hides the template and
 * waits for the panel refresh. It then clones the template once per named hint, wires each clone's
 * button, and starts postStart to apply that clone's sprite once its asset bundle is available.
 * Afterwards it sets whether the list scrolls and repositions the grid.
 */
using UnityEngine;

using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;


public class VALVORIAOtherHint : VALVORIADefault
{
	public override void PostAction() {
		base.PostAction();
		callGetHint(newpref);
	}

	private void callGetHint(GameObject obj){
		Action repositionAction = () =>
			{
				int count = 0;
				foreach (KeyValuePair<string, LobbyOtherHint> setting in ILoadJsonUserDefault<LobbyOtherHint>.GetInstance().GetAll())
				{
					// Hints without a name are skipped, and they do not count toward the scroll
					// threshold.
					if(setting.Value.name == null) continue;

					GameObject pref_obj = FactoryPrefab.Create(newpref, setting.Value.name);
					Attach_UIButtonMessage(pref_obj, String.Empty, setting.Value.url, setting.Value.trigger);

					LocationEntityBase<BackGroundFrame>.getInstance().StartCoroutine(postStart(pref_obj, setting.Value));
					++count;
				}

				// Turns scrolling off when the entries fit. For example, with scroll_on_count at 5
				// and 3 hints created, the scroll view is disabled. With 6 hints it stays enabled.
				if(ILoadJsonUserDefault<LobbyOtherHint>.GetInstance().Get(Define._setting_common).scroll_on_count >= count)
				{
					parent_transform.GetComponentInChildren<UIScrollView>().enabled = false;
				}
				parent_transform.GetComponentInChildren<UIGrid>().Reposition();
			};

		LPDNGUI.refreshUIPanelStatic(LoadUri.getRootTransform(parent_transform).gameObject, () =>
			{
				repositionAction();
			});
		obj.SetActive(false);
	}

	private IEnumerator postStart(GameObject obj, LobbyOtherHint setting){
		UISprite sprite = obj.GetComponentInChildren<UISprite>();
		AssetBundle assetbundle = null;
		// Polls once per frame until the bundle table returns the named bundle. There is no
		// timeout.
		while (true)
		{
			assetbundle = AssetBundleDLFromXML.instance.table(setting.assetbundle);
			if (assetbundle != null) { break; }
			yield return true;
		}
		
		sprite.atlas = PrefabCollection.Instantiate<UIAtlas>(assetbundle.LoadAsset(setting.resource, typeof(UIAtlas)), sprite);
		sprite.spriteName = setting.name;
		sprite.gameObject.AddComponent<DestroyEventTrigger>();

		// ボタンの画像もthumとまったく同じでよい前提
		var aa = obj.GetComponentsInChildren<UIButton>();
		
		foreach (var a in aa)
		{
			if (a.tweenTarget == sprite.gameObject)
			{
				a.disabledSprite = setting.name;
				a.hoverSprite = setting.name;
				a.pressedSprite = setting.name;
				a.normalSprite = setting.name;
			}
		}
	}
}
