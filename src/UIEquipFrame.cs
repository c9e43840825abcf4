/*
 * Displays one equipment card. Assigning equipJoin picks the icon, background, rarity and label,
 * shows or hides parts by view mode, and refreshes the lock and new marks. Mark icons are created
 * from prefabs the first time they are switched on and kept in options. Taps and long presses go
 * by SendMessage to the target and methods set in SetButtonMethod, and a long press swallows the
 * click that follows it. Whether an item is new is read from and written to the saved equip_list.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

public class UIEquipFrame : UIControllBase
{
	public enum ViewMode{
		Normal,// 通常
		Library,// 図鑑
		Detail,// 詳細
	};
	public enum LabelParamEnum{
		CardNo,
		Level,
		Price,
	};

	private ViewMode _viewmode = ViewMode.Normal;

	public bool IsHenseiMode = false;

	UICardControll.SlayerMode _slayerMode = UICardControll.SlayerMode.NONE;
	public UICardControll.SlayerMode slayerMode
	{
		get{ return _slayerMode; }
		set{ _slayerMode = value;}
	}

	EquipJoin _equipJoin = null;

	private UISprite card_bg;
	private UISprite card_base;
	private UISprite Sprite_rare;
	private UILabel Label_rare;
	private UILabel label;
	private BRINENEX_DisplayAlternately brinenexDisplayAlternately = null;

	private int _rare = 0;
	static private string DummySpriteName = "DMY_000000";
	static private string EmptySpriteName = "EMP_000000";
	
	public static void SetSpriteOfDummy(GameObject target)
	{
		UICardControll.SetSprite(target, DummySpriteName);
	}
	
	public static void SetSpriteOfNull(GameObject target)
	{
		UICardControll.SetSprite(target, null);
	}
	
	public static void SetSpriteOfEmpty(GameObject target)
	{
		UICardControll.SetSprite(target, EmptySpriteName);
	}
	
	public string LabelText{
		get{ if(label){ return label.text; } return string.Empty; }
		set{ if(label){ label.text = value; }}
	}

	public int Rare 
	{
		set
		{
			_rare = value;
			// The value packs two digits. The tens digit gives the shown rarity number and the
			// background key; the ones digit gives the rarity frame key. For 53 the label reads 5,
			// the background uses key 5 and the frame uses key 3. Missing keys leave a sprite
			// unchanged.
			Label_rare.text = string.Format("{0}", _rare / 10);

			int baseSpriteIndex = _rare / 10;
			int rareIndex = _rare % 10;
			if(Sprite_rare != null && mstDefines.rares_base_sprite.ContainsKey(rareIndex))
			{
				Sprite_rare.spriteName = mstDefines.rares_base_sprite[rareIndex];
			}
			if(card_bg != null && mstDefines.equipment_bg_rare_sprite.ContainsKey(baseSpriteIndex))
			{
				card_bg.spriteName = mstDefines.equipment_bg_rare_sprite[baseSpriteIndex];
			}
		}
	}

	public bool New
	{
		get{ return IsActiveIconMark (IconResManager.OptionPrefab.New);}
		set{ SetIconMark (IconResManager.OptionPrefab.New , value);}
	}
	public bool Lock
	{
		get{ return IsActiveIconMark (IconResManager.OptionPrefab.Lock);}
		set{ SetIconMark (IconResManager.OptionPrefab.Lock , value);}
	}
	public bool Slayer
	{
		get{ return IsActiveIconMark (IconResManager.OptionPrefab.Slayer);}
		set{ SetIconMark (IconResManager.OptionPrefab.Slayer , value);}
	}
	public bool CantSelect
	{
		get{ return IsActiveIconMark (IconResManager.OptionPrefab.CantSelect);}
		set{ SetIconMark (IconResManager.OptionPrefab.CantSelect , value);}
	}
	public bool NeedChange
	{
		get{ return IsActiveIconMark (IconResManager.OptionPrefab.Change);}
		set{ SetIconMark (IconResManager.OptionPrefab.Change , value);}
	}
	
	public EquipJoin equipJoin
	{
		get{ return _equipJoin; }
		set{
			_equipJoin = value;
			// A join without master data is handled like an empty slot.
			if (_equipJoin != null && _equipJoin.mst != null) {
				SetAllVisible(true);
			
				LabelParam = _labelparam;

				// Only an item absent from the library while in Library mode gets the dummy icon.
				// In every other case the master icon is shown and matching buttons take it as
				// their normal sprite.
				if (_equipJoin.lib != null
				    || _viewmode != ViewMode.Library) {
					if (card_base) {
						UICardControll.SetSprite (card_base.gameObject, _equipJoin.mst.IconName);
						SetButtonSetting (card_base);
					}
				} else {
					SetSpriteOfDummy (card_base.gameObject);
				}
				UpdateMark ();
			}
			else{
				SetAllVisible(false);
				
				// An empty slot shows no sprite in formation mode and the empty sprite otherwise.
				if (IsHenseiMode)
				{
					SetSpriteOfNull(card_base.gameObject);
				}
				else
				{
					SetSpriteOfEmpty(card_base.gameObject);
				}
			}

			// Base and background are enabled whenever a join object exists, even one without
			// master data.
			if (card_base) {
				OnBaseBg (_equipJoin != null);
			}

			if (card_bg) {
				card_bg.enabled = (_equipJoin != null);
			}
		}
	}

	public void OnBaseBg(bool aFlag){
		if(card_base != null){
			card_base.enabled = aFlag;
		}
	}
	
	private LabelParamEnum _labelparam = LabelParamEnum.CardNo;

	public LabelParamEnum LabelParam{
		get{ return _labelparam; }
		set{ 
			_labelparam = value; 
			SetLabelText(_labelparam);
		}
	}

	public MstDefines mstDefines{
		get{return MstDefinesGetter.GetCommon();}
	}

	Dictionary<IconResManager.OptionPrefab, GameObject> options = new Dictionary<IconResManager.OptionPrefab, GameObject>();

	//Widget - Visible Set
	public void SetVisible(bool visible){
		Array.ForEach(_widgetArr, obj => obj.enabled = visible);
	}

	public void SetButtonEnable(bool flag){

	}

	bool _PossibleClick = false;
	public void SetPossibleClick(bool flag){
		_PossibleClick = flag;
	}

	GameObject buttonTarget = null;
	string clickMethod = null;
	string longpressMethod = null;
	public void SetButtonMethod(GameObject target, string clickmethod, string longpressmethod){
		buttonTarget = target;
		clickMethod = clickmethod;
		longpressMethod = longpressmethod;
	}

	public void SetViewMode(ViewMode mode){
		_viewmode = mode;
	}

	public void UpdateMark(){
		if (_equipJoin != null && _equipJoin.trn != null) {
			Lock = _equipJoin.trn.locked;

			// An item counts as new while its equipment id is absent from the saved list.
			if (!BackGroundFrame.data_other_settings.equip_list.Contains (_equipJoin.trn.equipId)) {
				New = true;
			} else {
				New = false;
			}
		}
	}

	public void UpdateNewMark(){
		if (_equipJoin != null && _equipJoin.trn != null) {
			if (!BackGroundFrame.data_other_settings.equip_list.Contains (_equipJoin.trn.equipId)) {
				// The id is appended and the settings are assigned back, so later UpdateMark calls
				// find the id and keep the mark off.
				Savedata_OtherSettings otherSettings = BackGroundFrame.data_other_settings;
				otherSettings.equip_list.Add (_equipJoin.trn.equipId);
				BackGroundFrame.data_other_settings = otherSettings;

				New = false;
			}
		}
	}

	public void UpdateNewMarkWithSameInventry(int id)
	{
		// Clears the mark only when this card holds the given id, without recording the id, so a
		// later UpdateMark turns the mark back on.
		if (_equipJoin != null && _equipJoin.trn != null) {

			if (_equipJoin.trn.equipId.Equals (id)) {
				New = false;
			}
		}
	}

	void SetAllVisible(bool flag)
	{
		// Detail mode always hides the main label and disables the alternating display. Other
		// modes hide the label and rarity sprite only when flag is false, and never re-show them
		// here.
		switch(_viewmode)
		{
		case ViewMode.Detail:
			if(Sprite_rare != null){ NGUITools.SetActive(Sprite_rare.gameObject, flag); }
			if(label != null){ NGUITools.SetActive(label.gameObject, false); }
			if(brinenexDisplayAlternately != null ){brinenexDisplayAlternately.enabled = false;}
			break;
		default:
			if(!flag){
				if(Sprite_rare != null){ NGUITools.SetActive(Sprite_rare.gameObject, flag); }
				if(label != null){ NGUITools.SetActive(label.gameObject, flag); }
			}
			if(brinenexDisplayAlternately != null ){ brinenexDisplayAlternately.enabled = flag;}
			break;
		}

		// Hiding also turns off every mark icon created so far.
		if(!flag){
			foreach(var option in options){
				NGUITools.SetActive(option.Value, flag);
			}
		}
	}

	private void SetCardVisible(Vector4 vec4){

		float X = vec4.x;	//left
		float Y = vec4.y;	//top
		float Z = vec4.z;	//right
		float W = vec4.w;	//bottom

		Vector3 pos = this.transform.localPosition;

		if(Z < Mathf.Abs(X - pos.x) || W < Mathf.Abs(Y - pos.y)){
			Array.ForEach(_widgetArr, obj => obj.enabled = false);
		}else{
			Array.ForEach(_widgetArr, obj => obj.enabled = true);
		}
	}
	
	private void SetLabelText(LabelParamEnum param){
		// For an item missing from the library in Library mode, the label shows "?" only without
		// master data; with master data it keeps its old text.
		if (_equipJoin != null && _equipJoin.lib == null && _viewmode == ViewMode.Library) {
			if(_equipJoin.mst != null)
			{
			}
			else
			{
				LabelText = "?";
			}
			return;
		}

		if (_equipJoin != null && _equipJoin.trn != null) {
			// Only the Level choice writes text. Owned items show their own level, as "Lv7" for
			// level 7, and master-only items show "Lv1".
			switch (param) {
			case LabelParamEnum.Level:
				LabelText = string.Format ("Lv{0}", _equipJoin.trn.level);
				break;
			}
		}
		else if (_equipJoin != null && _equipJoin.mst != null)
		{
			switch (param) {
			case LabelParamEnum.Level:
				LabelText = string.Format ("Lv1");
				break;
			}
		}
		
		if (_equipJoin == null || (_equipJoin.mst == null && _equipJoin.trn == null))
		{
			LabelText = "?";
		}
	}
	
	#region Unity Message
	/// <summary>
	/// These lookups work because InitializeObject has already run in Awake. The Label widget must
	/// exist, since its text is set without a check.
	/// </summary>
	protected override void awakeControll (){
		card_base = this.getWidget<UISprite>("card_base");
		card_bg = this.getWidget<UISprite>("card_bg");
		Sprite_rare = this.getWidget<UISprite>("rare");
		Label_rare = this.getWidget<UILabel> ("Label_rare");
		label = this.getWidget<UILabel>("Label");
		label.text = "?";

		_PossibleClick = true;

		AddEventTrigger(this.gameObject, this, "OnCardClick", "onClick");
		AddEventTrigger(this.gameObject, this, "OnCardLongPress", "onLongPress");
		brinenexDisplayAlternately = this.GetComponentInChildren<BRINENEX_DisplayAlternately>();
	}

	private GameObject SetIconMark(IconResManager.OptionPrefab mark, bool flag){
		
		// An existing mark object is only shown or hidden and then returned.
		if (options.ContainsKey(mark)) {
			NGUITools.SetActive (options [mark], flag);
			return options[mark];
		}
		
		// A missing mark is instantiated only when it is being turned on, and it keeps its
		// prefab's local transform under the card. Turning off a missing mark creates nothing and
		// returns null.
		if (flag) {
			var prefab = SystemBase <IconResManager>.Instance.GetCardOption (mark);
			options [mark] = GameObject.Instantiate (prefab) as GameObject;
			
			SetParent (options [mark], this.gameObject);
			NGUITools.SetActive (options [mark], flag);

			return options[mark];
		}

		return null;
	}

	private bool IsActiveIconMark(IconResManager.OptionPrefab mark){
		// A mark that was never created reads as inactive.
		return options.ContainsKey(mark)?NGUITools.GetActive(options[mark]):false;
	}

	private bool _LongPressProcess = false;
	void OnCardClick()
	{
		// Longpressが押された時にClickも動いてしまうのでそれ対策
		if(_LongPressProcess == true){
			_LongPressProcess = false;
			return;
		}

		// _PossibleClick gates only clicks; long presses are forwarded regardless. The card itself
		// is passed as the message argument.
		if (_PossibleClick && buttonTarget && !string.IsNullOrEmpty (clickMethod)) {
			buttonTarget.SendMessage (clickMethod, this);
		}
	}

	void OnCardLongPress()
	{
		if(buttonTarget && !string.IsNullOrEmpty(longpressMethod)){
			// The flag is set before sending, so the click that arrives on release returns early
			// once and resets it.
			_LongPressProcess = true;
			buttonTarget.SendMessage(longpressMethod, this);
		}
	}
	#endregion

	
	#region ChronoWar
	public void CallAwakeControll(){
		awakeControll();
	}
	#endregion

	PrizeData prize = null;
	public void setPrize(PrizeData p)
	{
		prize = p;
	}
	
	public PrizeData GetPrizeData()
	{
		return prize;
	}


}
