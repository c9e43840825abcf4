/*
 * Drives the lobby screen as a location state with switchable child screens. The constructor
 * stores an optional screen to open first in the static awakestate and adds an optional completion
 * callback. Execute masks the screen, runs the base loading, and lifts the mask once its wait
 * condition clears. changeLobbyState activates one child, deactivates loaded siblings, and uses
 * setsubstates to fold sub-screens onto their parent tab. isProgressFinishAll checks, at most once
 * per frame, whether the lobby and every visible additive state have finished loading, keeping its
 * counters on the Lobby instance.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LLState_Lobby : LLState_Base<Lobby> {

    /// <summary>
    /// Maps a screen that is not itself in states to the child type that should count as current,
    /// and to whether the profile bar and footer are shown while it is open.
    /// </summary>
    [Serializable]
    public class SetSubstate {
        public System.Type type;
        public bool visible;
    }

	/// <summary>
	/// null or disable(or remove all)
	/// Execute  : All Additional Setup, Going to Lobby Top(AutoStart LoadAction & Setup)
	/// </summary>
	public static System.Type awakestate;
	/// <summary>
	/// True when Execute started with no awakestate, or once Lobby has opened it; the wait before
	/// lifting the mask depends on it.
	/// </summary>
	public bool awakestate_addaction_finished;

	/// <summary>
	/// Tab screens that Execute copies into BackGroundFrame.additive_state_list; the true argument
	/// makes only the home tab start active.
	/// </summary>
	private	ILocationLoaderOnState[] home_state
		= new ILocationLoaderOnState[]{
			new LLState_Lobby_Home(true)
			,new LLState_Lobby_Shop(false)
			,new LLState_Lobby_Container(false)
			,new LLState_Lobby_Battle(false)
			,new LLState_Lobby_Lab(false)
		};
	
	private	ILocationLoaderOnState[] normal_states
		= new ILocationLoaderOnState[]{
			new LLState_Lobby_Gasha(false)
			,new LLState_Lobby_Other(false)
			,new LLState_Lobby_MissionList(false)
			,new LLState_Lobby_View(false)		
		};

	/// <summary>
	/// Empty here; entries join the lookup only if added before states is first read, because
	/// states is cached after that.
	/// </summary>
	public ILocationLoaderOnState[] extra_states
		= new ILocationLoaderOnState[]{
		};

    /// <summary>
    /// Example: changing to LLState_Lobby_ShopItem leaves currentChildState as LLState_Lobby_Shop
    /// with profile and footer visible, so OnBackButton handles it as the shop tab.
    /// </summary>
    private Dictionary<Type, SetSubstate> setsubstates = new Dictionary<Type, SetSubstate>
    {
        {typeof(LLState_Purchase), new SetSubstate{type=typeof(LLState_Lobby_Shop), visible=true}},
        {typeof(LLState_Lobby_ShopItem), new SetSubstate{type=typeof(LLState_Lobby_Shop), visible=true}},
        {typeof(LLState_Lobby_ShopPoint), new SetSubstate{type=typeof(LLState_Lobby_Shop), visible=true}},
        {typeof(LLState_Lobby_ShopTelmerio), new SetSubstate{type=typeof(LLState_Lobby_Shop), visible=true}},
        {typeof(Lobby_ShopCoin), new SetSubstate{type=typeof(LLState_Lobby_Shop), visible=true}},

        { typeof(LLState_Lobby_BattleEventInfo), new SetSubstate { type=typeof(LLState_Lobby_Battle), visible=true}},
        { typeof(LLState_Lobby_BattleTrainingSelect), new SetSubstate { type=typeof(LLState_Lobby_Battle), visible=true}},
    };

	private	ILocationLoaderOnState[] _states;

	public LLState_Lobby(System.Type state = null, Action action = null){
		if (action != null)
			callback += action;
		awakestate = state;
	}

	private	ILocationLoaderOnState[] states
	{
		get{
			// Built once from the three arrays in order; when two entries share a type only the
			// first is kept, so an extra_states entry whose type is already a tab is dropped.
			if (_states == null){
				var list = new Dictionary<Type, ILocationLoaderOnState>();
				foreach (var s in home_state.Concat (normal_states).Concat(extra_states).ToArray())
					if (!list.ContainsKey(s.GetType()))
						list.Add(s.GetType(), s);
				_states = list.Values.ToArray();
			}
			return _states;
		}
	}

	public override ILocationLoaderOnState[] subStateArray(){
		return states;
	}
	public override void changeSubState(System.Type t){
		changeLobbyState(t);	
	}
	/// <summary>
	/// Each known child is handled by whether BackGroundFrame already holds an instance of its
	/// type. Unloaded children other than t are left alone; an unloaded t is marked to start active
	/// and handed to BackGroundFrame.additive_state. Loaded children are activated if they are t
	/// and deactivated otherwise.
	/// </summary>
	public void changeLobbyState(System.Type t){
		foreach (ILocationLoaderOnState s in states){
			if (LocationEntityBase<BackGroundFrame>.getInstance().getAdditionStateInstance(s.GetType()) == null){
				if (s.GetType() == t){
					s.SetConstructor(true);
					BackGroundFrame.additive_state = s;
					ParameterUserProfile.SetVisibilty(true);
					LobbyFooterController.SetVisibilty(true);
					currentChildState = t;
					s.callActive();
				}
			}else{
				if (s.GetType() == t){
					ParameterUserProfile.SetVisibilty(true);
					LobbyFooterController.SetVisibilty(true);
					currentChildState = t;
					s.callActive();
				}else{
					s.callNonActive();
				}
			}
		}

        // Runs after the loop so a mapped sub-screen overrides the visibility and current child
        // set there; for a t outside states the loop only deactivated the loaded children.
        if (setsubstates.ContainsKey(t))
        {
            var s = setsubstates[t];
            ParameterUserProfile.SetVisibilty(s.visible);
            var b = s.visible;
            LobbyFooterController.SetVisibilty(b);
            currentChildState = s.type;
        }
	}

	/// <summary>
	/// True when _isProgressFinishAll's status code is 0; further calls in the same frame reuse the
	/// first answer.
	/// </summary>
	public static bool isProgressFinishAll(){
		return _isProgressFinishAll();
	}

	/// <summary>
	/// Per-frame cache kept on the Lobby instance; with no Lobby the frame reads 0, the result
	/// reads 9999, and writes are dropped.
	/// </summary>
	private static int checkframe{
		get{return LocationEntityBase<Lobby>.getInstance()?LocationEntityBase<Lobby>.getInstance().progressfinishall_checkframe:0;}
		set{if (LocationEntityBase<Lobby>.getInstance())LocationEntityBase<Lobby>.getInstance().progressfinishall_checkframe = value;}
	}
	private static int  checkresult{
		get{return LocationEntityBase<Lobby>.getInstance()?LocationEntityBase<Lobby>.getInstance().progressfinishall_checkresult:9999;}
		set{if (LocationEntityBase<Lobby>.getInstance())LocationEntityBase<Lobby>.getInstance().progressfinishall_checkresult = value;}
	}
	/// <summary>
	/// Counts consecutive evaluations in which every visible additive state had finished;
	/// progressfinish_count_max sets how many must pass before success.
	/// </summary>
	private static int progressfinish_count{
		get{return LocationEntityBase<Lobby>.getInstance().progressfinish_count;}
		set{LocationEntityBase<Lobby>.getInstance().progressfinish_count = value;}
	}
	private static int progressfinish_count_max{
		get{return LocationEntityBase<Lobby>.getInstance().progressfinish_count_max;}
		set{LocationEntityBase<Lobby>.getInstance().progressfinish_count_max = value;}
	}

	/// <summary>
	/// Sets checkresult to a status code, 0 meaning ready: 4000 while the Lobby is still loading,
	/// 3000 with no additive collection, 2000 while a visible additive state is unfinished, 1000
	/// while the count has not passed the maximum or the background is not in a lobby state.
	/// Example with progressfinish_count_max 2: three all-finished evaluations on separate frames
	/// give 1000, 1000, then 0; one unfinished frame between them resets the count.
	/// </summary>
	private static bool _isProgressFinishAll(){
		if (Time.frameCount == checkframe){
			return checkresult == 0;
		}
		checkframe = Time.frameCount;
		
		if (LocationEntityBase<Lobby>.getInstance() && LocationEntityBase<Lobby>.getInstance().isProgressFinish == false){
			checkresult = 4000;
			return checkresult == 0;
		}

		List<ILocationLoaderOnState> additive_state_collapse_list = new List<ILocationLoaderOnState>();
		// The frame is already marked as checked, so without a BackGroundFrame the previous code
		// is returned for the rest of this frame.
		if (!LocationEntityBase<BackGroundFrame>.getInstance()){
			return checkresult == 0;
		}
		if (LocationEntityBase<BackGroundFrame>.getInstance().state as LLState_Lobby != null){
			if (LocationEntityBase<BackGroundFrame>.getInstance().additive_state_collect == null){
				checkresult = 3000;
				return checkresult == 0;
			}
			var temp_additive_state_collect
			 = LocationEntityBase<BackGroundFrame>.getInstance().additive_state_collect;
			// Only non-null states whose location object is active count; an empty list passes the
			// >= test below, so having no visible states counts as all finished.
			var collapse_list
			 = temp_additive_state_collect.Where(
				ins => ins != null
				&& ins.location_instance != null
				&& ins.location_instance.activeSelf == true
				).ToList();
			foreach(var additive_state in collapse_list){
				if (additive_state.location_hundler != null && additive_state.location_hundler.isProgressFinish == true){
					additive_state_collapse_list.Add(additive_state);
				}
			}
			if (additive_state_collapse_list.Count >= collapse_list.Count){
				checkresult = (++progressfinish_count) <= progressfinish_count_max?1000:0;
			}else{
				checkresult = 2000;
				progressfinish_count = 0;
			}
			return checkresult == 0;
		}
		checkresult = 1000;
		return checkresult == 0;
	}

	/// <summary>
	/// Clearing the static awakestate keeps a later lobby opening from reusing it.
	/// </summary>
	public override void Close(){
		awakestate = null;
		base.Close();
	}
	public override void ExecutePreAction(){
		//	Lobby 開くときは標準シーンレンダーから開く
		LoadJsons_SceneRenderSettings.Set(SceneRenderSettings.keys.normal);
		base.ExecutePreAction();
	}
	/// <summary>
	/// The mask and loading flag share the key in hundle, so callbackmask clears exactly these.
	/// Both callbacks are appended after any constructor action and before base.Execute.
	/// </summary>
	public override void Execute(){
        var sw = APEvent_PlayerGuide.SetHomeTutorialPlayerGuide();

        LocationEntityBase<PlayerGuide>.getInstance().HackCheck();
		var hundle = "LLState_Lobby.Execute.callback";
		LoadBase.isLoading(true, hundle);
        Debug.Log("***ScreenMaskController.setActive : LLState_Lobby.Execute 606 : true : key=" + hundle);
		ScreenMaskController.setActive(true, hundle);
		Action callbackmask = ()=>{
			Debug.Log("<color=#fff000>Execute.callback   callbackmask</color>");
			SaveGame save = LocationDefault<BackGroundFrame>.getSaveInstance();
			var other_settings = save.Read<Savedata_OtherSettings>();

			if (other_settings == null) {
				other_settings = new Savedata_OtherSettings ();
			}

			// Only qualities 0 to 3 are applied; any other value, including one from a freshly
			// created settings record, falls back to level 1.
			if (0 <= other_settings.graphic_quality && other_settings.graphic_quality <= 3)
				APEvent_Lobby_Other.ChangeGraphics (other_settings.graphic_quality);
			else {
				Debug.Log("セーブデータがありません。中画質で設定します");
				APEvent_Lobby_Other.ChangeGraphics(1);
			}

			LoadBase.isLoadingTipsClear();
            Debug.Log("***ScreenMaskController.setActive : LLState_Lobby.Execute 639 : false : key=" + hundle);
			ScreenMaskController.setActive(false, hundle);
			LoadBase.isLoading(false, hundle);
			// The fader for this state's screen type, if present, is told to start its transition
			// once the mask is lifted.
			var fader = BackGroundFrame.getScreenFader(changeStateScreenType());
			if (fader)
				fader.toChange = true;
		};
		Action awakecallback = 
			()=>{
				Debug.Log("<color=#fff000>Execute.callback 2</color>");
				Debug.Log("...skip .Reload at  MonsterManager & OwnerProfileManage");
				ParameterUserProfile.OwnerProfile = ParameterUserProfile.OwnerProfile;
		};
		awakestate_addaction_finished = awakestate == null;
		callback += 
			()=>{
                // When SetHomeTutorialPlayerGuide returned 1 or 2, awakestate becomes the lab.
                // This happens after awakestate_addaction_finished was computed, so with no
                // awakestate at Execute the flag is true while awakestate is now set, the wait
                // condition is false at once, and the mask lifts without waiting for the lobby
                // character.
                switch (sw)
                {
                    case 1:
                    case 2: awakestate = typeof(LLState_Lobby_Lab); break;
                    default:
                        break;
                }

				// The mask stays while this holds: with an awakestate at Execute, until Lobby has
				// handed it on (awakestate_addaction_finished); otherwise while there is no
				// awakestate and the lobby character is shown.
				LocationEntityBase<Lobby>.getInstance().gameObject.AddComponent<Timer>().setTaskName("callbackmask").WaitForCallback(
					()=>{
					var b = awakestate == null
						 && SingletonByMonoBehaviour<LobbyCharacterManager>.Instance != null
						 && SingletonByMonoBehaviour<LobbyCharacterManager>.Instance.ShowChar;
					return b || !awakestate_addaction_finished;
					}, 0.01f, callbackmask);
		};
		callback += awakecallback;
		base.Execute();
		// Replaces the additive list with the tab screens and resets the current child to home.
		BackGroundFrame.additive_state_list = home_state.ToList();
		currentChildState = lobby_default_state;
	}
	private static System.Type lobby_default_state{
		get{
			return typeof(LLState_Lobby_Home);
		}
	}
	/// <summary>
	/// Guards back handling against running twice in one frame. It returns true, meaning skip, when
	/// there is no Lobby or a change was already recorded this frame; otherwise it records t and
	/// the frame and returns false.
	/// </summary>
	public static bool isChangeStateNow(object t){
		
		if (!LocationEntityBase<Lobby>.getInstance()){
			Debug.LogWarning("OnBackButton return  ... null Lobby.GetInstance");
			return true;
		}
		if (LocationEntityBase<Lobby>.getInstance().changeStateFrame == Time.frameCount){
			Debug.LogWarning("OnBackButton return  ... same frame @ {0} / {1} / {2} / {3}"
				,LocationEntityBase<Lobby>.getInstance().changestate
				, null
				,LocationEntityBase<Lobby>.getInstance().changeStateFrame
				,Time.frameCount);
			return true;
		}
		LocationEntityBase<Lobby>.getInstance().changestate = t.ToString();
		LocationEntityBase<Lobby>.getInstance().changeStateFrame = Time.frameCount;
		Debug.LogWarning("....OnBackButton @{0} / {1} / {2} / {3}"
			,LocationEntityBase<Lobby>.getInstance().changestate
			, null
			,LocationEntityBase<Lobby>.getInstance().changeStateFrame
			,Time.frameCount);
		return false;
	}
	public override void OnBackButton(){
        if (!APEvent_PlayerGuide.isHomeTutorial_BattleEnd()) { return; }
		if (isChangeStateNow(typeof(MasterInputManager))){return;}
		// Clearing the stored frame right after passing the guard means this call does not block a
		// later isChangeStateNow in the same frame.
		LocationEntityBase<Lobby>.getInstance().changeStateFrame = 0;

		bool return_Event_Select_Return = false;
		Debug.Log("1. lobby.OnBackButton check@ {0}, {1}", currentChildState , lobby_default_state);
		// The press goes to the first match in priority order. Tutorial name entry and a visible
		// VSequence swallow it. Otherwise the first active multi-dialog is closed, or the first
		// active UI controller gets the press, or the current child decides.
		var dialogs = GameObject.FindObjectsOfType<IMultiDialog>().Where(
			s=>((Component)s).gameObject.activeInHierarchy
			).ToArray();
		var state_dialogs = GameObject.FindObjectsOfType<UIControllBase>().Where(
			s=>((Component)s).gameObject.activeInHierarchy
			).ToArray();
		
		if (LocationEntityBase<Lobby_TutorialName>.getInstance()){
			Debug.Log("backbutton cansel @Lobby_TutorialName ");
		}else if (LocationEntityBase<VSequence>.getInstance()!=null && LocationEntityBase<VSequence>.getInstance().gameObject.activeInHierarchy == true){
			Debug.Log("backbutton cansel @VSequence ");
		}else if (dialogs.Length>0){
			((Component)dialogs[0]).SendMessage("CloseDialog");
		}else if (state_dialogs.Length>0){
			((Component)state_dialogs[0]).SendMessage("OnBackButton");
		}else if (currentChildState == typeof(LLState_Lobby_Gasha)){
			return_Event_Select_Return = true;
		}else if (currentChildState == typeof(LLState_Lobby_Shop)){
			// Open purchase sub-screens are backed out through an event component added to them;
			// only when none is open does the shop fall through to the common return.
			if (LocationEntityBase<PurchaseLaw>.getInstance()){
				((Component)LocationEntityBase<PurchaseLaw>.getInstance()).gameObject.AddComponent<APEvent_PurchaseLaw>().SendMessage("Event_Select_Back");
			}else if (LocationEntityBase<PurchaseHistory>.getInstance()){
				((Component)LocationEntityBase<PurchaseHistory>.getInstance()).gameObject.AddComponent<APEvent_PurchaseHistory>().SendMessage("Event_Select_Back");
			}else if (LocationEntityBase<PurchasePassBookHistory>.getInstance()){
				((Component)LocationEntityBase<PurchasePassBookHistory>.getInstance()).gameObject.AddComponent<APEvent_PurchasePassBookHistory>().SendMessage("Event_Select_Back");
            }
            else {
				return_Event_Select_Return = true;
			}
		}else if (currentChildState == typeof(LLState_Lobby_Home)){
			// Home reached from a mission link changes back to the screen stored in
			// MissionLinkFrom.
			if (LocationEntityBase<Lobby>.getInstance() && LocationEntityBase<Lobby>.getInstance().MissionLinkFrom != null){
				APEvent_Lobby_ChildBase.changeState(
					LocationEntityBase<Lobby>.getInstance().MissionLinkFrom
				 , true);			
			}else{
				return_Event_Select_Return = true;
			}
		}else{
			return_Event_Select_Return = true;
		}
		if (return_Event_Select_Return){
			// Every loaded additive state not in backbutton_safe_state receives the press. If any
			// did, the current child is shown again; otherwise home calls
			// Static_Event_Select_Return and any other child changes to home. Example: back on the
			// container tab with only safe states loaded switches to home.
			List<System.Type> except_collect = new List<System.Type>();
            foreach(var state in LocationEntityBase<BackGroundFrame>.getInstance().additive_state_collect.ToArray())
			{
				if (!backbutton_safe_state.Contains(state.GetType())){
		 			except_collect.Add(state.GetType());
					state.OnBackButton();
				}
			}
			Debug.Log("2. lobby.OnBackButton check@ {0}, {1}, {2}", currentChildState , lobby_default_state, except_collect.Count);
			if (except_collect.Count > 0){
				APEvent_Lobby_ChildBase.changeState(currentChildState , true);			
			}else if (currentChildState == lobby_default_state){
                APEvent_Lobby.Static_Event_Select_Return();
			}else{
				APEvent_Lobby_ChildBase.changeState(lobby_default_state, true);				
			}
		}
	}

	/// <summary>
	/// Loaded states that the lobby back press does not forward to.
	/// </summary>
	private static System.Collections.Generic.List<System.Type> backbutton_safe_state
	 = new System.Collections.Generic.List<System.Type>(){
		typeof(LLState_LoadingOfNetwork),
		typeof(LLState_Purchase),
		typeof(LLState_PurchaseLaw),
		typeof(LLState_PurchaseHistory),
		typeof(LLState_PurchaseSelectProduct),
		typeof(LLState_PurchasePassBookHistory),

		typeof(LLState_Lobby_Home),
		typeof(LLState_Lobby_Gasha),
		typeof(LLState_Lobby_Shop),
		typeof(LLState_Lobby_Container),
		typeof(LLState_Lobby_Lab),
		typeof(LLState_Lobby_Other),
		typeof(LLState_Lobby_Battle),
		typeof(LLState_Lobby_BattleEventInfo)
	};
	/// <summary>
	/// One-shot hook: OnSetNextState runs it once and resets it to an empty action before the base
	/// transition.
	/// </summary>
	public Action OnSetNextStateAction = ()=>{};
	public override void OnSetNextState(){
		this.OnSetNextStateAction();
		this.OnSetNextStateAction = ()=>{};
		base.OnSetNextState();
	}
}
