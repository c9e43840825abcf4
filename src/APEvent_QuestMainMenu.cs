/*
 * Drives quest and battle screen events: leaving the scene through a confirmation dialog, pausing
 * and resuming battle around tutorial guides, preloading deck characters and reporting load
 * errors. Nearly every method reads or writes flags on the current QuestMainMenu instance
 * (isBattle, menuInput, fieldInput, isNotChange, isEvent), so pause state lives on that object and
 * not here. A guide pass runs as a coroutine: _guideCall pauses the battle with
 * Change_BattlePause_Set while a guide is shown and resumes it with Change_BattlePause_Release. In
 * a tutorial stage that release can start _guideCall_2 and so another _guideCall for the basic
 * battle guide. chkPauseSet and chkEndThroughFlag carry state between these steps and are cleared
 * at the end of each pass.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class APEvent_QuestMainMenu : AttachPrefabEvent_Base
{
	private static readonly Func<bool> _isactive_default = () => true;
	/// <summary>
	/// Null means use _isactive_default; the isactive getter fills it lazily and Reset sets it back
	/// to null.
	/// </summary>
	static Func<bool> _isactive = null;

	public static readonly string guide_name_fast = ".PGuide_Tutorial_BattleBasic";
	public static readonly string guide_name_wave2 = ".PGuide_Tutorial_BattleBasicWave2";
	public static readonly string guide_name_112 = ".PGuide_Tutorial_Battle112";
	public static readonly string guide_name_112_wave2 = ".PGuide_Tutorial_Battle112Wave2";
	public static readonly string guide_name_112_wave3 = ".PGuide_Tutorial_Battle112Wave3";


	/// <summary>
	/// Set once a guide pass has paused the battle, so the end of _guideCall knows to call
	/// Change_BattlePause_Release; cleared when the pass ends.
	/// </summary>
	public static bool chkPauseSet = false;
	/// <summary>
	/// When true at the end of a guide pass, _guideCall leaves the battle paused and input locked;
	/// the pass then clears it.
	/// </summary>
	public static bool chkEndThroughFlag = false;

	static Dictionary<string, PreLoadOrder> debug_entries_monitor = new Dictionary<string, PreLoadOrder>();

	/// <summary>
	/// One pending preload per asset bundle, each with its own loader whose error and isLoaded
	/// fields waitCharacterLoad polls.
	/// </summary>
	[System.Serializable]
	public class PreLoadOrder
	{
		public string bundle;
		public string resource;
		public FactoryPrefabFromAssetBundle loader = new FactoryPrefabFromAssetBundle();
	}

	protected override void PreAction()
	{
		base.PreAction();
	}

	protected override void PostAction()
	{
		base.PostAction();
	}

	protected override bool IsActive()
	{
		return isactive();
	}
	
	/// <summary>
	/// The getter never returns null: on first use, or after Reset, it installs the delegate that
	/// always reports active.
	/// </summary>
	static Func<bool> isactive
	{
		get
		{
			if(_isactive == null){
				_isactive = _isactive_default;
			}

			return _isactive;
		}
		set
		{
			_isactive = value;
		}
	}


	/// <summary>
	/// Clearing _isactive restores the default delegate on the next read; the pause flag is only
	/// cleared when a QuestMainMenu instance exists, since its setter drops the write otherwise.
	/// </summary>
	public static void Reset()
	{
		_isactive = null;
		m_character_runing = false;

	}

	/// <summary>
	/// A tutorial battle clears its flag and returns to the login workflow; any other battle
	/// returns to the lobby and marks ComeFromVsOrCoop unless GoToTrainingMenu is set.
	/// </summary>
	public static void BackToHome()
	{
		if(BackGroundFrame.IsTutorialBattle)
		{
			BackGroundFrame.IsTutorialBattle = false;
			BackGroundFrame.next_state = new LLState_LoginWorkFlow();
		}
		else
		{
			BackGroundFrame.next_state = new LLState_Lobby();

			if(!BackGroundFrame.GoToTrainingMenu)
				BackGroundFrame.ComeFromVsOrCoop = true;
		}
	}

	public void Event_Scene_Exit()
	{
		// The message text is comma-separated: field 0 is the header, 1 the body, 2 the confirm
		// button and 3 the cancel button, so it must hold at least four fields.
		var message_args = Messages.get(LocationEntityBase<QuestMainMenu>.getInstance().transform, "APEvent_QuestMainMenu.Event_Scene_Exit").Split(',');

		var buttons = new Dictionary<DialogController.selector, DialogController.Customize>()
		{
			{
				DialogController.selector._0,
				new DialogController.Customize(){
					text = message_args[2],
					action = () => {

						Action del = () => {

							// The collection is cleared before BackToHome picks the next state,
							// and the dialog closes only after both.
							Singleton<QueboxCollection>.ClearInstance();

							BackToHome();
						};
						del();
						DialogController.setActive(false);
					}
				}
			},
			{
				DialogController.selector._1,
				new DialogController.Customize(){
					text = message_args[3],
					action = () =>
					{
						DialogController.setActive(false);
					}
				}
			}
		};

		DialogController.setActive (
			header: message_args[0],
			message: message_args[1],
			setting: buttons
		);
	}


	public static bool Is_Character_Pause { get { return m_character_runing; } }

	/// <summary>
	/// Backed by the QuestMainMenu instance: reads false and drops writes when there is no
	/// instance.
	/// </summary>
	static bool m_character_runing
	{
		get {
			return LocationEntityBase<QuestMainMenu>.getInstance() != null && LocationEntityBase<QuestMainMenu>.getInstance().m_character_runing;
		}
		set
		{
			if(LocationEntityBase<QuestMainMenu>.getInstance() != null){
				LocationEntityBase<QuestMainMenu>.getInstance().m_character_runing = value;
			}
		}
	}

	/// <summary>
	/// Passes true, which sets m_character_runing and menuInput true; Event_Character_Pause passes
	/// false.
	/// </summary>
	public static void Event_Character_Pause_Release()
	{
		Event_Character_SetPuase(true);
	}

	public static void Event_Character_Pause()
	{
		Event_Character_SetPuase(false);
	}

	public static void Event_Character_SetPuase(bool is_pause)
	{
		// Does nothing outside battle, so a caller that clears isBattle must call this first, as
		// Change_BattlePause_Set does.
		if (!LocationEntityBase<QuestMainMenu>.getInstance().isBattle) return;

		m_character_runing = is_pause;

		LocationEntityBase<QuestMainMenu>.getInstance().menuInput = is_pause;
	}

	/// <summary>
	/// Shows the named guide once; if it is already cleared nothing happens. Otherwise it waits for
	/// any running guide and the exec lock, locks field input, waits the given seconds (skipped
	/// when 0), then starts the guide and keeps the battle paused until it finishes.
	/// </summary>
	public static IEnumerator _guideCall(string aGuideName, float wait, Action aEndAction = null)
	{
		Debug.Log("======= [_guideCall] <color=#FF8090> {0} </color> ======= ", aGuideName);

		if (!APEvent_PlayerGuide.isClear(aGuideName))
		{
			while (APEvent_PlayerGuide.IsPlayerGuideExec())
			{
				yield return true;
			}

			while (APEvent_PlayerGuide.isExecLock)
			{
				yield return true;
			}

			LocationEntityBase<QuestMainMenu>.getInstance().fieldInput = false;
			LocationEntityBase<QuestMainMenu>.getInstance().isNotChange = true;

			if (wait != 0){
				yield return new WaitForSeconds (wait);
			}

			// With isForced false the guide may not start; chkPauseSet then keeps its earlier
			// value, e.g. true when _guideCall_2 paused the battle first, and the release below
			// still runs.
			if (APEvent_PlayerGuide.OnPlayerGuide(
			aCode : aGuideName, 
			aSave : true,
			aEndAction : aEndAction,
			isForced : false))
			{
				Change_BattlePause_Set();

				while (APEvent_PlayerGuide.IsPlayerGuideExec()) {
					yield return true;
				}

				chkPauseSet = true;
			}

			if (!chkEndThroughFlag)
			{
				if (chkPauseSet) {
					Change_BattlePause_Release();
					chkPauseSet = false;
				}
				LocationEntityBase<QuestMainMenu>.getInstance().fieldInput = true;
				LocationEntityBase<QuestMainMenu>.getInstance().isNotChange = false;
			}
			
			// Both flags are cleared on every pass that got past the isClear check, so they never
			// carry into the next guide.
			chkEndThroughFlag = false;
			chkPauseSet = false;
		}
	}

	public static IEnumerator _guideCall_2()
	{
		// Yields once so the pause below runs on a later frame, after the
		// Change_BattlePause_Release call that started this coroutine has returned.
		yield return true;

		Change_BattlePause_Set();
		// Marks the pause as owned by the guide pass so _guideCall releases it even if the guide
		// does not start.
		chkPauseSet = true;
		LocationEntityBase<BackGroundFrame>.getInstance().StartCoroutine(
			_guideCall(
				aGuideName : guide_name_fast,
				wait : 0.5f
		));
	}

	public static void Change_BattlePause_Set()
	{
		// Must run while isBattle is still true; once the next lines clear it,
		// Event_Character_SetPuase would return early.
		Event_Character_Pause();

		LocationEntityBase<QuestMainMenu>.getInstance().menuInput = false;
		LocationEntityBase<QuestMainMenu>.getInstance().isBattle = false;
	}

	public static void Change_BattlePause_Release()
	{
		Debug.Log ("...change_battle_flg : true");
		// isBattle is set before Event_Character_Pause_Release because Event_Character_SetPuase
		// returns early while it is false.
		LocationEntityBase<QuestMainMenu>.getInstance().isBattle = true;
		LocationEntityBase<QuestMainMenu>.getInstance().menuInput = true;
		LocationEntityBase<QuestMainMenu>.getInstance().isEvent = false;
		Event_Character_Pause_Release();

		//チュートリアルでプレイ中に一回でもチュートリアルのキャンセルボタンを押すとチュートリアル画面が戻ってこない件の対応
		if (APEvent_PlayerGuide.isTutorialStage())
		{
			if (!APEvent_PlayerGuide.isClear(guide_name_fast) && !APEvent_PlayerGuide.IsPlayerGuideExec())
			{
				LocationEntityBase<BackGroundFrame>.getInstance().StartCoroutine(_guideCall_2());
			}
		}
	}

	void AttachWeaponPad(VALVORIASendMessageTelegram args)
	{
		WeaponPadController wpcontroller = args.gameObject.AddComponent<WeaponPadController>();

		// The weapon index is the object name after its first five characters, minus one: a
		// five-character prefix followed by 3 gives index 2. int.Parse throws if the rest is not a
		// number.
		wpcontroller.SetWeaponIndex(int.Parse(args.gameObject.name.Remove(0, 5)) - 1);
	}

	void BuildZoidFromHUD(int laneId)
	{
		{
			// Nothing is built without the general element or a build point; the element flag is
			// cleared only after ExecuteBuild.
			if (!ObjectPlayer.Instance.PlayableChar.HaveGeneralElement) return;
			BuildPoint buildPoint = GeneralRootController.Instance.GeneralBuildPoint;
			if (buildPoint == null) return;
			buildPoint.LaneID = laneId;
			buildPoint.ExecuteBuild(0u, -999, false, LoadJsons_BattleDefineData.Data.LargeTelmerioBirthTime);
			ObjectPlayer.Instance.PlayableChar.HaveGeneralElement = false;
		}
	}

	void Event_Return_Title()
	{
		if (RetryDialog.Instance.GetActive()) RetryDialog.Instance.SetActive(false);
		BattleProcessController.Instance.SetProcessNotSync(BattleProcessStep.BattleError);
	}

	void Event_Battle_Restart()
	{
		if (RetryDialog.Instance.GetActive()) RetryDialog.Instance.SetActive(false);
		ObjectPlayer.Instance.InitializeForRetry();
	}
	
	public static IEnumerator waitCharacterLoad(System.Action act)
	{
		// 画面が出来るまで待つ
		while(true){
			// Polls each frame until the step loader and its data exist.
			if (StepLoaderController.instance != null && StepLoaderController.instance.dataclass != null) break;
			yield return true;
		}

		var entries = new Dictionary<string, PreLoadOrder>();

		// Keyed by bundle, so the first resource seen for a bundle wins and later duplicates are
		// dropped.
		Action<string, string> addEntries = (bundle, resource) => {
			if (!entries.ContainsKey(bundle)) {
				entries.Add(bundle, new PreLoadOrder () { bundle = bundle, resource = resource });
			}
		};

		foreach (var setting in (ILoadJsonUserDefault<CharacterSetting>.GetInstance() as LoadJsons_DeckCharacter).entry_characters) {

			addEntries(setting.assetbundle, setting.resource);

			// The entry is added before this check, so the first character whose deckindex exceeds
			// the maximum is still loaded: with a maximum of 3 and deck indexes 1 to 5, indexes 1
			// to 4 are queued.
			if (int.Parse (setting.deckindex) > BattleDefine._maximum_player_number)
				break;
		}

		Debug.Log ("<color=#ffffff>load characters : {0}</color>", 
			string.Join (" / ", entries.Select (c => c.Value.bundle + "." + c.Value.resource).ToArray ()));

		foreach (var c in entries.Values) {
			// Each instance is created only to load the asset and is destroyed as soon as it
			// arrives.
			Action<FactoryAssetFromAssetBundle<GameObject>> callback = loader =>
			{
				Debug.Log("successful load and destroy and remove! \n... {0}", loader.mBundle + "." + loader.mResource);
				GameObject.Destroy(loader.LoadAsyncResult);
				loader.LoadAsyncResult = null;
			};
			LocationEntityBase<Quest>.getInstance().StartCoroutine(c.loader.loadAsync(
				bundle : c.bundle,
				resource : c.resource,
				instantiate : true,
				showinfo : true,
				resultaction:callback,
				ifExists:false
			));
		}

		while (true) {
			foreach (var c in entries.Values) {
				// On the first loader error the dialog is shown and the coroutine then yields
				// forever, so act is never called; the dialog's button moves to the boot frame.
				if (!string.IsNullOrEmpty (c.loader.error)) {
					Debug.LogError ("error : {0}: {1}", c.resource, c.loader.error);
					ErrorDialog (c.loader.error);
					while(true){
						yield return true;
					}
				}
			}
			// All on an empty set is true, so with no entries the wait ends at once.
			if (entries.Values.All (c => c.loader.isLoaded)) break;
			yield return true;
		}
		
		Debug.Log ("<color=#ffffff>load characters Finish</color>");
		Debug.Log ("<color=#ffffff>load characters Finish: count{0}</color>", entries.Where (c => c.Value.loader.isLoaded).Count ());

		entries.Clear ();

		act ();
	}
	
	static void ErrorDialog(string message)
	{
		// Commas in the error text would split it into extra fields, so they are swapped for
		// another character before the message is built and split.
		message = message.Replace (',', '、');
		var message_args = Messages.get(LocationEntityBase<QuestMainMenu>.getInstance().transform, "APEvent_QuestMainMenu.ErrorDialog", message).Split(',');
		
		// Field 2 of the split text labels the single button, which closes the dialog and returns
		// to the boot frame with the error location flag.
		var buttons = new Dictionary<DialogController.selector, DialogController.Customize>()
		{
			{
				DialogController.selector._2,
				new DialogController.Customize(){
					text = message_args[2],
					action = () => {
						DialogController.setActive(false);
						BackGroundFrame.next_state = new LLState_BootFrame(ErrorLocation : true);
					}
				}
			}};
		
		DialogController.setActive (
			message_args, 
			buttons,
			DialogRequestManager.Request.RequestType.message
			);
	}
	
	/// <summary>
	/// Editor context menu action that logs the load state of each entry in debug_entries_monitor.
	/// </summary>
	[ContextMenu("Debug entries monitor")]
	void Debug_EntrisMonitor()
	{
		var entries = debug_entries_monitor;

		foreach(var c in entries.Select(c => c.Value).ToArray()){
			Debug.LogError("debug ... {0}/ {1}/ {2}/ {3}",
						   c.bundle, c.resource, c.loader.isLoaded, c.loader.waiting);
		}
	}
	
	public static void Event_Game_Over()
	{
		Change_BattlePause_Set();

		LocationEntityBase<QuestMainMenu>.getInstance().isEvent = true;

		// Outside battle-viewer mode a game over only pauses the battle and flags the event;
		// viewer mode also clears the collection and returns to the boot frame.
		if (LocationEntityBase<Quest>.getInstance().questtelegram.isBattleViewer)
		{
			Singleton<QueboxCollection>.ClearInstance();
			BackGroundFrame.next_state = new LLState_BootFrame(ErrorLocation : true);

			Debug.Log("* Return to Title *");

			return;
		}
	}
}
