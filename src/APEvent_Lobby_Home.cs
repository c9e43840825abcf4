/*
 * Handles the lobby home screen's button events and routes each one to a lobby state through the
 * base class's changeState, NextState or NextRootState, with most handlers doing nothing while the
 * home tutorial runs. The Attach_ handlers receive UI objects through a
 * VALVORIASendMessageTelegram and store them on the Lobby_Home instance from LocationEntityBase,
 * where the static properties and event handlers read them back. The debug part-equip flow has
 * three steps. Attach_Select_Part fills the static label list in index order,
 * Event_Send_TelmerioData parses those labels, and SendTelmerioOfPartCoroutine builds one equip
 * request per changed slot. The remaining handlers hide and restore the menu panels, dispatch
 * banners by their state type, and show or hide the news text.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using UnityEngine;

/// <summary>
/// ロビーメニューシーン用プレイヤーイベント
/// </summary>
public class APEvent_Lobby_Home : APEvent_Lobby_ChildBase
{
	/// <summary>
	/// Shared by every instance because it is static. Attach_Select_PartCoroutine appends labels so
	/// that list index 0, 1 and 2 holds the part label for slot 1, 2 and 3; Event_Send_TelmerioData
	/// reads those three indices.
	/// </summary>
	public static List<UILabel> _DebugPartList = new List<UILabel>(3);
	public static UILabel _DebugSubPilot = new UILabel();
	/// <summary>
	/// Ticket counters for SendTelmerioOfPartCoroutine: each call takes the current wait count as
	/// its number, and the end count rises by one as each request is written.
	/// </summary>
	public static int _DebugPartWaitCount = 0;
	public static int _DebugPartEndCount = 0;

    public BannerList myBanner;

    public Vector2 lastdelta;
    [SerializeField]
    private float _centermove_limit;

	/// ギフトボタン押下
	private void Event_Select_Giftbox()
    {
        // While the home tutorial is running this button does nothing. Most handlers here share
        // this guard, but Lab, Gacha, Shop, Other, Dungeon and Mission do not check it.
        if (APEvent_PlayerGuide.IsHomeTutorial()) return;
        changeState(typeof(LLState_Lobby_PresentBox));
    }

    /// <summary>
    /// 戦績ボタン押下
    /// </summary>
    private void Event_Select_BattleRecord()
    {
        if (APEvent_PlayerGuide.IsHomeTutorial()) return;
        changeState(typeof(LLState_Lobby_BattleRecord));
    }
    /// <summary>
    /// フレンドボタン押下
    /// </summary>
    private void Event_Select_FriendMenu()
    {
        if (APEvent_PlayerGuide.IsHomeTutorial()) return;
        changeState(typeof(LLState_Lobby_FriendMenu));
    }

    /// テレグラムボタン押下
    private void Event_Select_Telegram()
    {
        if (APEvent_PlayerGuide.IsHomeTutorial()) return;
        {
            // The info page opens only when no LLState_WebPageBanner is already added to the
            // background frame, so pressing the button twice does not stack two pages.
            LLState_WebPageBanner wpView = LocationEntityBase<BackGroundFrame>.getInstance().getAdditionStateInstance<LLState_WebPageBanner>();
            if (wpView == null)
            {
                BannerList banner = new BannerList();
                banner.SubCategory = "info";
                BackGroundFrame.additive_state = new LLState_WebPageBanner(banner);
            }
        }
    }

    /// <summary>
    /// ラボボタン押下
    /// </summary>
    private void Event_Select_Lab()
    {
        NextRootState(typeof(LLState_Lobby_Lab));
    }
    /// <summary>
    /// ガシャボタン押下
    /// </summary>
    Action _SequenceStarter = () =>
        {
            // These lambdas are field initializers and cannot use the instance, so the changeState
            // they call is static; the handlers below pass them to NextState instead of switching
            // state directly.
            changeState(typeof(LLState_Lobby_Gasha));
        };
    private void Event_Select_Gacha()
    {
        NextState(_SequenceStarter);
    }
    /// <summary>
    /// ショップボタン押下
    /// </summary>
    Action _SequenceStarter2 = () =>
    {
        changeState(typeof(LLState_Lobby_Shop));
    };
    private void Event_Select_Shop()
    {
        NextState(_SequenceStarter2);
    }
    /// <summary>
    /// その他ボタン押下
    /// </summary>
    Action _SequenceStarter3 = () =>
    {
        changeState(typeof(LLState_Lobby_Other));
    };
    private void Event_Select_Other()
    {
        NextState(_SequenceStarter3);
    }
    /// <summary>
    /// 冒険する
    /// </summary>
    Action _SequenceStarter4 = () =>
    {
        return;
    };
    private void Event_Select_Dungeon()
    {
        NextState(_SequenceStarter4);
    }

    /// <summary>
    /// プロフィールボタン押下
    /// </summary>
    private void Event_Select_Profile()
    {
        if (APEvent_PlayerGuide.IsHomeTutorial()) return;
        // Opens the profile dialog for the player's own profile.
        PlayerProfileDialog.SetActive(true, ParameterUserProfile.OwnerProfile);
    }

    /// <summary>
    /// ミッションボタン押下
    /// </summary>
    private void Event_Select_Mission()
    {
        changeState(typeof(LLState_Lobby_MissionList));
    }

    /// <summary>
    /// ドラッグフィールド押下切り替え
    /// </summary>
    private void Event_Debug_Change_Telmerio()
    {
    }
    /// <summary>
    /// デバッグ用ロードコンテナ書き換え
    /// </summary>
    private void Event_Debug_SetContainer()
    {
		var bc = base.gameObject.ReAddingComponent<LoadJsons_SetBattleContainer>();
		bc.ContainerType = 2;
    }
    /// <summary>
    /// デバッグ用ロードpaid/rare書き換え
    /// </summary>
    private void Event_Debug_SetPoint_paid_rare()
    {
        // AddComponent runs on every press, so each press attaches another LoadJsons_SetPoint with
        // both values set to 1000.
        var bc = base.gameObject.AddComponent<LoadJsons_SetPoint>();
		bc.set_paid = 1000;
		bc.set_rare = 1000;
	}
	/// <summary>
	/// デバッグ用アセンブルシーケンス
	/// </summary>
	private void Event_Send_TelmerioData()
	{
		LobbyCharacterController ctrl = SingletonByMonoBehaviour<LobbyCharacterManager>.Instance.ShowChar;
		int next = -1;
		// A slot is sent only when its label parses as an int, is not -1 and differs from the part
		// already equipped; for example, text "abc", "-1" or the current id all skip that slot.
		if( int.TryParse( _DebugPartList[0].text, out next )
		&&  next != -1
		&&  ctrl.TrnData.subPartsId_1 != next
		){
			// Slot numbers 1 to 3 match list indices 0 to 2, and each slot starts its own
			// coroutine with the component currently on the object.
			StartCoroutine( SendTelmerioOfPartCoroutine( base.gameObject.GetComponent<LoadJsons_EquipInventoryParts>(), 1, next ) );
		}
		if( int.TryParse( _DebugPartList[1].text, out next )
		&&  next != -1
		&&  ctrl.TrnData.subPartsId_2 != next
		){
			StartCoroutine( SendTelmerioOfPartCoroutine( base.gameObject.GetComponent<LoadJsons_EquipInventoryParts>(), 2, next ) );
		}
		if( int.TryParse( _DebugPartList[2].text, out next )
		&&  next != -1
		&&  ctrl.TrnData.subPartsId_3 != next
		){
			StartCoroutine( SendTelmerioOfPartCoroutine( base.gameObject.GetComponent<LoadJsons_EquipInventoryParts>(), 3, next ) );
		}
	}

	/// <summary>
	/// コンテナ画面
	/// </summary>
	static public void Call_Event_Select_Container()
	{
        // The footer slides out unless it is in back-and-home-only mode, and then the container
        // becomes the new root state.
        if (!LobbyFooterController.IsFooterBackAndHomeOnly())
            SystemBase<LobbyFooterController>.Instance.ChangeParametor("OUT");
		NextRootState( typeof(LLState_Lobby_Container) );
	}
	public void Event_Select_Container()
	{
        if (APEvent_PlayerGuide.IsHomeTutorial()) return;
		Call_Event_Select_Container();
	}

	/// <summary>
	/// デバッグ用アセンブルシーケンス
	/// </summary>
	IEnumerator SendTelmerioOfPartCoroutine( LoadJsons_EquipInventoryParts json, int index, int equipID )
	{
		// Takes a ticket, then waits only while the given component exists, has not loaded, and
		// this ticket equals the end count. A call whose ticket differs from the end count goes on
		// at once.
		var partWaitNumber = _DebugPartWaitCount++;
		while( json!=null && !json.isLoaded() && partWaitNumber==_DebugPartEndCount ) yield return 0;

		// Writes the request for one slot: the shown character's inventory id, the slot number
		// from 1 to 3, and the chosen equip id.
		var loadJson = base.gameObject.ReAddingComponent<LoadJsons_EquipInventoryParts>();
		loadJson.UserInventoryId	= SingletonByMonoBehaviour<LobbyCharacterManager>.Instance.ShowChar.TrnData.userInventoryId;
		loadJson.SubPartsNumber		= index;
		loadJson.EquipId			= equipID;
		// Advances the end count after the request fields are set, which lets the next ticket's
		// number match.
		++_DebugPartEndCount;
	}

	private void Event_Debug_OfflineBattle()
	{
		SystemBase<AudioManager2>.Instance.StopBGM( 0f );
		SingletonByMonoBehaviour<BattleSystemManager>.CreateInstance( true );
		// IsOnlineBattle is set before Initialize, so initialization already runs in offline mode.
		SingletonByMonoBehaviour<BattleSystemManager>.Instance.IsOnlineBattle = false;
		SingletonByMonoBehaviour<BattleSystemManager>.Instance.Initialize();
	}



    private void Attach_notice_gift(VALVORIASendMessageTelegram args)
    {
        // Attach handlers like this one store the sent object, or its UILabel, on the Lobby_Home
        // instance so that other code can reach it later.
        LocationEntityBase<Lobby_Home>.getInstance().GiftLabel = args.gameObject.GetComponent<UILabel>();
    }
    private void Attach_notice(VALVORIASendMessageTelegram args)
    {
        LocationEntityBase<Lobby_Home>.getInstance().Notice = args.gameObject;
    }
    private void Attach_FriendRequestLabel(VALVORIASendMessageTelegram args)
    {
        LocationEntityBase<Lobby_Home>.getInstance().FriendRequestLabel = args.gameObject.GetComponent<UILabel>();
    }
    private void Attach_FriendRequestNotice(VALVORIASendMessageTelegram args)
    {
        LocationEntityBase<Lobby_Home>.getInstance().FriendRequestNotice = args.gameObject;
    }

    private void Attach_CharDraggableCollider(VALVORIASendMessageTelegram args)
    {
    }

	private void Attach_SubPilotListBasePrefab( VALVORIASendMessageTelegram args )
	{
		// The dialog's singleton may not exist yet when the prefab arrives, so a coroutine holds
		// the object until it does.
		StartCoroutine( Attach_SubPilotListBasePrefabCoroutine( args.gameObject ) );
	}
	private void Attach_BigTelmerioBasePrefab( VALVORIASendMessageTelegram args )
	{
		StartCoroutine( Attach_BigTelmerioBasePrefabCoroutine( args.gameObject ) );
	}

	private IEnumerator Attach_SubPilotListBasePrefabCoroutine( GameObject obj )
	{
		while( ListDialog<SubPilotDialog>.Instance==null ) yield return 0;
		// Polls once per frame until the SubPilotDialog list exists, then hands it the prefab.
		ListDialog<SubPilotDialog>.Instance.BasePrefab = obj;
	}
	private IEnumerator Attach_BigTelmerioBasePrefabCoroutine( GameObject obj )
	{
		while( ListDialog<BigTelmerioDialog>.Instance==null ) yield return 0;
		ListDialog<BigTelmerioDialog>.Instance.BasePrefab = obj;
	}

	private void Attach_Select_Part( VALVORIASendMessageTelegram args )
	{
		GameObject obj = args.gameObject;
		// Parameter must parse as an int or int.Parse throws. Event_Send_TelmerioData reads indices 0
		// to 2, so three labels are expected.
		int index = int.Parse( args.Parameter );
		StartCoroutine( Attach_Select_PartCoroutine( obj.GetComponentInChildren<UILabel>(), index ) );
	}
	/// <summary>
	/// Waits until the list length equals this label's index, so each label lands at its own
	/// position. For example, if label 2 arrives first, it waits until labels 0 and 1 have been
	/// added.
	/// </summary>
	private IEnumerator Attach_Select_PartCoroutine( UILabel label, int index )
	{
		// 順番を出来る限り守らせる為。
		while( _DebugPartList.Count!=index ) yield return 0;
		_DebugPartList.Add( label );
	}
	private void Attach_Select_SubPilot( VALVORIASendMessageTelegram args )
	{
		GameObject obj = args.gameObject;
		// Only one sub-pilot label is kept; a later attach replaces the earlier one.
		_DebugSubPilot = obj.GetComponentInChildren<UILabel>();
	}


    /// <summary>
    /// These static properties hold no state of their own; they forward to the fields on the
    /// Lobby_Home instance, so static methods can use them.
    /// </summary>
    static private GameObject mBattleBtn
    {
        set { LocationEntityBase<Lobby_Home>.getInstance().mBattleBtn = value; }
        get { return LocationEntityBase<Lobby_Home>.getInstance().mBattleBtn; }
    }

    static private GameObject mNewsMessage
    {
        set { LocationEntityBase<Lobby_Home>.getInstance().mNewsMessage = value; }
        get { return LocationEntityBase<Lobby_Home>.getInstance().mNewsMessage; }
    }

    float centermove_limit
    {
        get {
            // A zero value, such as an unset inspector field, is replaced on first read by 10% of
            // the screen width, e.g. 128 for a 1280-pixel screen. Any other value, including a
            // negative one, is returned as stored.
            if (_centermove_limit == 0)
            {
                _centermove_limit = Screen.width * 0.1f;
            }

            return _centermove_limit; }
    }

    // == バトル開始ボタンを隠す == >>>>

    private void Attach_battle_button()
    {
        // Stores this component's own game object rather than an object from a telegram.
        mBattleBtn = this.gameObject;
    }

    static public void Check_Enable_BattleButton()
    {
        // Shows the battle button only once the ".PGuide_Menu_AreaMap" guide is cleared, and does
        // nothing if no button has been attached.
        var isClear = APEvent_PlayerGuide.isClear(".PGuide_Menu_AreaMap");
        if (mBattleBtn != null) NGUITools.SetActive(mBattleBtn, isClear);
    }

    // << バトル開始ボタンを隠す == <<<<

    // == 掲示物非表示 == >>>>
    public List<string> HideMenuBlacklist
    {
        get
        {
            // Panel names in this list keep their alpha when the menu is hidden or restored.
            return LocationEntityBase<Lobby_Home>.getInstance().HideMenuBlacklist;
        }
    }

	private void Event_Select_HideMenu()
	{
        // Makes every panel in UIPanel.list transparent unless its name is on the blacklist; the
        // panels stay active.
        foreach (var panel in UIPanel.list)
        {
            if (!HideMenuBlacklist.Contains(panel.name))
            {
                panel.alpha = 0;
            }
        }

        LocationEntityBase<Lobby_Home>.getInstance().isHideMenu = true;
        // Sets the flag, then creates the ".hide_menu" object under the home UIRoot, which gives a
        // way back from hidden mode.
        LoaderAttatch.CreateAutoComponentObjectFromIndex(
            LocationEntityBase<Lobby_Home>.getInstance().GetComponentInChildren<UIRoot>().gameObject, ".hide_menu");
	}

    private void Attach_HideMenu_Ui(VALVORIASendMessageTelegram arg)
    {
        // Stores the object that Event_Select_BackFromHide destroys.
        LocationEntityBase<Lobby_Home>.getInstance().hide_back_ui = arg.gameObject;
    }

	private void Event_Select_BackFromHide()
	{
        // Destroys the back UI at once, before the panels are shown again.
        DestroyImmediate(LocationEntityBase<Lobby_Home>.getInstance().hide_back_ui);

        LocationEntityBase<Lobby_Home>.getInstance().isHideMenu = false;
        foreach (var panel in UIPanel.list)
        {
            if (!HideMenuBlacklist.Contains(panel.name))
            {
                // Every panel not on the blacklist is set to full alpha, whatever its alpha was
                // before hiding.
                panel.alpha = 1;
            }
        }
	}

    // << 掲示物非表示 == <<<<
    // == バナー == >>>>
    private void Event_Select_Bannar()
    {
        if (APEvent_PlayerGuide.IsHomeTutorial()) return;

        // Plays the click sound, then dispatches this object's banner from the Lobby_Home object.
        SystemBase<AudioManager2>.Instance.ReqSE("SYS_CLICK", "UI_Preload");
        Debug.Log("! {0}", myBanner.State.ToString());
        Event_Select_Bannar_Static(myBanner, LocationEntityBase<Lobby_Home>.getInstance().gameObject);
    }
    public static bool VSequenceIsfirsttimesave
    {
        set {
            LocationEntityBase<Lobby>.getInstance().VSequenceIsfirsttimesave = value;
        }
        // When no Lobby instance exists, the getter returns true instead of reading the field; the
        // setter has no such check.
        get
        {
            // ロビーを抜けて、バナーを開く時にゲッターが呼ばれて例外が発生する
            return LocationEntityBase<Lobby>.getInstance() ? LocationEntityBase<Lobby>.getInstance().VSequenceIsfirsttimesave : true;
        }

    }

    public static void Event_Select_Bannar_Static(BannerList b, GameObject from, Action resultAction = null)
    {
        // The banner's state type selects the branch: the two web-page types open an overlay and
        // return, while gacha, battle event and any other type switch the lobby state.
        Type bannerType = b.StateType;
        string WebURL = b.EventWebview;

        if (typeof(LLState_WebPageBanner) == bannerType)
        {
            // Stores the banner's web URL in SubCategory before the page is created, and opens the
            // page only if none of that type is already shown.
            b.SubCategory = WebURL;
            LLState_WebPageBanner wpView = LocationEntityBase<BackGroundFrame>.getInstance().getAdditionStateInstance<LLState_WebPageBanner>();
            if (wpView == null)
            {
                BackGroundFrame.additive_state = new LLState_WebPageBanner(b);
            }
            return;
        }
        else if (typeof(LLState_WebPageBannerSilent) == bannerType)
        {
            b.SubCategory = WebURL;
            LLState_WebPageBannerSilent wpView = LocationEntityBase<BackGroundFrame>.getInstance().getAdditionStateInstance<LLState_WebPageBannerSilent>();
            if (wpView == null)
            {
                BackGroundFrame.additive_state = new LLState_WebPageBannerSilent(b);
            }
            return;
        }
        else if (typeof(LLState_Lobby_Gasha) == bannerType)
        {
            // Switches the root state first, then sets the enclosure id that GachaTopMenu should
            // open.
            APEvent_Lobby_ChildBase.NextRootState(bannerType);
            GachaTopMenu.AwakeEnclosureId = b.EnclosureId;
        }
        else if (typeof(LLState_Lobby_BattleEventInfo) == bannerType)
        {
            // Sets the event stage id before changing state, so the battle event screen can read
            // it.
            Lobby_CoopBattleConfig.SetEventStageId(b.EventId);
			APEvent_Lobby_ChildBase.changeState(bannerType);
        }
        else
        {
			APEvent_Lobby_ChildBase.changeState(bannerType);
        }
    }

    // << バナー == <<<<

    // == お知らせ　テキスト == >>>>
    private void Event_Select_News()
    {
        // ここは使わない
        Debug.Log(" -----------> APEvent_Lobby_Home::Event_Select_News <-----------");
    }

    public static void Set_News_Message(String aStr)
    {
        if (mNewsMessage == null)
            return;

        // The parent is shown first. If the object has no UILabel, the method returns early and
        // the parent stays visible.
        mNewsMessage.transform.parent.gameObject.SetActive(true);

        UILabel targetLabel = mNewsMessage.GetComponent<UILabel>();
        if (targetLabel == null)
            return;

        // A null or empty string clears the label and hides the parent; any other text is shown
        // with its parent visible.
        if (String.IsNullOrEmpty(aStr))
        {
            targetLabel.text = String.Empty;
            mNewsMessage.transform.parent.gameObject.SetActive(false);
        }
        else
        {
            targetLabel.text = aStr;
            mNewsMessage.transform.parent.gameObject.SetActive(true);
        }
    }

    private void Attach_News_Message(VALVORIASendMessageTelegram args)
    {
        mNewsMessage = args.gameObject;
        // Keeps the news object and hides its parent until Set_News_Message supplies text.
        args.gameObject.transform.parent.gameObject.SetActive(false);
    }

    // << お知らせ　テキスト == <<<<


}
