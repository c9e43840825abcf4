/*
 * Fills a lobby battle-setting screen from the owner profile and loaded JSON data, and lets the
 * player cycle the selected unit by flicking. Awake finds child widgets by path and leaves a field
 * null when its path is missing; OnEnable then skips the pilot block when Pilot_icon is null and
 * the large-unit block when Zoid_name is null. OnEnable also takes a fresh TelmerioList snapshot
 * and adopts the lobby's shown character as Telmerio, which the flick handlers then step through.
 * Update records the latest touch every frame for OnRelease and shows or hides the BP gauge
 * depending on ranking-battle state. Co-op difficulty buttons, once wired by AttactCoopDifficulty,
 * start an online co-op battle with the stage's easy or hard rule id.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class BattleSetting : SingletonByMonoBehaviour<BattleSetting>
{
    #region 変数定義
    /// <summary>
    /// Unit currently selected on this screen: taken from the lobby's shown character in OnEnable
    /// and replaced by every accepted flick.
    /// </summary>
    public MonsterJoin Telmerio { get; protected set; }

    /// <summary>
    /// Sprite names for a filled and an empty BP pip; ViewBPInfo switches each pip between these
    /// two.
    /// </summary>
    private const string BP_ON = "battle_bp_on";
    private const string BP_OFF = "battle_bp_off";
    private GameObject Pilot_icon;

    private UILabel Active_skill;
    private GameObject Active_icon;

    private UILabel Passive_skill;
    private GameObject Passive_icon;

    private UILabel Zoid_name;
    private GameObject Zoid_char;

    private UILabel Zoid_EXLV;
    private UILabel Zoid_EXLV_Num;

    private GameObject _CoopDifficulty;

    /// <summary>
    /// Position of Telmerio in TelmerioList; each flick handler recomputes it by a linear search
    /// before stepping, so its old value is never relied on.
    /// </summary>
    private int TelmerioIndex;
    /// <summary>
    /// Snapshot of owned units rebuilt on every OnEnable; flicks cycle through it in this order.
    /// </summary>
    private List<MonsterJoin> TelmerioList;

    private GameObject _ZoidCatalogButton;
    #endregion


    #region フリックフィルタ用
    /// <summary>
    /// posOrg is the touch at press, posLast is overwritten every frame by Update, and move is
    /// their difference computed at release.
    /// </summary>
    private Vector2 posOrg = Vector2.zero;
    private Vector2 posLast = Vector2.zero;
    private Vector2 move = Vector2.zero;
    #endregion
    #region BP関連
    private Transform _BP_Parent;
    UILabel _Label_BPRecoverTime;
    UILabel _Label_BPItemCount;
    /// <summary>
    /// ViewBPInfo indexes this array up to BPMax - 1, so it must hold at least BPMax sprites.
    /// </summary>
    UISprite[] _Array_BP_Sprite; //表現上BPの最大値(リソースで決めうち)
    #endregion

    /// <summary>
    /// Runs each time the screen becomes active, so profile changes made elsewhere are shown again
    /// on return.
    /// </summary>
    protected void OnEnable()
    {
        SingletonByMonoBehaviour<LobbyBackGround3D>.Instance.SetCameraRootPos(Vector3.zero);

        SingletonByMonoBehaviour<LobbyBackGround3D>.Instance.ChangeLocation(LocationKind.battle01);
        if (Pilot_icon != null)
        {
            // A nonzero useSubPilotId means a sub pilot is equipped; zero hides the pilot and
            // skill icons and puts placeholder text in both skill labels.
            if (ParameterUserProfile.OwnerProfile.useSubPilotId != 0)
            {
                Dictionary<string, SubPilotUserData> subPilotUserDataDict = ILoadJsonUserDefault<SubPilotUserData>.GetInstance().GetAll();
                // With no sub pilot data an empty set is used, so the lookup below finds nothing
                // and the rest of OnEnable still runs.
                if (subPilotUserDataDict == null)
                    subPilotUserDataDict = new Dictionary<string, SubPilotUserData>();

                // FirstOrDefault on a dictionary yields a default pair whose Value is null when no
                // owned sub pilot matches, so the block below is skipped and the icons keep their
                // previous state.
                var subPilot = subPilotUserDataDict.FirstOrDefault(p => p.Value.mstId == ParameterUserProfile.OwnerProfile.useSubPilotId);
                if (subPilot.Value != null)
                {
                    MstSubPilot msp = ILoadJsonUserDefault<MstSubPilot>.GetInstance().Get(ParameterUserProfile.OwnerProfile.useSubPilotId.ToString());
                    Pilot_icon.SetActive(true);
                    UtilityUI.SetMstPilotIcon(Pilot_icon.GetComponent<UISprite>(), msp.index, 2);

                    // Skill key joins the skill id with the sub pilot's status as two digits:
                    // skill id 120 at status 3 gives "120_03". The passive skill below uses the
                    // same status.
                    ActiveSkill as_list = ILoadJsonUserDefault<ActiveSkill>.GetInstance().Get(string.Format("{0}_{1:00}", msp.active_skill_id, subPilot.Value.status));
                     
                    Active_skill.text = as_list.name;
                    Active_icon.SetActive(true);
                    UISprite sprite;
                    sprite = Active_icon.GetComponent<UISprite>();
                    sprite.spriteName = as_list.img;

                    PassiveSkill ps_list = ILoadJsonUserDefault<PassiveSkill>.GetInstance().Get(string.Format("{0}_{1:00}", msp.passive_skill_id, subPilot.Value.status));
                    Passive_skill.text = ps_list.name;
                    Passive_icon.SetActive(true);
                    sprite = Passive_icon.GetComponent<UISprite>();
                    sprite.spriteName = ps_list.img;
                }
            }
            else
            {
                Pilot_icon.SetActive(false);
                Active_icon.SetActive(false);
                Passive_icon.SetActive(false);
                Active_skill.text = "-----";
                Passive_skill.text = "-----";
            }
        }
        if (Zoid_name != null)
        {
            // Nonzero useLargeInventoryId selects a large unit; zero shows a placeholder name and
            // the empty icon.
            if (ParameterUserProfile.OwnerProfile.useLargeInventoryId != 0)
            {
                MstMonster mstMonster = ILoadJsonUserDefault<MstMonster>.GetInstance().Get(ParameterUserProfile.OwnerProfile.useLargeInventoryId.ToString());

                Zoid_name.text = mstMonster.disp_name;
                UtilityUI.SetMstMonsterIcon(Zoid_char.GetComponent<UISprite>(), mstMonster);

                Dictionary<string, LargeTelmerioUserData> largeTelmerioUserDataDict = ILoadJsonUserDefault<LargeTelmerioUserData>.GetInstance().GetAll();
                // Scans owned large units for the displayed master id; no match leaves the EX
                // level labels as they were. The loop continues after a nonzero status, so a later
                // matching entry can overwrite the shown value, and an entry with status 0 hides
                // the level and ends the loop.
                foreach (KeyValuePair<string, LargeTelmerioUserData> largeTelmerio in largeTelmerioUserDataDict)
                {
                    // The master record's index is a string, so it is parsed before comparing with
                    // the numeric mstId.
                    if (largeTelmerio.Value.mstId != int.Parse(mstMonster.index))
                        continue;

                    if (largeTelmerio.Value.status == 0)
                    {
                        ComponentExtension.SetActive(Zoid_EXLV, false);
                        Zoid_EXLV_Num.text = string.Empty;
                        break;
                    }

                    ComponentExtension.SetActive(Zoid_EXLV, true);
                    Zoid_EXLV_Num.text = largeTelmerio.Value.status.ToString();
                }
            }
            else
            {
                Zoid_name.text = "-----";
                SetSprite(Zoid_char, "EMPT_0000", "TELMERIO_CharIcon_00");
            }
        }

        TelmerioList = MonsterManager.JoinOfHaving().ToList();

        var lo = SingletonByMonoBehaviour<LobbyCharacterManager>.Instance.ShowChar;
        Telmerio = lo.JoinData;
        // Copies the shown character's three weapon slots into the unit's trn data, with 0 for an
        // empty slot: a slot whose status index is "305" becomes 305.
        Telmerio.trn.subPartsId_1 = lo.GetEquipmentWeapon(0).Status == null ? 0 : int.Parse(lo.GetEquipmentWeapon(0).Status.index);
        Telmerio.trn.subPartsId_2 = lo.GetEquipmentWeapon(1).Status == null ? 0 : int.Parse(lo.GetEquipmentWeapon(1).Status.index);
        Telmerio.trn.subPartsId_3 = lo.GetEquipmentWeapon(2).Status == null ? 0 : int.Parse(lo.GetEquipmentWeapon(2).Status.index);
        // Redraws the lobby character after the weapon ids have been written.
        SingletonByMonoBehaviour<LobbyCharacterManager>.Instance.ShowCharacter();

        // バトルバナー制御
        if (ParameterUserProfile.OwnerProfile.battleContainer.BattleContainerNum ==
            ParameterUserProfile.OwnerProfile.battleContainer.maxBattleContainerStockNum)
        {
            // 残りが0なら表示
            ComponentExtension.SetActive(this.transform.Find("container_full"), true);
        }
        else
        {
            ComponentExtension.SetActive(this.transform.Find("container_full"), false);
        }
    }

    protected override void Awake()
    {
        // Child paths below are looked up once; OnEnable guards only Pilot_icon and Zoid_name, so
        // the skill and EX level fields it uses are assumed present alongside them.
        base.Awake();

        Transform tr = this.transform.Find("setting/skill/chara_base/chara");
        if (tr != null)
        {
            Pilot_icon = tr.gameObject;
        }
        tr = this.transform.Find("setting/skill/active_skill");
        if (tr != null)
        {
            Active_icon = tr.gameObject;
        }
        tr = this.transform.Find("setting/skill/passive_skill");
        if (tr != null)
        {
            Passive_icon = tr.gameObject;
        }
        tr = this.transform.Find("setting/skill/active_skill/Label");
        if (tr != null)
        {
            Active_skill = tr.GetComponent<UILabel>();
            Active_skill.text = string.Empty;
        }
        tr = this.transform.Find("setting/skill/passive_skill/Label");
        if (tr != null)
        {
            Passive_skill = tr.GetComponent<UILabel>();
            Passive_skill.text = string.Empty;
        }

        tr = this.transform.Find("setting/big_zoid/zoid_name");
        if (tr != null)
        {
            Zoid_name = tr.GetComponent<UILabel>();
        }
        tr = this.transform.Find("setting/big_zoid/chara_base/chara");
        if (tr != null)
        {
            Zoid_char = tr.gameObject;
        }
        tr = this.transform.Find("setting/big_zoid/chara_base/exlv");
        if (tr != null)
        {
            Zoid_EXLV = tr.GetComponent<UILabel>();
        }
        tr = this.transform.Find("setting/big_zoid/chara_base/exlv_num");
        if (tr != null)
        {
            Zoid_EXLV_Num = tr.GetComponent<UILabel>();
        }

        // The "arrow" child is made a 1280x720 touch area at depth 19, so a press anywhere on
        // screen reaches OnPress and OnRelease.
        tr = this.transform.FindChild("arrow");
        UIWidget sw = tr.gameObject.GetComponent<UIWidget>();
        if (sw != null)
        {
            sw.width = 1280;
            sw.height = 720;
            sw.depth = 19;
        }
        BoxCollider bc = tr.gameObject.GetComponent<BoxCollider>();
        // The collider and trigger are added only when missing; if a UIEventTrigger already
        // exists, no press or release handlers are registered here.
        if (bc == null)
        {
            bc = tr.gameObject.AddComponent<BoxCollider>();
            bc.size = new Vector3(1280, 720, 0);
        }
        UIEventTrigger ue = tr.gameObject.GetComponent<UIEventTrigger>();
        if (ue == null)
        {
            ue = tr.gameObject.AddComponent<UIEventTrigger>();
            EventDelegate.Add(ue.onPress, OnPress);
            EventDelegate.Add(ue.onRelease, OnRelease);
        }

        // ----------------------------------------------------
        // BP情報
        tr = this.transform.Find("bp");
        if (tr != null)
        {
            _BP_Parent = tr;

            tr = _BP_Parent.Find("RecoverTime");
            if (tr != null)
            {
                _Label_BPRecoverTime = tr.GetComponent<UILabel>();
            }

            tr = _BP_Parent.Find("BPGauge");
            if (tr != null)
            {
                _Label_BPItemCount = tr.GetComponent<UILabel>();
            }

            tr = _BP_Parent.Find("RecoverItem");
            if (tr != null)
            {
                // Inactive children are included, and every pip starts filled until ViewBPInfo
                // runs.
                _Array_BP_Sprite = tr.GetComponentsInChildren<UISprite>(true);
                for (int index = 0; index < _Array_BP_Sprite.Length; ++index)
                {
                    _Array_BP_Sprite[index].spriteName = BP_ON;
                }
            }
        }

        // ゾイドカタログボタン
        if (!APEvent_PlayerGuide.IsHomeTutorial())
        {
            // Outside the home tutorial Awake ends here; only during it is the catalog button
            // searched for up to 10 levels deep and hidden.
            return;
        }
        _ZoidCatalogButton = GameObjectExtension.FindDeepest(gameObject,
        "btn_zoid_catalog",
        10,
        false);
        if (_ZoidCatalogButton != null)
        {
            _ZoidCatalogButton.SetActive(false);
        }
        // ----------------------------------------------------
	}

	protected void Update()
    {
        // Refreshed every frame from the first touch, or zero with no touch; OnRelease measures
        // the flick from this value, not from the release event.
        posLast = Input.touchCount <= 0 ? Vector2.zero : Input.touches[0].position;

        // ----------------------------------------------------
        // BP情報
        if(LLState_Lobby_BattleSetting.rankingBattle)
        {
            // Checked every frame, so the gauge follows ranking-battle state without a separate
            // event.
            ViewBPInfo(true);
        }
        else
        {
            ViewBPInfo(false);
        }
        // ----------------------------------------------------
    }

    public void changeBattleBackButton()
    {
        // Replaces the lobby back-button action so pressing back runs OnBackButtonBattle.
        APEvent_Lobby_ChildBase.SetBackButtonAction(() =>
        {
            OnBackButtonBattle();
        }, false);
    }
    public void OnBackButtonBattle()
    {
        Debug.Log("call APEvent_Lobby_Shop OnBackButtonBattle {0}", GetType());
        // When the footer shows only back and home, it is switched to "IN" before moving to the
        // battle root state.
        if (LobbyFooterController.IsFooterBackAndHomeOnly())
        {
            SystemBase<LobbyFooterController>.Instance.ChangeParametor("IN");
        }
		APEvent_Lobby_ChildBase.NextRootState(typeof(LLState_Lobby_Battle));
    }

    public void OnPress()
    {
        // Both points are set together, so a release with no movement gives a zero move and no
        // flick.
        posLast = posOrg = Input.touchCount <= 0 ? Vector2.zero : Input.touches[0].position;
    }

    public void OnRelease()
    {
        // Only a mostly horizontal drag longer than 10 pixels counts: press at (100,300) and last
        // at (40,310) give move (-60,10), so this is a left flick; (8,2) or (5,-40) is ignored.
        move = posLast - posOrg;
        if (Mathf.Abs(move.x) > Mathf.Abs(move.y))
        {
            if (Mathf.Abs(move.x) > 10 )
            {
                if(move.x < 0)
                {
                    OnFlickLeft();
                }
                else
                {
                    OnFlickRight();
                }
            }
        }
    }

    /// <summary>
    /// ゾイド選択を右スワイプ（左へすらす）
    /// </summary>
    public void OnFlickLeft()
    {
		//Tutorial中はフリック操作を受け付けない.
		if (Account.IsTutorial) {
			return;	
		}
		Debug.Log("OnFlickLeft()");

        // SE再生
        SystemBase<AudioManager2>.Instance.ReqSE("SYS_CLICK", "UI_Preload");

        // TelmerioList must be non-empty. If Telmerio is not in it, the search ends at Count and
        // the increment wraps to 0, selecting the first unit. With 3 units and the current one at
        // 2, the index goes to 3 and wraps to 0.
        TelmerioIndex = 0;
        while (TelmerioIndex < TelmerioList.Count)
        {
            if (TelmerioList[TelmerioIndex].Equals(Telmerio))
                break;
            ++TelmerioIndex;
        }
        ++TelmerioIndex;
        if (TelmerioIndex >= TelmerioList.Count)
            TelmerioIndex = 0;

        Telmerio = TelmerioList[TelmerioIndex];
		// Stores the new selection in the lobby entity and redraws the character for that
		// inventory id.
		LocationEntityBase<Lobby>.getInstance().SelectUseInventoryId = Telmerio.trn.userInventoryId;
		SingletonByMonoBehaviour<LobbyCharacterManager>.Instance.ShowCharacter(Telmerio.trn.userInventoryId, null);
    }

    /// <summary>
    /// ゾイド選択を左スワイプ（右へすらす）
    /// </summary>
    public void OnFlickRight()
    {
		//Tutorial中はフリック操作を受け付けない.
		if (Account.IsTutorial) {
			return;	
		}
		Debug.Log("OnFlickRight()");

        // SE再生
        SystemBase<AudioManager2>.Instance.ReqSE("SYS_CLICK", "UI_Preload");

        // If the current unit is at 0, or is not found (index Count), the decrement gives -1 or
        // Count - 1, so either way the last unit is selected.
        TelmerioIndex = 0;
        while (TelmerioIndex < TelmerioList.Count)
        {
            if (TelmerioList[TelmerioIndex].Equals(Telmerio))
                break;
            ++TelmerioIndex;
        }
        --TelmerioIndex;
        if (TelmerioIndex < 0)
            TelmerioIndex = TelmerioList.Count - 1;

        Telmerio = TelmerioList[TelmerioIndex];
		LocationEntityBase<Lobby>.getInstance().SelectUseInventoryId = Telmerio.trn.userInventoryId;
		SingletonByMonoBehaviour<LobbyCharacterManager>.Instance.ShowCharacter(Telmerio.trn.userInventoryId, null);
    }
    #region 難易度選択
    /// <summary>
    /// Both show and hide do nothing until AttactCoopDifficulty has stored the panel.
    /// </summary>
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
    /// <summary>
	/// ゾイドアイコン設定
    /// </summary>
    /// <param name="target"></param>
    /// <param name="mst"></param>
    private void SetTelmerioImage(GameObject target, MstMonster mst)
    {
        // The atlas is chosen from the unit's numeric index and the sprite from its icon_name.
        SetSprite(target, mst.icon_name, UtilityGame.GetChrIconAtlas(int.Parse(mst.index)));
    }

    /// <summary>
    /// スプライト変更
    /// </summary>
    /// <param name="sprite"></param>
    /// <param name="spriteName"></param>
    /// <param name="atlasName"></param>
    private void SetSprite(GameObject sprite, string spriteName, string atlasName)
    {
        // A UISprite is added when absent; the atlas is requested from IconResManager by name with
        // an empty second argument.
        UISprite us = sprite.GetComponent<UISprite>();
        if (us == null)
        {
            us = sprite.gameObject.AddComponent<UISprite>();
        }

        us.atlas = SystemBase<IconResManager>.Instance.GetIconAtlas(atlasName, string.Empty);
        us.spriteName = spriteName;
    }

    public IEnumerator getPilotSprite(MstSubPilot msp, GameObject sprite)
    {
        FactoryAssetFromAssetBundle<UIAtlas> loader = new FactoryAssetFromAssetBundle<UIAtlas>();

        // The load runs as a coroutine on the lobby entity, and this method yields each frame
        // until the loader reports loaded.
        LocationEntityBase<Lobby>.getInstance().StartCoroutine(loader.loadAsyncIfExists("CommonIcon",msp.img));

        //ロード完了待ち
        for (var loop = new TryLoop().setMethod(() => !loader.isLoaded); loop.Next(); )
        {
            yield return true;
        }
        UISprite us = sprite.GetComponent<UISprite>();
        if (us == null)
        {
            us = sprite.gameObject.AddComponent<UISprite>();
        }

        us.atlas = PrefabCollection.Instantiate<UIAtlas>(loader.LoadAsyncResult, us);
        // Sprite name is the part of img before the first underscore plus "_02": "P001_01" becomes
        // "P001_02".
        string[] pilot_name = msp.img.Split('_');
        string pilot_name_add = pilot_name[0] + "_02";

        us.spriteName = pilot_name_add;

        // A DestroyEventTrigger is attached to the sprite's object after the atlas is assigned.
        us.gameObject.AddComponent<DestroyEventTrigger>();
        yield break;
    }
    #region 　非定形動的　難易度選択
    /// <summary>
    /// Stores the co-op difficulty panel, hides it, and wires its buttons: "item_twitter" starts
    /// the hard battle, "item_review" the easy one, and "collider" hides the panel.
    /// </summary>
    private void AttactCoopDifficulty(VALVORIASendMessageTelegram args)
    {
        _CoopDifficulty = args.gameObject;
        _CoopDifficulty.SetActive(false);

        GameObject difficultyBtnObj = GameObjectExtension.FindDeepest(
            _CoopDifficulty,
            "item_twitter",
            10,
            true);
        UIEventTrigger uie = difficultyBtnObj.GetComponentSafe<UIEventTrigger>();
        EventDelegate.Set(uie.onClick, Event_Select_HeadBattleStart);

        difficultyBtnObj = GameObjectExtension.FindDeepest(
            _CoopDifficulty,
            "item_review",
            10,
            true);
        uie = difficultyBtnObj.GetComponentSafe<UIEventTrigger>();
        EventDelegate.Set(uie.onClick, Event_Select_EasyBattleStart);

        difficultyBtnObj = GameObjectExtension.FindDeepest(
            _CoopDifficulty,
            "collider",
            10,
            true);
        uie = difficultyBtnObj.GetComponentSafe<UIEventTrigger>();
        EventDelegate.Set(uie.onClick, HideCoopDifficulty);
    }
    
    /// <summary>
    /// Plays the matching BGM, creates and flags an online co-op BattleSystemManager, and
    /// initializes it before setting the easy rule id, then hides the panel.
    /// </summary>
    private void Event_Select_EasyBattleStart()
    {
        SystemBase<AudioManager2>.Instance.StopAndPlayBGM("M05_matching", true, 1.0f, null, "UI_Preload");

        SingletonByMonoBehaviour<BattleSystemManager>.CreateInstance(true);
        SingletonByMonoBehaviour<BattleSystemManager>.Instance.IsOnlineBattle = true;
        SingletonByMonoBehaviour<BattleSystemManager>.Instance.IsCoopBattle = true;
        SingletonByMonoBehaviour<BattleSystemManager>.Instance.Initialize();
        SingletonByMonoBehaviour<BattleConfig>.Instance.RuleId = SingletonByMonoBehaviour<Lobby_CoopBattleConfig>.Instance.SelectedStage.ruleIdEasy;

        HideCoopDifficulty();
    }
    /// <summary>
    /// Same sequence as the easy start but with the stage's ruleIdHard.
    /// </summary>
    private void Event_Select_HeadBattleStart()
    {
       SystemBase<AudioManager2>.Instance.StopAndPlayBGM("M05_matching", true, 1.0f, null, "UI_Preload");

		SingletonByMonoBehaviour<BattleSystemManager>.CreateInstance(true);
		SingletonByMonoBehaviour<BattleSystemManager>.Instance.IsOnlineBattle = true;
        SingletonByMonoBehaviour<BattleSystemManager>.Instance.IsCoopBattle = true;
		SingletonByMonoBehaviour<BattleSystemManager>.Instance.Initialize();
        SingletonByMonoBehaviour<BattleConfig>.Instance.RuleId = SingletonByMonoBehaviour<Lobby_CoopBattleConfig>.Instance.SelectedStage.ruleIdHard;

        HideCoopDifficulty();
    }
    #endregion

    /// <summary>
    /// BP情報を表示・非表示にする処理
    /// </summary>
    /// <param name="_show"></param>
    private void ViewBPInfo(bool _show)
    {
        if (_show)
        {
            // 残り時間を算出
            int timeLeft;
            // At or above max BP nothing is recovering, so the timer shows 00:00.
            if (Lobby_CoopBattleConfig.Instance.BP >= Lobby_CoopBattleConfig.Instance.BPMax)
            {
                timeLeft = 0;
            }
            else
            {
                // Remaining seconds are truncated: recover time 300 with 75.4 elapsed gives 224,
                // shown as "03:44".
                timeLeft
                  = (int)(Lobby_CoopBattleConfig.Instance.BPRecoverTime
                          - Lobby_CoopBattleConfig.Instance.BPRecoverElapsedTime);
            }
            // 親を表示
            if (!ComponentExtension.GetActive(_BP_Parent))
            {
                ComponentExtension.SetActive(_BP_Parent, true);
            }
            // TextにBP情報を表示
            System.TimeSpan ts = new System.TimeSpan(0, 0, timeLeft);
            // Only the TimeSpan minute and second parts are shown, so 3700 seconds displays as
            // "01:40".
            _Label_BPRecoverTime.text = string.Format("{0:d2}:{1:d2}", ts.Minutes, ts.Seconds);
     
            // 所有している自然回復アイテムの総所持数を算出
            int item_count = 0;
            // With no recovery item data the count stays 0 and shows "×0".
            GetItemUserData ud = LocationEntityBase<OwnerProfileManager>.getInstance().UserBPRecoveryItem;

            if (ud != null)
			{
				item_count = ud.num;
			}
 
            _Label_BPItemCount.text = string.Format("×{0}", item_count);
 
            // Text以外の残りのBPを算出
            int bp_difference = Mathf.Max(0, Lobby_CoopBattleConfig.Instance.BPMax - Lobby_CoopBattleConfig.Instance.BP);
            // 残りは消滅画像に
            for (int idx = 0; idx < bp_difference; ++idx)
            {
                _Array_BP_Sprite[idx].spriteName = BP_OFF;
            }
            // 表示BP分
            for (int idx = bp_difference; idx < Lobby_CoopBattleConfig.Instance.BPMax; ++idx)
            {
                _Array_BP_Sprite[idx].spriteName = BP_ON;
            }
        }
        // 親を非表示
        else if (ComponentExtension.GetActive(_BP_Parent))
        {
            // Hidden only when currently active, so the call is not repeated every frame.
            ComponentExtension.SetActive(_BP_Parent, false);
        }
    }
}
