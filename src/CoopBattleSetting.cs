/*
 * Drives the co-op battle setting panel. Awake locates child widgets by path for the sub pilot
 * skills, the large unit, the swipe area and the BP panel. OnEnable fills them from the owner
 * profile and master data, takes the character currently shown as the selected unit, and copies
 * its three equipped weapon indexes into that unit's record. Update samples the touch position and
 * shows or hides the BP panel every frame according to the ranking battle flag, while press and
 * release on the arrow step through owned units in the same way as the info panel. A difficulty
 * panel handed over through AttactCoopDifficulty starts battle setup with either the easy or the
 * hard rule id of the selected stage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;

using UnityEngine;

/// <summary>
/// 協力バトルのステージ選択
/// </summary>
public class CoopBattleSetting : SingletonByMonoBehaviour<CoopBattleSetting>
{

    /// <summary>
    /// Gets the telmerio.
    /// </summary>
    public MonsterJoin Telmerio { get; protected set; }

    /// <summary>
    /// These widget references are found in Awake by fixed child paths and stay null when the path
    /// is missing.
    /// </summary>
    private GameObject Pilot_icon;
    private UILabel Active_skill;
    private GameObject Active_icon;
    private UILabel Passive_skill;
    private GameObject Passive_icon;
    private UILabel Zoid_name;
    private GameObject Zoid_char;
    private UILabel Zoid_EXLV;
    private UILabel Zoid_EXLV_Num;
    /// <summary>
    /// Set only by AttactCoopDifficulty; until then ShowCoopDifficulty and HideCoopDifficulty do
    /// nothing.
    /// </summary>
    GameObject _CoopDifficulty;


    /// <summary>
    /// ゾイドインデックス
    /// </summary>
    int TelmerioIndex;


    /// <summary>
    /// ゾイドリスト
    /// </summary>
    List<MonsterJoin> TelmerioList;
  

    GameObject _ZoidCatalogButton;

    #region タッチ座標.
    /// <summary>
    /// タッチ開始座標.
    /// </summary>
    private Vector2 posOrg = Vector2.zero;

    /// <summary>
    /// タッチ終了座標.
    /// </summary>
    private Vector2 posLast = Vector2.zero;

    /// <summary>
    /// タッチの移動量.
    /// </summary>
    private Vector2 move = Vector2.zero;
    #endregion


    #region classfield BP


    /// <summary>
    /// BPバー Parent
    /// </summary>
    Transform _BP_Parent;
    /// <summary>
    /// 回復時間
    /// </summary>
    UILabel _Label_BPRecoverTime;
    /// <summary>
    /// BPの回復状況
    /// </summary>
    UILabel _Label_BPItemCount;
    /// <summary>
    /// One sprite for each BP slot; ViewBPInfo indexes it from 0 to BPMax - 1.
    /// </summary>
    UISprite[] _Array_BP_Sprite;

    
    #endregion


    #region constant

    /// <summary>
    /// BP充足表示
    /// </summary>
    const string BP_ON = "battle_bp_on";

    /// <summary>
    /// BP不足表示
    /// </summary>
    const string BP_OFF = "battle_bp_off";
    #endregion

    #region method

    /// <summary>
	/// Raises the enable event.
	/// </summary>
    void OnEnable()
    {
        // カメラリセット
        SingletonByMonoBehaviour<LobbyBackGround3D>.Instance.SetCameraRootPos(UnityEngine.Vector3.zero);
        SingletonByMonoBehaviour<LobbyBackGround3D>.Instance.ChangeLocation(LocationKind.battle01);

        #region スキル・パイロットステータスの描画

        // The whole skill block is skipped when the pilot icon was not found in Awake.
        if (this.Pilot_icon != null)
        {
            if (ParameterUserProfile.OwnerProfile.useSubPilotId != 0)
            {
                var dicSubPUD = ILoadJsonUserDefault<SubPilotUserData>.GetInstance().GetAll();
                // With no sub pilot data an empty set is used, so the lookup below finds nothing
                // and the rest of OnEnable still runs.
                if (dicSubPUD == null)
                {
                    dicSubPUD = new Dictionary<string, SubPilotUserData>();
                }
                
                // FirstOrDefault on a dictionary yields a pair whose Value is null when no entry
                // matches, so an unmatched id leaves the icons and labels as they were.
                var subPUD = dicSubPUD.FirstOrDefault(p => p.Value.mstId == ParameterUserProfile.OwnerProfile.useSubPilotId);
                if (subPUD.Value != null)
                {
                    var mstSubPilot = ILoadJsonUserDefault<MstSubPilot>.GetInstance().Get(ParameterUserProfile.OwnerProfile.useSubPilotId.ToString());
                    Pilot_icon.SetActive(true);
                    UtilityUI.SetMstPilotIcon(Pilot_icon.GetComponent<UISprite>(), mstSubPilot.index, 2);

                    // スキル名(アクティブ)
                    var activeSkill = ILoadJsonUserDefault<ActiveSkill>.GetInstance().Get(string.Format("{0}_{1:00}", mstSubPilot.active_skill_id, subPUD.Value.status));
                    this.Active_skill.text = activeSkill.name;

                    // スキルアイコン(アクティブ)
                    this.Active_icon.SetActive(true);
                    var sprite = this.Active_icon.GetComponent<UISprite>();
                    sprite.spriteName = activeSkill.img;

                    // スキル名
                    var passiveSkill = ILoadJsonUserDefault<PassiveSkill>.GetInstance().Get(string.Format("{0}_{1:00}", mstSubPilot.passive_skill_id, subPUD.Value.status));
                    this.Passive_skill.text = passiveSkill.name;


                    // スキルアイコン
                    this.Passive_icon.SetActive(true);
                    sprite = this.Passive_icon.GetComponent<UISprite>();
                    sprite.spriteName = passiveSkill.img;
                }
            }
            else
            {
                // With no sub pilot set, the icons are hidden and both skill labels show dashes.
                this.Pilot_icon.SetActive(false);
                this.Active_icon.SetActive(false);
                this.Passive_icon.SetActive(false);
                this.Active_skill.text = "-----";
                this.Passive_skill.text = "-----";
            }
        }

        if (this.Zoid_name != null)
        {
            if (ParameterUserProfile.OwnerProfile.useLargeInventoryId != 0)
            {
                // The large unit's inventory id from the profile is used directly as the master
                // monster key.
                var mstMonster = ILoadJsonUserDefault<MstMonster>.GetInstance().Get(ParameterUserProfile.OwnerProfile.useLargeInventoryId.ToString());
                this.Zoid_name.text = mstMonster.disp_name;


                UtilityUI.SetMstMonsterIcon(this.Zoid_char.GetComponent<UISprite>(), mstMonster);

                var dicLZUD = ILoadJsonUserDefault<LargeTelmerioUserData>.GetInstance().GetAll();

                // Uses the first user entry whose mstId equals the master index. Status 0 hides
                // the EX level, and any other status shows it as a number. With no match, both
                // labels keep their previous state.
                foreach (var lzud in dicLZUD)
                {
                    if (lzud.Value.mstId != int.Parse(mstMonster.index)) continue;
                    if (lzud.Value.status == 0)
                    {

                        this.Zoid_EXLV.SetActive(false);
                        this.Zoid_EXLV_Num.text = string.Empty;
                        break;
                    }

                    this.Zoid_EXLV.SetActive(true);
                    this.Zoid_EXLV_Num.text = lzud.Value.status.ToString();
                    break;
                }
            }
            else
            {
                this.Zoid_name.text = "-----";
                // With no large unit, a placeholder sprite from the default icon atlas is shown.
                this.SetSprite(this.Zoid_char, "EMPT_0000", "TELMERIO_CharIcon_00");
            }
        }

        #endregion

        // ゾイドリスト
        TelmerioList = MonsterManager.JoinOfHaving().ToList<MonsterJoin>();

        // ゾイドインデックスを初期化
        var shoc = LobbyCharacterManager.Instance.ShowChar;
        // The selected unit comes from the character shown, not from a search of TelmerioList; the
        // flick handlers later find its position by Equals.
        this.Telmerio = shoc.JoinData;
        // Each weapon slot writes its status index, or 0 for an empty slot, into the unit's trn
        // record.
        this.Telmerio.trn.subPartsId_1 = shoc.GetEquipmentWeapon(0).Status == null ? 0 : int.Parse(shoc.GetEquipmentWeapon(0).Status.index);
        this.Telmerio.trn.subPartsId_2 = shoc.GetEquipmentWeapon(1).Status == null ? 0 : int.Parse(shoc.GetEquipmentWeapon(1).Status.index);
        this.Telmerio.trn.subPartsId_3 = shoc.GetEquipmentWeapon(2).Status == null ? 0 : int.Parse(shoc.GetEquipmentWeapon(2).Status.index);

        // キャラ表示
        SingletonByMonoBehaviour<LobbyCharacterManager>.Instance.ShowCharacter();

        // エリア選択
        if (ParameterUserProfile.OwnerProfile.battleContainer.BattleContainerNum ==
            ParameterUserProfile.OwnerProfile.battleContainer.maxBattleContainerStockNum)
        {
            // The "container_full" child is shown only when the container count equals the stock
            // limit.
            this.transform.Find("container_full").SetActive(true);
        }
        else
        {
            this.transform.Find("container_full").SetActive(false);
        }
    }

    /// <summary>
    /// Awake this instance.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

		#region スキル・パイロットステータスの設定

		// Each lookup below is optional; a missing path leaves its field null.
		var mPilot = this.transform.Find("setting/skill/chara_base/chara");
		if (mPilot != null) {
			this.Pilot_icon = mPilot.gameObject;
		}

		var mActiveIcon = this.transform.Find("setting/skill/active_skill");
		if (mActiveIcon != null) {
			this.Active_icon = mActiveIcon.gameObject;
		}

		var mPassiveIcon = this.transform.Find("setting/skill/passive_skill");
		if (mPassiveIcon != null) {
			this.Passive_icon = mPassiveIcon.gameObject;
		}

		var mActiveSkill = this.transform.Find("setting/skill/active_skill/Label");
		if (mActiveSkill != null) {
			this.Active_skill = mActiveSkill.GetComponent<UILabel>();
			// The skill labels start empty until OnEnable fills them.
			this.Active_skill.text = string.Empty;
		}

		var mPassiveSkill = this.transform.Find("setting/skill/passive_skill/Label");
		if (mPassiveSkill != null) {
			this.Passive_skill = mPassiveSkill.GetComponent<UILabel>();
			this.Passive_skill.text = string.Empty;
		}

		var mZoidName = this.transform.Find("setting/big_zoid/zoid_name");
		if (mZoidName != null) {
			this.Zoid_name = mZoidName.GetComponent<UILabel> ();
		}

		var mZoidIcon = this.transform.Find("setting/big_zoid/chara_base/chara");
		if (mZoidIcon != null) {
			this.Zoid_char = mZoidIcon.gameObject;
		}

		var mZoidExlv = this.transform.Find("setting/big_zoid/chara_base/exlv");
		if (mZoidExlv != null) {
			this.Zoid_EXLV = mZoidExlv.GetComponent<UILabel> ();
		}

		var mZoidExlvNum = this.transform.Find("setting/big_zoid/chara_base/exlv_num");
		if (mZoidExlvNum != null) {
			this.Zoid_EXLV_Num = mZoidExlvNum.GetComponent<UILabel> ();
		}

		#endregion

		#region ゾイド切り替え設定

		var mArrow = this.transform.FindChild ("arrow");
		// Same swipe setup as the info panel: a 1280 by 720 widget at depth 19, a collider added
		// only when missing, and press and release handlers added only to a trigger created here.
		var arrowWidget = mArrow.gameObject.GetComponent<UIWidget> ();
		if (arrowWidget != null) {
			arrowWidget.width = 1280;
			arrowWidget.height = 720;
			arrowWidget.depth = 19;
		}

		var arrowCollider = mArrow.gameObject.GetComponent<BoxCollider> ();
		if (arrowCollider == null) {
			arrowCollider = mArrow.gameObject.AddComponent<BoxCollider> ();
			arrowCollider.size = new UnityEngine.Vector3 (1280f, 720f,0f);
		}

		var arrowTrigger = mArrow.gameObject.GetComponent<UIEventTrigger>();
		if (arrowTrigger == null)
		{
			arrowTrigger = mArrow.gameObject.AddComponent<UIEventTrigger>();
			EventDelegate.Add(arrowTrigger.onPress, OnPress);
			EventDelegate.Add(arrowTrigger.onRelease, OnRelease);
		}

		#endregion

		#region BPパネル



		var mBP = this.transform.Find ("bp");
		if (mBP != null) {
			_BP_Parent = mBP;

			//回復時間.
			var mRecoverTime = _BP_Parent.Find ("RecoverTime");
			if (mRecoverTime != null) {
				_Label_BPRecoverTime = mRecoverTime.GetComponent<UILabel> ();
			}

			//回復アイテムゲージ.
			var mBPGauge = _BP_Parent.Find ("BPGauge");
			if (mBPGauge != null) {
				_Label_BPItemCount = mBPGauge.GetComponent<UILabel> ();
			}

			var mRecoverItem = _BP_Parent.Find ("RecoverItem");
			if (mRecoverItem != null) {
				// Passing true includes inactive children, so hidden BP sprites are collected as
				// well. Every sprite starts as filled.
				_Array_BP_Sprite = mRecoverItem.GetComponentsInChildren<UISprite> (true);
				for (int i = 0; i < _Array_BP_Sprite.Length; i++) {
					_Array_BP_Sprite [i].spriteName = BP_ON; //SPライン初期化.
				}
			}

		}

		#endregion

		// チュートリアル用のボタン非表示
		if (!APEvent_PlayerGuide.IsHomeTutorial())
		{
			// Outside the home tutorial the method returns early, so the catalog button is hidden
			// only while that tutorial is running.
			return;
		}

		_ZoidCatalogButton = GameObjectExtension.FindDeepest(gameObject, "btn_zoid_catalog", 10, false);
		if (_ZoidCatalogButton != null)
		{
			_ZoidCatalogButton.SetActive(false);
		}
    }
		

    /// <summary>
	/// Update this instance.
	/// </summary>
	protected void Update()
    {
        posLast = Input.touchCount > 0 ? Input.touches[0].position : Vector2.zero;

        // The flag is read every frame, so the BP panel follows changes to it without re-enabling
        // the component.
        if(LLState_Lobby_BattleSetting.rankingBattle)
            ViewBPInfo(true);
        else
            ViewBPInfo(false);

    }

    /// <summary>
    /// 戻るボタンのイベントを変更する
    /// </summary>
    public void changeBattleBackButton()
    {
        APEvent_Lobby_ChildBase.SetBackButtonAction(() => OnBackButtonBattle(), false);
    }


        /// <summary>
        /// BACKボタンを押した時のイベント
        /// </summary>
        public void OnBackButtonBattle()
    {
        Debug.Log("call APEvent_Lobby_Shop OnBackButtonBattle {0}", GetType());

        if (LobbyFooterController.IsFooterBackAndHomeOnly())
        {
            LobbyFooterController.Instance.ChangeParametor("IN");
        }

        APEvent_Lobby_ChildBase.NextRootState(typeof(LLState_Lobby_Battle));
    }

    /// <summary>
    /// Raises the press event.
    /// </summary>
    public void OnPress()
    {
        // Same flick detection as the info panel: the press point is stored, and OnRelease needs a
        // mostly horizontal move larger than 10 pixels.
        posOrg = posLast = Input.touchCount > 0 ? Input.touches[0].position : Vector2.zero;
    }

    /// <summary>
	/// Raises the release event.
	/// </summary>
	public void OnRelease()
    {
        this.move = this.posLast - this.posOrg;
        if (Mathf.Abs(this.move.x) > Mathf.Abs(this.move.y))
        {
            if (Mathf.Abs(this.move.x) > 10f)
            {
                if (this.move.x < 0f)
                {
                    this.OnFlickLeft();
                }
                else
                {
                    this.OnFlickRight();
                }
            }
        }
    }

    /// <summary>
    /// Raises the flick left event.
    /// </summary>
    public void OnFlickLeft()
    {
        if (Account.IsTutorial) { return; } // 本チュートリアル中には反応させない
        Debug.Log("OnFlickLeft()");
        SystemBase<AudioManager2>.Instance.ReqSE("SYS_CLICK", "UI_Preload");
        // Finds the current unit by Equals and steps forward with wrap-around. A unit missing from
        // the list also wraps to index 0.
        TelmerioIndex = 0;
        while (TelmerioIndex < TelmerioList.Count)
        {
            if (TelmerioList[TelmerioIndex].Equals(Telmerio)) break;
            TelmerioIndex++;
        }
        TelmerioIndex++;
        if (TelmerioIndex >= TelmerioList.Count) TelmerioIndex = 0;

        Telmerio = TelmerioList[TelmerioIndex];
        LocationEntityBase<Lobby>.getInstance().SelectUseInventoryId = Telmerio.trn.userInventoryId;


        // キャラ反映
        SingletonByMonoBehaviour<LobbyCharacterManager>.Instance.ShowCharacter(Telmerio.trn.userInventoryId, null);
    }
    /// <summary>
    /// Raises the flick right event.
    /// </summary>
    public void OnFlickRight()
    {
        if (Account.IsTutorial) { return; } // 本チュートリアル中には反応させない
        Debug.Log("OnFlickRight()");
        SystemBase<AudioManager2>.Instance.ReqSE("SYS_CLICK", "UI_Preload");
        // Steps backward with wrap-around. Index 0 and a unit missing from the list both land on
        // the last entry.
        TelmerioIndex = 0;
        while (TelmerioIndex < TelmerioList.Count)
        {
            if (TelmerioList[TelmerioIndex].Equals(Telmerio)) break;
            TelmerioIndex++;
        }
        TelmerioIndex--;
        if (TelmerioIndex < 0) TelmerioIndex = TelmerioList.Count - 1;

        Telmerio = TelmerioList[TelmerioIndex];
        LocationEntityBase<Lobby>.getInstance().SelectUseInventoryId = Telmerio.trn.userInventoryId;


        // キャラ反映
        SingletonByMonoBehaviour<LobbyCharacterManager>.Instance.ShowCharacter(Telmerio.trn.userInventoryId, null);
    }

    #region コープヘッドバトルで選択できるチームの名前
    public void ShowCoopDifficulty()
	{
		if (_CoopDifficulty == null) 
		{
			return;
		}
    
		_CoopDifficulty.SetActive(true);
	}

	public void HideCoopDifficulty()
	{
		if (_CoopDifficulty == null) 
		{
			return;
		}
        
		_CoopDifficulty.SetActive(false);
	}
	#endregion

	#region 

	/// <summary>
	/// ゾイドイメージを設定
	/// </summary>
	/// <param name="target">Target.</param>
	/// <param name="mst">Mst.</param>
	private void SetTelmerioImage( GameObject target, MstMonster mst )
	{
        // ゾイド画像設定
        this.SetSprite(target, mst.icon_name, UtilityGame.GetChrIconAtlas(int.Parse(mst.index)));
	}

    /// <summary>
	/// ゾイドイメージを設定
	/// </summary>
	/// <param name="sprite">Target.</param>
	/// <param name="spriteName">Sprite name.</param>
	/// <param name="atlasName">Atlas name.</param>
    private void SetSprite( GameObject sprite, string spriteName, string atlasName)
    {

        // ゾイド画像設定
        UISprite mSprite = sprite.GetComponent<UISprite>();
        // Adds a UISprite when the target has none, so the atlas and name can always be set.
        if (mSprite == null)
        {
            mSprite = sprite.gameObject.AddComponent<UISprite>();
        }

        mSprite.atlas = IconResManager.Instance.GetIconAtlas(atlasName, string.Empty);
        mSprite.spriteName = spriteName;

    }

	/// <summary>
	/// パイロット画像を設定
	/// </summary>
	/// <param name="msp">Mst.</param>
	/// <param name="sprite">Target.</param>
	public IEnumerator getPilotSprite( MstSubPilot msp, GameObject sprite )
	{
        // ゾイドアイコン画像設定
        var loader = new FactoryAssetFromAssetBundle<UIAtlas>();
        // The load coroutine runs on the Lobby instance rather than on this component, so its
        // lifetime follows that object.
        LocationEntityBase<Lobby>.getInstance().StartCoroutine(loader.loadAsyncIfExists("CommonIcon", msp.img, false, false, null));
        
		// attachしているファイルが出来上がるまでループ
		TryLoop loop = new TryLoop ().setMethod(delegate {
			return !loader.isLoaded;
		});
		// Yields each frame while the delegate reports the atlas as not yet loaded.
		while (loop.Next ()) {
			yield return true; // 待機
		}
        
        UISprite mSprite = sprite.GetComponent<UISprite>();
        if (mSprite == null)
        {
            mSprite = sprite.gameObject.AddComponent<UISprite>();
        }
        mSprite.atlas = PrefabCollection.Instantiate<UIAtlas>(loader.LoadAsyncResult, mSprite);
        // The sprite name is the part of msp.img before the first '_' with "_02" appended; for
        // example, "abc_01" becomes "abc_02".
        var pilot_name = msp.img.Split('_');
        var pilot_name_add = pilot_name[0] + "_02";
        mSprite.spriteName = pilot_name_add;
		// 親要素の消滅時に破棄が必要
		mSprite.gameObject.AddComponent<DestroyEventTrigger>();
		yield break;
	}
	#endregion

    #region コープヘッドバトルのチーム選択

    /// <summary>
    /// Takes the difficulty panel from the telegram, hides it, and wires its children with
    /// EventDelegate.Set, which replaces earlier handlers. "item_twitter" starts the hard rule,
    /// "item_review" starts the easy rule, and "collider" closes the panel.
    /// </summary>
    void AttactCoopDifficulty(VALVORIASendMessageTelegram args)
    {
		_CoopDifficulty = args.gameObject;
		_CoopDifficulty.SetActive(false);

		GameObject mTwitter = GameObjectExtension.FindDeepest(_CoopDifficulty, "item_twitter", 10, true);
		var twitterTrigger = mTwitter.GetComponentSafe<UIEventTrigger>();
		EventDelegate.Set(twitterTrigger.onClick, Event_Select_HeadBattleStart );

		GameObject mReview = GameObjectExtension.FindDeepest(_CoopDifficulty, "item_review", 10, true);
		var reviewTrigger = mReview.GetComponentSafe<UIEventTrigger>();
		EventDelegate.Set(reviewTrigger.onClick, Event_Select_EasyBattleStart );

		GameObject mCollider = GameObjectExtension.FindDeepest(_CoopDifficulty, "collider", 10, true);
		var colliderTrigger = mCollider.GetComponentSafe<UIEventTrigger>();
		EventDelegate.Set(colliderTrigger.onClick, HideCoopDifficulty );
    }

    /// <summary>
    /// Switches to the matching BGM and creates and initializes the battle manager as an online
    /// co-op battle. The easy rule id is set only after Initialize, and the panel is then hidden.
    /// </summary>
    private void Event_Select_EasyBattleStart()
    {
		SystemBase<AudioManager2>.Instance.StopAndPlayBGM("M05_matching", true, 1f, null, "UI_Preload");
		// バトルマネージャ生成
		BattleSystemManager.CreateInstance(true);
		// オンラインバトル
		BattleSystemManager.Instance.IsOnlineBattle = true;
		BattleSystemManager.Instance.IsCoopBattle = true;
		// Battle状態初期化
		BattleSystemManager.Instance.Initialize();

		// バトル状態取得
		// * ここは基本どの状態から抑えても同じである
		BattleConfig bc = BattleConfig.Instance;
		bc.RuleId = Lobby_CoopBattleConfig.Instance.SelectedStage.ruleIdEasy;

        HideCoopDifficulty ();

    }

    /// <summary>
    /// Same setup as the easy start, but with the stage's hard rule id.
    /// </summary>
    private void Event_Select_HeadBattleStart()
    {
		SystemBase<AudioManager2>.Instance.StopAndPlayBGM("M05_matching", true, 1f, null, "UI_Preload");
		// バトルマネージャ生成
		BattleSystemManager.CreateInstance(true);
		// オンラインバトル
		BattleSystemManager.Instance.IsOnlineBattle = true;
		BattleSystemManager.Instance.IsCoopBattle = true;
		// Battle状態初期化
		BattleSystemManager.Instance.Initialize();

		// バトル状態取得
		// * ここは基本どの状態から抑えても同じである
		BattleConfig bc = BattleConfig.Instance;
		bc.RuleId = Lobby_CoopBattleConfig.Instance.SelectedStage.ruleIdHard;

        HideCoopDifficulty ();

    }
    #endregion 

    #region BP制限

    /// <summary>
    /// 回復状況の更新
    /// </summary>
    void ViewBPInfo(bool _show)
    {
        #region 回復状況
        if (_show)
        {
            int _remainTime = 0;

            // At or above full BP there is nothing to wait for, so the timer shows zero.
            if (Lobby_CoopBattleConfig.Instance.BP >= Lobby_CoopBattleConfig.Instance.BPMax)
            {
                _remainTime = 0;
            }
            else
            {
                // The remaining recovery time is truncated to whole seconds.
                _remainTime = (int)(Lobby_CoopBattleConfig.Instance.BPRecoverTime - Lobby_CoopBattleConfig.Instance.BPRecoverElapsedTime);
            }

            if (!this._BP_Parent.GetActive())
            {
                ComponentExtension.SetActive(this._BP_Parent, true);
            }

            // Only minutes and seconds are shown; 125 seconds shows "02:05", and 3725 seconds also
            // shows "02:05" because the hour is dropped.
            System.TimeSpan timeSpan = new System.TimeSpan(0, 0, _remainTime);
            _Label_BPRecoverTime.text = string.Format("{0:d2}:{1:d2}", timeSpan.Minutes, timeSpan.Seconds);

            int _itemCount = 0;
            // With no recovery item data, the count shows as "×0".
            var getItemData = LocationEntityBase<OwnerProfileManager>.getInstance().UserBPRecoveryItem;
            if (getItemData != null)
            {
                _itemCount = getItemData.num;
            }

            _Label_BPItemCount.text = string.Format("×{0}", _itemCount);

            // Example: with BPMax 5 and BP 3, two slots are missing, so slots 0 and 1 show empty
            // and slots 2 to 4 show filled. BP above the maximum clamps to 0 missing, and every
            // slot shows filled.
            int _remainBP = Mathf.Max(0, Lobby_CoopBattleConfig.Instance.BPMax - Lobby_CoopBattleConfig.Instance.BP);

            for (int i = 0; i < _remainBP; i++)
            {
                this._Array_BP_Sprite[i].spriteName = BP_OFF;
            }
            for (int i = _remainBP; i < Lobby_CoopBattleConfig.Instance.BPMax; i++)
            {
                this._Array_BP_Sprite[i].spriteName = BP_ON;
            }
            
        }
        else
        {
            // When not in a ranking battle, the panel is turned off only if it is currently
            // active.
            if (this._BP_Parent.GetActive())
            {
                this._BP_Parent.SetActive(false);
            }
        }

        #endregion
    }
    #endregion
    #endregion


}
