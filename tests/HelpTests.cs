using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Help, FAQ, hints, inquiry and the web pages of the other menu: its buttons (built by the
	/// program's loader from the test's screen configuration) open the screens, the mail the inquiry
	/// hands to the mail plugin, and the page address the web view is given.
	/// </summary>
	public class HelpTests : EngineTest
	{
		public override void Dispose()
		{
			Screens.Cleanup();
			base.Dispose();
		}

		/// <summary>
		/// The inquiry screen's buttons and the user id label (its handler's Start fills it).
		/// </summary>
		static void Inquiry()
		{
			Screens.Config("Lobby_OtherInquiry", "<item name=\"send\" UIButtonMessage=\"Event_Select_Send\"/>" +
				"<item name=\"faq\" UIButtonMessage=\"Event_Select_Faq\"/><item name=\"copy\" UIButtonMessage=\"Event_UserId_Copy\"/>" +
				"<item name=\"jump\" UIButtonMessage=\"Event_Jump_Page\"/><item name=\"Label_notice\" UILabel=\"\" APEvent=\"APEvent_Lobby_OtherInquiry\"/>");
			Screens.Messages("Lobby_Other",
				"APEvent_Lobby_OtherInquiry.Event_Select_Send", "support@example.com,問い合わせ,ID:{2}{0}名前:{3}{0}",
				"APEvent_Lobby_OtherInquiry.SendMail_Common", "-- 端末情報",
				"APEvent_Lobby_OtherInquiry.Start", "あなたのID: {0}",
				"APEvent_Lobby_OtherInquiry.Event_UserId_Copy", "コピー,ID {0},OK");
			Screens.Messages("BackGroundFrame", "APEvent_Lobby_OtherInquiry.GetUrl_Android", "http://127.0.0.1:8080/inquiry");
		}

		[Fact]
		public void TheInquirySendsAMailToTheAddressOfItsMessageWithThePlayersIdAndName()
		{
			using (var server = new GameServer())
			{
				Inquiry();
				SocialMail.Sent.Clear();
				Assert.True(Screens.Other(server));
				Screens.Click("Lobby_Other/inquiry");
				Assert.True(RunUntil(() => Screens.Active(typeof(LLState_Lobby_OtherInquiry))));
				Assert.Equal("あなたのID: 000000012345", Screens.Find("Lobby_OtherInquiry/Label_notice").GetComponent<UILabel>().text);

				Screens.Click("Lobby_OtherInquiry/send");
				Assert.Equal(new[] { "To: support@example.com\nSubject: 問い合わせ\nID:000000012345\n名前:Pilot\n-- 端末情報" }, SocialMail.Sent);
			}
		}

		/// <summary>
		/// The user id copied: the dialog of the copy message; the page of the inquiry form opened
		/// with the saved id and name, and nothing opened without saved settings.
		/// </summary>
		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void TheInquiryPageOpensOnlyWithSavedSettingsAndTheIdCopyShowsTheId(bool saved)
		{
			using (var server = new GameServer())
			{
				Inquiry();
				Assert.True(Screens.Other(server));
				var save = BackGroundFrame.getSaveInstance();
				if (saved) save.Store(new Savedata_OtherSettings { UserID = "000000012345", NickName = "Pilot 1" });
				else save.Delete<Savedata_OtherSettings>();
				Screens.Click("Lobby_Other/inquiry");
				Assert.True(RunUntil(() => Screens.Active(typeof(LLState_Lobby_OtherInquiry))));

				var opened = Screens.Opened(() => Screens.Click("Lobby_OtherInquiry/jump"));
				if (saved)
					Assert.Equal(new[] { "http://127.0.0.1:8080/inquiry/?userid=000000012345&nickname=Pilot%201&app_version=" + Application.version + "&device=" + System.Uri.EscapeUriString(SystemInfo.deviceModel) + "&os_version=" + System.Uri.EscapeUriString(SystemInfo.operatingSystem) }, opened);
				else
					Assert.Empty(opened);

				Screens.Click("Lobby_OtherInquiry/copy");
				Assert.True(RunUntil(() => GameFlow.DialogShown));
				Assert.Equal("ID 000000012345", DialogController.instance.label.text);
			}
		}

		/// <summary>
		/// The help over the other menu and the FAQ over the inquiry screen, each removed by its
		/// close button.
		/// </summary>
		[Fact]
		public void TheHelpAndTheFaqOpenOverTheirScreensAndCloseRemovesThem()
		{
			using (var server = new GameServer())
			{
				Inquiry();
				Screens.Config("Lobby_OtherHelp", "<item name=\"close\" UIButtonMessage=\"Event_Select_Close\"/>");
				Screens.Config("Lobby_OtherFaq", "<item name=\"close\" UIButtonMessage=\"Event_Select_Close\"/>");
				Assert.True(Screens.Other(server));

				Screens.Click("Lobby_Other/help");
				Assert.True(RunUntil(() => Screens.Find("Lobby_OtherHelp/close") != null));
				Screens.Click("Lobby_OtherHelp/close");
				Assert.True(RunUntil(() => LocationEntityBase<Lobby_OtherHelp>.getInstance() == null));

				Screens.Click("Lobby_Other/inquiry");
				Assert.True(RunUntil(() => Screens.Active(typeof(LLState_Lobby_OtherInquiry))));
				Screens.Click("Lobby_OtherInquiry/faq");
				Assert.True(RunUntil(() => Screens.Find("Lobby_OtherFaq/close") != null));
				Screens.Click("Lobby_OtherFaq/close");
				Assert.True(RunUntil(() => LocationEntityBase<Lobby_OtherFaq>.getInstance() == null));
				Assert.True(Screens.Active(typeof(LLState_Lobby_OtherInquiry)));
			}
		}

		/// <summary>
		/// A hint for each named row of the hint settings (the common row and a row without a name
		/// give none), each opening its page.
		/// </summary>
		[Fact]
		public void TheHintsListTheNamedSettingsAndOpenTheirPages()
		{
			using (var server = new GameServer())
			{
				Screens.Json("LobbyOtherHint", "[{\"index\":\"common\",\"scroll_on_count\":1}," +
					"{\"index\":\"1\",\"name\":\"hint_a\",\"url\":\"http://127.0.0.1:8080/hint/a\"},{\"index\":\"2\"}," +
					"{\"index\":\"3\",\"name\":\"hint_b\",\"url\":\"http://127.0.0.1:8080/hint/b\"}]");
				Screens.Config("Lobby_OtherHint", "<item name=\"list\" UIGrid_Arrangement=\"Vertical\"/><item name=\"hint\" decorat=\"VALVORIAOtherHint\"/>");
				Assert.True(Screens.Other(server));

				Screens.Click("Lobby_Other/hint");
				Assert.True(RunUntil(() => Screens.Active(typeof(LLState_Lobby_OtherHint)) && Screens.Find("Lobby_OtherHint/hint_b") != null));
				var location = LocationEntityBase<Lobby_OtherHint>.getInstance().transform;
				Assert.Equal(new[] { "hint_a", "hint_b" }, location.Cast<Transform>().Where(t => t.gameObject.activeSelf && t.name.StartsWith("hint")).Select(t => t.name));
				Assert.Equal(new[] { "http://127.0.0.1:8080/hint/b" }, Screens.Opened(() => Screens.Click("Lobby_OtherHint/hint_b")));
			}
		}

		/// <summary>
		/// A page of the other menu by its id (the webview root of UrlTarget and the id) or by its
		/// full address; its close button removes it.
		/// </summary>
		[Theory]
		[InlineData("copyright", "http://127.0.0.1:8080/webview.php?id=copyright&kpi_platform=android&time=")]
		[InlineData("news", "http://127.0.0.1:8080/news.html")]
		public void AWebPageButtonOpensItsPageAndCloseRemovesIt(string button, string url)
		{
			using (var server = new GameServer())
			{
				Screens.WebPage();
				Assert.True(Screens.Other(server));

				Screens.Click("Lobby_Other/" + button);
				Assert.True(RunUntil(() => Screens.Page != null && Screens.Page.Url != null));
				Assert.StartsWith(url, Screens.Page.Url);

				Screens.Click("WebPageBanner/close");
				Assert.True(RunUntil(() => LocationEntityBase<WebPageBanner>.getInstance() == null));
			}
		}

		/// <summary>
		/// A link of the page that changes the lobby screen: the screen changes and the page closes.
		/// </summary>
		[Fact]
		public void APageLinkToALobbyScreenOpensItAndClosesThePage()
		{
			using (var server = new GameServer())
			{
				Screens.WebPage();
				Assert.True(Screens.Other(server));
				Screens.Click("Lobby_Other/copyright");
				Assert.True(RunUntil(() => Screens.Page != null && Screens.Page.Url != null));

				Screens.Page.CallFromJS("ChangeState,LLState_Lobby_Home");
				Assert.True(RunUntil(() => LocationEntityBase<WebPageBanner>.getInstance() == null && Screens.Active(typeof(LLState_Lobby_Home)) && !GameFlow.Frame.getAdditionStateInstance(typeof(LLState_Lobby_Other)).isActive()));
			}
		}
	}

	/// <summary>
	/// The screens' configurations (what their prefabs would hold) and data files, written for a
	/// test into StreamingAssets and removed after it (a shipped file it replaced is put back), and the
	/// clicks on their buttons.
	/// </summary>
	static class Screens
	{
		static readonly Dictionary<string, byte[]> written = new Dictionary<string, byte[]>();

		public static void File(string path, string text)
		{
			File(path, System.Text.Encoding.UTF8.GetBytes(text));
		}

		public static void File(string path, byte[] data)
		{
			path = Path.Combine(Application.streamingAssetsPath, path);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			if (!written.ContainsKey(path)) written[path] = System.IO.File.Exists(path) ? System.IO.File.ReadAllBytes(path) : null;
			System.IO.File.WriteAllBytes(path, data);
		}

		public static void Cleanup()
		{
			foreach (var w in written)
				if (w.Value == null) System.IO.File.Delete(w.Key);
				else System.IO.File.WriteAllBytes(w.Key, w.Value);
			written.Clear();
		}

		/// <summary>
		/// The elements of a location's own content, as its prefab configuration lists them.
		/// </summary>
		public static void Config(string location, string items, string more = "")
		{
			File("UriOfPrefab/UriOfPrefab_" + location + ".xml", "<configure><content index=\"" + location + "\"><elements>" + items + "</elements></content>" + more + "</configure>");
		}

		/// <summary>
		/// A message table (Message/Message_{table}.xml): index and text in turn.
		/// </summary>
		public static void Messages(string table, params string[] pairs)
		{
			var text = "<messages>";
			for (int i = 0; i < pairs.Length; i += 2)
				text += "<message index=\"" + pairs[i] + "\">" + System.Security.SecurityElement.Escape(pairs[i + 1]) + "</message>";
			File("Message/Message_" + table + ".xml", text + "</messages>");
		}

		/// <summary>
		/// Into the lobby's other tab, whose menu has a button for each entry the tests press, the
		/// player's profile with user id 12345.
		/// </summary>
		public static bool Other(GameServer server, IDictionary<string, string> replies = null, string items = "", string more = "")
		{
			foreach (var button in new[] { "Catalog", "Inquiry", "Help", "Hint", "Copyright" })
				items += "<item name=\"" + button.ToLower() + "\" UIButtonMessage=\"Event_Select_" + button + "\"/>";
			Config("Lobby_Other", items + "<item name=\"news\" Webview=\"http://127.0.0.1:8080/news.html\"/>", more);
			var all = new Dictionary<string, string> { { "GetUserData", LobbyParts.Profile(",\"userUid\":12345") } };
			if (replies != null) foreach (var r in replies) all[r.Key] = r.Value;
			LobbyParts.Lobby(server, all);
			return GameFlow.OpenLobbyScreen(typeof(LLState_Lobby_Other));
		}

		/// <summary>
		/// A menu of the prefab under parent: the grid and its scroll view, and the two row
		/// templates (item_00, and item_01 with a notice count) with their labels.
		/// </summary>
		public static GameObject Menu(GameObject parent, string name)
		{
			var menu = LobbyParts.Child(parent, name);
			menu.AddComponent<UIGrid>();
			menu.AddComponent<UIScrollView>();
			foreach (var label in new[] { "item_00/Label", "item_01/Label", "item_01/notice/Label" })
				LobbyParts.Child(menu, label).AddComponent<UILabel>();
			return menu;
		}

		/// <summary>
		/// The lobby screen of the state is shown.
		/// </summary>
		public static bool Active(System.Type state)
		{
			var s = GameFlow.Frame.getAdditionStateInstance(state);
			return s != null && s.isActive() && GameFlow.InLobby;
		}

		/// <summary>
		/// A master table or setting read from Json/LoadJsons_{name}.txt.
		/// </summary>
		public static void Json(string name, string json)
		{
			File("Json/LoadJsons_" + name + ".txt", json);
		}

		/// <summary>
		/// The web page screen: the page (web view) and its close button.
		/// </summary>
		public static void WebPage()
		{
			Config("WebPageBanner", "<item name=\"page\" Component=\"UIUtil_WebView\" APEvent=\"APEvent_WebPageBanner\" SendMessage=\"Attach_Page\"/>" +
				"<item name=\"close\" UIButtonMessage=\"Event_Select_Close\"/>");
		}

		public static WebViewObject Page
		{
			get { var page = LocationEntityBase<WebPageBanner>.getInstance(); return page ? page.GetComponentInChildren<WebViewObject>() : null; }
		}

		/// <summary>
		/// The addresses handed to Application.OpenURL while action runs (the engine logs them).
		/// </summary>
		public static string[] Opened(System.Action action)
		{
			var was = System.Console.Out;
			var log = new StringWriter();
			System.Console.SetOut(log);
			try { action(); }
			finally { System.Console.SetOut(was); }
			const string mark = "Application.OpenURL: ";
			return log.ToString().Split('\n').Where(l => l.StartsWith(mark)).Select(l => l.Substring(mark.Length).TrimEnd('\r')).ToArray();
		}

		public static GameObject Find(string path)
		{
			return GameObject.Find(path);
		}

		/// <summary>
		/// A tap on the button, in a frame of its own (a trigger runs once a frame).
		/// </summary>
		public static void Click(string path)
		{
			Click(Find(path));
		}

		public static void Click(GameObject button)
		{
			EngineLoop.Step();
			UICamera.Notify(button, "OnClick", null);
		}
	}
}
