/*
 * Builds a selectable icon grid of the player's large units and shows the picked unit's name and
 * description in a side panel. On wake, a hidden template row is cloned once per saved
 * LargeTelmerioUserData entry, and each clone's touch is wired to OnSelectLargeZoid with that
 * entry's mstId. The chosen id lives in a static field that is reloaded from the owner profile
 * whenever the screen is enabled. Taps change only that field, and the static SetTelmerioLarge
 * copies it back to the profile. An id of 0 means nothing is selected.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class BattleLarge : UIControllBase {

	/// <summary>
	/// Static, so static SetTelmerioLarge can read it. OnEnable overwrites it from the profile, so a
	/// choice never saved with SetTelmerioLarge is dropped when the screen is shown again.
	/// </summary>
	private static int mSelectZoid = 0;
	
	//-------------------------------------------------------------
	void OnEnable()
	{
		// メカ設定
		mSelectZoid = ParameterUserProfile.OwnerProfile.useLargeInventoryId;
		// The profile id is loaded first because both calls read mSelectZoid. SetZoidProfile fills
		// the panel, and LargeSelectCheck picks which icon variant each row shows.
		SetZoidProfile();
		LargeSelectCheck();
	}
	
	//-------------------------------------------------------------
	protected override void awakeControll (){
		
		// The grid is built here rather than in OnEnable, so showing the screen again only
		// refreshes which row is highlighted.
		LargeSelectSetup();
	}
	protected override void startControll (){

	}
	protected override void updateControll (){
	}
	protected override void destroyControll (){
	}
	
	//-------------------------------------------------------------
	/// <summary>
	/// 大型ゾイド選択
	/// </summary>
	private void LargeSelectSetup ()
	{
		// zoid_base holds the scroll arrows and zoid_select holds the Grid; both are hidden when
		// no unit is saved.
		GameObject zoid_base = gameObject.FindGameObject("zoid_base");
		GameObject zoid_select = gameObject.FindGameObject("zoid_select");
		GameObject grid = zoid_select.FindGameObject("Grid");

		if (grid) {
			bool bIsZoid = false;
			
			GameObject base00 = null;
			// Every direct child except the template select_base_00 is destroyed, so clones never
			// stack across rebuilds. Destroy is applied at frame end, so the old clones still
			// exist during this call.
			GameObject[] childs = grid.GetChildrenWithoutGrandchildren(true);
			foreach (GameObject child in childs) {
				if (child.name == "select_base_00") {
					base00 = child;
				} else {
					GameObject.Destroy(child);
				}
			}

			// Both icon variants of the template are switched on so every clone starts with both;
			// LargeSelectCheck later hides one of them per row.
			base00.FindGameObject("UI_parts_item_icon").SetActive(true);
			base00.FindGameObject("UI_parts_item_icon_select").SetActive(true);
			if (base00) {

				// The template stays hidden; with hideInactive set below, UIGrid lays out only the
				// clones.
				base00.SetActive(false);

				// The dictionary's iteration order decides the row order and the number in each
				// clone's name, e.g. the third entry becomes select_zoid_02.
				Dictionary<string, LargeTelmerioUserData> dic = ILoadJsonUserDefault<LargeTelmerioUserData>.GetInstance().GetAll();
				if (dic.Count() > 0) {
					// マスターID:status(EXLV) のDictionaryを作成
					Dictionary<int, int> dicEXLV = GetEXLVDictionary();

					int idx = 0;
					foreach(KeyValuePair<string, LargeTelmerioUserData> data in dic) {
						GameObject instancedObject = GameObject.Instantiate(base00, base00.transform.localPosition, base00.transform.localRotation) as GameObject;
						instancedObject.name = string.Format("select_zoid_{0:00}", idx);
						// Assigning transform.parent keeps world values, so the local scale is
						// copied from the template afterwards.
						instancedObject.transform.parent = base00.transform.parent;
						instancedObject.transform.localScale = base00.transform.localScale;
						instancedObject.SetActive(true);

						UIButton uiButton = instancedObject.FindComponent<UIButton>("UI_parts_item_icon/UI_parts_item_icon");
						GameObject icon = instancedObject.FindGameObject("UI_parts_item_icon/UI_parts_item_icon/icon");
						MstMonster mst = ISettingGetter<LitJson.JsonData, MstMonster>.table(data.Value.mstId.ToString());
						SetTelmerioImage(icon, mst);

						// The mstId is stored on the plain icon's button. LargeSelectCheck reads
						// it back from this same path to decide the highlight, so the two paths
						// must stay in step.
						UITouchResponse touch = uiButton.gameObject.AddComponent<UITouchResponse>();
						touch.SetTouchActionWithParam(OnSelectLargeZoid, data.Value.mstId);

						uiButton = instancedObject.FindComponent<UIButton>("UI_parts_item_icon_select/UI_parts_item_icon_select");
						icon = instancedObject.FindGameObject("UI_parts_item_icon_select/UI_parts_item_icon_select/icon");
						SetTelmerioImage(icon, mst);

						// ゾイド選択のEXLV表示
						UILabel exlv = instancedObject.FindComponent<UILabel>("exlv");
						UILabel exlvNum = instancedObject.FindComponent<UILabel>("exlv_num");
						SetEXLV(dicEXLV, data.Value.mstId, exlv, exlvNum);

						// The highlighted variant gets no touch handler, and its button and scale
						// effect are disabled, so it does not behave as a button.
						uiButton.enabled = false;
						instancedObject.FindComponent<UIButtonScale>("UI_parts_item_icon_select/UI_parts_item_icon_select").enabled = false;

						idx++;
					}
					bIsZoid = true;

					// Arrows appear only from four rows up: three entries leave idx at 3 and hide
					// them, four entries give idx 4 and show them.
					if (idx < 4) {
						// 矢印非表示
						zoid_base.FindGameObject("arrow_down").SetActive(false);
						zoid_base.FindGameObject("arrow_up").SetActive(false);
					}
					else {
						zoid_base.FindGameObject("arrow_down").SetActive(true);
						zoid_base.FindGameObject("arrow_up").SetActive(true);
					}
				}
			}
			// With no saved units, bIsZoid stays false and both the list and its arrows are
			// hidden.
			zoid_base.SetActive(bIsZoid);
			zoid_select.SetActive(bIsZoid);
			if (bIsZoid) {
				// Grid の再描画
				UIGrid uiGrid = grid.GetComponent<UIGrid>();
				// Enabling the grid with hideInactive set lays out the visible clones and skips
				// the inactive template.
				uiGrid.hideInactive = true;
				uiGrid.enabled = true;
			}
		}
	}
	
	/// <summary>
	/// 大型ゾイド選択状態チェック
	/// </summary>
	private void LargeSelectCheck ()
	{
		GameObject zoid_select = gameObject.FindGameObject("zoid_select");
		GameObject grid = zoid_select.FindGameObject("Grid");
		if (grid) {
			GameObject target = null;
			GameObject[] childs = grid.GetChildrenWithoutGrandchildren(true);
			foreach (GameObject child in childs) {
				// Rows are matched by the mstId attached in LargeSelectSetup. A row whose id
				// equals mSelectZoid shows the highlighted icon. When mSelectZoid is 0, rows show
				// the plain icon unless a unit has id 0.
				if (child.name != "select_base_00") {
					target = child;

					UIButton uiButton = target.FindComponent<UIButton>("UI_parts_item_icon/UI_parts_item_icon");
					int? data = uiButton.GetComponent<UITouchResponse>().GetTouchActionWithParam() as int?;
					if (mSelectZoid == data.Value) {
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
	private void SetZoidProfile ()
	{
		GameObject setting = gameObject.FindGameObject("setting");

		UILabel selectZoidName = setting.FindGameObject("skill/zoid_name").GetComponent<UILabel>();
		UILabel selectZoidDescription = setting.FindGameObject("skill/description").GetComponent<UILabel>();

		// An id of 0 shows a dash placeholder and an empty description. Any other value is looked
		// up in the master table, and that record's profile_id selects the description text.
		if (mSelectZoid != 0) {
			MstMonster mst = ISettingGetter<LitJson.JsonData, MstMonster>.table(mSelectZoid.ToString());

			// ゾイド名
			selectZoidName.text = mst.disp_name;

			// ゾイド説明
			Profile loadSubProf = ILoadJsonUserDefault<Profile>.GetInstance().Get(mst.profile_id);
			selectZoidDescription.text = loadSubProf.detail;
		}
		else {
			selectZoidName.text = "-----";
			selectZoidDescription.text = string.Empty;
		}
	}

	/// <summary>
	/// Touch handler bound per row in LargeSelectSetup; param is the row's mstId boxed as an int.
	/// </summary>
	void OnSelectLargeZoid(object param)
	{
		int? data = param as int?;
		Debug.Log("OnSelectLargeZoid() : " + (data.HasValue ? data : -1));

		if (data.HasValue) {
			SystemBase<AudioManager2>.Instance.ReqSE("SYS_ENTER", "SE_Default");

			// Only the static field changes here. The profile is updated only by SetTelmerioLarge.
			mSelectZoid = data.Value;

			SetZoidProfile();
			LargeSelectCheck();
		}
	}
	
	//----------------------------------------------------------
	private void SetTelmerioImage (GameObject target, MstMonster mst)
	{
		// The atlas comes from the master record's index string parsed as an integer, so index
		// must hold digits or int.Parse throws.
		SetSprite(target, mst.icon_name, UtilityGame.GetChrIconAtlas(int.Parse(mst.index)));	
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
		// the same name, so pressing or hovering keeps the same image.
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
	/// ゾイドのEXLVを表示する
	/// </summary>
	private void SetEXLV(Dictionary<int, int> telmerioDic, int mstId, UILabel exlv, UILabel exlvNum) {
		// telmerioDic is built from the same saved data as the grid, so the key is present. A
		// status of 0 hides the EXLV label and clears the number; a status of 3 shows the label
		// and "3".
		if (telmerioDic[mstId] == 0) {
			exlv.SetActive(false);
			exlvNum.text = string.Empty;
			return;
		}
		
		exlv.SetActive(true);
		exlvNum.text = telmerioDic[mstId].ToString();
	}

	/// <summary>
	/// マスターID:status(EXLV) のDictionaryを作成
	/// </summary>
	private Dictionary<int, int> GetEXLVDictionary() {
		// Keys are mstIds, and Dictionary.Add throws on a repeated key, so each saved entry needs
		// a distinct mstId.
		Dictionary<int, int> result = new Dictionary<int, int>();

		Dictionary<string, LargeTelmerioUserData> telmerioMaster = ILoadJsonUserDefault<LargeTelmerioUserData>.GetInstance().GetAll();
		foreach(KeyValuePair<string, LargeTelmerioUserData> zoid in telmerioMaster) {
			result.Add(zoid.Value.mstId, zoid.Value.status);
		}

		return result;
	}
	
	//-------------------------------------------------------------
	public static void SetTelmerioLarge ()
	{
		// メカ設定
		ParameterUserProfile.OwnerProfile.useLargeInventoryId = mSelectZoid;
	}
}
