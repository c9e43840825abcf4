using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Boot and title: the boot scene as the host loads it, through OnBoot, BackGroundFrame and
	/// LLState_BootFrame.
	/// </summary>
	public class BootTests : EngineTest
	{
		static BackGroundFrame Frame { get { return LocationEntityBase<BackGroundFrame>.getInstance(); } }

		static void LoadBootScene(string apiRoot)
		{
			Host.BootScene.ApiRoot = apiRoot;
			EngineLoop.RegisterScene(Host.BootScene.Name, () => Host.BootScene.Build());
			SceneManager.LoadScene(Host.BootScene.Name);
		}

		[Fact]
		public void BootSceneLoadsBackGroundFrameThenTheBootFrameStateAndAsksForTheEndpoint()
		{
			using (var server = new GameServer())
			{
				LoadBootScene(server.Root);

				Assert.True(RunUntil(() => Frame != null && Frame.state is LLState_BootFrame && LocationEntityBase<BootFrame>.getInstance() != null));
				Assert.Same(OnBoot.instance.loadersetting, LoaderSetting.instance);
				Assert.True(RunUntil(() => server.Requests.Any(r => r.Api == "GetApiEndpoint")));
			}
		}

		[Fact]
		public void EndpointErrorLeadsFromTheBootFrameToTheNetworkErrorDialog()
		{
			// No server at the api address.
			var dead = new GameServer();
			dead.Dispose();
			LoadBootScene(dead.Root);

			Assert.True(RunUntil(() => Frame != null && Frame.state is LLState_LoginError));
			Assert.Equal(LLState_LoginError.Viewtype.NETWORKERROR, ((LLState_LoginError)Frame.state).view_type);
		}

		/// <summary>
		/// An OnBoot with its loader setting but no url target: its guard logs what is missing and
		/// leaves the loader setting's object inactive, the logos unbuilt and no instance set.
		/// </summary>
		[Fact]
		public void OnBootWithoutItsUrlTargetSaysSoAndDoesNotBoot()
		{
			var root = new GameObject("OnBoot");
			root.SetActive(false);
			var setting = new GameObject("LoaderSetting");
			setting.SetActive(false);
			setting.transform.parent = root.transform;
			var boot = root.AddComponent<OnBoot>();
			boot.loadersetting = setting.AddComponent<LoaderSetting>();

			var was = System.Console.Out;
			var log = new System.IO.StringWriter();
			System.Console.SetOut(log);
			try
			{
				root.SetActive(true);
				EngineLoop.Run(2f);
			}
			finally { System.Console.SetOut(was); }

			Assert.Contains("missing define object", log.ToString());
			Assert.False(setting.activeSelf);
			Assert.Null(boot.logoinstance);
			Assert.Null(OnBoot.instance);
			Assert.Null(Frame);
		}

		/// <summary>
		/// A tap on the title once the package of its sounds is unloaded and the list no longer names
		/// it: the dialog that asks for a restart opens, though its own sound asks for the same
		/// package, and its button brings the title back anew.
		/// </summary>
		[Fact]
		public void ATapWhoseSoundsPackageIsNotListedOpensTheRestartDialog()
		{
			using (var server = new GameServer())
			{
				Assert.True(GameFlow.BootToTitle(server));
				AssetBundleDLFromXML.Unload(new[] { "UI_Preload" });
				typeof(AssetBundleDLFromXML).GetMethod("removeAsset", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { "UI_Preload" });
				var title = GameFlow.Frame.state;
				GameFlow.TapTitle();

				Assert.True(RunUntil(() => GameFlow.DialogShown));
				DialogController.ActionOfSubmit();
				Assert.True(RunUntil(() => GameFlow.Frame.state is LLState_BootFrame && GameFlow.Frame.state != title));
			}
		}

		/// <summary>
		/// The device back key (Escape, through the boot scene's MasterInputManager) at the title
		/// opens the dialog that asks to quit.
		/// </summary>
		[Fact]
		public void TheBackKeyAtTheTitleOpensTheQuitDialog()
		{
			using (var server = new GameServer())
			{
				Assert.True(GameFlow.BootToTitle(server));
				Input.PressKey(KeyCode.Escape);
				Assert.True(RunUntil(() => GameFlow.DialogShown));
			}
		}

		/// <summary>
		/// The title's debug menu chosen with the debug level off (as the title's debug switch
		/// leaves it): no menu opens and the title is not left loading.
		/// </summary>
		[Fact]
		public void TheDebugMenuWithTheDebugLevelOffLeavesTheTitleNotLoading()
		{
			using (var server = new GameServer())
			{
				Assert.True(GameFlow.BootToTitle(server));
				Assert.True(RunUntil(() => !LoadBase.isLoading()));
				LoaderSetting.instance.Debug_LoadPrefab_Level = 0;
				GameFlow.TitleButton("Event_Select_TitleDebugMenu");
				EngineLoop.Run(1f, true);
				Assert.False(LoadBase.isLoading());
				Assert.Null(LocationEntityBase<TitleDebugMenu>.getInstance());
			}
		}

		[Fact]
		public void RebootLoadsTheBootSceneAgain()
		{
			using (var server = new GameServer())
			{
				LoadBootScene(server.Root);
				Assert.True(RunUntil(() => Frame != null && Frame.state is LLState_BootFrame));
				var first = OnBoot.instance;

				first.Reboot();

				Assert.True(RunUntil(() => OnBoot.instance != null && OnBoot.instance != first && Frame != null && Frame.state is LLState_BootFrame));
			}
		}
	}
}
