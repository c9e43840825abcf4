using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The parts of the lobby prefab that the lobby's screens look up: the footer, the profile
	/// header and the 3D background, each with the animator its controller drives.
	/// </summary>
	public static class LobbyParts
	{
		/// <summary>
		/// The child at path under parent (each part made when missing).
		/// </summary>
		public static GameObject Child(GameObject parent, string path)
		{
			foreach (string name in path.Split('/'))
			{
				Transform found = parent.transform.Find(name);
				if (found == null)
				{
					found = new GameObject(name).transform;
					found.SetParent(parent.transform, false);
				}
				parent = found.gameObject;
			}
			return parent;
		}

		/// <summary>
		/// Under parent, each path ("a/b/c", parts reused), giving its last object the components
		/// named after ':' (e.g. "btn_ok:UIButton,UILabel"); returns the first path's object.
		/// </summary>
		public static GameObject Parts(GameObject parent, params string[] paths)
		{
			GameObject first = null;
			foreach (var path in paths)
			{
				var split = path.Split(':');
				var go = Child(parent, split[0]);
				if (split.Length > 1)
					foreach (var type in split[1].Split(','))
						go.AddComponent(typeof(UILabel).Assembly.GetType(type) ?? typeof(Camera).Assembly.GetType("UnityEngine." + type) ?? typeof(Lobby).Assembly.GetType(type));
				first = first ?? go;
			}
			return first;
		}

		/// <summary>
		/// The handler method as a button sends it, to the program's (internal) APEvent class.
		/// </summary>
		public static void Send(string type, string handler, object arg = null)
		{
			new GameObject(type).AddComponent(typeof(Lobby).Assembly.GetType(type)).SendMessage(handler, arg);
		}

		/// <summary>
		/// The reply to GetUserData: the owner's profile with the fields given (json members), its
		/// player guides all seen.
		/// </summary>
		public static string Profile(string fields = "")
		{
			var guides = new[] { "Gacha", "Mission", "HomeMune", "Home_tutorial_End", "BattleContainer", "BattleSetting", "Battle", "Lab", "Home" };
			return GameServer.Ok("[{\"nickname\":\"Pilot\",\"battleContainer\":{\"unlockRemainingTime\":0},\"achieveState\":\""
				+ string.Join(",", guides.Select(g => ".PGuide_" + g)) + "\"" + fields + "}]");
		}

		/// <summary>
		/// Logs in to the lobby (GameFlow) with the profile of Profile() and builds the lobby's
		/// parts.
		/// </summary>
		public static void Lobby(GameServer server, IDictionary<string, string> replies = null)
		{
			var all = new Dictionary<string, string> { { "GetUserData", Profile() } };
			if (replies != null) foreach (var r in replies) all[r.Key] = r.Value;
			Assert.True(GameFlow.LoginToLobby(server, null, all));
			Build();
		}

		/// <summary>
		/// Builds the lobby's parts in the lobby.
		/// </summary>
		public static void Build()
		{
			var ui = Parts(LocationEntityBase<Lobby>.getInstance().gameObject, "UILayerNonCamera");
			var footer = Inactive(ui, "UI_layout_footer", "null_L/footer_button_01:UIToggle", "null_C/footer_button_02:UIToggle",
				"null_C/footer_button_02/new", "null_C/footer_button_02/sale", "null_C/footer_button_03:UIToggle", "null_C/footer_button_03/new",
				"null_C/footer_button_03/notice", "null_C/footer_button_03/number:UILabel", "null_R/footer_button_07:UIToggle", "null_L/footer_button_01/notice",
				"footer_butoon_Grid/footer_button_01/event:UISprite", "footer_butoon_Grid/footer_button_02/event:UISprite");
			// Each footer button's widget, which the footer's locks turn off and on.
			foreach (var toggle in footer.GetComponentsInChildren<UIToggle>(true)) toggle.gameObject.AddComponent<UIWidget>();
			footer.AddComponent<LobbyFooterController>();
			footer.SetActive(true);
			var header = Inactive(ui, "UI_layout_header");
			header.AddComponent<ParameterUserProfile>();
			header.SetActive(true);
			var back = Inactive(null, "LobbyBackGround", "Camera_root/Camera_anim/Camera:Camera");
			back.AddComponent<LobbyBackGround3D>();
			back.SetActive(true);
			EngineLoop.Run(0.5f, true);
		}

		/// <summary>
		/// The reply to GetAllUserDataList: the owner's units 100 and 101 (masters 5 and 6).
		/// </summary>
		public static readonly string Units = GameServer.Ok("[{\"inventory\":[{\"index\":\"100\",\"mstId\":5,\"userInventoryId\":100,\"level\":1},{\"index\":\"101\",\"mstId\":6,\"userInventoryId\":101,\"level\":1}]}]");

		/// <summary>
		/// The lobby's character manager showing unit 100 (of Units) as its loaded model would,
		/// with the masters of units 5 and 6.
		/// </summary>
		public static void Character()
		{
			foreach (var id in new[] { "5", "6" })
				ILoadJsonUserDefault<MstMonster>.GetInstance().Add(id, new MstMonster { index = id, disp_name = "Unit" + id });
			MonsterManager.ResetHavingCache();
			var manager = new GameObject("LobbyCharacterManager").AddComponent<LobbyCharacterManager>();
			var chara = new GameObject("chara").AddComponent<LobbyCharacterController>();
			chara.Initilize(100);
			typeof(LobbyCharacterManager).GetField("_ShowCharacter", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(manager, chara);
		}

		static readonly List<string> written = new List<string>();

		/// <summary>
		/// A data file of the program (under StreamingAssets) for one test; Cleanup removes it.
		/// </summary>
		public static void File(string path, string text)
		{
			path = System.IO.Path.Combine(Application.streamingAssetsPath, path);
			System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(path));
			System.IO.File.WriteAllText(path, text);
			written.Add(path);
		}

		/// <summary>
		/// A message table of a location (Message/Message_{table}.xml, read when the location
		/// loads): index and text in turn.
		/// </summary>
		public static void Messages(string table, params string[] pairs)
		{
			var text = "<messages>";
			for (int i = 0; i < pairs.Length; i += 2)
				text += "<message index=\"" + pairs[i] + "\">" + System.Security.SecurityElement.Escape(pairs[i + 1]) + "</message>";
			File("Message/Message_" + table + ".xml", text + "</messages>");
		}

		public static void Cleanup()
		{
			foreach (var path in written) System.IO.File.Delete(path);
			written.Clear();
		}

		static GameObject Inactive(GameObject parent, string name, params string[] paths)
		{
			var go = new GameObject(name);
			if (parent) go.transform.SetParent(parent.transform, false);
			go.SetActive(false);
			go.AddComponent<Animator>();
			go.AddComponent<Animations>();
			Parts(go, paths);
			return go;
		}

		/// <summary>
		/// The animator controllers of the footer, the header and the background: each trigger
		/// plays the state of its name.
		/// </summary>
		public class Animations : MonoBehaviour
		{
			static readonly string[] Triggers = new[] { "VIEW", "IN", "OUT", "LAB_IN", "LAB_OUT", "VIEW_IN" }
				.Concat(Enum.GetNames(typeof(LocationKind))).ToArray();

			void Update()
			{
				var animator = GetComponent<Animator>();
				foreach (var trigger in Triggers.Where(animator.GetBool))
				{
					animator.ResetTrigger(trigger);
					animator.Play(trigger);
				}
			}
		}
	}

	/// <summary>
	/// The home tab of the lobby: the owner's profile in the header, the home banners and the
	/// footer's badges, against the test's own server.
	/// </summary>
	public class LobbyHomeTests : EngineTest
	{
		readonly GameServer server = new GameServer();

		public override void Dispose()
		{
			server.Dispose();
			LobbyParts.Cleanup();
			base.Dispose();
		}

		static ParameterUserProfile Header { get { return ParameterUserProfile.instance; } }

		/// <summary>
		/// The header's parts of the names given, attached as its prefab attaches them.
		/// </summary>
		static void Attach(params string[] parts)
		{
			foreach (var part in parts)
				Header.SendMessage("AttachParameter", new VALVORIASendMessageTelegram { gameObject = LobbyParts.Parts(Header.gameObject, part + ":UILabel") });
		}

		static string Text(string part)
		{
			return Header.transform.Find(part).GetComponent<UILabel>().text;
		}

		const string Now = ",\"nowDataTime\":{\"date\":\"2030-01-02 03:04:05\",\"timezone_type\":3,\"timezone\":\"Asia/Tokyo\"}";

		/// <summary>
		/// The header shows the owner's profile from the login, and when the stamina container's
		/// time runs out it reloads the profile (without the achievements) and shows the new one.
		/// </summary>
		[Fact]
		public void TheHeaderShowsTheProfileAndReloadsItWhenTheContainerTimeRunsOut()
		{
			LobbyParts.Lobby(server, new Dictionary<string, string> {
				{ "GetUserData", LobbyParts.Profile(",\"level\":12,\"exp\":350,\"nextExp\":500,\"spContainerCnt\":0,\"maxSpContainerCnt\":3,\"spRemainingTime\":1" + Now) },
			});
			Attach("name_area", "lv_area", "lv_remain");
			Header.SendMessage("AttachParameter", new VALVORIASendMessageTelegram { gameObject = LobbyParts.Parts(Header.gameObject, "vip_area", "vip_area/button:UIButton") });
			Assert.Equal(new[] { "Pilot", "12", "あと 150" }, new[] { Text("name_area"), Text("lv_area"), Text("lv_remain") });

			server.Reply("GetUserData", LobbyParts.Profile(",\"level\":13,\"exp\":10,\"nextExp\":900,\"spContainerCnt\":1,\"maxSpContainerCnt\":3,\"spRemainingTime\":600" + Now).Replace("Pilot", "Ace"));
			Assert.True(RunUntil(() => Text("name_area") == "Ace"));
			Assert.Equal(new[] { "13", "あと 890" }, new[] { Text("lv_area"), Text("lv_remain") });
			Assert.Equal("1", server.Requests.Last(r => r.Api == "GetUserData").Form["achieve_state_off"]);
		}

		/// <summary>
		/// The gift badge shows the number of presents, up to its limit and then the limit and a
		/// plus, and is hidden while there is none.
		/// </summary>
		[Theory]
		[InlineData(0, false, "0")]
		[InlineData(7, true, "7")]
		[InlineData(51, true, "50+")]
		public void TheGiftBadgeShowsThePresentsUpToItsLimitAndHidesWithoutAny(int presents, bool shown, string text)
		{
			LobbyParts.Lobby(server, new Dictionary<string, string> { { "GetUserData", LobbyParts.Profile(",\"presentNum\":" + presents) } });
			Attach("notice_gift");
			Assert.Equal(shown, Header.transform.Find("notice_gift").gameObject.activeSelf);
			Assert.Equal(text, Text("notice_gift"));
		}

		/// <summary>
		/// The battle record button of the home opens the battle record screen, back (with no
		/// back action of a screen) goes home again, and then a footer tab opens its screen.
		/// </summary>
		[Fact]
		public void TheHomesBattleRecordButtonOpensTheRecordAndBackGoesHomeWhereTheFooterStillAnswers()
		{
			LobbyParts.Lobby(server);
			LobbyParts.Send("APEvent_Lobby_Home", "Event_Select_BattleRecord");
			Assert.True(RunUntil(() => Shown(typeof(LLState_Lobby_BattleRecord)) && GameFlow.InLobby));
			EngineLoop.Step();
			LobbyParts.Send("APEvent_Lobby_BattleRecord", "Event_Select_Back");
			Assert.True(RunUntil(() => !Shown(typeof(LLState_Lobby_BattleRecord)) && Shown(typeof(LLState_Lobby_Home)) && GameFlow.InLobby));
			Assert.Equal(typeof(LLState_Lobby_Home), LLState_Base<Lobby>.currentChildState);
			LobbyParts.Send("APEvent_Lobby", "Event_Select_Other");
			Assert.True(RunUntil(() => Shown(typeof(LLState_Lobby_Other)) && GameFlow.InLobby));
		}

		/// <summary>
		/// The home's other button opens the other menu, and then a footer tab opens its screen.
		/// </summary>
		[Fact]
		public void TheHomesOtherButtonOpensTheOtherMenuWhereTheFooterStillAnswers()
		{
			LobbyParts.Lobby(server);
			LobbyParts.Send("APEvent_Lobby_Home", "Event_Select_Other");
			Assert.True(RunUntil(() => Shown(typeof(LLState_Lobby_Other)) && GameFlow.InLobby));
			LobbyParts.Send("APEvent_Lobby", "Event_Select_Battle");
			Assert.True(RunUntil(() => Shown(typeof(LLState_Lobby_Battle)) && GameFlow.InLobby));
		}

		/// <summary>
		/// The device back key (Escape, through the boot scene's MasterInputManager) on the other
		/// menu's issued ID screen, opened after the unissued one, goes back to the other menu.
		/// </summary>
		[Fact]
		public void TheBackKeyOnTheIssuedIdScreenGoesBackToTheOtherMenu()
		{
			SettingsTests.Screen<Lobby_OtherIdUnissued>(server, typeof(LLState_Lobby_OtherIdUnissued));
			Assert.True(GameFlow.OpenLobbyScreen(typeof(LLState_Lobby_OtherIdIssued)));
			// The key is taken once the screen has faded in (the screen mask down).
			Assert.True(RunUntil(() => !ScreenMaskController.getInstance().gameObject.activeSelf));
			var was = System.Console.Error;
			var errors = new System.IO.StringWriter();
			System.Console.SetError(errors);
			Input.PressKey(KeyCode.Escape);
			try { Assert.True(RunUntil(() => !Shown(typeof(LLState_Lobby_OtherIdIssued)) && Shown(typeof(LLState_Lobby_Other)) && GameFlow.InLobby)); }
			finally { System.Console.SetError(was); }
			Assert.Equal(typeof(LLState_Lobby_Other), LLState_Base<Lobby>.currentChildState);
			// The back sent to each open screen, though a screen's back closes another (no exception logged).
			Assert.Equal("", errors.ToString());
		}

		/// <summary>
		/// The device back key at home asks to return to the title, though the other tabs that the
		/// lobby loads with it are open behind: No stays in the lobby; Yes goes to the title, where
		/// the dialog is closed and the back key asks to quit.
		/// </summary>
		[Fact]
		public void TheBackKeyAtHomeAsksToReturnToTheTitleWhereTheBackKeyAsksToQuit()
		{
			LobbyParts.Messages("Lobby", "APEvent_Lobby.Event_Select_Return", "Return?,Yes,No");
			LobbyParts.Lobby(server);
			Assert.True(RunUntil(() => !ScreenMaskController.getInstance().gameObject.activeSelf));
			Input.PressKey(KeyCode.Escape);
			Assert.True(RunUntil(() => GameFlow.DialogShown));
			Assert.Equal("Return?", DialogController.instance.label.text);
			DialogController.ActionOfNo();
			Assert.True(RunUntil(() => !DialogController.IsActiveDialog && GameFlow.InLobby));
			Input.PressKey(KeyCode.Escape);
			Assert.True(RunUntil(() => GameFlow.DialogShown));
			DialogController.ActionOfYes();
			Assert.True(RunUntil(() => GameFlow.TitleReady && !DialogController.IsActiveDialog));
			Input.PressKey(KeyCode.Escape);
			Assert.True(RunUntil(() => GameFlow.DialogShown));
		}

		/// <summary>
		/// The device back key on the lab tab goes home.
		/// </summary>
		[Fact]
		public void TheBackKeyOnTheLabTabGoesHome()
		{
			LobbyParts.Lobby(server);
			LobbyParts.Send("APEvent_Lobby", "Event_Select_Lab");
			Assert.True(RunUntil(() => Shown(typeof(LLState_Lobby_Lab)) && GameFlow.InLobby && !ScreenMaskController.getInstance().gameObject.activeSelf));
			Input.PressKey(KeyCode.Escape);
			Assert.True(RunUntil(() => !Shown(typeof(LLState_Lobby_Lab)) && Shown(typeof(LLState_Lobby_Home)) && GameFlow.InLobby));
			Assert.Equal(typeof(LLState_Lobby_Home), LLState_Base<Lobby>.currentChildState);
		}

		/// <summary>
		/// The banners of the server: two home banners (the event whose stage has rule 21, and
		/// the information page) and the battle tab's footer event.
		/// </summary>
		static readonly string Banners = GameServer.Ok("["
			+ "{\"Category\":\"Home\",\"Index\":\"1\",\"Image\":\"ev21\",\"Bundle\":\"Banner\",\"Atlas\":\"banner\",\"State\":\"{\\\"state\\\":\\\"LLState_Lobby_BattleEventInfo\\\",\\\"matchingId\\\":\\\"21\\\"}\"},"
			+ "{\"Category\":\"Home\",\"Index\":\"2\",\"Image\":\"info\",\"Bundle\":\"Banner\",\"Atlas\":\"banner\",\"State\":\"LLState_WebPageBanner\"},"
			+ "{\"Category\":\"FooterEvent\",\"SubCategory\":\"LLState_Lobby_Battle\",\"Image\":\"ev_battle\"}]");

		/// <summary>
		/// The home's banner line as its prefab is built: the banner template (its sprite a child
		/// of its own name) in the wrap view, handed to the banner decorator as the loader hands
		/// it; returns the wrap view.
		/// </summary>
		static Transform BannerLine()
		{
			var wrap = LobbyParts.Parts(LocationEntityBase<Lobby_Home>.getInstance().gameObject, "wrap:BRINENEX_WrapView,UIPanel", "wrap/banner", "wrap/banner/banner:UISprite");
			new VALVORIAHomeBannerButton { newpref = wrap.transform.Find("banner").gameObject }.PostAction();
			return wrap.transform;
		}

		/// <summary>
		/// The home's banners are built from the home banners of the server's banner list, in their
		/// order, and a tap on the event banner opens the event's info with its stage selected.
		/// </summary>
		[Fact]
		public void TheHomeBannersComeFromTheBannerListAndTheEventBannerOpensTheEventsInfo()
		{
			LobbyParts.Lobby(server, new Dictionary<string, string> {
				{ "GetBannerInfoData", Banners },
				{ "GetCoopStageList", GameServer.Ok("[{\"stageName\":\"Desert\",\"ruleIdEasy\":11,\"ruleIdHard\":12},{\"stageName\":\"Festival\",\"ruleIdEasy\":21,\"ruleIdHard\":22,\"isEvent\":true,\"eventSubdueData\":{\"eventId\":9}}]") },
			});
			var wrap = BannerLine();
			Assert.True(RunUntil(() => wrap.Find("banner") == null && wrap.childCount == 2));
			Assert.Equal(new[] { "0.banner.ev21", "1.banner.info" }, wrap.Cast<Transform>().Select(t => t.name).ToArray());
			Assert.Equal("ev21", wrap.GetChild(0).Find("banner").GetComponent<UISprite>().spriteName);

			wrap.GetChild(0).SendMessage("Event_Select_Bannar");
			Assert.True(RunUntil(() => Shown(typeof(LLState_Lobby_BattleEventInfo)) && GameFlow.InLobby));
			var config = LocationEntityBase<Lobby>.getInstance().GetComponent(typeof(Lobby).Assembly.GetType("Lobby_CoopBattleConfig"));
			Assert.True(RunUntil(() => config.GetType().GetProperty("SelectedStage").GetValue(config) != null));
			Assert.Equal("Festival", ((CoopStageData)config.GetType().GetProperty("SelectedStage").GetValue(config)).stageName);
		}

		/// <summary>
		/// A tap on a gacha banner opens the gacha tab.
		/// </summary>
		[Fact]
		public void AGachaBannerOpensTheGachaTab()
		{
			LobbyParts.Lobby(server, new Dictionary<string, string> { { "GetBannerInfoData", GameServer.Ok(
				"[{\"Category\":\"Home\",\"Index\":\"1\",\"Image\":\"gacha\",\"Bundle\":\"Banner\",\"Atlas\":\"banner\",\"State\":\"LLState_Lobby_Gasha\"}]") } });
			var wrap = BannerLine();
			Assert.True(RunUntil(() => wrap.Find("banner") == null && wrap.childCount == 1));
			wrap.GetChild(0).SendMessage("Event_Select_Bannar");
			Assert.True(RunUntil(() => Shown(typeof(LLState_Lobby_Gasha)) && GameFlow.InLobby));
		}

		/// <summary>
		/// A tap on a gacha banner whose detail names an enclosure hands that enclosure to the
		/// gacha tab.
		/// </summary>
		[Fact]
		public void AGachaBannerHandsItsEnclosureToTheGachaTab()
		{
			LobbyParts.Lobby(server, new Dictionary<string, string> { { "GetBannerInfoData", GameServer.Ok(
				"[{\"Category\":\"Home\",\"Index\":\"1\",\"Image\":\"gacha\",\"Bundle\":\"Banner\",\"Atlas\":\"banner\",\"State\":\"{\\\"state\\\":\\\"LLState_Lobby_Gasha\\\",\\\"enclosureId\\\":7}\"}]") } });
			var wrap = BannerLine();
			Assert.True(RunUntil(() => wrap.Find("banner") == null && wrap.childCount == 1));
			wrap.GetChild(0).SendMessage("Event_Select_Bannar");
			Assert.Equal(7, GachaTopMenu.AwakeEnclosureId);
			GachaTopMenu.AwakeEnclosureId = 0;
		}

		/// <summary>
		/// A tap on a web page banner opens its page (the banner's event title page) once, however
		/// often it is tapped while the page is open.
		/// </summary>
		[Fact]
		public void AWebPageBannerOpensItsPageOnce()
		{
			LobbyParts.Lobby(server, new Dictionary<string, string> { { "GetBannerInfoData", Banners } });
			var wrap = BannerLine();
			Assert.True(RunUntil(() => wrap.Find("banner") == null && wrap.childCount == 2));
			wrap.GetChild(1).SendMessage("Event_Select_Bannar");
			Assert.True(RunUntil(() => GameFlow.Frame.getAdditionStateInstance<LLState_WebPageBanner>() != null));
			Assert.Equal("EventTitle.2", GameFlow.Frame.getAdditionStateInstance<LLState_WebPageBanner>().setting.SubCategory);
			wrap.GetChild(1).SendMessage("Event_Select_Bannar");
			EngineLoop.Run(0.5f, true);
			Assert.Single(GameFlow.Frame.additive_state_collect.OfType<LLState_WebPageBanner>());
		}

		/// <summary>
		/// With no home banners in the server's list the banner template still goes and the home's
		/// loading ends, so the footer's buttons answer.
		/// </summary>
		[Fact]
		public void WithNoHomeBannersTheTemplateGoesAndTheFooterAnswers()
		{
			LobbyParts.Lobby(server, new Dictionary<string, string> { { "GetBannerInfoData", GameServer.Ok(
				"[{\"Category\":\"FooterEvent\",\"SubCategory\":\"LLState_Lobby_Battle\",\"Image\":\"ev_battle\"}]") } });
			var wrap = BannerLine();
			Assert.True(RunUntil(() => wrap.Find("banner") == null && LLState_Lobby.isProgressFinishAll()));
			Assert.Equal(0, wrap.childCount);
			LobbyParts.Send("APEvent_Lobby", "Event_Select_Lab");
			Assert.True(RunUntil(() => Shown(typeof(LLState_Lobby_Lab)) && GameFlow.InLobby));
		}

		/// <summary>
		/// The banner list is asked for once and then served from memory, until the banner manager
		/// asks for a reload or the list is older than the reload interval.
		/// </summary>
		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void TheBannerListIsFetchedAgainOnlyWhenAskedOrOlderThanTheInterval(bool asked)
		{
			LobbyParts.Lobby(server, new Dictionary<string, string> { { "GetBannerInfoData", Banners } });
			Func<int> fetched = () => server.Requests.Count(r => r.Api == "GetBannerInfoData");
			int runs = 0;
			VALVORIAHomeBannerButton.attachBannerJsonToWait("home", () => runs++);
			Assert.True(RunUntil(() => runs == 1));
			VALVORIAHomeBannerButton.attachBannerJsonToWait("home", () => runs++);
			Assert.Equal(2, runs);
			Assert.Equal(1, fetched());

			if (asked) BannerManager.getInstance().reloadable_bannerinfo = true;
			else
			{
				LoaderSetting.instance.BannerReloadInterval = 1;
				EngineLoop.Run(1.5f, true);
			}
			VALVORIAHomeBannerButton.attachBannerJsonToWait("home", () => runs++);
			Assert.True(RunUntil(() => runs == 3));
			Assert.Equal(2, fetched());
			Assert.False(BannerManager.getInstance().reloadable_bannerinfo);
		}

		/// <summary>
		/// The footer's event marks follow the footer event banners: the battle tab's button shows
		/// its event image, the others none.
		/// </summary>
		[Fact]
		public void TheFootersEventMarksFollowTheFooterEventBanners()
		{
			LobbyParts.Lobby(server, new Dictionary<string, string> { { "GetBannerInfoData", Banners } });
			int runs = 0;
			VALVORIAHomeBannerButton.attachBannerJsonToWait("home", () => runs++);
			Assert.True(RunUntil(() => runs == 1));
			LobbyParts.Send("APEvent_Lobby", "Event_Update_FooterEvent", new VALVORIASendMessageTelegram());
			var grid = LobbyFooterController.Instance.transform.Find("footer_butoon_Grid");
			Assert.True(grid.Find("footer_button_01/event").gameObject.activeSelf);
			Assert.Equal("ev_battle", grid.Find("footer_button_01/event").GetComponent<UISprite>().spriteName);
			Assert.False(grid.Find("footer_button_02/event").gameObject.activeSelf);
		}

		/// <summary>
		/// The home music that the footer's other tab plays comes from the BGM package, here the
		/// blank placeholder: its load ends without a clip, and nothing plays.
		/// </summary>
		[Fact]
		public void TheHomeMusicLoadEndsWithTheBlankBgmPackage()
		{
			LobbyParts.Lobby(server);
			LobbyParts.Send("APEvent_Lobby", "OnSelect_Other");
			var bgm = LoaderSetting.sound_asset_bgm;
			Assert.True(RunUntil(() => AssetBundleDLFromXML.instance.table(bgm) != null && !LoadBase.getLoadingStatus().Any(s => s.sender is FactoryAssetFromAssetBundle<AudioClip>)));
			Assert.Empty(AssetBundleDLFromXML.instance.table(bgm).LoadAllAssets());
			Assert.Equal("M02_home", SystemBase<AudioManager2>.Instance.GetCurrentBGMName());
			Assert.DoesNotContain(SystemBase<AudioManager2>.Instance.GetComponentsInChildren<AudioSource>(), s => s.clip != null);
		}

		/// <summary>
		/// The shop button shows a sale before new goods, and the mission button the number of
		/// cleared missions while there is one.
		/// </summary>
		[Theory]
		[InlineData(1, 1, 3, true, true, "3")]
		[InlineData(0, 1, 0, false, true, null)]
		[InlineData(0, 0, 0, false, false, null)]
		public void TheFootersShopMarkShowsASaleBeforeNewGoodsAndTheMissionMarkTheClearedMissions(int sale, int goods, int missions, bool saleShown, bool newShown, string count)
		{
			LobbyParts.Lobby(server, new Dictionary<string, string> {
				{ "GetUserData", LobbyParts.Profile(",\"shopSaleFlag\":" + sale + ",\"shopNewDisplayFlag\":" + goods + ",\"clearStateMissionNum\":" + missions) },
			});
			var footer = LobbyFooterController.Instance.transform;
			Assert.Equal(saleShown, footer.Find("null_C/footer_button_02/sale").gameObject.activeSelf);
			// With a sale the new goods mark is left as it is.
			if (!saleShown) Assert.Equal(newShown, footer.Find("null_C/footer_button_02/new").gameObject.activeSelf);
			Assert.Equal(count != null, footer.Find("null_C/footer_button_03/notice").gameObject.activeSelf);
			if (count != null) Assert.Equal(count, footer.Find("null_C/footer_button_03/number").GetComponent<UILabel>().text);
		}

		/// <summary>
		/// The footer asks whether a friend waits for a match every request interval, shows its
		/// notice when one does, stops asking once left alone for the stop time, and asks again
		/// after the footer changes.
		/// </summary>
		[Fact]
		public void TheFooterAsksForFriendMatchesEveryIntervalUntilLeftAlone()
		{
			LobbyParts.File("Json/LoadJsons_FriendMatchInfoSetting.txt", "[{\"index\":\"0\",\"RequestInterval\":1,\"StopRequestTime\":3}]");
			LobbyParts.Lobby(server, new Dictionary<string, string> { { "CheckFriendMatch", GameServer.Ok("[{\"friendMatch\":true}]") } });
			Func<int> asked = () => server.Requests.Count(r => r.Api == "CheckFriendMatch");
			var notice = LobbyFooterController.Instance.transform.Find("null_L/footer_button_01/notice").gameObject;
			notice.SetActive(false);
			Assert.True(RunUntil(() => asked() >= 2 && notice.activeSelf, 3f));
			EngineLoop.Run(2f, true);
			int count = asked();
			EngineLoop.Run(2f, true);
			Assert.Equal(count, asked());

			LobbyFooterController.Instance.ChangeParametor("IN");
			Assert.True(RunUntil(() => asked() > count, 2f));
		}

		/// <summary>
		/// The login bonus of the other menu shows the server's sheet: a stamp for each day, the
		/// past days stamped, and today's day stamped only once its bonus has been received (its
		/// next date not yet come). A bonus due is stamped and its window shows the next day's
		/// prize, finished when closed; a received one is finished at once, with no window.
		/// </summary>
		[Theory]
		[InlineData("2030-01-01 00:00:00", false)]
		[InlineData("2030-01-03 00:00:00", true)]
		public void TheLoginBonusShowsTheSheetsDaysAndStampsTodaysBonusWithItsWindowWhenDue(string next, bool received)
		{
			LobbyParts.Lobby(server, new Dictionary<string, string> {
				{ "GetUserData", LobbyParts.Profile(Now + ",\"normalNextLoginBonusDate\":{\"date\":\"" + next + "\",\"timezone_type\":3,\"timezone\":\"Asia/Tokyo\"}") },
				{ "GetLoginBonus", GameServer.Ok("[{\"bonusName\":\"Daily\",\"now_stamp_number\":2,\"next_stamp_number\":3,\"bonus_prize_list\":["
					+ "{\"stamp\":1,\"category\":4,\"itemId\":31,\"count\":1},{\"stamp\":2,\"category\":4,\"itemId\":31,\"count\":2},{\"stamp\":3,\"category\":4,\"itemId\":32,\"count\":1}]}]") },
			});
			foreach (var id in new[] { 31, 32 })
				ILoadJsonUserDefault<MstItem>.GetInstance().Add(id.ToString(), new MstItem { index = id.ToString(), name = "Medal" + id });
			new GameObject("IconResManager").AddComponent<IconResManager>();
			// The item icon of the monster manager's prefab.
			MonsterManager.getInstance().SendMessage("AttachGameObject", new VALVORIASendMessageTelegram { gameObject = LobbyParts.Parts(new GameObject("parts"), "UI_parts_item_icon", "UI_parts_item_icon/icon:UISprite") });

			LobbyParts.Send("APEvent_Lobby_Other", "Event_Select_LoginBonus");
			Assert.True(RunUntil(() => LocationEntityBase<LoginBonus>.getInstance() && LocationEntityBase<LoginBonus>.getInstance().isProgressFinish));
			Assert.Single(server.Requests, r => r.Api == "GetLoginBonus");
			var location = LocationEntityBase<LoginBonus>.getInstance();
			var sheet = LobbyParts.Parts(location.gameObject, "sheet:UIPanel,LoginBonusController", "sheet/window_gold/grid:UIGrid", "sheet/window_gold/grid/item_01:BoxCollider",
				"sheet/window_gold/grid/item_01/stamp", "sheet/window_gold/grid/item_01/Label:UILabel");
			sheet.transform.Find("window_gold/grid/item_01/stamp").gameObject.SetActive(false);
			// The stamp and the reward window that the sheet's prefab attaches.
			var stamp = new GameObject("stamp_get");
			LobbyParts.Parts(stamp, "SEObj:AudioSource");
			var window = new GameObject("window_get");
			LobbyParts.Parts(window, "item_01:UISprite", "item_01/Label:UILabel", "Label_bonus:UILabel", "Label_next:UILabel", "btn_ok:UIButton", "SEObj:AudioSource");
			window.AddComponent<BRINENEX_Animator_Controll>();
			foreach (var prefab in new[] { stamp, window }) prefab.SetActive(false);
			var controller = sheet.GetComponent<LoginBonusController>();
			controller.SendMessage("AttachStampPrefab", new VALVORIASendMessageTelegram { gameObject = stamp });
			controller.SendMessage("AttachGetPrefab", new VALVORIASendMessageTelegram { gameObject = window });
			new VALVORIALoginBonus { newpref = sheet, parent_transform = location.transform }.PostAction();
			var grid = sheet.transform.Find("window_gold/grid");
			Assert.True(RunUntil(() => grid.Find("bonus_3") != null));

			Assert.Equal("Medal31 ×2", grid.Find("bonus_2/Label").GetComponent<UILabel>().text);
			Assert.Equal(new[] { true, received, false }, new[] { "bonus_1", "bonus_2", "bonus_3" }.Select(d => grid.Find(d + "/stamp").gameObject.activeSelf).ToArray());
			Assert.False(grid.Find("item_01").gameObject.activeSelf);

			Assert.True(RunUntil(() => controller.get_bonus_end || location.transform.Find("window_get") != null, 3f));
			Assert.Equal(received, controller.get_bonus_end);
			if (received) return;
			Assert.NotNull(grid.Find("bonus_2/stamp_get"));
			Assert.Equal("Medal32 ×1", location.transform.Find("window_get/Label_bonus").GetComponent<UILabel>().text);
			UICamera.Notify(location.transform.Find("window_get/btn_ok").gameObject, "OnClick", null);
			Assert.True(controller.get_bonus_end);
		}

		static bool Shown(Type type)
		{
			var state = GameFlow.Frame.getAdditionStateInstance(type);
			return state != null && state.isActive();
		}
	}
}
