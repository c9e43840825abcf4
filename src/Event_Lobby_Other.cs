/*
 * Handles the lobby's Other menu. Each Event_Select_ handler does one of three things: it switches
 * to a sub-screen state with changeState, it assigns BackGroundFrame.additive_state, or it opens a
 * dialog or URL. Most sub-screens also set the footer parameter to OUT and register
 * OnBackButtonOther, which may set the footer back to IN and then returns to LLState_Lobby_Other.
 * Issued-ID and connection data live in static fields shared by every instance; Start binds the
 * save store and loads the issued-ID record, which the ID handlers and save methods then read.
 * Server fetches create a temporary GameObject holding a loader component and queue an action that
 * runs once the loader reports it has loaded.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using static DialogRequestManager;

/// <summary>
/// Record written to the SaveGame store by SaveIdIssue_Save and DataClear and read back by
/// SaveIdIssue_Load. The andapp properties are only read, by Event_Select_Id_Connect; the connect
/// flows keep their results in the static fields of APEvent_Lobby_Other.
/// </summary>
public class Savedata_OtherIdIssued : ISavedata
{
	public string uid			//発行したユーザーUID
	{
		get;
		set;
	}
	public string code			//発行したID
	{
		get;
		set;
	}
	public MyDateTime expiration	//IDの期限
	{
		get;
		set;
	}
	public string andapp_uid			//連携したユーザーUID
	{
		get;
		set;
	}
	public string andapp_code			//IDを連携したID
	{
		get;
		set;
	}
	public MyDateTime andapp_expiration	//IDを連携したIDの期限
	{
		get;
		set;
	}
}

internal class APEvent_Lobby_Other :APEvent_Lobby_ChildBase
{
	/// <summary>
	/// Shared by all instances and null until Start or SaveIdIssue_Load runs, so the ID handlers
	/// and SaveIdIssue_Save depend on that having happened first.
	/// </summary>
	static public Savedata_OtherIdIssued id_issue;
	/// <summary>
	/// Bound by Start; DataClear and SaveIdIssue_Load dereference it, so calling them before Start
	/// throws.
	/// </summary>
	static public SaveGame saveidissue;
	/// <summary>
	/// Filled by SaveIdConnect_Save or Get_AndAppCodeData and kept only in memory, never written to
	/// the save record.
	/// </summary>
	static public string andapp_uid;
	static public string andapp_code;
	static public MyDateTime andapp_expiration;

	void Event_Select_Friend()
	{
	}
	/// <summary>
	/// Sub-screen pattern used by most handlers: switch state, set the footer to OUT, then install
	/// the back handler so Back returns to the Other menu.
	/// </summary>
	void Event_Select_Item()
	{
		changeState(typeof(LLState_Lobby_OtherItem));

		SystemBase<LobbyFooterController>.Instance.ChangeParametor ( "OUT" );
		changeOtherBackButton();
	}
	void Event_Select_Catalog()
	{
		changeState(typeof(LLState_Lobby_OtherCatalog));

		SystemBase<LobbyFooterController>.Instance.ChangeParametor ( "OUT" );
		changeOtherBackButton();
	}
	void Event_Select_Ticket()
	{
		changeState ( typeof ( LLState_Lobby_OtherTicket ) );

		SystemBase<LobbyFooterController>.Instance.ChangeParametor ( "OUT" );
		changeOtherBackButton();
	}
	void Event_Select_UpGrade()
	{
		changeState ( typeof ( LLState_Lobby_OtherUpGrade ) );

		SystemBase<LobbyFooterController>.Instance.ChangeParametor ( "OUT" );
		changeOtherBackButton();
	}
	void Event_Select_Inquiry()
	{
		changeState ( typeof ( LLState_Lobby_OtherInquiry ) );

		SystemBase<LobbyFooterController>.Instance.ChangeParametor ( "OUT" );
		changeOtherBackButton();
	}
	void Event_Select_Hint()
	{
		changeState ( typeof ( LLState_Lobby_OtherHint ) );
	}
	/// <summary>
	/// Help is assigned to additive_state instead of going through changeState, and neither the
	/// footer nor the back handler is changed.
	/// </summary>
	void Event_Select_Help()
	{
		BackGroundFrame.additive_state = new LLState_Lobby_OtherHelp ();
	}
	void Event_Select_Social()
	{
		changeState ( typeof ( LLState_Lobby_OtherSocial ) );

		SystemBase<LobbyFooterController>.Instance.ChangeParametor ( "OUT" );
		changeOtherBackButton();
	}
	void Event_Select_Id_Issued()
	{
		// Shows the unissued screen when no ID has been issued or its expiration has passed; for
		// example, an expiration of yesterday gives Unissued.
		if (id_issue.uid == null || id_issue.expiration.datetime < DateTime.Now) {
			changeState(typeof(LLState_Lobby_OtherIdUnissued));
		} else {
			changeState(typeof(LLState_Lobby_OtherIdIssued));
		}
	}
	void Event_Select_Id_Unissued()
	{
		// Makes the same decision using GetJstTime() of the expiration, and also sets up the
		// footer and back button.
		if (id_issue.uid == null || id_issue.expiration.GetJstTime() < DateTime.Now) {
			changeState(typeof(LLState_Lobby_OtherIdUnissued));
		} else {
			changeState(typeof(LLState_Lobby_OtherIdIssued));
		}

		SystemBase<LobbyFooterController>.Instance.ChangeParametor ( "OUT" );
		changeOtherBackButton();
	}
	void Event_Select_Id_Connect()
	{
		// A missing connection uid means unconnected, while a null expiration counts as not
		// expiring, so a uid with no expiration shows the connected screen.
		if (id_issue.andapp_uid == null || (id_issue.andapp_expiration != null && id_issue.andapp_expiration.datetime < DateTime.Now)) {
			changeState(typeof(LLState_Lobby_OtherIdUnConnect));
		} else {
			changeState(typeof(LLState_Lobby_OtherIdConnect));
		}
	}
	void Event_Select_Id_UnConnect()
	{
		// The screen is chosen only after the server reply arrives, inside Get_AndAppCodeData.
		Get_AndAppCodeData ();
	}
	void Event_Select_Id_Result()
	{
		changeState(typeof(LLState_Lobby_OtherIdResult));
	}

	void Event_Select_Story()
	{
		changeState ( typeof ( LLState_Lobby_OtherMissionListStory ) );

		SystemBase<LobbyFooterController>.Instance.ChangeParametor ( "OUT" );
		changeOtherBackButton();
	}

	void Event_Select_Name_Modify()
	{
		changeState ( typeof( LLState_Lobby_OtherNameModify ) );

		SystemBase<LobbyFooterController>.Instance.ChangeParametor ( "OUT" );
		changeOtherBackButton();
	}
	void Event_Select_Settings()
	{
		changeState ( typeof( LLState_Lobby_OtherSettings ) );

		SystemBase<LobbyFooterController>.Instance.ChangeParametor ( "OUT" );
		changeOtherBackButton();
	}
	void Event_Select_Key_Config()
	{
		changeState ( typeof( LLState_Lobby_OtherKeyConfig ) );

		SystemBase<LobbyFooterController>.Instance.ChangeParametor ( "OUT" );
		changeOtherBackButton();
	}
	void Event_Select_Agreement()
	{
		// SubCategory selects which page LLState_WebPageBanner shows; the three handlers below
		// follow the same pattern with other keys.
		BannerList BL		= new BannerList();
		BL.SubCategory		= "agreement";
		BackGroundFrame.additive_state = new LLState_WebPageBanner( BL, false);
	}
	void Event_Select_Copyright()
	{
		BannerList BL		= new BannerList();
		BL.SubCategory		= "copyright";
		BackGroundFrame.additive_state = new LLState_WebPageBanner( BL, false);
	}
	void Event_Select_Purchase_Law()
	{
		BannerList BL		= new BannerList();
		BL.SubCategory		= "purchase_law";
		BackGroundFrame.additive_state = new LLState_WebPageBanner( BL, false);
	}

	void Event_Select_Purchase_Law2()
	{
		BannerList BL		= new BannerList();
		BL.SubCategory		= "purchase_law2";
		BackGroundFrame.additive_state = new LLState_WebPageBanner( BL, false);
	}

	void Event_Select_Private_Policy()
	{
		// The URL comes from the message table under a key shared with the inquiry screen.
		string text = Messages.get ( BackGroundFrame.getInstance().transform, "APEvent_Lobby_OtherInquiry.GetUrl_Privacy" );
		Application.OpenURL ( text );
	}

	void Event_Select_StampSetting()
	{
		changeState ( typeof( LLState_Lobby_OtherStampSetting ) );

		SystemBase<LobbyFooterController>.Instance.ChangeParametor ( "OUT" );
		changeOtherBackButton();
	}

	void Event_Select_ShowPoint()
	{
		UserProfile profile = ParameterUserProfile.OwnerProfile;
		// The formatted text is split on commas: part 0 is the dialog body and part 1 the button
		// label, so without a comma messages[1] throws.
		string[] messages	= Messages.get( transform, "APEvent_Lobby_Other.Event_Select_ShowPoint" ,profile.totalPaidPoint, profile.paidPoint, profile.freePoint ).Split(',');

		var commands		= new Dictionary<DialogController.selector, DialogController.Customize>() {
			{	DialogController.selector.third,	new DialogController.Customize(){
				text		= messages[1],			//有料石/無料石
				action		= () => DialogController.setActive(false),
			}},
		};
		DialogController.setActive ( messages[0], commands);
	}

	void Event_Select_degree()
	{
		Debug.Log("Event_Select_Degree");
		changeState ( typeof ( LLState_Lobby_OtherDegree ) );

		SystemBase<LobbyFooterController>.Instance.ChangeParametor ( "OUT" );
		changeOtherBackButton();
	}

	void Start () 
	{
		// The store is fetched once for all instances; every later Start reuses it but still
		// reloads the record.
		if(saveidissue == null)
		{
			saveidissue			= LocationDefault<BackGroundFrame>.getSaveInstance();
		}
		SaveIdIssue_Load();
	}

	static public void SaveIdIssue_Save( System.Action callback )
	{
		// Host object for the loader; it is destroyed only inside SaveAction, after the data has
		// arrived.
		GameObject get = new GameObject();
		LoadJsons_TakeoverStart jsons_takeoverstart = get.AddComponent<LoadJsons_TakeoverStart>();
		System.Action SaveAction = () => {
			// Only the record keyed "0" is used; its uid, code and expiration overwrite id_issue
			// before it is persisted.
			TakeOverStart start = jsons_takeoverstart.Get<TakeOverStart>("0");
			id_issue.uid = start.uid;
			id_issue.code = start.code;
			id_issue.expiration = start.expiration;
			saveidissue.Store<Savedata_OtherIdIssued>( id_issue );

			Destroy(get);
			// The callback runs after the store and before the footer and back button are reset; a
			// null callback throws here.
			callback.Invoke ();
			SystemBase<LobbyFooterController>.Instance.ChangeParametor ( "OUT" );
			changeOtherBackButton();
		};
		
		// The queued action fires once the condition returns true, that is, when the loader
		// reports it has loaded.
		QueboxCollection.createQueboxAndAddQue
			(
				"SaveIdIssue_Save",
				//条件
				() => { return jsons_takeoverstart.isLoaded();},
				//実行動作
				()=> {
					SaveAction.Invoke();
				}
			);
	}

	static public void SaveIdConnect_Save( System.Action callback )
	{
		GameObject get = new GameObject();
		LoadJsons_ConnectCodeStart jsons_ConnectCodeStart = get.AddComponent<LoadJsons_ConnectCodeStart>();
		// The owner's user id is given to the loader before the load is awaited.
		jsons_ConnectCodeStart.user_uid_str = ParameterUserProfile.OwnerProfile.userUidD12;

		System.Action SaveAction = () => {
			ConnectCodeStart start = jsons_ConnectCodeStart.Get<ConnectCodeStart>("0");
			// Results go only into the static andapp fields; nothing is stored to the save record.
			andapp_uid = start.uid;
			andapp_code = start.code;
			andapp_expiration = start.expiration;

			Destroy(get);
			callback.Invoke ();
			SystemBase<LobbyFooterController>.Instance.ChangeParametor ( "OUT" );
			changeOtherBackButton();
			
		};
		
		QueboxCollection.createQueboxAndAddQue
			(
				"SaveIdConnect_Save",
				//条件
				() => { return jsons_ConnectCodeStart.isLoaded(); },
				//実行動作
				()=> {
					SaveAction.Invoke();
				}
			);
	}

	public void Get_AndAppCodeData()
	{
		GameObject get = new GameObject();
		LoadJsons_GetAndAppCodeData jsons_getandappcodedata = get.AddComponent<LoadJsons_GetAndAppCodeData>();

		System.Action GetAction = () => {
			GetAndAppCodeData codedata = jsons_getandappcodedata.Get<GetAndAppCodeData>("0");
			// This status is checked before codedata is used, so in the not-found case the static
			// andapp fields keep their old values.
			if(jsons_getandappcodedata.dataStatus == 2100033)	//見つからない
			{
				changeState(typeof(LLState_Lobby_OtherIdUnConnect));
			} else
				if (codedata.expiration != null && codedata.expiration.datetime < DateTime.Now) {
					changeState (typeof(LLState_Lobby_OtherIdUnConnect));
			} else {
				andapp_uid = codedata.userUid;
				andapp_code = codedata.code;
				andapp_expiration = codedata.expiration;
				changeState(typeof(LLState_Lobby_OtherIdConnect));
			}
			// Cleanup and the footer and back-button setup run on every branch.
			Destroy(get);
			SystemBase<LobbyFooterController>.Instance.ChangeParametor ( "OUT" );
			changeOtherBackButton();
		};
		
		QueboxCollection.createQueboxAndAddQue
			(
				"Get_AndAppCodeData",
				//条件
				() => { return jsons_getandappcodedata.isLoaded(); },
				//実行動作
				()=> {
					GetAction.Invoke();
				}
			);
	}

	static public void DataClear()
	{
		// Persists an empty record, so afterwards Event_Select_Id_Issued and
		// Event_Select_Id_Connect both pick their unissued and unconnected screens.
		id_issue = new Savedata_OtherIdIssued();
		saveidissue.Store<Savedata_OtherIdIssued>( id_issue );

	}

	static public Savedata_OtherIdIssued SaveIdIssue_Load()
	{
		id_issue = saveidissue.Read<Savedata_OtherIdIssued>();
		// When nothing was saved, an empty record is used so callers can read uid without checking
		// id_issue for null.
		if(id_issue == null )
		{
			id_issue = new Savedata_OtherIdIssued();
		}
		return id_issue;
	}


	void Event_Select_Return()
	{
		// The message needs three comma-separated parts: body, confirm label and cancel label.
		string[] messages	= Messages.get( transform, "APEvent_Lobby_Other.Event_Select_Return").Split(',');
		
		var commands		= new Dictionary<DialogController.selector, DialogController.Customize>() {
			{	DialogController.selector.first,	new DialogController.Customize(){
				text		= messages[1],
				action		= () => {
					DialogController.setActive(false);
					// Confirming closes the dialog, then sets next_state to a new
					// LLState_BootFrame(true).
					BackGroundFrame.next_state = new LLState_BootFrame(true);  
				},
			}},
			{	DialogController.selector.second,	new DialogController.Customize(){
				text		= messages[2],
				action		= () => DialogController.setActive(false),
			}}
		};
		DialogController.setActive ( messages[0], commands);
	}

	void Event_Select_EventLoginBonus()
	{
		BackGroundFrame.additive_state = new LLState_EventLoginBonus(true);  
	}

	void Event_Select_LoginBonus()
	{
		BackGroundFrame.additive_state = new LLState_LoginBonus(true);  
	}

	public static void CheckStorageCapacity()
	{
		int availableStorageMB = int.MaxValue;
		int need_storage_capacity_mb	= Define._need_storage_capacity_mb;
		availableStorageMB	= APEvent_Lobby_Other.AvailableStorageMB;
		// Warns only when free space is strictly below the requirement; with a requirement of 200,
		// 195 MB free warns and exactly 200 MB does not.
		if(availableStorageMB < need_storage_capacity_mb)
		{
			// Part 2 is the button label; parts 0 and 1 are passed to the dialog together as a
			// string array.
			string[] messages	= Messages.get( BackGroundFrame.getInstance().transform, "BackGround.NoFreeSpace", need_storage_capacity_mb ).Split(',');
			var commands = new Dictionary<DialogController.selector, DialogController.Customize>() {
				{	DialogController.selector.third,	new DialogController.Customize(){
					text = messages[2],
					action = () => { 
						DialogController.setActive(false);
					},
				}},
			};
			DialogController.setActive( new string[] { messages[0],messages[1] }, commands, Request.RequestType.message );
		}
	}

	public static int AvailableStorageMB
	{
		get
		{
			long availableBytes = 0;
			int mbyte = 1024 * 1024;
			try
			{
				// Queries Android's StatFs for the cache path; any exception from the Java bridge
				// goes to the catch.
				AndroidJavaObject stats = new AndroidJavaObject("android.os.StatFs",
				                                                Application.temporaryCachePath);
				if (stats != null){
					int availableBlocks = stats.Call<int>("getAvailableBlocks");
					int blockSize = stats.Call<int>("getBlockSize");
					// Casting to long before multiplying keeps the product from overflowing int;
					// for example, 50,000 blocks of 4,096 bytes gives 204,800,000 bytes.
					availableBytes = (long)availableBlocks * blockSize;
				}
			}
			catch (Exception)
			{
				// On failure it reports one MB above the requirement, so CheckStorageCapacity
				// shows no warning.
				availableBytes = (Define._need_storage_capacity_mb + 1) * mbyte;
			}

			// Integer division truncates, so 204,800,000 / 1,048,576 gives 195.
			int Maxsize = (Int32)(availableBytes / mbyte);

			return Maxsize;
		}
	}
	
	void Event_DebugMenu()
	{
		changeState ( typeof( LLState_Lobby_OtherDebug ) );
	}

	static public void changeOtherBackButton()
	{
		// Registered each time a sub-screen opens, so Back always runs OnBackButtonOther.
		SetBackButtonAction ( 
			                 () => {
				OnBackButtonOther();
			}
		);
	}

	static public void OnBackButtonOther()
	{
		// The footer goes back to IN only when it currently shows just back and home; the state
		// returns to the Other menu in every case.
		if(LobbyFooterController.IsFooterBackAndHomeOnly())
		{
			SystemBase<LobbyFooterController>.Instance.ChangeParametor ( "IN" );
		}
		changeState(typeof(LLState_Lobby_Other));
	}

	public static void ChangeGraphics( int _index )
	{
		int index = _index;
		// Values 0 to 3 map to the four presets; any other value logs a message and falls back to
		// the low preset.
		switch ( index ) {
		case 0:
			ChangeGraphic_Low ();
			break;

		case 1:
			ChangeGraphic_Middle ();
			break;

		case 2:
			ChangeGraphic_High ();
			break;
		case 3:
			ChangeGraphic_God ();
			break;
			
		default:
			Debug.Log ( "不正な値です" );
			ChangeGraphic_Low ();
			break;
		}
	}
	public static void ChangeGraphic_Low ()
	{
		int index = 0;
		// Applies resolution preset 0 only if the loader settings hold at least one entry,
		// otherwise it just logs. The other ChangeGraphic_ methods do the same for indices 1 to 3,
		// so with three settings the top preset only logs.
		if ( LoaderSetting.instance.ScreenResolutionSettings.Count > index ) {
			SingletonByMonoBehaviour<ScreenResolution>.Instance.Set ( index );
			Debug.Log ( "低画質にしました" );
		}
		else {
			Debug.Log ( "変更に失敗しました" );
		}
	}
	public static void ChangeGraphic_Middle ()
	{
		int index = 1;
		if ( LoaderSetting.instance.ScreenResolutionSettings.Count > index ) {
			SingletonByMonoBehaviour<ScreenResolution>.Instance.Set ( index );
			Debug.Log ( "中画質にしました" );
		} else {
			Debug.Log ( "変更に失敗しました" );
		}
	}
	public static void ChangeGraphic_High ()
	{
		int index = 2;
		if ( LoaderSetting.instance.ScreenResolutionSettings.Count > index ) {
			SingletonByMonoBehaviour<ScreenResolution>.Instance.Set ( index );
			Debug.Log ( "高画質にしました" );
		}
		else {
			Debug.Log ( "変更に失敗しました" );
		}
	}

	public static void ChangeGraphic_God ()
	{
		int index = 3;
		if ( LoaderSetting.instance.ScreenResolutionSettings.Count > index ) {
			SingletonByMonoBehaviour<ScreenResolution>.Instance.Set ( index );
			Debug.Log ( "神画質にしました" );
		}
		else {
			Debug.Log ( "変更に失敗しました" );
		}
	}
}
