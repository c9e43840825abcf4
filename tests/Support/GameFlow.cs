using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Tests
{
	/// <summary>
	/// The program's own way from the boot scene through the title and the login into the lobby,
	/// against the GameServer stand-in, whose reply files answer every call on the way with the
	/// smallest rows that let the code go on (a test overrides any of them by api name).
	/// </summary>
	public static class GameFlow
	{
		// The account of the server's reply files (CreateAccount.json, Login.json).
		public const string UserId = "100001";
		public const string Password = "pw-100001";
		public const string Session = "session-1";

		/// <summary>
		/// Serves the test's own replies in place of the server's reply files of the same name.
		/// </summary>
		public static void Serve(GameServer server, IDictionary<string, string> replies = null)
		{
			if (replies != null) foreach (var r in replies) server.Reply(r.Key, r.Value);
		}

		public static BackGroundFrame Frame { get { return LocationEntityBase<BackGroundFrame>.getInstance(); } }

		static bool RunUntil(Func<bool> done, float seconds = 20f)
		{
			return EngineLoop.RunUntil(done, seconds, true);
		}

		/// <summary>
		/// Folder of the saves of the flow's device (under the target the boot scene names).
		/// </summary>
		public const string Target = "GameFlow";

		/// <summary>
		/// A device that has never run the game: no saves, and no account read into memory.
		/// </summary>
		public static void NewDevice()
		{
			var dir = System.IO.Path.Combine(Application.persistentDataPath, Target);
			// A save of the last run may still be written on its thread: delete until none is left.
			for (int tries = 0; System.IO.Directory.Exists(dir); tries++)
			{
				try { System.IO.Directory.Delete(dir, true); }
				catch (System.IO.IOException) when (tries < 50) { }
				System.Threading.Thread.Sleep(20);
			}
			NewProcess();
		}

		/// <summary>
		/// The program started again: no object of the last run is left, nor what it keeps in
		/// memory only (the account read from its save).
		/// </summary>
		public static void NewProcess()
		{
			EngineTest.ResetEngine();
			foreach (var name in new[] { "save", "data", "param" })
				typeof(Account).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
			typeof(Account).GetField("session", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, new LoginSessionParams());
			Account.createTmp = null;
			Account.GetTutorialClear = false;
		}

		/// <summary>
		/// Loads the host's boot scene against server and runs it to the title, ready for a tap;
		/// scene, if given, sets up the boot object that the scene has built.
		/// </summary>
		public static bool BootToTitle(GameServer server, IDictionary<string, string> replies = null, Action<OnBoot> scene = null)
		{
			Serve(server, replies);
			Host.BootScene.ApiRoot = server.Root;
			EngineLoop.RegisterScene(Host.BootScene.Name, () => {
				var boot = Host.BootScene.Build();
				boot.urltarget.CurrentName = Target;
				if (scene != null) scene(boot);
				new GameObject("BackGroundFramePrefab").AddComponent<BackGroundFramePrefab>();
			});
			SceneManager.LoadScene(Host.BootScene.Name);
			return RunUntil(() => TitleReady);
		}

		/// <summary>
		/// The title screen loaded and taking taps (the logos gone).
		/// </summary>
		public static bool TitleReady
		{
			get
			{
				var title = LocationEntityBase<BootFrame>.getInstance();
				return title != null && title.initialized && title.IsLocationReady && Frame.state is LLState_BootFrame
					&& OnBoot.instance.logoinstance == null && OnBoot.instance.CompanyLogo == null;
			}
		}

		/// <summary>
		/// A handler of the title screen (APEvent_BootFrame), as its button sends it.
		/// </summary>
		public static void TitleButton(string handler)
		{
			var button = new GameObject(handler).AddComponent(typeof(OnBoot).Assembly.GetType("APEvent_BootFrame"));
			button.SendMessage(handler);
		}

		/// <summary>
		/// The tap on the title screen.
		/// </summary>
		public static void TapTitle()
		{
			TitleButton("Event_The_Touch_Screen");
		}

		/// <summary>
		/// The terms-of-use window is open (its animation has played in).
		/// </summary>
		public static bool AgreementShown { get { return IsOpen(BackGroundFramePrefab.Agreement); } }

		/// <summary>
		/// The dialog is open with buttons that the player can press.
		/// </summary>
		public static bool DialogShown { get { return IsOpen(DialogController.instance) && DialogController.instance.callbacks.Count > 0; } }

		static bool IsOpen(DialogController window)
		{
			return window && window.gameObject.activeInHierarchy && window.isMecanimEnable;
		}

		/// <summary>
		/// The lobby with its location and every shown screen loaded (LLState_Lobby.isProgressFinishAll).
		/// </summary>
		public static bool InLobby
		{
			get { return Frame && Frame.state is LLState_Lobby && LocationEntityBase<Lobby>.getInstance() && LLState_Lobby.isProgressFinishAll(); }
		}

		/// <summary>
		/// From the boot scene of a new device (NewDevice: the engine is reset too) through the
		/// title and the login into the lobby, as TitleToLobby. Returns false where it stops.
		/// </summary>
		public static bool LoginToLobby(GameServer server, Type lobbyState = null, IDictionary<string, string> replies = null)
		{
			NewDevice();
			return BootToTitle(server, replies) && TitleToLobby(lobbyState);
		}

		/// <summary>
		/// From the title: the tap, then on a device without an account the terms agreed and the
		/// account created (yes to the creation dialog), the login, and the lobby loaded. With
		/// lobbyState other than the home tab, that screen is then opened as the lobby's tabs open
		/// their screens (APEvent.changeState without the footer's own bookkeeping).
		/// </summary>
		public static bool TitleToLobby(Type lobbyState = null)
		{
			if (!RunUntil(() => TitleReady)) return false;
			TapTitle();
			if (!RunUntil(() => AgreementShown || InLobby)) return false;
			if (AgreementShown)
			{
				BackGroundFramePrefab.Agree();
				if (!RunUntil(() => DialogShown || InLobby)) return false;
				if (DialogShown) DialogController.ActionOfYes();
			}
			if (!RunUntil(() => InLobby)) return false;
			if (lobbyState != null && lobbyState != typeof(LLState_Lobby_Home) && !OpenLobbyScreen(lobbyState)) return false;
			// The tabs built hidden fade out after they have loaded.
			EngineLoop.Run(1f, true);
			return true;
		}

		/// <summary>
		/// Opens a lobby screen: a tab of the lobby, or a screen inside one of its tabs.
		/// </summary>
		public static bool OpenLobbyScreen(Type lobbyState)
		{
			var lobby = (LLState_Lobby)Frame.state;
			var tab = lobby.subStateArray().First(s => s.GetType() == lobbyState || s.subStateArray().Any(c => c.GetType() == lobbyState));
			lobby.changeSubState(tab.GetType());
			if (tab.GetType() != lobbyState)
			{
				if (!RunUntil(() => InLobby && Frame.getAdditionStateInstance(tab.GetType()) != null)) return false;
				Frame.getAdditionStateInstance(tab.GetType()).changeSubState(lobbyState);
			}
			return RunUntil(() => {
				var state = Frame.getAdditionStateInstance(lobbyState);
				return state != null && state.isActive() && InLobby;
			});
		}
	}

	/// <summary>
	/// What the background frame's prefab holds and the code looks up in the scene: the sound
	/// manager, the screen mask, the dialog, the large dialog and the terms-of-use dialog, built
	/// under the frame once it is there.
	/// </summary>
	public class BackGroundFramePrefab : MonoBehaviour
	{
		public static DialogController Dialog;
		public static AgreementController Agreement;

		void Awake()
		{
			gameObject.AddComponent<AudioManager2>();
		}

		void Update()
		{
			var frame = LocationEntityBase<BackGroundFrame>.getInstance();
			if (frame == null || frame.GetComponentInChildren<DialogController>(true) != null) return;
			Child(frame.gameObject, "ScreenMask").AddComponent<ScreenMaskController>();
			Dialog = BuildDialog<DialogController>(frame.gameObject, "Dialog");
			Buttons(Dialog);
			Buttons(BuildDialog<LargeDialogController>(frame.gameObject, "LargeDialog"));

			Agreement = BuildDialog<AgreementController>(frame.gameObject, "Agreement");
			Part(Agreement, "Window", Agreement.GetComponentInChildren<UIPanel>().gameObject);
			Part(Agreement, "Label", Agreement.GetComponentInChildren<UILabel>().gameObject);
			Part(Agreement, "Submit", Button(Agreement.gameObject, "submit"));
			Part(Agreement, "Webview,agreement", Button(Agreement.gameObject, "agreement"));
			Part(Agreement, "Webview,policy", Button(Agreement.gameObject, "policy"));
			Part(Agreement, "Agree", Child(Agreement.gameObject, "agree").AddComponent<UIToggle>().gameObject);
			Part(Agreement, "Policy", Child(Agreement.gameObject, "policycheck").AddComponent<UIToggle>().gameObject);
		}

		static T BuildDialog<T>(GameObject parent, string name) where T : MonoBehaviour
		{
			var go = Child(parent, name);
			go.SetActive(false);
			go.AddComponent<Animator>();
			go.AddComponent<WindowAnimator>();
			Child(go, "panel").AddComponent<UIPanel>();
			Child(go, DialogController.Areaname.dialog_message_title.ToString()).AddComponent<UILabel>();
			Child(go, DialogController.Areaname.dialog_message_text.ToString()).AddComponent<UILabel>();
			var dialog = go.AddComponent<T>();
			go.SetActive(true);
			return dialog;
		}

		/// <summary>
		/// The dialog's buttons and its animator, each sending what it sends in the prefab.
		/// </summary>
		static void Buttons(MonoBehaviour dialog)
		{
			foreach (var name in new[] { "yes", "no", "submit", "close", "help" })
				dialog.SendMessage("Init", new VALVORIASendMessageTelegram { gameObject = Button(dialog.gameObject, name) });
			dialog.SendMessage("Init_Animator", new VALVORIASendMessageTelegram { gameObject = dialog.gameObject });
		}

		static void Part(DialogController dialog, string parameter, GameObject part)
		{
			dialog.SendMessage("Attach", new VALVORIASendMessageTelegram { gameObject = part, Parameter = parameter });
		}

		static GameObject Button(GameObject parent, string name)
		{
			var button = Child(parent, name);
			Child(button, "label").AddComponent<UILabel>();
			return button;
		}

		static GameObject Child(GameObject parent, string name)
		{
			var go = new GameObject(name);
			go.transform.parent = parent.transform;
			return go;
		}

		/// <summary>
		/// Presses the agreement's two checks and its submit button.
		/// </summary>
		public static void Agree()
		{
			foreach (var toggle in Agreement.GetComponentsInChildren<UIToggle>(true)) toggle.value = true;
			UICamera.Notify(Agreement.transform.Find("submit").gameObject, "OnClick", null);
		}
	}

	/// <summary>
	/// The dialogs' animator controller: IN plays the window in and holds it open (Window@loop),
	/// OUT and STOP play it out (Window@disable).
	/// </summary>
	public class WindowAnimator : MonoBehaviour
	{
		void Update()
		{
			var animator = GetComponent<Animator>();
			string state = animator.GetBool("IN") ? "Window@loop" : animator.GetBool("OUT") || animator.GetBool("STOP") ? "Window@disable" : null;
			if (state != null && !animator.GetCurrentAnimatorStateInfo(0).IsName(state)) animator.Play(state);
		}
	}
}
