/*
 * Runs the lab screen that levels up a unit, driven by a state machine in _Step that Update
 * advances each frame. It first waits until the Attach message handler has filled every required
 * prefab field, then builds the UI and switches between the level-up view, a unit catalog and a
 * skin catalog. The plus and minus buttons can be held down; coroutines then step a target Level
 * within limits set by LevelMax, the unit's current level and the owner's rarePoint, and
 * UpdateTelmerioUI shows the cost and stat gains for that target. Confirming runs
 * LevelUpCoroutine, which sends the level difference through LoadJsons_TuneUpInventoryLevel, plays
 * an effect, waits for the profile reload and re-enters Initailize. During the home tutorial,
 * player-guide popups are sequenced through mCCPCode, mCCPAction and mCCPFlag.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//
// ラボ　強化
//

public class LabTelmerioStreng : LabTelmerioDetail
{
	/// <summary>
	/// Attach parses a telegram's Parameter into this enum to choose which prefab field receives
	/// the attached object.
	/// </summary>
	public enum AttachKind
	{
		TelmerioLevelUpEffect=0,
		TelmerioList,
		TelmerioCatalog,
		ListView,
		TelmerioSort,
	};

	/// <summary>
	/// NGUI colour-markup formats for stat gains; DrawParameter uses the first for nonzero gains
	/// and the second for zero.
	/// </summary>
	const string ParameterUpFormat = "[00ff00]+{0}[-]";
	const string ParameterNotUpFormat = "[797979]+{0}[-]";

	/// <summary>
	/// Current state read by Update each frame; written by the button handlers, the catalog
	/// callbacks, the guide actions and LevelUpCoroutine.
	/// </summary>
	[SerializeField]
	LabTelmerioStreng.ProcessStep _Step = ProcessStep.None;


	[SerializeField]
	UILabel _NeedResource = null;
	[SerializeField]
	GameObject _TelmerioLevelupEffect = null;
	[SerializeField]
	LabTelmerioCatalog _TelmerioCatalog = null;
	[SerializeField]
	LabTelmerioSkinCatalog _TelmerioSkinCatalog = null;
	[SerializeField]
	GameObject _TelmerioList = null;
	[SerializeField]
	GameObject _TelmerioListView = null;
	[SerializeField]
	
	GameObject _TelmerioSkinListView = null;
	[SerializeField]
	UIButton _LevelUpButton = null;
	[SerializeField]
	UIButton _LevelDownButton = null;
	[SerializeField]
	GameObject _TelmerioSort = null;

	// CCP: チュトリアル
	private bool mCCPFlag = false;			// チュトリアル起動済み
	private string mCCPCode = null;			// コード
	/// <summary>
	/// Handed to APEvent_PlayerGuide.OnPlayerGuide together with mCCPCode. Each site that assigns
	/// it sets the step that follows the guide: Initailize after a level-up, ViewUI after
	/// initialization.
	/// </summary>
	private System.Action mCCPAction = null;

	/// <summary>
	/// Found in Initialize; until that runs, UpdateTelmerioUI stops after the cost label. The *Up
	/// labels show the gain from the current level to Level.
	/// </summary>
	private UILabel _NowLevelText;
	private UILabel _NextLevelText;
	private UILabel _LevelUp;
	private UILabel _HitPointUp;
	private UILabel _EnergyUp;
	private UILabel _AttackUp;
	private UILabel _DefenseUp;
	private UILabel _SpeedUp;
	private UILabel _SearchUp;


	public bool IsReadyPrefab
	{
		get
		{
			// _TelmerioSort is not part of this check.
			return _TelmerioLevelupEffect &&
					_TelmerioCatalog &&
					_TelmerioSkinCatalog &&
					_TelmerioList &&
					_TelmerioListView &&
					_TelmerioSkinListView;
		}
	}

	/// <summary>
	/// Smaller of the player-level cap and the unit master's level_max. When _MstPlayerLv is unset,
	/// it is looked up from the owner's level and cached, so later calls take the first branch. If
	/// that lookup fails, int.MaxValue lets the unit cap win; with no JoinData the result is 0.
	/// Example: cap 40 and level_max 50 give 40.
	/// </summary>
	public int LevelMax
	{
		get
		{
			if(_MstPlayerLv != null && 
				JoinData != null)
			{
				return Mathf.Min(_MstPlayerLv.maxLevelCap, JoinData.mst != null ? JoinData.mst.level_max : 0);
			}
			else
			{
				_MstPlayerLv = MstPlayerLevelGetter.GetPlayerLevel(ParameterUserProfile.OwnerProfile.level);

				return Mathf.Min(_MstPlayerLv != null ? _MstPlayerLv.maxLevelCap : int.MaxValue , 
								JoinData != null ? JoinData.mst.level_max : 0);
			}
		}
	}

	/// <summary>
	/// Builds the cost text for raising zoid to level lvup. It returns "-----" when the unit
	/// already sits at lvMax, and otherwise adds a colour tag in front when the owner cannot pay.
	/// </summary>
	string GetStringOfNeedResourcePointForLevelUp(MonsterJoin zoid, int lvup, int lvMax)
	{
		if(zoid == null || zoid.trn.level == lvMax)
		{ // レベルアップ無しの場合は "-----" を表記
		  return "-----";
		}

		int needResource = UtilityGame.CalcNeedResourceForTelmerioLevelUp(zoid, lvup);

		// Example: a cost of 120 with rarePoint 100 gives "[ff0000]120", and with rarePoint 150
		// gives "120".
		string result = (needResource <= ParameterUserProfile.OwnerProfile.rarePoint) ? string.Empty : "[ff0000]";
		result += needResource.ToString();
		
		return result;
	}

	IEnumerator LevelUpCoroutine()
	{
		// The screen mask stays on until one of the two setActive(false) calls below.
		ScreenMaskController.setActive(true, "LevelUpCoroutine");
		int result = 0;

		// Waits for any earlier request component to finish before ReAddingComponent replaces it
		// with a fresh one.
		var json =gameObject.GetComponent<LoadJsons_TuneUpInventoryLevel>();
		if (json != null)
		{
			while (!json.isLoaded ())
				yield return 0;
		}
		//レベルアップの結果
		LoadJsons_TuneUpInventoryLevel loadJson = gameObject.ReAddingComponent<LoadJsons_TuneUpInventoryLevel>();
		LoadBase.isLoading (true, loadJson);
		loadJson.UserInventoryId = JoinData.trn.userInventoryId;
		// Sends the number of levels to add, not the target. Example: trn.level 10 and Level 13
		// send 3.
		loadJson.AddLevel = (Level - JoinData.trn.level);
		while (!loadJson.isLoaded ())
			yield return 0;
		LoadBase.isLoading (false, loadJson);
		if(result != 0)
		{//通信のエラー対策は暫定(負荷軽減のため毎回通信行く仕様なので)
			ScreenMaskController.setActive(false, "LevelUpCoroutine");
			yield break;
		}

		// UIを一時的に削除
		GameObject detail = GameObjectExtension.FindGameObject(gameObject, "detail_window");
		GameObject levelRoot = GameObjectExtension.FindGameObject(gameObject, "level_up");
		detail.SetActive(false);
		levelRoot.SetActive(false);
		yield return true;

		// レベルアップ演出にとびかえる
		var TelmerioLevelUpEffectTmp = Instantiate(_TelmerioLevelupEffect) as GameObject;
		TelmerioLevelUpEffectTmp.transform.parent = _TelmerioLevelupEffect.transform.parent;
		TelmerioLevelUpEffectTmp.transform.localPosition = _TelmerioLevelupEffect.transform.localPosition;
		TelmerioLevelUpEffectTmp.transform.localScale = _TelmerioLevelupEffect.transform.localScale;
		TelmerioLevelUpEffectTmp.SetActive(true);

		var anim = TelmerioLevelUpEffectTmp.GetComponent<Animator>();
		SystemBase<AudioManager2>.Instance.ReqSE ("FANFARE_S", "SE_Default");
		// Rebind resets the animator, and VIEW is cleared, so each run starts fresh from the IN
		// trigger.
		anim.Rebind();
		anim.ResetTrigger("VIEW");
		anim.SetTrigger("IN");

		// Waits while the state is levelup@disable and InputByTouch.GetMouseButton(0) is nonzero;
		// the loop ends when either condition fails.
		while (anim.GetCurrentAnimatorStateInfo (0).IsName ("levelup@disable")
		     && InputByTouch.GetMouseButton (0) != 0) {
			yield return true;
		}

		// After OUT, the wait ends once the state reaches levelup@disable or the input call
		// returns 0; the clone is then destroyed.
		anim.SetTrigger("OUT");

		while(!anim.GetCurrentAnimatorStateInfo(0).IsName("levelup@disable")
		      && InputByTouch.GetMouseButton(0) != 0)
		{
			yield return true;
		}

		TelmerioLevelUpEffectTmp.SetActive(false);
		Destroy(TelmerioLevelUpEffectTmp);

		// シーンの情報を再読み込みする
		while(OwnerProfileManager.getInstance() == null || !OwnerProfileManager.getInstance().isFinishReload())
			yield return true;

		// The UI returns only after OwnerProfileManager reports that its reload has finished, so
		// Reload and the next Initailize see the updated level.
		detail.SetActive(true);
		levelRoot.SetActive(true);
		Reload();

		// CCP: チュトリアル
		if (APEvent_PlayerGuide.IsHomeTutorial() && ! mCCPFlag) {
			if (Account.IsLabTelmerioLevelup) {
				Account.AddTutorialStep (Account.TutorialStep.LabTelmerioLevelup);	// ステップ登録

			}

			// Roomで既に表示済みかどうかをチェック
			mCCPCode = ".PGuide_Home_tutorial_03";
			if (! APEvent_PlayerGuide.isClear (mCCPCode)) {
				LevelUpBottonLock = true; // Level連打禁止

				// 表示
				mCCPFlag = true;
				mCCPAction = () => {
					_Step = LabTelmerioStreng.ProcessStep.Initailize;
					LobbyFooterController.Instance.ExecuteLock("footer_button_back");
					mCCPFlag = false;
				};

				// Footerコントローラーのボタンをロック
				LobbyFooterController.Instance.ExecuteLock();

				var func = Coroutine_ChckPlayerGuide_WaitGuide();
				if(PlayerGuide.CorutineRoot){
					PlayerGuide.CorutineRoot.StartCoroutine(func);
				}
			}
		}
		else
		{
			_Step = ProcessStep.Initailize;
		}

		// _ExecutingLevelup is cleared last, so the hold buttons stay blocked for the whole
		// sequence, including the tutorial setup.
		ScreenMaskController.setActive(false, "LevelUpCoroutine");
		// 他ページ遷移への対応の為に、ボタンブロックフラグを入れておく
		_ExecutingLevelup = false;
	}

	/// <summary>
	/// プレイヤーガイド表示開始
	/// </summary>
	IEnumerator Coroutine_ChckPlayerGuide_WaitGuide() {

		// 開始が生成される再度でボタンをロック
		// 生成しないと起動日播できない関係上
		// 生成終了のタイミングでロックを掛けて終了を待つ
		while(APEvent_PlayerGuide.IsPlayerGuideExec()) {
			yield return true;
		}

		// 表示
		APEvent_PlayerGuide.OnPlayerGuide(mCCPCode, true, mCCPAction, false);
		mCCPFlag = false;
	}

	/// <summary>
	/// Called from the Initailize step, which runs on first display, after each level-up and after
	/// each re-enable, so the lookups, triggers and callbacks below are set up each time.
	/// </summary>
	void InitializeUI()
	{
		GameObject zoidCatalog = GameObjectExtension.FindGameObject(_TelmerioList, "btn_zoid_catalog");
		GameObject zoidColor = GameObjectExtension.FindGameObject(_TelmerioList, "btn_zoid_color");
		GameObject zoidWindow = GameObjectExtension.FindGameObject(_TelmerioList, "zoid_window");

		// Both catalogs are parented under zoid_window; Update later shows one or the other
		// through the ShowTelmerioCatalog and ShowSkinCatalog steps.
		_TelmerioCatalog.SetParent(zoidWindow, false);
		_TelmerioSkinCatalog.SetParent(zoidWindow, false);

		_TelmerioCatalog.SetupSortWindow(_TelmerioSort);

		_TelmerioCatalog.SetUp(_TelmerioListView, false);
		_TelmerioSkinCatalog.SetUp(_TelmerioSkinListView);

		//レベルアップボタン
		_LevelUpButton = GameObjectExtension.FindComponent<UIButton>(gameObject, "level_up/up_base/btn_plus");
		_LevelDownButton = GameObjectExtension.FindComponent<UIButton>(gameObject, "level_up/up_base/btn_minus");
		
		LPDNGUI.SetEventTrigger(zoidCatalog, this , "OnClickTelmerioCatalog" , "onClick");
		LPDNGUI.SetEventTrigger(zoidColor, this , "OnClickSkinCatalog" , "onClick");
	
		// Each button gets a press/release pair; the press handlers start the hold-to-repeat
		// coroutines and the release handlers stop them.
		if (_LevelUpButton != null && _LevelDownButton != null)
		{
			LPDNGUI.SetEventTrigger(_LevelUpButton.gameObject, this, "OnPressLevelPlus", "onPress");
			LPDNGUI.SetEventTrigger(_LevelUpButton.gameObject, this, "OnReleaseLevelPlus", "onRelease");
			LPDNGUI.SetEventTrigger(_LevelDownButton.gameObject, this, "OnPressLevelMinus", "onPress");
			LPDNGUI.SetEventTrigger(_LevelDownButton.gameObject, this, "OnReleaseLevelMinus", "onRelease");
		}

		//レベルアップ用表示を更新
		UpdateLevelUpButton();

		// The tutorial hides both catalog buttons; further below, the whole list is also hidden.
		if (APEvent_PlayerGuide.IsHomeTutorial ()) {
			zoidCatalog.SetActive(false);
			zoidColor.SetActive(false);
		}

		// Sets StrengChangeTelmerio, which Update handles every frame. ChangeTelmerio returns early
		// until ShowChar and its JoinData exist, so the step repeats until the new unit is loaded.
		_TelmerioCatalog.OnTelmerioClick = (UICardControllTelmerio telmerio) =>
		{
			LobbyCharacterManager.Instance.ShowCharacter(telmerio.monsterJoin.trn.userInventoryId , (chara) => {
            	_TelmerioSkinCatalog.ChangeTelmerio( chara.MstData );
				_TelmerioCatalog.ChangeTelmerioIconSelected(telmerio.gameObject);
			});
			_Step = LabTelmerioStreng.ProcessStep.StrengChangeTelmerio;
		};
		
		// Skin clicks are ignored while LobbyCharacterManager is still loading a character.
		_TelmerioSkinCatalog.OnTelmerioClick = (UICardControllTelmerioSkin telmerio) =>
		{
			if(!LobbyCharacterManager.Instance.IsLoading)
			{
		        LobbyCharacterManager.Instance.ChangeSkin( telmerio.SkinId );
				_TelmerioSkinCatalog.ChangeTelmerioSkinIconSelected(telmerio.gameObject);
			}
		};

		if (APEvent_PlayerGuide.IsHomeTutorial())
		{
			_TelmerioList.SetActive(false);
		}
	}

	/// <summary>
	/// Only changes the step; Update opens the catalog on the next frame and points the back button
	/// to ShowStrengUI.
	/// </summary>
	void OnClickTelmerioCatalog()
	{
		_Step = LabTelmerioStreng.ProcessStep.ShowTelmerioCatalog;
	}

	void OnClickSkinCatalog()
	{
		_Step = LabTelmerioStreng.ProcessStep.ShowSkinCatalog;
	}

	/// <summary>
	/// Adopts the shown character's data as JoinData and preselects one level above the current
	/// one, if the unit allows it. Example: level 12 with max 20 gives Level 13; level 20 gives 20.
	/// ViewUI is set only when both lookups succeed.
	/// </summary>
	void ChangeTelmerio()
	{
		//LobbyCharacterManager.Instance.ShowChar を使うと変えたキャラのデータになります（ユーザインベントリーのデータ）
		if(LobbyCharacterManager.Instance.ShowChar == null) return;
		if(LobbyCharacterManager.Instance.ShowChar.JoinData == null) return;
		
		JoinData = LobbyCharacterManager.Instance.ShowChar.JoinData;

		//最大レベル未満なら次のレベルを選択する
		if (JoinData.trn.LevelMax <= JoinData.trn.level )
			Level = JoinData.trn.level;
		else
			Level = JoinData.trn.level + 1;

		_Step = LabTelmerioStreng.ProcessStep.ViewUI;
	}

	/// <summary>
	/// Example: value 0 renders "+0" through ParameterNotUpFormat, and value 3 renders "+3" through
	/// ParameterUpFormat.
	/// </summary>
	void DrawParameter(UILabel label ,float value)
	{
		if(value == 0f)
			label.text = StringExtension.Replacement(ParameterNotUpFormat, value);
		else
			label.text = StringExtension.Replacement(ParameterUpFormat, value);
	}

	void DrawParameterReset()
	{
		_LevelUp.text = string.Empty;
		_HitPointUp.text = string.Empty;
		_EnergyUp.text = string.Empty;
		_AttackUp.text = string.Empty;
		_DefenseUp.text = string.Empty;
		_SpeedUp.text = string.Empty;
		_SearchUp.text = string.Empty;
	}

	/// <summary>
	/// Each press handler returns early while the other direction's coroutine is running or a
	/// level-up is executing, so only one direction steps at a time.
	/// </summary>
	Coroutine PressLevelUpMinusCoroutine;
	void OnPressLevelPlus()
	{
		if (PressLevelUpMinusCoroutine != null || _ExecutingLevelup)
			return;

		// Stops any previous plus coroutine before starting a new one, so a repeated press never
		// leaves two coroutines stepping.
		OnReleaseLevelPlus();
		PressLevelUpPlusCoroutine = StartCoroutine(CoLevelUpPlus());
	}

	void OnReleaseLevelPlus()
	{
		if (PressLevelUpPlusCoroutine != null)
			StopCoroutine(PressLevelUpPlusCoroutine);
		PressLevelUpPlusCoroutine = null;
		UpdateLevelUpButton();
	}
	
	Coroutine PressLevelUpPlusCoroutine;
	void OnPressLevelMinus()
	{
		if (PressLevelUpPlusCoroutine != null || _ExecutingLevelup)
			return;

		OnReleaseLevelMinus();
		PressLevelUpMinusCoroutine = StartCoroutine(CoLevelUpMinus());
	}

	void OnReleaseLevelMinus()
	{
		if (PressLevelUpMinusCoroutine != null)
			StopCoroutine(PressLevelUpMinusCoroutine);
		PressLevelUpMinusCoroutine = null;
		UpdateLevelUpButton();
	}

	/// <summary>
	/// Every 0.2 s while the plus button stays pressed, raises Level by 1 if the cost for the
	/// current Level is payable and Level is below the cap read at start. Example: from 11 with cap
	/// 13, it steps to 12, then 13, and stops.
	/// </summary>
	IEnumerator CoLevelUpPlus()
	{
		int levelCap = LevelMax;
		int needResource;

		var wait = new WaitForSeconds(0.2f);
		for (; Level < levelCap;)
		{
			if (_LevelUpButton.state != UIButtonColor.State.Pressed)
			{
				OnReleaseLevelPlus();
				break;
			}
			needResource = UtilityGame.CalcNeedResourceForTelmerioLevelUp(JoinData, Level);
			if (needResource > ParameterUserProfile.OwnerProfile.rarePoint)
				break;

			Level += 1;
			UpdateLevelUpButton();
			yield return wait;
		}
		OnReleaseLevelPlus();
		yield break;
	}

	/// <summary>
	/// Every 0.2 s while the minus button stays pressed, lowers Level until it is one above
	/// trn.level. Example: trn.level 10 and Level 14 step to 13, 12 and 11.
	/// </summary>
	IEnumerator CoLevelUpMinus()
	{
		var wait = new WaitForSeconds(0.2f);
		for (; Level - 1 > JoinData.trn.level; )
		{
			if (_LevelDownButton.state != UIButtonColor.State.Pressed)
			{
				OnReleaseLevelMinus();
				break;
			}
			Level -= 1;
			UpdateLevelUpButton();
			yield return wait;
		}
		OnReleaseLevelMinus();
		yield break;
	}

	/// <summary>
	/// レベルアップボタンに関する表示物を更新する
	/// </summary>
	void UpdateLevelUpButton()
	{
		// Does nothing before ChangeTelmerio or Initailize has set JoinData.
		if (JoinData == null)
			return;

		if (_LevelDownButton != null && _LevelUpButton != null)
		{
			// Plus is disabled at LevelMax or when the cost is above rarePoint. Minus is disabled
			// once Level is at most one above the current level, matching the loop bounds in the
			// two coroutines.
			var needResource = UtilityGame.CalcNeedResourceForTelmerioLevelUp(JoinData, Level);
			if (Level >= LevelMax || needResource > ParameterUserProfile.OwnerProfile.rarePoint)
				_LevelUpButton.isEnabled = false;
			else
				_LevelUpButton.isEnabled = true;

			if (Level - 1 <= JoinData.trn.level)
				_LevelDownButton.isEnabled = false;
			else
				_LevelDownButton.isEnabled = true;
		}
	}

	#region TelmerioDetailAbstract


	/// <summary>
	/// データから各UIを再表示する
	/// </summary>
	/// <param name="telmerio"></param>
	protected override void UpdateTelmerioUI(MonsterJoin telmerio)
	{
		// The telmerio argument is passed only to the base; the labels here are always drawn from
		// JoinData and Level.
		base.UpdateTelmerioUI(telmerio);

		if (JoinData == null)
			return;
		
		_NeedResource.text = GetStringOfNeedResourcePointForLevelUp(JoinData, Level, LevelMax);

		if (_NowLevelText == null)
			return;

		_NowLevelText.text = JoinData.trn.level.ToString();

		// There are three cases: the unit is at its own max, the target equals the current level,
		// or the target is higher. In the last case each gain is the stat computed at Level minus
		// the current stat; for example, HP 500 at Level against 450 now shows "+50".
		if (JoinData.trn.level == JoinData.trn.LevelMax)
		{ // レベルアップ無し
			_NextLevelText.text = "-----";
			DrawParameterReset();
		}
		else if (JoinData.trn.level == Level)
		{
			// パラメータの表記を無くす
			DrawParameterReset();
		}
		else
		{
			_NextLevelText.text = Level.ToString();
			DrawParameter(_LevelUp, (Level - JoinData.trn.level));
			DrawParameter(_HitPointUp, StatusCalculation.CalcTrnStatus(StatusCalculation.StatusKind.HP,JoinData.mst,JoinData.trn,Level) - JoinData.trn.HitPoint);
			DrawParameter(_EnergyUp, StatusCalculation.CalcTrnStatus(StatusCalculation.StatusKind.EN,JoinData.mst,JoinData.trn,Level) - JoinData.trn.Energy);
			DrawParameter(_AttackUp, StatusCalculation.CalcTrnStatus(StatusCalculation.StatusKind.Attack,JoinData.mst,JoinData.trn,Level) - JoinData.trn.Attack);
			DrawParameter(_DefenseUp, StatusCalculation.CalcTrnStatus(StatusCalculation.StatusKind.Defense,JoinData.mst,JoinData.trn,Level) - JoinData.trn.Defence);
			DrawParameter(_SpeedUp, StatusCalculation.CalcTrnStatusF(StatusCalculation.StatusKind.Speed,JoinData.mst,JoinData.trn,Level) - JoinData.trn.MoveSpeed);
			DrawParameter(_SearchUp, StatusCalculation.CalcTrnStatusF(StatusCalculation.StatusKind.Search,JoinData.mst,JoinData.trn,Level) - JoinData.trn.SearchRange);
		}
	}

	/// <summary>
	/// Refused while a guide popup is pending. Setting _ExecutingLevelup blocks the hold buttons
	/// until LevelUpCoroutine finishes.
	/// </summary>
	protected override void OnClickLevelupButton()
	{
		if (mCCPFlag)
		{
			return;
		}
		_ExecutingLevelup = true;
        StartCoroutine(LevelUpCoroutine());
	}

	/// <summary>
	/// The current and target level labels are looked up under obj's parent, and the stat-gain
	/// labels under obj itself.
	/// </summary>
	protected override void Initialize(GameObject obj)
	{
		// UI要素取得
		base.Initialize(obj);
		_NowLevelText = GameObjectExtension.FindComponent<UILabel>(obj.GetParent(), "level_up/Lv.num");
		_NextLevelText = GameObjectExtension.FindComponent<UILabel>(obj.GetParent(), "level_up/up_base/Lv.num");
		_LevelUp = GameObjectExtension.FindComponent<UILabel>(obj, "Lv./num_up");
		_HitPointUp = GameObjectExtension.FindComponent<UILabel>(obj, "HP/num_up");
		_EnergyUp = GameObjectExtension.FindComponent<UILabel>(obj, "EN/num_up");
		_AttackUp = GameObjectExtension.FindComponent<UILabel>(obj, "attack/num_up");
		_DefenseUp = GameObjectExtension.FindComponent<UILabel>(obj, "defense/num_up");
		_SpeedUp = GameObjectExtension.FindComponent<UILabel>(obj, "moving_speed/num_up");
		_SearchUp = GameObjectExtension.FindComponent<UILabel>(obj, "search/num_up");
	}
	#endregion

	
	#region Message





	/// <summary>
    /// パーツがロードできた際によばれる
    /// </summary>
    /// <param name="arg"></param>
    private void Attach(VALVORIASendMessageTelegram arg)
    {
        // Receives prefab parts as they load. The catalog template is created twice, once for
        // units and once for skins, then removed; the list view is created twice under the root.
        // IsReadyPrefab becomes true once the required kinds have arrived, and Update then moves
        // on from WaitPrefabLoad.
        AttachKind kind = MyRefretion.parseEnum<AttachKind>(arg.Parameter);
        switch (kind)
        {
		case AttachKind.TelmerioLevelUpEffect:
			_TelmerioLevelupEffect = arg.gameObject;
			_TelmerioLevelupEffect.SetActive(false);
			break;
				
		case AttachKind.TelmerioList:
			_TelmerioList = arg.gameObject;
			break;

		case AttachKind.TelmerioCatalog:
			GameObject catalog = FactoryPrefab.Create(arg.gameObject);
			GameObject skin = FactoryPrefab.Create(arg.gameObject);
			catalog.name = "TelmerioCatalog";
			skin.name = "TelmerioSkinCatalog";
			_TelmerioCatalog = catalog.GetComponentSafe<LabTelmerioCatalog>();
			_TelmerioSkinCatalog = skin.GetComponentSafe<LabTelmerioSkinCatalog>();

			_TelmerioSkinCatalog.SetActive(false);
			_TelmerioCatalog.SetActive(false);

			arg.gameObject.RemoveSelfImmediate();
            break;

		case AttachKind.ListView:
			_TelmerioListView = FactoryPrefab.Create(arg.gameObject, gameObject.GetRoot());
			_TelmerioSkinListView = FactoryPrefab.Create(arg.gameObject, gameObject.GetRoot());
			_TelmerioListView.SetActive(false);
			_TelmerioSkinListView.SetActive(false);
            return;

		case AttachKind.TelmerioSort:
			_TelmerioSort = arg.gameObject;
			break;
		}

	}
	
	#endregion Message


	#region Unityメソッド

	/// <summary>
	/// Each enable restarts the state machine at WaitPrefabLoad, so Initailize runs again once the
	/// prefabs are ready. The UI is redrawn first if data is already present.
	/// </summary>
	protected virtual void OnEnable()
	{
		_Step = ProcessStep.WaitPrefabLoad;

		if(JoinData != null)
			UpdateTelmerioUI(null);
		
		if(_TelmerioList != null)
			_TelmerioList.SetActive(true);
	}

	protected virtual void OnDisable()
	{
		if(_TelmerioList != null)
			_TelmerioList.SetActive(false);
	}

	/// <summary>
	/// The cost label is taken from level_up/point_base/num; it is written by UpdateTelmerioUI.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		// UI要素取得
		GameObject levelPtotest = GameObjectExtension.FindGameObject(gameObject, "level_up");
		_NeedResource = GameObjectExtension.FindComponent<UILabel>(levelPtotest, "point_base/num");
	}

	/// <summary>
	/// One state is handled per frame. The show and hide steps do their work once and fall back to
	/// ViewUI, which idles until a handler writes _Step again.
	/// </summary>
	protected void Update()
	{
		switch (_Step)
		{
		case ProcessStep.WaitPrefabLoad:
			if(IsReadyPrefab)
				_Step = ProcessStep.Initailize;

			break;

		case ProcessStep.Initailize:
			// Reads ShowChar directly, with no null check before ChangeTelmerio.
			JoinData = LobbyCharacterManager.Instance.ShowChar.JoinData;
			ChangeTelmerio();
			LoadBase.isLoading(false, "LabMenuLoading");
			InitializeUI();
			// The back action restores the footer and profile parameters and returns to the lab
			// state.
			APEvent_Lobby_ChildBase.SetBackButtonAction(() =>
            {
                // フッターの復帰通知を送る
                if (LobbyFooterController.IsFooterBackAndHomeOnly())
                {
                    LobbyFooterController.Instance.ChangeParametor("IN");
                }
                ParameterUserProfile.instance.ChangeParametor("IN");
                APEvent_Lobby_ChildBase.changeState(typeof(LLState_Lobby_Lab), true);
            }, false);

			// CCP: チュトリアル
			// こっち作って無いと、カテゴリ昇進やスキン変更が機能停止する為、
			// チュートリアル起動の為だけに通しておく
			if (APEvent_PlayerGuide.IsHomeTutorial () && ! mCCPFlag) {
				// Roomで既に表示済みかどうかをチェック
				mCCPCode = ".PGuide_Home_tutorial_02";
				// In the home tutorial, guide 02 is shown if it is not yet cleared, with an action
				// that sets ViewUI, and the footer is locked until the guide runs.
				if (! APEvent_PlayerGuide.isClear (mCCPCode)) {
					// 表示
					mCCPFlag = true;
					mCCPAction = () => {
						_Step = LabTelmerioStreng.ProcessStep.ViewUI;
					};
					// Footerコントローラーのボタンをロック
					LobbyFooterController.Instance.ExecuteLock();
					
					var func = Coroutine_ChckPlayerGuide_WaitGuide();
					if(PlayerGuide.CorutineRoot){
						PlayerGuide.CorutineRoot.StartCoroutine(func);
					}
				}
			}
			else
			{
				_Step = ProcessStep.ViewUI;
			}

			_Step = ProcessStep.ViewUI;
			break;

		case ProcessStep.ViewUI:
			break;

		case ProcessStep.ShowTelmerioCatalog:
			_TelmerioSkinCatalog.SetActive(false);
			_TelmerioCatalog.SetActive(true);
			
			// While a catalog is open, back returns to ShowStrengUI unless a unit change is still
			// pending in StrengChangeTelmerio.
			APEvent_Lobby_ChildBase.SetBackButtonAction(() =>
            {
				if(_Step == LabTelmerioStreng.ProcessStep.StrengChangeTelmerio){
					return;
				}
                _Step = LabTelmerioStreng.ProcessStep.ShowStrengUI;
            }, false);
			_Step = ProcessStep.ViewUI;
			break;

		case ProcessStep.ShowSkinCatalog:
			_TelmerioCatalog.SetActive(false);
			_TelmerioSkinCatalog.SetActive(true);
			APEvent_Lobby_ChildBase.SetBackButtonAction(() =>
            {
				if(_Step == LabTelmerioStreng.ProcessStep.StrengChangeTelmerio){
					return;
				}
                _Step = LabTelmerioStreng.ProcessStep.ShowStrengUI;
            }, false);
			
			_Step = ProcessStep.ViewUI;
			break;

		// Closes both catalogs and restores the back action that leaves for the lab.
		case ProcessStep.ShowStrengUI:
			_TelmerioCatalog.SetActive(false);
			_TelmerioSkinCatalog.SetActive(false);
			APEvent_Lobby_ChildBase.SetBackButtonAction(() =>
            {
                // フッターの復帰通知を送る
                if (LobbyFooterController.IsFooterBackAndHomeOnly())
                {
                    LobbyFooterController.Instance.ChangeParametor("IN");
                }
                ParameterUserProfile.instance.ChangeParametor("IN");
                APEvent_Lobby_ChildBase.changeState(typeof(LLState_Lobby_Lab), true);
            }, false);
			_Step = ProcessStep.ViewUI;
			break;

		// Repeats every frame until ChangeTelmerio succeeds and sets ViewUI.
		case ProcessStep.StrengChangeTelmerio:
			ChangeTelmerio();
			UpdateLevelUpButton();
			break;
		}
	}
	#endregion Unityメソッド

	/// <summary>
	/// Cached by LevelMax the first time it finds no player-level entry.
	/// </summary>
	private MstPlayerLevel _MstPlayerLv;
	/// <summary>
	/// Set by OnClickLevelupButton and cleared at the end of LevelUpCoroutine; while it is set, the
	/// plus and minus press handlers do nothing.
	/// </summary>
	private bool _ExecutingLevelup = false;

	public enum ProcessStep
	{
		/// <summary>
		/// None is the value before the first OnEnable; Update handles no case for it.
		/// </summary>
		None,
		WaitPrefabLoad,
		Initailize,
		ViewUI,
		ShowTelmerioCatalog,
		ShowSkinCatalog,
		ShowStrengUI,
		StrengChangeTelmerio,

	}

}
