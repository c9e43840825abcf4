using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The viewers (gacha, battle, asset bundle and story viewers, and the sound player) are opened
	/// from the title's debug menu, and the lobby's debug menu from a debug row of the other menu.
	/// Both stay behind the program's debug level (LoaderSetting.Debug_LoadPrefab_Level): in a
	/// development build (the host's --development) the boot scene's level is on and the title's
	/// debug switch turns it off and on; in a player built without the development flag it is 0,
	/// the switch does not raise it, the title's debug menu does not open, and no row or prefab item
	/// above level 0 is built.
	/// </summary>
	public class ViewerTests : EngineTest
	{
		public override void Dispose()
		{
			Screens.Cleanup();
			base.Dispose();
		}

		/// <summary>
		/// The title's debug switch, with the label it writes its state to.
		/// </summary>
		internal static void DebugSwitch()
		{
			var button = new GameObject("debugmode");
			LobbyParts.Child(button, "Label").AddComponent<UILabel>();
			button.AddComponent(typeof(OnBoot).Assembly.GetType("APEvent_BootFrame")).SendMessage("Event_Select_Debugmode_Swtich");
		}

		/// <summary>
		/// The title's debug menu button; true when the debug menu has opened.
		/// </summary>
		internal static bool OpenTitleDebugMenu()
		{
			GameFlow.TitleButton("Event_Select_TitleDebugMenu");
			EngineLoop.Run(2f, true);
			return LocationEntityBase<TitleDebugMenu>.getInstance() != null;
		}

		/// <summary>
		/// A button of the title's debug menu (APEvent_TitleDebugMenu), as its prefab sends it.
		/// </summary>
		internal static void TitleDebugMenuButton(string handler)
		{
			var button = LobbyParts.Child(LocationEntityBase<TitleDebugMenu>.getInstance().gameObject, handler);
			button.AddComponent(typeof(OnBoot).Assembly.GetType("APEvent_TitleDebugMenu")).SendMessage(handler);
		}

		/// <summary>
		/// The viewer of the title's debug menu button in a development build, in place of the title.
		/// </summary>
		static void OpenViewer(GameServer server, string handler, System.Type state)
		{
			GameFlow.NewDevice();
			UnityEngine.Debug.isDebugBuild = true;
			Assert.True(GameFlow.BootToTitle(server));
			Assert.True(OpenTitleDebugMenu());

			TitleDebugMenuButton(handler);
			Assert.True(RunUntil(() => state.IsInstanceOfType(GameFlow.Frame.state)));
			Assert.Null(LocationEntityBase<TitleDebugMenu>.getInstance());
		}

		[Theory]
		[InlineData("Event_Select_BattleViewer", typeof(LLState_BattleViewerSelect))]
		[InlineData("Event_Select_AssetBundleViewer", typeof(LLState_AssetBundleViewer))]
		[InlineData("Event_Select_SequenceViewer", typeof(LLState_VSequenceViewer))]
		public void TheTitlesDebugMenuOpensEachViewerInPlaceOfTheTitle(string handler, System.Type state)
		{
			using (var server = new GameServer())
				OpenViewer(server, handler, state);
		}

		/// <summary>
		/// The gacha viewer with no login (no cards held): its prefab's gacha label, gacha list and
		/// try button; the try button is switched off, and the gacha picked from the list is shown.
		/// </summary>
		[Fact]
		public void TheGachaViewerOpensFromTheTitlesDebugMenuAndPicksAGacha()
		{
			Screens.Config("GachaViewer", "<item name=\"GachaID\" UILabel=\"\" APEvent=\"APEvent_GachaViewer\"/>" +
				"<item name=\"list\" UIPopupList_methodName=\"Event_Load_GachaID_Input\"/><item name=\"try\" UIButtonMessage=\"Event_Select_Try\"/>");
			using (var server = new GameServer())
			{
				OpenViewer(server, "Event_Select_GachaViewer", typeof(LLState_GachaViewer));
				Assert.True(RunUntil(() => LocationEntityBase<GachaViewer>.getInstance() != null && LocationEntityBase<GachaViewer>.getInstance().InitFlag));
				var viewer = LocationEntityBase<GachaViewer>.getInstance().gameObject;
				Assert.False(LobbyParts.Child(viewer, "try").activeSelf);

				LobbyParts.Child(viewer, "list").GetComponent<UIPopupList>().value = "101 - Pick";
				Assert.Equal(101, LocationEntityBase<GachaViewer>.getInstance().GachaID);
				Assert.Equal("ガシャID(選択) : 101 Pick", LobbyParts.Child(viewer, "GachaID").GetComponent<UILabel>().text);
			}
		}

		[Fact]
		public void TheTitlesDebugSwitchLeavesTheDebugLevelAtZeroAndItsDebugMenuClosed()
		{
			using (var server = new GameServer())
			{
				GameFlow.NewDevice();
				Assert.True(GameFlow.BootToTitle(server));
				DebugSwitch();
				Assert.Equal(0, LoaderSetting.instance.Debug_LoadPrefab_Level);

				Assert.False(OpenTitleDebugMenu());
				Assert.True(GameFlow.TitleToLobby());
			}
		}

		[Fact]
		public void InADevelopmentBuildTheTitlesDebugSwitchTurnsTheDebugLevelOffAndOnAndTheDebugMenuOpens()
		{
			using (var server = new GameServer())
			{
				GameFlow.NewDevice();
				UnityEngine.Debug.isDebugBuild = true;
				Assert.True(GameFlow.BootToTitle(server));
				Assert.Equal(999, LoaderSetting.instance.Debug_LoadPrefab_Level);

				DebugSwitch();
				Assert.Equal(0, LoaderSetting.instance.Debug_LoadPrefab_Level);
				Assert.False(Debug.isLogView);
				Assert.False(OpenTitleDebugMenu());

				DebugSwitch();
				Assert.Equal(999, LoaderSetting.instance.Debug_LoadPrefab_Level);
				Assert.True(Debug.isLogView);
				Assert.True(OpenTitleDebugMenu());
			}
		}

		/// <summary>
		/// The other menu's rows from its menu table: the debug menu's row (debug level 1) and a
		/// PC-only row are left out; so is a debug item of the screen's prefab.
		/// </summary>
		[Fact]
		public void TheOtherMenuBuildsNoDebugRowsOrItems()
		{
			using (var server = new GameServer())
			{
				Screens.Json("LobbyOtherMenus", "[{\"index\":\"1\",\"name\":\"catalog\",\"label\":\"図鑑\",\"button_message\":\"Event_Select_Catalog\"}," +
					"{\"index\":\"2\",\"name\":\"debug\",\"label\":\"デバッグ\",\"button_message\":\"Event_DebugMenu\",\"debug\":1}," +
					"{\"index\":\"3\",\"name\":\"pc\",\"label\":\"PC\",\"button_message\":\"Event_Select_Help\",\"pc_only\":true}," +
					"{\"index\":\"4\",\"name\":\"help\",\"label\":\"ヘルプ\",\"button_message\":\"Event_Select_Help\"}]");
				Assert.True(Screens.Other(server, null, "<item name=\"debugitem\" Debug=\"1\" UIButtonMessage=\"Event_DebugMenu\"/>",
					"<content index=\"menu\"><elements><item find=\"Lobby_Other/menu\" decorat=\"VALVORIAOtherMenu\"/></elements></content>"));
				Assert.Null(Screens.Find("Lobby_Other/debugitem"));

				var menu = Screens.Menu(LocationEntityBase<Lobby_Other>.getInstance().gameObject, "menu");
				LoaderAttatch.CreateAutoComponentObjectFromIndex(LocationEntityBase<Lobby_Other>.getInstance().gameObject, "menu");
				Assert.True(RunUntil(() => LocationEntityBase<Lobby_Other>.getInstance().menus.Count > 0));
				Assert.Equal(new[] { "catalog", "help" }, menu.transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.name));
				Assert.Equal("図鑑", Screens.Find("Lobby_Other/menu/catalog").GetComponentInChildren<UILabel>().text);
			}
		}
	}
}
