/*
 * Fills the detail panel for one selected part in the lab screen with its name, level, EX value,
 * icons and up to five status rows that depend on the part's DispType. Awake finds the labels and
 * buttons under the "detail_window" child and attaches click handlers. Assigning CurrentEquip runs
 * UpdateEquipUI, which writes each row through SetStatusLabel and then calls UpdateButtonUI to
 * enable or disable buttons for the current ButtonKind. Click handlers pass the shown part to the
 * LabEquipParts singleton; selling goes through a yes/no dialog first. UpdateEquipUIParameter
 * redraws the rows with "+" differences against a second part. _CurrentEquipData is the shared
 * state: UpdateEquipUI compares against it to skip redrawing, and Reset and Reload clear it to
 * force a full redraw.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lobby>研究所>改造>パーツの詳細情報表示を行うクラス
/// </summary>
public class LabPartsDetail : MonoBehaviour
{
	// 詳細UIインスタンスのうちの1つ
	[SerializeField] private UILabel _NameLabel;			// 装備品の名称表示用ラベル
	/// <summary>
	/// Every serialized component reference here and below is overwritten in Awake by a lookup
	/// under "detail_window", so Inspector values only matter until Awake runs.
	/// </summary>
	[SerializeField] private UILabel _LevelLabel;			// 装備品のレベル表示用ラベル
	[SerializeField] private UILabel _EXLabel;				// 装備品のEX表示用ラベル
	[SerializeField] private UISprite _SetPlaceIcon;		// 装備品の装備場所表示用スプライト
	[SerializeField] private UISprite _RarityIcon;			// 装備品のレア度表示用スプライト
	[SerializeField] private UILabel _Status1NameLabel;		// 装備品のステータス①表示用ラベル
	[SerializeField] private UILabel _Status1Label;			// 装備品のステータス①値表示用ラベル
	/// <summary>
	/// The difference labels are only given text when a non-null difference reaches SetStatusLabel;
	/// a null difference leaves their text and visibility as they were.
	/// </summary>
	[SerializeField] private UILabel _Status1NumUpLabel;	// 装備品のステータス①値(Lv差分）表示用ラベル
	[SerializeField] private UILabel _Status2NameLabel;		// 装備品のステータス②表示用ラベル
	[SerializeField] private UILabel _Status2Label;			// 装備品のステータス②値表示用ラベル
	[SerializeField] private UILabel _Status2NumUpLabel;	// 装備品のステータス②値(Lv差分）表示用ラベル
	[SerializeField] private UILabel _Status3NameLabel;		// 装備品のステータス③表示用ラベル
	[SerializeField] private UILabel _Status3Label;			// 装備品のステータス③値表示用ラベル
	[SerializeField] private UILabel _Status3NumUpLabel;	// 装備品のステータス③値(Lv差分）表示用ラベル
	[SerializeField] private UILabel _Status4NameLabel;		// 装備品のステータス④表示用ラベル
	[SerializeField] private UILabel _Status4Label;			// 装備品のステータス④値表示用ラベル
	[SerializeField] private UILabel _Status4NumUpLabel;	// 装備品のステータス④値(Lv差分）表示用ラベル
	[SerializeField] private UILabel _Status5NameLabel;		// 装備品のステータス⑤表示用ラベル
	[SerializeField] private UILabel _Status5Label;			// 装備品のステータス⑤値表示用ラベル
	[SerializeField] private UILabel _Status5NumUpLabel;	// 装備品のステータス⑤値(Lv差分）表示用ラベル
	/// <summary>
	/// UpdateButtonUI replaces this reference on each LevelUp refresh with the "num" label under
	/// the "ex_levelup" object.
	/// </summary>
	[SerializeField] private UILabel _HaveExNum;			// ex強化素材の所持数
	[SerializeField] private UIButton _SetButton;			// 装着ボタン
	[SerializeField] private UIButton _LevelUpButton;		// 強化ボタン
	/// <summary>
	/// Not serialized; it is found only in Awake from "btn_ex" and stays null if that object is
	/// absent, in which case GetButton also returns null for ExLevelUp.
	/// </summary>
	private UIButton _ExLevelUpButton;						// ex強化ボタン
	[SerializeField] private UIButton _SellButton;			// 売却ボタン

	/// <summary>
	/// Written only by UpdateEquipUI after its null checks pass and cleared only by Reset; the sell
	/// handler and its dialog callback read it.
	/// </summary>
	private EquipJoin _CurrentEquipData = null;				// UIに表示している装備品データ
	/// <summary>
	/// Optional; if no "Label_note" is found it stays null and UpdateEquipUI skips writing the
	/// appropriateness text.
	/// </summary>
	private UILabel _AppropriateText;						// 装備の適正
	/// <summary>
	/// Starts as Set, the first enum member, until the ButtonKind setter changes it.
	/// </summary>
	private DetailButtonKind _ButtonKind;

	// ボタンの種類
	public enum DetailButtonKind
	{
		/// <summary>
		/// Each member maps to one button field in GetButton; UpdateButtonUI switches on these
		/// members to decide which enabled states to recompute.
		/// </summary>
		Set,		// 設置ボタン
		LevelUp,	// 強化ボタン
		Sell,		// 売却ボタン
		ExLevelUp	// ex強化ボタン
	};

	/// <summary>
	/// 強化ボタンを取得
	/// </summary>
	protected UIButton LevelUpButton
	{
		get { return _LevelUpButton; }
	}

	/// <summary>
	/// ex装備品強化ボタンを取得
	/// </summary>
	protected UIButton ExLevelUpButton
	{
		// May be null when Awake found no "btn_ex" object.
		get { return _ExLevelUpButton; }
	}

	/// <summary>
	/// ボタン種類の取得と変更
	/// </summary>
	public DetailButtonKind ButtonKind
	{
		get
		{
			return _ButtonKind;
		}

		set
		{
			DetailButtonKind kind = value;
			// Returning early matters: with equal kinds the next two lines would activate and then
			// deactivate the same button, leaving none visible.
			if (_ButtonKind == kind)
				return;

			// The new button is shown before the old one is hidden; only the active state changes,
			// and enabled states are not recomputed until UpdateButtonUI next runs.
			GetButton(kind).SetActive(true);
			GetButton(_ButtonKind).SetActive(false);
			// UpdateButtonUI reads this field, so changing the kind without reassigning
			// CurrentEquip or calling Reload leaves the old enabled states in place.
			_ButtonKind = kind;
		}
	}

	/// <summary>
	/// The getter returns the stored part, but the setter never stores directly: UpdateEquipUI
	/// decides. Because buttonOnly defaults to true, assigning the part already shown only
	/// refreshes buttons, and assigning null or a part missing mst or trn is ignored, so the getter
	/// keeps returning the previous part.
	/// </summary>
	public EquipJoin CurrentEquip
	{
		get
		{
			return _CurrentEquipData;
		}
		set
		{
			UpdateEquipUI(value);
		}
	}

	/// <summary>
	/// ボタンの種類に対応したボタンコンポーネントを取得する
	/// </summary>
	protected UIButton GetButton(DetailButtonKind kind)
	{
		// Each enum member has its own case; the default branch is reached only by a value outside
		// the enum, for example an int cast to DetailButtonKind.
		switch (kind)
		{
		case DetailButtonKind.Set:
			return _SetButton;
		case DetailButtonKind.LevelUp:
			return _LevelUpButton;
		case DetailButtonKind.Sell:
			return _SellButton;
		case DetailButtonKind.ExLevelUp:
			return _ExLevelUpButton;
		default :
			Debug.LogError("指定した種類のボタンは存在しません。NULLを返します。Kind:{0}", kind);
			return null;
		}
	}

	/// <summary>
	/// 装着ボタン押下時のデリゲート
	/// </summary>
	protected virtual void OnSetButtonClick()
	{
		// The equip sound is requested before the equip call, so it plays even if the equip call
		// changes nothing.
		SystemBase<AudioManager2>.Instance.ReqSE("PARTS_EQUIP", null);

		// CurrentEquip returns _CurrentEquipData, so this is the part whose details are on screen
		// at click time.
		SingletonByMonoBehaviour<LabEquipParts>.Instance.EquipmentParts(CurrentEquip);
	}

	/// <summary>
	/// 強化ボタン押下時のデリゲート
	/// </summary>
	protected virtual void OnLevelUpButtonClick()
	{
		// Opening the level-up view is left to LabEquipParts; this component only supplies the
		// part.
		SingletonByMonoBehaviour<LabEquipParts>.Instance.ShowPartsLevel(CurrentEquip);
	}

	/// <summary>
	/// ex装備品強化ボタン押下時のデリゲート
	/// </summary>
	protected virtual void OnExLevelUpButtonClick()
	{
		// Same pattern as the level-up handler, routed to the EX level-up view.
		SingletonByMonoBehaviour<LabEquipParts>.Instance.ShowPartsExLevel(CurrentEquip);
	}

	/// <summary>
	/// 売却ボタン押下時のデリゲート
	/// </summary>
	protected virtual void OnSellButtonClick()
	{
		// The price is computed at click time from the displayed part and inserted into the
		// confirmation message as its only parameter.
		int saleValue = UtilityGame.CalcSalePartsValue(_CurrentEquipData);
		// The localized text must hold at least four comma-separated fields: the first two become
		// the dialog's two text lines, the third the yes label and the fourth the no label; fewer
		// fields would make one of the indexes below go out of range.
		string[] textList = Messages.get(LocationEntityBase<Lobby_Lab>.getInstance().transform, "Lobby_LabParts.PartsSaleConfirm", new object[] {saleValue}).Split(',');
		DialogController.setActive(new string[] { textList[0], textList[1] },
			new Dictionary<DialogController.selector, DialogController.Customize>
			{
				{
					DialogController.selector.yes,
					new DialogController.Customize
					{
						text = textList[2], // はい
						action = () => {
							// The dialog is closed before the sale request is made.
							DialogController.setActive(false, null);
							// This reads the field when yes is pressed, not when the dialog
							// opened, so it sells whichever part is displayed at that moment.
							SingletonByMonoBehaviour<LabEquipParts>.Instance.PartsSale(_CurrentEquipData);
						}
					}
				},
				{
					DialogController.selector.no,
					new DialogController.Customize
					{
						text = textList[3], // いいえ
							action = () => {
								// Declining only closes the dialog; no sale request is made.
								DialogController.setActive(false, null);
							}
						}
				}
			},
			DialogRequestManager.Request.RequestType.message
		);
	}

	/// <summary>
	/// UI表示の更新（設置場所、装備種別により表示ステータスが異なるため、ボタン再設定のときだけ清書は不要）
	/// </summary>
	/// <param name="equip">表示する装備品</param>
	protected virtual void UpdateEquipUI(EquipJoin equip, bool buttonOnly = true)
	{
		// A null part, or one without master (mst) or user (trn) data, leaves everything
		// unchanged, including the stored part and the buttons.
		if( equip==null || equip.mst==null || equip.trn==null )
			return;

		// When the same part is passed again, buttons are refreshed here; with buttonOnly true
		// that is all, while with false the full redraw follows and UpdateButtonUI runs a second
		// time at the end.
		if( _CurrentEquipData==equip ){
			UpdateButtonUI(equip);
			if( buttonOnly==true )
				return;
		}
		// Stored before drawing so the click handlers and later same-part checks refer to this
		// part.
		_CurrentEquipData = equip;

		// Template used for rows showing attack, and for MultiEnergy also EN cost; Replacement
		// fills it with the value and the firing count.
		string textAttack = Messages.get(LocationEntityBase<Lobby>.getInstance().transform, "PartsDetail.attack_mul_bullet", null).Trim();
		// The key is built from the DispType name, e.g. DispType.Shield gives
		// "PartsDetail.Shield", and the comma-separated result supplies the row names; a type that
		// fills five rows needs five fields here.
		string[] textList = Messages.get(LocationEntityBase<Lobby>.getInstance().transform, "PartsDetail."+equip.mst.DispType, null).Split(',');

		// UIの更新
		_NameLabel.text		= equip.mst.Name;
		_LevelLabel.text	= equip.trn.level.ToString();
		_EXLabel.text		= equip.trn.tuningValue.ToString();
		// The second argument 1 is passed through unchanged to the sprite lookup.
		_SetPlaceIcon.spriteName = UtilityGame.GetEquipTypeSpriteName(equip.mst.EquipType, 1);
		_RarityIcon.spriteName = UtilityGame.GetEquipRareSpriteName(equip.mst.Rare);
		if( _AppropriateText ){
			_AppropriateText.text = equip.mst.AppropriateText;
		}

		// 種類によってステータス表示を変更
		switch (equip.mst.DispType) {
		case DispType.Bullet :
			// Every row in this method passes a null difference, so any "+" label left by
			// UpdateEquipUIParameter keeps its text and visibility.
			SetStatusLabel(1, textList[0], textAttack.Replacement(equip.trn.Attack, equip.mst.FiringCount), null);
			SetStatusLabel(2, textList[1], equip.trn.BulletCount, null);
			SetStatusLabel(3, textList[2], equip.mst.FiringRange, null);
			// Concatenating the localized seconds suffix turns the reload time into a string
			// before it reaches SetStatusLabel.
			SetStatusLabel(4, textList[3], equip.mst.ReloadTime + Messages.get(LocationEntityBase<Lobby>.getInstance().transform, "PartsDetail.sec_time"), null);
			SetStatusLabel(5, textList[4], equip.trn.EquipCost, null);
			break;
		case DispType.Energy:
			SetStatusLabel(1, textList[0], textAttack.Replacement(equip.trn.Attack, equip.mst.FiringCount), null);
			SetStatusLabel(2, textList[1], equip.trn.ENCost, null);
			SetStatusLabel(3, textList[2], equip.mst.FiringRange, null);
			// An Energy part with no moving force shows reload time in row 4; otherwise row 4 is
			// relabeled as added speed and shows the moving force instead.
			if (equip.mst.MovingForce == 0) {
				SetStatusLabel(4, textList[3], equip.mst.ReloadTime + Messages.get(LocationEntityBase<Lobby>.getInstance().transform, "PartsDetail.sec_time"), null);
			} else {
				SetStatusLabel(4, Messages.get(LocationEntityBase<Lobby>.getInstance().transform, "PartsDetail.add_speed"), equip.mst.MovingForce.ToString(), null);
			}
			SetStatusLabel(5, textList[4], equip.trn.EquipCost, null);
			break;
		case DispType.Reinforce:
			SetStatusLabel(1, textList[0], equip.trn.HitPointReinf, null);
			SetStatusLabel(2, textList[1], equip.trn.EnergyReinf, null);
			SetStatusLabel(3, textList[2], equip.trn.AttackReinf, null);
			SetStatusLabel(4, textList[3], equip.trn.DefenceReinf, null);
			SetStatusLabel(5, textList[4], equip.trn.EquipCost, null);
			break;
		case DispType.Others:
			SetStatusLabel(1, textList[0], equip.trn.MovingForce, null);
			SetStatusLabel(2, textList[1], equip.trn.EnergyRecovery, null);
			SetStatusLabel(3, textList[2], equip.trn.DefenceReinf, null);
			SetStatusLabel(4, textList[3], equip.trn.EquipCost, null);
			// Passing empty name and value makes SetStatusLabel hide the row's name label, which
			// is how unused rows are blanked.
			SetStatusLabel(5, string.Empty, string.Empty, null);
			break;
		case DispType.Melee:
			SetStatusLabel(1, textList[0], textAttack.Replacement(equip.trn.Attack, equip.mst.FiringCount), null);
			SetStatusLabel(2, textList[1], equip.trn.ENCost, null);
			SetStatusLabel(3, textList[2], equip.mst.FiringRange, null);
			SetStatusLabel(4, textList[3], equip.mst.ReloadTime + Messages.get(LocationEntityBase<Lobby>.getInstance().transform, "PartsDetail.sec_time"), null);
			SetStatusLabel(5, textList[4], equip.trn.EquipCost, null);
			break;
		case DispType.Repair:
			// When AttackType is 2 the attack value gets the localized "times" suffix; the cast to
			// object lets the two branches, string and number, share one conditional.
			SetStatusLabel(1, textList[0], (equip.mst.AttackType == 2) ? (object)(equip.trn.Attack + Messages.get(LocationEntityBase<Lobby>.getInstance().transform, "PartsDetail.times")) : equip.trn.Attack, null);
			SetStatusLabel(2, textList[1], equip.trn.ENCost, null);
			SetStatusLabel(3, textList[2], equip.mst.FiringRange, null);
			SetStatusLabel(4, textList[3], equip.trn.EquipCost, null);
			SetStatusLabel(5, string.Empty, string.Empty, null);
			break;
		case DispType.Shield:
			// Shield parts use three rows, lifetime in seconds, EN cost and equip cost; rows 4 and
			// 5 are blanked.
			SetStatusLabel(1, textList[0], equip.trn.LifeTime + Messages.get(LocationEntityBase<Lobby>.getInstance().transform, "PartsDetail.sec_time"), null);
			SetStatusLabel(2, textList[1], equip.trn.ENCost, null);
			SetStatusLabel(3, textList[2], equip.trn.EquipCost, null);
			SetStatusLabel(4, string.Empty, string.Empty, null);
			SetStatusLabel(5, string.Empty, string.Empty, null);
			break;
		case DispType.Range:
			SetStatusLabel(1, textList[0], textAttack.Replacement(equip.trn.Attack, equip.mst.FiringCount), null);
			SetStatusLabel(2, textList[1], equip.trn.ENCost, null);
			SetStatusLabel(3, textList[2], equip.mst.FiringRange, null);
			SetStatusLabel(4, textList[3], equip.mst.ReloadTime + Messages.get(LocationEntityBase<Lobby>.getInstance().transform, "PartsDetail.sec_time"), null);
			SetStatusLabel(5, textList[4], equip.trn.EquipCost, null);
			break;
		case DispType.MultiEnergy:
			SetStatusLabel(1, textList[0], textAttack.Replacement(equip.trn.Attack, equip.mst.FiringCount), null);
			// MultiEnergy runs its EN cost through the same template as attack, pairing it with
			// the firing count.
			SetStatusLabel(2, textList[1], textAttack.Replacement(equip.trn.ENCost, equip.mst.FiringCount), null);
			SetStatusLabel(3, textList[2], equip.mst.FiringRange, null);
			SetStatusLabel(4, textList[3], equip.mst.ReloadTime + Messages.get(LocationEntityBase<Lobby>.getInstance().transform, "PartsDetail.sec_time"), null);
			SetStatusLabel(5, textList[4], equip.trn.EquipCost, null);
			break;
		case DispType.Dash:
			// The master dash force is multiplied by 100 before the "times" suffix is added, e.g.
			// a dash force of 2 shows 200 followed by that suffix.
			SetStatusLabel(1, textList[0], (equip.mst.DashForce * 100).ToString() + Messages.get(LocationEntityBase<Lobby>.getInstance().transform, "PartsDetail.times"), null);
			SetStatusLabel(2, textList[1], equip.trn.DefenceReinf, null);
			// EN cost is shown with the per-second suffix for Dash parts.
			SetStatusLabel(3, textList[2], equip.trn.ENCost + Messages.get(LocationEntityBase<Lobby>.getInstance().transform, "PartsDetail.perSec"), null);
			SetStatusLabel(4, textList[3], equip.trn.EquipCost, null);
			SetStatusLabel(5, string.Empty, string.Empty, null);
			break;
		case DispType.MoveEnergy:
			SetStatusLabel(1, textList[0], textAttack.Replacement(equip.trn.Attack, equip.mst.FiringCount), null);
			SetStatusLabel(2, textList[1], equip.trn.ENCost + Messages.get(LocationEntityBase<Lobby>.getInstance().transform, "PartsDetail.perSec"), null);
			SetStatusLabel(3, textList[2], equip.mst.FiringRange, null);
			SetStatusLabel(4, textList[3], equip.mst.ReloadTime + Messages.get(LocationEntityBase<Lobby>.getInstance().transform, "PartsDetail.sec_time"), null);
			SetStatusLabel(5, textList[4], equip.trn.EquipCost, null);
			break;
		case DispType.SearchReinforce:
			SetStatusLabel(1, textList[0], equip.trn.HitPointReinf, null);
			SetStatusLabel(2, textList[1], equip.trn.SearchForce, null);
			SetStatusLabel(3, textList[2], equip.trn.EquipCost, null);
			SetStatusLabel(4, string.Empty, string.Empty, null);
			SetStatusLabel(5, string.Empty, string.Empty, null);
			break;
		case DispType.MoveShield:
			SetStatusLabel(1, textList[0], textAttack.Replacement(equip.trn.Attack, equip.mst.FiringCount), null);
			SetStatusLabel(2, textList[1], equip.trn.ENCost, null);
			// For MoveShield the duration cost takes row 3 with a per-second suffix, pushing
			// firing range down to row 4.
			SetStatusLabel(3, textList[2], equip.mst.DurationCost + Messages.get(LocationEntityBase<Lobby>.getInstance().transform, "PartsDetail.perSec"), null);
			SetStatusLabel(4, textList[3], equip.mst.FiringRange, null);
			SetStatusLabel(5, textList[4], equip.trn.EquipCost, null);
			break;
		case DispType.Stealth:
			SetStatusLabel(1, textList[0], equip.trn.LifeTime + Messages.get(LocationEntityBase<Lobby>.getInstance().transform, "PartsDetail.sec_time"), null);
			SetStatusLabel(2, textList[1], equip.trn.ENCost, null);
			SetStatusLabel(3, textList[2], equip.trn.DefenceReinf, null);
			// Stealth shows the master cool time in row 4 with the seconds suffix.
			SetStatusLabel(4, textList[3], equip.mst.CoolTime + Messages.get(LocationEntityBase<Lobby>.getInstance().transform, "PartsDetail.sec_time"), null);
			SetStatusLabel(5, textList[4], equip.trn.EquipCost, null);
			break;
		case DispType.DashRam:
			SetStatusLabel(1, textList[0], textAttack.Replacement(equip.trn.Attack, equip.mst.FiringCount), null);
			SetStatusLabel(2, textList[1], equip.trn.LifeTime + Messages.get(LocationEntityBase<Lobby>.getInstance().transform, "PartsDetail.sec_time"), null);
			SetStatusLabel(3, textList[2], equip.trn.ENCost, null);
			SetStatusLabel(4, textList[3], equip.trn.EquipCost, null);
			SetStatusLabel(5, string.Empty, string.Empty, null);
			break;
		}

		// Buttons are refreshed after every full redraw so their enabled states match the new
		// part.
		UpdateButtonUI(equip);
	}

	/// <summary>
	/// UI表示の更新（パラメータのみ更新）
	/// </summary>
	/// <param name="equip">表示する装備品</param>
	protected void UpdateEquipUIParameter(EquipJoin equip, EquipJoin orgEquip = null)
	{
		// Unlike UpdateEquipUI this has no null guard, does not store the part, does not touch the
		// appropriateness text and does not refresh buttons; equip must be non-null with mst and
		// trn set.
		string textAttack = Messages.get(LocationEntityBase<Lobby>.getInstance().transform, "PartsDetail.attack_mul_bullet", null).Trim();
		string[] textList = Messages.get(LocationEntityBase<Lobby>.getInstance().transform, "PartsDetail."+equip.mst.DispType, null).Split(',');

		// UIの更新
		_NameLabel.text		= equip.mst.Name;
		_LevelLabel.text	= equip.trn.level.ToString();
		_EXLabel.text		= equip.trn.tuningValue.ToString();
		_SetPlaceIcon.spriteName = UtilityGame.GetEquipTypeSpriteName(equip.mst.EquipType, 1);
		_RarityIcon.spriteName = UtilityGame.GetEquipRareSpriteName(equip.mst.Rare);

		// Each difference starts as a boxed int 0, which SetStatusLabel treats as "hide the
		// difference label"; with no orgEquip every difference label is hidden.
		System.Object upValue1 = 0;
		System.Object upValue2 = 0;
		System.Object upValue3 = 0;
		System.Object upValue4 = 0;
		System.Object upValue5 = 0;

		// 種類によってステータス表示を変更
		switch (equip.mst.DispType) {
		case DispType.Bullet :
			if( orgEquip!=null ) {
				// Differences are new minus original, e.g. attack 120 against 100 gives 20 and
				// shows "+20"; a drop gives a negative number, which is hidden. The operand types
				// decide whether the boxed result is int or float, which selects the formatting in
				// SetStatusLabel.
				upValue1 = equip.trn.Attack - orgEquip.trn.Attack;
				upValue2 = equip.trn.BulletCount - orgEquip.trn.BulletCount;
				upValue3 = equip.mst.FiringRange - orgEquip.mst.FiringRange;
				upValue4 = equip.mst.ReloadTime - orgEquip.mst.ReloadTime;
				upValue5 = equip.trn.EquipCost - orgEquip.trn.EquipCost;
			}
			SetStatusLabel(1, textList[0], textAttack.Replacement(equip.trn.Attack, equip.mst.FiringCount), upValue1);
			SetStatusLabel(2, textList[1], equip.trn.BulletCount, upValue2);
			SetStatusLabel(3, textList[2], equip.mst.FiringRange, upValue3);
			// Row 4 shows reload time as text, while its difference is computed from the raw
			// reload times.
			SetStatusLabel(4, textList[3], equip.mst.ReloadTime + Messages.get(LocationEntityBase<Lobby>.getInstance().transform, "PartsDetail.sec_time"), upValue4);
			SetStatusLabel(5, textList[4], equip.trn.EquipCost, upValue5);
			break;
		case DispType.Energy:
			if( orgEquip!=null ) {
				upValue1 = equip.trn.Attack - orgEquip.trn.Attack;
				upValue2 = equip.trn.ENCost - orgEquip.trn.ENCost;
				upValue3 = equip.mst.FiringRange - orgEquip.mst.FiringRange;
				upValue4 = equip.mst.ReloadTime - orgEquip.mst.ReloadTime;
				upValue5 = equip.trn.EquipCost - orgEquip.trn.EquipCost;
			}
			SetStatusLabel(1, textList[0], textAttack.Replacement(equip.trn.Attack, equip.mst.FiringCount), upValue1);
			SetStatusLabel(2, textList[1], equip.trn.ENCost, upValue2);
			SetStatusLabel(3, textList[2], equip.mst.FiringRange, upValue3);
			SetStatusLabel(4, textList[3], equip.mst.ReloadTime + Messages.get(LocationEntityBase<Lobby>.getInstance().transform, "PartsDetail.sec_time"), upValue4);
			SetStatusLabel(5, textList[4], equip.trn.EquipCost, upValue5);
			// Row 4 is written twice for Energy parts with moving force: first with reload time,
			// then relabeled as added speed, with its difference replaced by the moving-force
			// difference when an original is given.
			if (equip.mst.MovingForce != 0) {
				if( orgEquip!=null ) {
					upValue4 = equip.mst.MovingForce - orgEquip.mst.MovingForce;
				}
				SetStatusLabel(4, Messages.get(LocationEntityBase<Lobby>.getInstance().transform, "PartsDetail.add_speed"), equip.mst.MovingForce.ToString(), upValue4);
			}
			break;
		case DispType.Reinforce:
			if( orgEquip!=null ) {
				upValue1 = equip.trn.HitPointReinf - orgEquip.trn.HitPointReinf;
				upValue2 = equip.trn.EnergyReinf - orgEquip.trn.EnergyReinf;
				upValue3 = equip.trn.AttackReinf - orgEquip.trn.AttackReinf;
				upValue4 = equip.trn.DefenceReinf - orgEquip.trn.DefenceReinf;
				upValue5 = equip.trn.EquipCost - orgEquip.trn.EquipCost;
			}
			SetStatusLabel(1, textList[0], equip.trn.HitPointReinf, upValue1);
			SetStatusLabel(2, textList[1], equip.trn.EnergyReinf, upValue2);
			SetStatusLabel(3, textList[2], equip.trn.AttackReinf, upValue3);
			SetStatusLabel(4, textList[3], equip.trn.DefenceReinf, upValue4);
			SetStatusLabel(5, textList[4], equip.trn.EquipCost, upValue5);
			break;
		case DispType.Others:
			if( orgEquip!=null ) {
				upValue1 = equip.trn.MovingForce - orgEquip.trn.MovingForce;
				upValue2 = equip.trn.EnergyRecovery - orgEquip.trn.EnergyRecovery;
				upValue3 = equip.trn.DefenceReinf - orgEquip.trn.DefenceReinf;
				upValue4 = equip.trn.EquipCost - orgEquip.trn.EquipCost;
				// Rows with no stat get an explicit 0 so their difference label is hidden rather
				// than kept from an earlier draw.
				upValue5 = 0;
			}
			SetStatusLabel(1, textList[0], equip.trn.MovingForce, upValue1);
			SetStatusLabel(2, textList[1], equip.trn.EnergyRecovery, upValue2);
			SetStatusLabel(3, textList[2], equip.trn.DefenceReinf, upValue3);
			SetStatusLabel(4, textList[3], equip.trn.EquipCost, upValue4);
			SetStatusLabel(5, string.Empty, string.Empty, upValue5);
			break;
		case DispType.Melee:
			if( orgEquip!=null ) {
				upValue1 = equip.trn.Attack - orgEquip.trn.Attack;
				upValue2 = equip.trn.ENCost - orgEquip.trn.ENCost;
				upValue3 = equip.mst.FiringRange - orgEquip.mst.FiringRange;
				upValue4 = equip.mst.ReloadTime - orgEquip.mst.ReloadTime;
				upValue5 = equip.trn.EquipCost - orgEquip.trn.EquipCost;
			}
			SetStatusLabel(1, textList[0], textAttack.Replacement(equip.trn.Attack, equip.mst.FiringCount), upValue1);
			SetStatusLabel(2, textList[1], equip.trn.ENCost, upValue2);
			SetStatusLabel(3, textList[2], equip.mst.FiringRange, upValue3);
			SetStatusLabel(4, textList[3], equip.mst.ReloadTime + Messages.get(LocationEntityBase<Lobby>.getInstance().transform, "PartsDetail.sec_time"), upValue4);
			SetStatusLabel(5, textList[4], equip.trn.EquipCost, upValue5);
			break;
		case DispType.Repair:
			if( orgEquip!=null ) {
				upValue1 = equip.trn.Attack - orgEquip.trn.Attack;
				upValue2 = equip.trn.ENCost - orgEquip.trn.ENCost;
				upValue3 = equip.mst.FiringRange - orgEquip.mst.FiringRange;
				upValue4 = equip.trn.EquipCost - orgEquip.trn.EquipCost;
				upValue5 = 0;
			}
			// Same AttackType 2 rule as in UpdateEquipUI; the difference is still taken from the
			// raw attack values.
			SetStatusLabel(1, textList[0], (equip.mst.AttackType == 2) ? (object)(equip.trn.Attack + Messages.get(LocationEntityBase<Lobby>.getInstance().transform, "PartsDetail.times")) : equip.trn.Attack, upValue1);
			SetStatusLabel(2, textList[1], equip.trn.ENCost, upValue2);
			SetStatusLabel(3, textList[2], equip.mst.FiringRange, upValue3);
			SetStatusLabel(4, textList[3], equip.trn.EquipCost, upValue4);
			SetStatusLabel(5, string.Empty, string.Empty, upValue5);
			break;
		case DispType.Shield:
			if( orgEquip!=null ) {
				upValue1 = equip.trn.LifeTime - orgEquip.trn.LifeTime;
				upValue2 = equip.trn.ENCost - orgEquip.trn.ENCost;
				upValue3 = equip.trn.EquipCost - orgEquip.trn.EquipCost;
				upValue4 = 0;
				upValue5 = 0;
			}
			SetStatusLabel(1, textList[0], equip.trn.LifeTime + Messages.get(LocationEntityBase<Lobby>.getInstance().transform, "PartsDetail.sec_time"), upValue1);
			SetStatusLabel(2, textList[1], equip.trn.ENCost, upValue2);
			SetStatusLabel(3, textList[2], equip.trn.EquipCost, upValue3);
			SetStatusLabel(4, string.Empty, string.Empty, upValue4);
			SetStatusLabel(5, string.Empty, string.Empty, upValue5);
			break;
		case DispType.Range:
			if( orgEquip!=null ) {
				upValue1 = equip.trn.Attack - orgEquip.trn.Attack;
				upValue2 = equip.trn.ENCost - orgEquip.trn.ENCost;
				upValue3 = equip.mst.FiringRange - orgEquip.mst.FiringRange;
				upValue4 = equip.mst.ReloadTime - orgEquip.mst.ReloadTime;
				upValue5 = equip.trn.EquipCost - orgEquip.trn.EquipCost;
			}
			SetStatusLabel(1, textList[0], textAttack.Replacement(equip.trn.Attack, equip.mst.FiringCount), upValue1);
			SetStatusLabel(2, textList[1], equip.trn.ENCost, upValue2);
			SetStatusLabel(3, textList[2], equip.mst.FiringRange, upValue3);
			SetStatusLabel(4, textList[3], equip.mst.ReloadTime + Messages.get(LocationEntityBase<Lobby>.getInstance().transform, "PartsDetail.sec_time"), upValue4);
			SetStatusLabel(5, textList[4], equip.trn.EquipCost, upValue5);
			break;
		case DispType.MultiEnergy:
			if( orgEquip!=null ) {
				upValue1 = equip.trn.Attack - orgEquip.trn.Attack;
				upValue2 = equip.trn.ENCost - orgEquip.trn.ENCost;
				upValue3 = equip.mst.FiringRange - orgEquip.mst.FiringRange;
				upValue4 = equip.mst.ReloadTime - orgEquip.mst.ReloadTime;
				upValue5 = equip.trn.EquipCost - orgEquip.trn.EquipCost;
			}
			SetStatusLabel(1, textList[0], textAttack.Replacement(equip.trn.Attack, equip.mst.FiringCount), upValue1);
			SetStatusLabel(2, textList[1], textAttack.Replacement(equip.trn.ENCost, equip.mst.FiringCount), upValue2);
			SetStatusLabel(3, textList[2], equip.mst.FiringRange, upValue3);
			SetStatusLabel(4, textList[3], equip.mst.ReloadTime + Messages.get(LocationEntityBase<Lobby>.getInstance().transform, "PartsDetail.sec_time"), upValue4);
			SetStatusLabel(5, textList[4], equip.trn.EquipCost, upValue5);
			break;
		case DispType.Dash:
			if( orgEquip!=null ) {
				upValue1 = equip.trn.DashForce - orgEquip.trn.DashForce;
				upValue2 = equip.trn.DefenceReinf - orgEquip.trn.DefenceReinf;
				upValue3 = equip.trn.ENCost - orgEquip.trn.ENCost;
				upValue4 = equip.trn.EquipCost - orgEquip.trn.EquipCost;
				upValue5 = 0;
			}
			SetStatusLabel(1, textList[0], (equip.mst.DashForce * 100).ToString() + Messages.get(LocationEntityBase<Lobby>.getInstance().transform, "PartsDetail.times"), upValue1);
			SetStatusLabel(2, textList[1], equip.trn.DefenceReinf, upValue2);
			SetStatusLabel(3, textList[2], equip.trn.ENCost + Messages.get(LocationEntityBase<Lobby>.getInstance().transform, "PartsDetail.perSec"), upValue3);
			SetStatusLabel(4, textList[3], equip.trn.EquipCost, upValue4);
			SetStatusLabel(5, string.Empty, string.Empty, upValue5);
			break;
		case DispType.MoveEnergy:
			if( orgEquip!=null ) {
				upValue1 = equip.trn.Attack - orgEquip.trn.Attack;
				upValue2 = equip.trn.ENCost - orgEquip.trn.ENCost;
				upValue3 = equip.mst.FiringRange - orgEquip.mst.FiringRange;
				upValue4 = equip.mst.ReloadTime - orgEquip.mst.ReloadTime;
				upValue5 = 0;
			}
			SetStatusLabel(1, textList[0], textAttack.Replacement(equip.trn.Attack, equip.mst.FiringCount), upValue1);
			SetStatusLabel(2, textList[1], equip.trn.ENCost + Messages.get(LocationEntityBase<Lobby>.getInstance().transform, "PartsDetail.perSec"), upValue2);
			SetStatusLabel(3, textList[2], equip.mst.FiringRange, upValue3);
			SetStatusLabel(4, textList[3], equip.mst.ReloadTime + Messages.get(LocationEntityBase<Lobby>.getInstance().transform, "PartsDetail.sec_time"), upValue4);
			SetStatusLabel(5, textList[4], equip.trn.EquipCost, upValue5);
			break;
		// Only three rows are drawn here, and the cost difference is kept in upValue5 but shown on
		// row 3; rows 4 and 5 are not touched and keep whatever was drawn before.
		case DispType.SearchReinforce:
			if( orgEquip!=null ) {
				upValue1 = equip.trn.HitPointReinf - orgEquip.trn.HitPointReinf;
				upValue2 = equip.trn.SearchForce - orgEquip.trn.SearchForce;
				upValue5 = equip.trn.EquipCost - orgEquip.trn.EquipCost;
			}
			SetStatusLabel(1, textList[0], equip.trn.HitPointReinf, upValue1);
			SetStatusLabel(2, textList[1], equip.trn.SearchForce, upValue2);
			SetStatusLabel(3, textList[2], equip.trn.EquipCost, upValue5);
			break;
		case DispType.MoveShield:
			if( orgEquip!=null ) {
				upValue1 = equip.trn.Attack - orgEquip.trn.Attack;
				upValue2 = equip.trn.ENCost - orgEquip.trn.ENCost;
				upValue3 = equip.mst.DurationCost - orgEquip.mst.DurationCost;
				upValue4 = equip.mst.FiringRange - orgEquip.mst.FiringRange;
				upValue5 = equip.trn.EquipCost - orgEquip.trn.EquipCost;
			}
			SetStatusLabel(1, textList[0], textAttack.Replacement(equip.trn.Attack, equip.mst.FiringCount), upValue1);
			SetStatusLabel(2, textList[1], equip.trn.ENCost, upValue2);
			SetStatusLabel(3, textList[2], equip.mst.DurationCost + Messages.get(LocationEntityBase<Lobby>.getInstance().transform, "PartsDetail.perSec"), upValue3);
			SetStatusLabel(4, textList[3], equip.mst.FiringRange, upValue4);
			SetStatusLabel(5, textList[4], equip.trn.EquipCost, upValue5);
			break;
		case DispType.Stealth:
			if( orgEquip!=null ) {
				upValue1 = equip.trn.LifeTime - orgEquip.trn.LifeTime;
				upValue2 = equip.trn.ENCost - orgEquip.trn.ENCost;
				upValue3 = equip.trn.DefenceReinf - orgEquip.trn.DefenceReinf;
				upValue4 = equip.mst.CoolTime - orgEquip.mst.CoolTime;
				upValue5 = equip.trn.EquipCost - orgEquip.trn.EquipCost;
			}
			SetStatusLabel(1, textList[0], equip.trn.LifeTime + Messages.get(LocationEntityBase<Lobby>.getInstance().transform, "PartsDetail.sec_time"), upValue1);
			SetStatusLabel(2, textList[1], equip.trn.ENCost, upValue2);
			SetStatusLabel(3, textList[2], equip.trn.DefenceReinf, upValue3);
			SetStatusLabel(4, textList[3], equip.mst.CoolTime + Messages.get(LocationEntityBase<Lobby>.getInstance().transform, "PartsDetail.sec_time"), upValue4);
			SetStatusLabel(5, textList[4], equip.trn.EquipCost, upValue5);
			break;
		// DashRam draws four rows and leaves row 5 as it was.
		case DispType.DashRam:
			if( orgEquip!=null ) {
				upValue1 = equip.trn.Attack - orgEquip.trn.Attack;
				upValue2 = equip.trn.LifeTime - orgEquip.trn.LifeTime;
				upValue3 = equip.trn.ENCost - orgEquip.trn.ENCost;
				upValue4 = equip.trn.EquipCost - orgEquip.trn.EquipCost;
			}
			SetStatusLabel(1, textList[0], textAttack.Replacement(equip.trn.Attack, equip.mst.FiringCount), upValue1);
			SetStatusLabel(2, textList[1], equip.trn.LifeTime + Messages.get(LocationEntityBase<Lobby>.getInstance().transform, "PartsDetail.sec_time"), upValue2);
			SetStatusLabel(3, textList[2], equip.trn.ENCost, upValue3);
			SetStatusLabel(4, textList[3], equip.trn.EquipCost, upValue4);
			break;
		}
	}

	/// <summary>
	/// ボタンの種類ごとに表示などの見直し
	/// </summary>
	/// <param name="equip">現在表示している装備品のマスターデータ</param>
	protected virtual void UpdateButtonUI(EquipJoin equip)
	{
		// The panel's current active state is saved and the panel is activated for this method;
		// the final line restores the saved state.
		bool isThis = gameObject.activeSelf;
		gameObject.SetActive(true);
		// The EX level-up panel is hidden first so that only the LevelUp branch can show it again.
		if(gameObject.FindGameObject("detail_window").FindGameObject("ex_levelup") != null) {
			gameObject.FindGameObject("detail_window").FindGameObject("ex_levelup").SetActive(false);
		}

		switch(_ButtonKind)
		{
		case DetailButtonKind.Set:
			// With no character shown, neither branch below runs and the set button keeps its
			// previous enabled state.
			LobbyCharacterController lobbyChara = SingletonByMonoBehaviour<LobbyCharacterManager>.Instance.ShowChar;
			// An already equipped part can never be equipped again. The else branch runs only
			// while a character is shown.
			if( lobbyChara!=null && lobbyChara.IsEquippedParts(equip) ){
				// 装着されているなら
				_SetButton.isEnabled = false;
			}else if( lobbyChara!=null ){
				// 装着タイプとコストの整合性を確認
				int equipUseType = lobbyChara.UseEquipType;
				// Type and cost are only checked in the equipment scene; in other scenes the set
				// button keeps whatever enabled state it already had.
				if (LabEquipParts.SceneKind == LabEquipParts.SceneProcessKind.Equipment) {
					int tmp;
					// The slot index chosen in LabEquipParts identifies the part that the
					// candidate would replace; setList is that slot's current contents.
					int swapIndex = SingletonByMonoBehaviour<LabEquipParts>.Instance.EquipmentSelectParts;
					LobbyCharacterController.EquipmentWeaponData setList = lobbyChara.GetEquipmentWeapon(swapIndex);
					if (setList != null && setList.Status != null) {
						// Removing the replaced part's type bits from the character's in-use mask
						// lets a part swap into a slot of its own type, e.g. in-use mask 0b0110
						// with the slot holding type 0b0100 leaves 0b0010.
						tmp = ~setList.Status.EquipType;
						equipUseType &= tmp;
					}
						// The button is enabled only when the candidate's type bits overlap
						// nothing still in use; continuing the example, a type 0b0100 candidate
						// gives 0 and is allowed, a type 0b0010 candidate is refused.
						if ((equipUseType & equip.mst.EquipType) == 0 ) {
							_SetButton.isEnabled = true;
						}
						else {
							_SetButton.isEnabled = false;
						}


					// The cost after the swap is current total plus candidate minus replaced part,
					// e.g. 50 + 20 - 15 = 55; this check can only disable, so it overrides an
					// enable from the type check above when the limit is exceeded.
					int tmpCost = lobbyChara.UseTotalCost + equip.mst.EquipCost;
					if (setList != null && setList.Status!=null) {
						tmpCost -= setList.Status.EquipCost;
					}
					// Equal to the character's cost limit is still allowed; only strictly greater
					// disables the button.
					if (tmpCost > lobbyChara.MstData.cost) {
						_SetButton.isEnabled = false;
					}
				}
			}
			break;
		case DetailButtonKind.LevelUp:
			// Reaching or passing LevelMax disables level-up; any lower level re-enables it, so
			// the state always follows the current part.
			if(equip.trn.level >= equip.trn.LevelMax) {
				// 強化レベル最大
				GetButton(DetailButtonKind.LevelUp).isEnabled = false;
			}else{
				GetButton(DetailButtonKind.LevelUp).isEnabled = true;
			}

			// exレベル
			if(equip.trn.tuningValue >= StatusCalculation.ExLevelLimit) {
				// exレベル最大
				GetButton(DetailButtonKind.ExLevelUp).isEnabled = false;
			}else{
				// The EX button is handled in the same branch as level-up, with
				// StatusCalculation.ExLevelLimit as the cap.
				GetButton(DetailButtonKind.ExLevelUp).isEnabled = true;
			}
            
			// The panel is looked up again each time instead of being cached; if it is missing,
			// the owned material count is not shown.
			GameObject ExObj = gameObject.FindGameObject("detail_window").FindGameObject("ex_levelup");
			if( ExObj != null ) {
				// The label reference is replaced on every refresh and given the material count
				// from GetLevelUpItemNum, which is 0 when no matching item is held.
				_HaveExNum = ExObj.GetComponentFromTarget<UILabel>("num");
				_HaveExNum.text = GetLevelUpItemNum().ToString();

				ExObj.SetActive(true);
			}
			break;
		case DetailButtonKind.Sell:
			// Selling needs no enabled-state check here.
			break;
		}
		// Restores the active state saved at the start, so a hidden panel stays hidden after its
		// buttons are updated.
		gameObject.SetActive(isThis);
	}

	/// <summary>
	/// ステータスラベルの値を更新する
	/// </summary>
	/// <param name="number"> 更新したいラベルの番号(1から)</param>
	/// <param name="statusName"> ステータス名</param>
	/// <param name="value"> ステータス数値の文章</param>
	/// <param name="upValue"> 差分位置が0,int,floatのときは表示しない。(0:表示が同じ、または表示リセット int:+perと表示する、float:小数点2位まで表示する)</param>
	protected void SetStatusLabel(int number, string statusName, object value, object upValue = null)
	{
		// The five branches are identical apart from which row's labels they write; a number
		// outside 1 to 5 changes nothing. value must be non-null because ToString is called on it.
		if (number == 1) {
			_Status1NameLabel.text = statusName.Trim();
			_Status1Label.text = value.ToString().Trim();
			// The name label is hidden only when both name and value are empty; the value and
			// difference labels were looked up under it in Awake.
			if(statusName.IsNullOrEmpty() && value.ToString().IsNullOrEmpty() == true) {
				_Status1NameLabel.SetActive(false);
			}else{
				_Status1NameLabel.SetActive(true);
			}
			
			// A null difference leaves the difference label untouched. An int shows "+N" only when
			// positive; a float shows "+" with at most two decimals only when positive, e.g. 1.5f
			// gives "+1.5". Any other type gets a "+" prefix with no sign check.
			if( upValue!=null && _Status1NumUpLabel!=null ){
				string upValueStr = null;
				if( upValue is int ){
					if( (int)upValue>0 ){
						upValueStr = "+"+upValue.ToString();
					}
				}else if( upValue is float ){
					if( (float)upValue>0.0f ){
						upValueStr = "+"+((float)upValue).ToString("0.##");
					}
				}else{
					upValueStr = "+"+upValue.ToString();
				}

				// A zero or negative int or float leaves the string null, which hides the
				// difference label.
				if( upValueStr.IsNullOrEmpty() ){
					_Status1NumUpLabel.SetActive(false);
				}else{
					_Status1NumUpLabel.text = upValueStr.Trim();
					_Status1NumUpLabel.SetActive(true);
				}
			}
		} else if (number == 2) {
			// Row 2 follows exactly the same rules as row 1.
			_Status2NameLabel.text = statusName.Trim();
			_Status2Label.text = value.ToString().Trim();
			if(statusName.IsNullOrEmpty() && value.ToString().IsNullOrEmpty() == true) {
				_Status2NameLabel.SetActive(false);
			}else{
				_Status2NameLabel.SetActive(true);
			}
			
			if( upValue!=null && _Status2NumUpLabel!=null ){
				string upValueStr = null;
				if( upValue is int ){
					if( (int)upValue>0 ){
						upValueStr = "+"+upValue.ToString();
					}
				}else if( upValue is float ){
					if( (float)upValue>0.0f ){
						upValueStr = "+"+((float)upValue).ToString("0.##");
					}
				}else{
					upValueStr = "+"+upValue.ToString();
				}

				if( upValueStr.IsNullOrEmpty() ){
					_Status2NumUpLabel.SetActive(false);
				}else{
					_Status2NumUpLabel.text = upValueStr.Trim();
					_Status2NumUpLabel.SetActive(true);
				}
			}
		} else if (number == 3) {
			// Row 3 follows exactly the same rules as row 1.
			_Status3NameLabel.text = statusName.Trim();
			_Status3Label.text = value.ToString().Trim();
			if(statusName.IsNullOrEmpty() && value.ToString().IsNullOrEmpty() == true) {
				_Status3NameLabel.SetActive(false);
			}else{
				_Status3NameLabel.SetActive(true);
			}
			
			if( upValue!=null && _Status3NumUpLabel!=null ){
				string upValueStr = null;
				if( upValue is int ){
					if( (int)upValue>0 ){
						upValueStr = "+"+upValue.ToString();
					}
				}else if( upValue is float ){
					if( (float)upValue>0.0f ){
						upValueStr = "+"+((float)upValue).ToString("0.##");
					}
				}else{
					upValueStr = "+"+upValue.ToString();
				}

				if( upValueStr.IsNullOrEmpty() ){
					_Status3NumUpLabel.SetActive(false);
				}else{
					_Status3NumUpLabel.text = upValueStr.Trim();
					_Status3NumUpLabel.SetActive(true);
				}
			}
		} else if (number == 4) {
			// Row 4 follows exactly the same rules as row 1.
			_Status4NameLabel.text = statusName.Trim();
			_Status4Label.text = value.ToString().Trim();
			if(statusName.IsNullOrEmpty() && value.ToString().IsNullOrEmpty() == true) {
				_Status4NameLabel.SetActive(false);
			}else{
				_Status4NameLabel.SetActive(true);
			}
			
			if( upValue!=null && _Status4NumUpLabel!=null ){
				string upValueStr = null;
				if( upValue is int ){
					if( (int)upValue>0 ){
						upValueStr = "+"+upValue.ToString();
					}
				}else if( upValue is float ){
					if( (float)upValue>0.0f ){
						upValueStr = "+"+((float)upValue).ToString("0.##");
					}
				}else{
					upValueStr = "+"+upValue.ToString();
				}

				if( upValueStr.IsNullOrEmpty() ){
					_Status4NumUpLabel.SetActive(false);
				}else{
					_Status4NumUpLabel.text = upValueStr.Trim();
					_Status4NumUpLabel.SetActive(true);
				}
			}
		} else if (number == 5) {
			// Row 5 follows exactly the same rules as row 1.
			_Status5NameLabel.text = statusName.Trim();
			_Status5Label.text = value.ToString().Trim();
			if(statusName.IsNullOrEmpty() && value.ToString().IsNullOrEmpty() == true) {
				_Status5NameLabel.SetActive(false);
			} else {
				_Status5NameLabel.SetActive(true);
			}
			
			if( upValue!=null && _Status5NumUpLabel!=null ){
				string upValueStr = null;
				if( upValue is int ){
					if( (int)upValue>0 ){
						upValueStr = "+"+upValue.ToString();
					}
				}else if( upValue is float ){
					if( (float)upValue>0.0f ){
						upValueStr = "+"+((float)upValue).ToString("0.##");
					}
				}else{
					upValueStr = "+"+upValue.ToString();
				}

				if( upValueStr.IsNullOrEmpty() ){
					_Status5NumUpLabel.SetActive(false);
				}else{
					_Status5NumUpLabel.text = upValueStr.Trim();
					_Status5NumUpLabel.SetActive(true);
				}
			}
		}
	}

	/// <summary>
	/// 装備品強化に必要な素材アイテムを返す
	/// </summary>
	protected ItemBoxData GetLevelUpItem()
	{
		// Without the loaded user data list there is nothing to search, so null is returned.
		if(ILoadJsonUserNlib<JsonData_AllUserDataList, AllUserDataList>.GetInstance() == null) return null;

		List<ItemBoxData> boxList = ItemBoxDataGetter.GetList();
		// List.Find returns the first entry, in list order, with category 60 and a positive count,
		// or null when none matches.
		ItemBoxData data = boxList.Find(obj => obj.category == 60 && obj.num > 0);
		if(data == null) return null;

		return data;
	}

	/// <summary>
	/// Returns the master id of that item, or 0 when none is held.
	/// </summary>
	protected int GetLevelUpItemId()
	{
		ItemBoxData data = GetLevelUpItem();
		if(data == null) return 0;

		return data.mstId;
	}

	/// <summary>
	/// Returns the held count of that item, or 0 when none is held; UpdateButtonUI shows it next to
	/// the EX button.
	/// </summary>
	protected int GetLevelUpItemNum()
	{
		ItemBoxData data = GetLevelUpItem();
		if(data == null) return 0;

		return data.num;
	}

	/// <summary>
	/// コンポーネントの取得とボタンのデリゲート登録を行う
	/// </summary>
	protected virtual void Awake()
	{
		// コンポーネントの取得
		GameObject detailUI = gameObject.FindGameObject("detail_window");
		// Each lookup here replaces the serialized reference with the component found under
		// "detail_window".
		_NameLabel		= detailUI.GetComponentFromTarget<UILabel>("parts_name", false, false);				// 名前ラベルコンポーネント
		_LevelLabel		= detailUI.GetComponentFromTarget<UILabel>("Lv_num", false, false);						// レベルラベルコンポーネント
		_EXLabel		= detailUI.GetComponentFromTarget<UILabel>("EX_num", false, false);						// EXラベルコンポーネント
		_SetPlaceIcon	= detailUI.GetComponentFromTarget<UISprite>("set_up_icon", false, false);				// 設置場所アイコンスプライトコンポーネント
		_RarityIcon		= detailUI.GetComponentFromTarget<UISprite>("rarity_icon", false, false);				// レア度アイコンスプライトコンポーネント
		_Status1NameLabel	= detailUI.GetComponentFromTarget<UILabel>("text_01", false, false);				// ステータス①のラベルコンポーネント
		// Value and difference labels are looked up beneath the row's name label rather than from
		// detailUI, so each row's name label must be found first.
		_Status1Label		= _Status1NameLabel.GetComponentFromTarget<UILabel>("num", false, false);					// ステータス①の値のラベルコンポーネント
		_Status1NumUpLabel	= _Status1NameLabel.GetComponentFromTarget<UILabel>("num_up", false, false);					// ステータス①の値のラベルコンポーネント
		_Status2NameLabel	= detailUI.GetComponentFromTarget<UILabel>("text_02", false, false);				// ステータス②のラベルコンポーネント
		_Status2Label		= _Status2NameLabel.GetComponentFromTarget<UILabel>("num", false, false);					// ステータス②の値のラベルコンポーネント
		_Status2NumUpLabel	= _Status2NameLabel.GetComponentFromTarget<UILabel>("num_up", false, false);					// ステータス②の値のラベルコンポーネント
		_Status3NameLabel	= detailUI.GetComponentFromTarget<UILabel>("text_03", false, false);				// ステータス③のラベルコンポーネント
		_Status3Label		= _Status3NameLabel.GetComponentFromTarget<UILabel>("num", false, false);					// ステータス③の値のラベルコンポーネント
		_Status3NumUpLabel	= _Status3NameLabel.GetComponentFromTarget<UILabel>("num_up", false, false);					// ステータス③の値のラベルコンポーネント
		_Status4NameLabel	= detailUI.GetComponentFromTarget<UILabel>("text_04", false, false);				// ステータス④のラベルコンポーネント
		_Status4Label		= _Status4NameLabel.GetComponentFromTarget<UILabel>("num", false, false);					// ステータス④の値のラベルコンポーネント
		_Status4NumUpLabel	= _Status4NameLabel.GetComponentFromTarget<UILabel>("num_up", false, false);					// ステータス④の値のラベルコンポーネント
		_Status5NameLabel	= detailUI.GetComponentFromTarget<UILabel>("text_05", false, false);				// ステータス⑤のラベルコンポーネント
		_Status5Label		= _Status5NameLabel.GetComponentFromTarget<UILabel>("num", false, false);					// ステータス⑤の値のラベルコンポーネント
		_Status5NumUpLabel	= _Status5NameLabel.GetComponentFromTarget<UILabel>("num_up", false, false);					// ステータス⑤の値のラベルコンポーネント
		_SetButton		= detailUI.GetComponentFromTarget<UIButton>("btn_set", false, false);					// 装着ボタンコンポーネント
		_LevelUpButton	= detailUI.GetComponentFromTarget<UIButton>("btn_levelup", false, false);				// 強化ボタンコンポーネント
		_AppropriateText	= detailUI.GetComponentFromTarget<UILabel>("Label_note", false, false);				// 適正ラベルコンポーネント
		// A second object name is tried when "btn_levelup" is not found.
		if(_LevelUpButton == null) {
			_LevelUpButton	= detailUI.GetComponentFromTarget<UIButton>("btn_level_up", false, false);
		}
		// This is the only place _ExLevelUpButton is assigned.
		_ExLevelUpButton	= detailUI.GetComponentFromTarget<UIButton>("btn_ex", false, false);			// ex強化ボタンコンポーネント
		_SellButton		= detailUI.GetComponentFromTarget<UIButton>("btn_sell", false, false);					// 売却ボタンコンポーネント

		// ボタンのデリゲート登録
		if(_SetButton != null){
			// Handlers are attached only for buttons that were found; a missing button gets no
			// handler.
			EventDelegate.Add(_SetButton.onClick, OnSetButtonClick);
		}

		// ボタンのデリゲート登録
		if(_LevelUpButton != null){
			EventDelegate.Add(_LevelUpButton.onClick, OnLevelUpButtonClick);
		}

		// ボタンのデリゲート登録
		if(_ExLevelUpButton != null){
			EventDelegate.Add(_ExLevelUpButton.onClick, OnExLevelUpButtonClick);
		}

		// ボタンのデリゲート登録
		if(_SellButton != null){
			// The sell button is wired through a UIEventTrigger's onClick instead of
			// UIButton.onClick, adding the trigger component when the button has none.
			UIEventTrigger Trigger = _SellButton.GetComponent<UIEventTrigger>();
			if (Trigger == null) { Trigger = _SellButton.gameObject.AddComponent<UIEventTrigger>(); }
			EventDelegate.Add(Trigger.onClick, OnSellButtonClick);
		}
	}

	/// <summary>
	/// オーバーライド用に更新関数を定義しておく
	/// </summary>
	public virtual void Update(){
	}

	/// <summary>
	/// 情報リセット
	/// </summary>
	public void Reset()
	{
		// Only the stored part is cleared; labels and buttons keep showing the old part until the
		// next assignment.
		_CurrentEquipData = null;
	}

	/// <summary>
	/// 情報をリセットしてもう一度表示させてみる
	/// </summary>
	public void Reload()
	{
		// Clearing the stored part first makes UpdateEquipUI's same-part check fail, so
		// reassigning the same part forces a full redraw; if nothing was shown, the assignment is
		// ignored.
		EquipJoin tmp = CurrentEquip;
		Reset();
		CurrentEquip = tmp;
	}
}
