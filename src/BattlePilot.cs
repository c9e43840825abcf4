/*
 * Builds a selectable grid of the player's sub pilots and shows the picked pilot's names, active
 * and passive skills, and a full-body portrait loaded from an asset bundle. On wake, a hidden
 * template row is cloned once per saved SubPilotUserData entry, and each clone's touch is wired to
 * OnSelectPilot with the pilot's mstId. The chosen id lives in a static field that is reloaded
 * from the owner profile on every enable and written back only by the static SetPilot; 0 means no
 * pilot. The portrait loads in a coroutine whose handle is also static, so a new selection stops
 * the previous load before starting another.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;

public class BattlePilot : UIControllBase {
	
	/// <summary>
	/// Handle of the running portrait coroutine, kept so SetPilotProfile can stop a pending load
	/// before starting the next one.
	/// </summary>
	private static Coroutine mCorutine_CharaBody;
	/// <summary>
	/// Static so SetPilot can read it. OnEnable replaces it with the profile value, so a tap not
	/// committed through SetPilot is lost when the screen is shown again.
	/// </summary>
	private static int mSelectPilot = 0;
	
	//-------------------------------------------------------------
	void OnEnable()
	{
		// パイロット設定
		mSelectPilot = ParameterUserProfile.OwnerProfile.useSubPilotId;
		// The id is set first because both calls read it. SetPilotProfile fills the panel, and
		// PilotSelectCheck picks which icon each row shows.
		SetPilotProfile();
		PilotSelectCheck();
	}
	
	//-------------------------------------------------------------
	protected override void awakeControll (){
		
		// The grid is built here rather than in OnEnable, so showing the screen again only
		// refreshes the highlight and the panel.
		PilotSelectSetup();
	}
	protected override void startControll (){

	}
	protected override void updateControll (){
	}
	protected override void destroyControll (){
	}
	
	//-------------------------------------------------------------
	/// <summary>
	/// パイロット選択
	/// </summary>
	private void PilotSelectSetup ()
	{
		GameObject chara_base = gameObject.FindGameObject("chara_base");
		GameObject chara_select = gameObject.FindGameObject("chara_select");
		GameObject grid = chara_select.FindGameObject("Grid");
		if (grid) {
			bool bIsPilots = false;
			GameObject base00 = null;
			// Every direct child except the template is destroyed so clones do not stack; Destroy
			// is applied at frame end.
			GameObject[] childs = grid.GetChildrenWithoutGrandchildren(true);
			foreach (GameObject child in childs) {
				if (child.name == "select_base_00") {
					base00 = child;
				} else {
					GameObject.Destroy(child);
				}
			}

			// Both icon variants are switched on so each clone starts with both; PilotSelectCheck
			// later hides one of them per row.
			base00.FindGameObject("UI_parts_item_icon").SetActive(true);
			base00.FindGameObject("UI_parts_item_icon_select").SetActive(true);
			if (base00) {
				// The template stays hidden; with hideInactive set below, UIGrid lays out only the
				// clones.
				base00.SetActive(false);
				
				Dictionary<string, SubPilotUserData> dic = ILoadJsonUserDefault<SubPilotUserData>.GetInstance ().GetAll ();
				if (dic.Count () > 0) {
					int idx = 0;
					foreach (KeyValuePair<string, SubPilotUserData> data in dic) {
						GameObject instancedObject = GameObject.Instantiate (base00, base00.transform.localPosition, base00.transform.localRotation) as GameObject;
						// Clones are numbered in dictionary order, e.g. the first entry becomes
						// select_zoid_00.
						instancedObject.name = string.Format ("select_zoid_{0:00}", idx);
						// Assigning transform.parent keeps world values, so the template's local
						// scale is copied afterwards.
						instancedObject.transform.parent = base00.transform.parent;
						instancedObject.transform.localScale = base00.transform.localScale;
						instancedObject.SetActive (true);

						UIButton uiButton = instancedObject.FindComponent<UIButton> ("UI_parts_item_icon/UI_parts_item_icon");
						GameObject icon = instancedObject.FindGameObject ("UI_parts_item_icon/UI_parts_item_icon/icon");
						// The master record is looked up by the saved mstId as a string and
						// supplies the icon's sprite name.
						MstSubPilot subpilist = ILoadJsonUserDefault<MstSubPilot>.GetInstance().Get(data.Value.mstId.ToString());
						SetPilotImage (icon, subpilist);

						UITouchResponse touch = uiButton.gameObject.AddComponent<UITouchResponse>();
						// The mstId is stored on the plain icon's button, and PilotSelectCheck
						// reads it back from this same path.
						touch.SetTouchActionWithParam(OnSelectPilot, data.Value.mstId);

						uiButton = instancedObject.FindComponent<UIButton> ("UI_parts_item_icon_select/UI_parts_item_icon_select");
						icon = instancedObject.FindGameObject ("UI_parts_item_icon_select/UI_parts_item_icon_select/icon");
						SetPilotImage (icon, subpilist);

						// The highlighted variant gets no touch handler, and its button and scale
						// effect are disabled.
						uiButton.enabled = false;
						instancedObject.FindComponent<UIButtonScale> ("UI_parts_item_icon_select/UI_parts_item_icon_select").enabled = false;

						idx++;
					}
					bIsPilots = true;

					// Arrows show only from four pilots up: three entries leave idx at 3 and hide
					// them, four entries give idx 4 and show them.
					if (idx < 4) {
						// 矢印非表示
						chara_base.FindGameObject ("arrow_down").SetActive (false);
						chara_base.FindGameObject ("arrow_up").SetActive (false);
					} else {
						chara_base.FindGameObject ("arrow_down").SetActive (true);
						chara_base.FindGameObject ("arrow_up").SetActive (true);
					}
				} else {
					// Reached when no sub pilot is saved; bIsPilots stays false, so the list and
					// its arrows are hidden below.
					Debug.Log ("PilotSelectSetup LoadJsons_GetSubPilotList non ---------------------------------- ");
				}
			} else {
				Debug.Log ("PilotSelectSetup base_00 non ---------------------------------- ");
			}
			// Both the arrow area and the list follow bIsPilots, so an empty or missing template
			// leaves them hidden.
			chara_base.SetActive (bIsPilots);
			chara_select.SetActive (bIsPilots);
			if (bIsPilots) {
				// Grid の再描画
				UIGrid uiGrid = grid.GetComponent<UIGrid> ();
				uiGrid.hideInactive = true;
				uiGrid.enabled = true;
			}
		} else {
			Debug.Log ("PilotSelectSetup Grid non ---------------------------------- ");
		}
	}
	
	/// <summary>
	/// パイロット選択状態チェック
	/// </summary>
	private void PilotSelectCheck ()
	{
		GameObject chara_select = gameObject.FindGameObject("chara_select");
		GameObject grid = chara_select.FindGameObject("Grid");
		if (grid) {
			GameObject target = null;
			GameObject[] childs = grid.GetChildrenWithoutGrandchildren(true);
			foreach (GameObject child in childs) {
				if (child.name != "select_base_00") {
					target = child;

					UIButton uiButton = target.FindComponent<UIButton>("UI_parts_item_icon/UI_parts_item_icon");
					// Rows are matched by the mstId attached in PilotSelectSetup; a row whose id
					// equals mSelectPilot shows the highlighted icon.
					int? data = uiButton.GetComponent<UITouchResponse>().GetTouchActionWithParam() as int?;
					if (mSelectPilot == data.Value) {
						// 非選択 -> 選択
						target.FindGameObject("UI_parts_item_icon_select").SetActive(true);
						target.FindGameObject("UI_parts_item_icon").SetActive(false);
					}
					else {
						// 選択 -> 非選択
						target.FindGameObject("UI_parts_item_icon_select").SetActive(false);
						target.FindGameObject("UI_parts_item_icon").SetActive(true);
					}
				}
			}
		}
	}

	/// <summary>
	/// アバター・コメント処理
	/// </summary>
	private void SetPilotProfile ()
	{
		GameObject setting = gameObject.FindGameObject("setting");

		UILabel selectPilotName = setting.FindGameObject("skill/chara_name").GetComponent<UILabel>();
		UILabel selectPilotNameEnglish = setting.FindGameObject("skill/chara_name_english").GetComponent<UILabel>();
		
		GameObject objActiveSprite = setting.FindGameObject("skill/active_skill/skill_icon");
		UILabel activeDescription = setting.FindGameObject("skill/active_skill/skill_name").GetComponent<UILabel>();
		UILabel activeContent = setting.FindGameObject("skill/active_skill/description").GetComponent<UILabel>();
		
		GameObject objPassiveSprite = setting.FindGameObject("skill/passive_skill/skill_icon");
		UILabel passiveDescription = setting.FindGameObject("skill/passive_skill/skill_name").GetComponent<UILabel>();
		UILabel passiveContent = setting.FindGameObject("skill/passive_skill/description").GetComponent<UILabel>();

		GameObject objCharaBody = setting.FindGameObject("skill/chara_base/chara");

		// An id of 0 shows dash placeholders and hides both skill icons and the portrait; any
		// other id is resolved through SubPilotUserDataGetter.
		if (mSelectPilot != 0) {
			SubPilotJoin pilot = SubPilotUserDataGetter.GetJoinData(mSelectPilot);

			// パイロット名
			selectPilotName.text = pilot.Mst.name;
			selectPilotNameEnglish.text = pilot.Mst.name_eng;

			// 最終スキルは？
			ActiveSkill loadActive = ILoadJsonUserDefault<ActiveSkill>.GetInstance().Get (StringExtension.Replacement("{0}_{1:00}", new object[] { pilot.Mst.active_skill_id, pilot.User.status }));
			// The skill key follows the pattern {0}_{1:00}, joining the skill id with the pilot's
			// status padded to two digits, so the same status chooses both the active and the
			// passive skill level.
			objActiveSprite.SetActive(true);
			UISprite uiSprite = objActiveSprite.GetComponent<UISprite>();
			uiSprite.spriteName = loadActive.img;
			activeDescription.text = loadActive.name;
			activeContent.text = loadActive.description;

			// 通常スキルは？
			PassiveSkill loadPassive = ILoadJsonUserDefault<PassiveSkill>.GetInstance().Get (StringExtension.Replacement("{0}_{1:00}", new object[] { pilot.Mst.passive_skill_id, pilot.User.status }));
			objPassiveSprite.SetActive(true);
			uiSprite = objPassiveSprite.GetComponent<UISprite>();
			uiSprite.spriteName = loadPassive.img;
			passiveDescription.text = loadPassive.name;
			passiveContent.text = loadPassive.description;

			// The portrait node is optional. When it exists, any earlier portrait coroutine is
			// stopped first, so an older load cannot finish later and overwrite the newer sprite.
			if (objCharaBody != null) {
				objCharaBody.SetActive(true);
				if (mCorutine_CharaBody != null) {
					StopCoroutine (mCorutine_CharaBody);
					mCorutine_CharaBody = null;
				}
				mCorutine_CharaBody = StartCoroutine (getPilotSprite (pilot.Mst, objCharaBody));
			} else {
				Debug.Log("SetPilotProfile CharaBody non ---------------------------------- ");
			}
		}
		else {
			// パイロット名
			selectPilotName.text = "-----";
			selectPilotNameEnglish.text = "-----";

			// 最終スキルは？
			objActiveSprite.SetActive(false);
			activeDescription.text = "-----";
			activeContent.text = string.Empty;

			// 通常スキルは？
			objPassiveSprite.SetActive(false);
			passiveDescription.text = "-----";
			passiveContent.text = string.Empty;
			
			if (objCharaBody != null) {
				objCharaBody.SetActive(false);
			}
		}
	}

	void OnSelectPilot(object param)
	{
		int? data = param as int?;
		// Logs -1 when param is not a boxed int.
		Debug.Log("OnSelectPilot() : " + (data.HasValue ? data : -1));

		if (data.HasValue) {
			SystemBase<AudioManager2>.Instance.ReqSE("SYS_ENTER", "SE_Default");

			// Only the static field changes here; the profile is updated only by SetPilot.
			mSelectPilot = data.Value;

			SetPilotProfile();
			PilotSelectCheck();
		}
	}

	//----------------------------------------------------------
	private void SetPilotImage (GameObject target, MstSubPilot msp)
	{
		// Pilot icons all come from one fixed atlas; only the sprite name varies per pilot.
		SetSprite(target, msp.img, "Skill_CharIcon_00");	
	}
	
	private void SetSprite (GameObject sprite, string spriteName, string atlasName)
	{
		UISprite uiSprite = sprite.GetComponent<UISprite>();
		if (uiSprite == null) {
			uiSprite = sprite.gameObject.AddComponent<UISprite>();
		}
		uiSprite.atlas = SystemBase<IconResManager>.Instance.GetIconAtlas(atlasName);
		uiSprite.spriteName = spriteName;
		
		// Buttons under the icon's parent that tween this sprite get all four state sprites set to
		// the same name, so press and hover keep the same image.
		UIButton[] button = sprite.transform.parent.GetComponentsInChildren<UIButton>();
		foreach (UIButton uiButton in button) {
			if (uiButton.tweenTarget == sprite.gameObject) {
				uiButton.normalSprite = spriteName;
				uiButton.pressedSprite = spriteName;
				uiButton.hoverSprite = spriteName;
				uiButton.disabledSprite = spriteName;
			}
		}
	}
	/// <summary>
	/// パイロット立ち絵
	/// </summary>
	public IEnumerator getPilotSprite(MstSubPilot msp, GameObject sprite) {

		// The bundle load runs on the Lobby entity's coroutine runner, not on this component, so
		// stopping this coroutine leaves that load running.
		FactoryAssetFromAssetBundle<UIAtlas> loader = new FactoryAssetFromAssetBundle<UIAtlas>();
		LocationEntityBase<Lobby>.getInstance().StartCoroutine(loader.loadAsyncIfExists(
		                                                        "CommonIcon",
		                                                        msp.img
		                                                        , false)
		                                                       );

		// Yields one frame at a time while loader.isLoaded is false; TryLoop.Next decides how long
		// this wait may last.
		TryLoop loop = new TryLoop().setMethod(() => {return !loader.isLoaded;});
		while(loop.Next()) {yield return true;}

		UISprite uiSprite = sprite.GetComponent<UISprite>();
		if (uiSprite == null) {
			uiSprite = sprite.gameObject.AddComponent<UISprite>();
		}
		uiSprite.atlas = PrefabCollection.Instantiate<UIAtlas>(
		                                                        loader.LoadAsyncResult, 
		                                                        uiSprite);

		// The portrait sprite name is the text before the first underscore plus _02. An img of
		// abc_01 gives abc_02, and an img with no underscore just gets _02 appended.
		string[] pilot_name = msp.img.Split('_');
		string pilot_name_add = pilot_name[0] + "_02";
		uiSprite.spriteName = pilot_name_add;
		uiSprite.gameObject.AddComponent<DestroyEventTrigger>();
	}
	
	//-------------------------------------------------------------
	public static void SetPilot ()
	{
		// パイロット設定
		ParameterUserProfile.OwnerProfile.useSubPilotId = mSelectPilot;
	}
}
