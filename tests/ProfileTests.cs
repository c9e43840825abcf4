using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The other menu's profile screens in the lobby: the name change (APEvent_Lobby_OtherNameModify,
	/// LoadJsons_ChangeNickName), the titles (OtherDegreeTop), the item list (VALVORIAOtherItem) and
	/// the stamp slots (Lobby_OtherStampSetting, StampManager) and the tickets (Lobby_OtherTicket, OtherItem).
	/// </summary>
	public class ProfileTests : EngineTest
	{
		readonly GameServer server = new GameServer();

		public override void Dispose()
		{
			Messages.Remove("Lobby_Other");
			server.Dispose();
			base.Dispose();
		}

		/// <summary>
		/// A table that the program reads from its loader of T, with the test's rows.
		/// </summary>
		internal static void Table<T>(string json) where T : class
		{
			var table = new GameObject(typeof(T).Name).AddComponent<ILoadJsonUserDefault<T>>();
			table.AddJsonData(json);
			table.setLoaded();
		}

		/// <summary>
		/// The icon manager that the frame's prefab holds (icons are blank here).
		/// </summary>
		static void Icons()
		{
			LobbyParts.Parts(GameFlow.Frame.gameObject, "icons:IconResManager");
		}

		/// <summary>
		/// The other menu's messages, from this test's own file: the name check's texts (title,
		/// confirm, yes, no, then the unchanged, close, too long and empty notices) and the
		/// server's answers by status; then the test's own texts.
		/// </summary>
		void OtherMessages(string more = "")
		{
			Directory.CreateDirectory(Path.Combine(Application.streamingAssetsPath, "Message"));
			File.WriteAllText(Path.Combine(Application.streamingAssetsPath, "Message", "Message_ProfileTests.xml"),
				"<root><text index='APEvent_Lobby_OtherNameModify.Event_Name_Modify'>Name,{0} to {1}?,Yes,No,Same,Close,Long,Empty</text>"
				+ "<text index='APEvent_Lobby_OtherNameModify.DispResult'>Result,Done,OK,e121004,e121001,e121005,e121002,e121003,Error</text>" + more + "</root>");
			Messages.Remove("Lobby_Other");
			Messages.setTable("Lobby_Other", new Message_ja("ProfileTests"));
			Assert.True(RunUntil(() => Messages.isLoaded("Lobby_Other")));
		}

		/// <summary>
		/// The name screen's field, filled with the name the player has.
		/// </summary>
		UIInput NameField()
		{
			var screen = SettingsTests.Screen<Lobby_OtherNameModify>(server, typeof(LLState_Lobby_OtherNameModify));
			OtherMessages();
			var field = LobbyParts.Parts(screen, "field_name:UIInput,APEvent_Lobby_OtherNameModify").GetComponent<UIInput>();
			EngineLoop.Step();
			Assert.Equal("Pilot", field.value);
			return field;
		}

		static string Shown { get { return DialogController.instance.label.text; } }

		[Theory]
		[InlineData(0, "Done", "Ace")]
		[InlineData(121001, "e121001", "Pilot")]
		public void ANewNameGoesToTheServerAndOnlyAnAcceptedOneIsKept(int status, string shown, string kept)
		{
			server.Reply("ChangeNickName", GameServer.Ok("[{\"nickname\":\"Ace\"}]", status));
			var field = NameField();
			field.value = " Ace ";
			field.SendMessage("Event_Name_Modify");
			Assert.True(RunUntil(() => GameFlow.DialogShown));
			Assert.Contains("Pilot to Ace?", Shown);

			DialogController.ActionOfYes();
			Assert.True(RunUntil(() => GameFlow.DialogShown && Shown.Contains(shown)));
			Assert.Equal("Ace", server.Requests.Single(r => r.Api == "ChangeNickName").Form["nickname"]);
			DialogController.ActionOfSubmit();
			Assert.Equal(kept, ParameterUserProfile.OwnerProfile.nickname);
			Assert.Equal(status == 0, BackGroundFrame.getSaveInstance().Read<Savedata_OtherSettings>().NickName == "Ace");
		}

		[Theory]
		[InlineData("Pilot", "Same")]
		[InlineData("ABCDEFGHIJ", "Long")]
		[InlineData("  ", "Empty")]
		public void ANameThatIsUnchangedTooLongOrEmptyIsRefusedWithoutARequest(string name, string shown)
		{
			var field = NameField();
			field.value = name;
			field.SendMessage("Event_Name_Modify");
			Assert.True(RunUntil(() => GameFlow.DialogShown));
			Assert.Equal(shown, Shown);

			DialogController.ActionOfSubmit();
			EngineLoop.Run(1f, true);
			Assert.DoesNotContain(server.Requests, r => r.Api == "ChangeNickName");
			Assert.Equal("Pilot", ParameterUserProfile.OwnerProfile.nickname);
		}

		/// <summary>
		/// The title screen with the titles owned (the title rows of the user data) that the master
		/// knows (1 and 3): its icons of the title in use and of the one chosen, its grid, its row
		/// and its decide button.
		/// </summary>
		OtherDegreeTop TitleScreen(string owned)
		{
			var screen = SettingsTests.Screen<Lobby_OtherDegree>(server, typeof(LLState_Lobby_OtherDegree), new Dictionary<string, string> {
				{ "GetAllUserDataList", GameServer.Ok("[{\"title\":" + owned + "}]") } });
			Table<MstTitle>("[{\"index\":\"1\",\"discription\":\"First\",\"img\":\"t1\"},{\"index\":\"3\",\"discription\":\"Third\",\"img\":\"t3\"}]");
			Icons();
			var top = LobbyParts.Parts(screen, "top:OtherDegreeTop", "top/now/icon:UISprite", "top/select/icon:UISprite", "top/grid:UIGrid",
				"top/row:APEvent_Lobby_OtherMissionListStory", "top/row/icon:UISprite", "top/row/Label:UILabel", "top/decide:APEvent_Lobby_OtherMissionListStory").GetComponent<OtherDegreeTop>();
			foreach (var part in new[] { "NowDegree:now", "SelectDegree:select", "Grid:grid", "OrginalList:row" })
				SettingsTests.Attach(top, "Attach_" + part.Split(':')[0], top.transform.Find(part.Split(':')[1]).gameObject);
			return top;
		}

		/// <summary>
		/// The owned titles are listed, a touch chooses one, and the decide sends it: the title in
		/// use changes only once the server takes it.
		/// </summary>
		[Theory]
		[InlineData(0, 3)]
		[InlineData(1, 0)]
		public void TheTitlesOwnedAreListedAndTheOneChosenIsUsedOnceTheServerTakesIt(int status, int used)
		{
			server.Reply("ChangeUserTitle", GameServer.Ok("[]", status));
			var top = TitleScreen("[{\"index\":\"0\",\"mstId\":1},{\"index\":\"1\",\"mstId\":2},{\"index\":\"2\",\"mstId\":3}]");
			var grid = top.transform.Find("grid");
			Assert.True(RunUntil(() => grid.childCount == 2));
			Assert.Equal("Third", grid.Find("3/Label").GetComponent<UILabel>().text);

			grid.Find("3").SendMessage("Event_DegreeList_Touch");
			Assert.Equal(3, top.m_Select_ID);
			Assert.Equal("t3", top.transform.Find("select/icon").GetComponent<UISprite>().spriteName);
			Assert.Equal(0, top.m_Now_ID);

			top.transform.Find("decide").SendMessage("Event_DegreeSetting");
			Assert.True(RunUntil(() => server.Requests.Any(r => r.Api == "ChangeUserTitle")));
			EngineLoop.Run(1f, true);
			Assert.Equal("3", server.Requests.Single(r => r.Api == "ChangeUserTitle").Form["title_id"]);
			Assert.Equal(used, top.m_Now_ID);
			Assert.Equal(used, ParameterUserProfile.OwnerProfile.titleId);
		}

		[Fact]
		public void NoTitleShowsANoticeThatLeadsBackToTheOtherMenu()
		{
			TitleScreen("[]");
			Assert.True(RunUntil(() => GameFlow.DialogShown));
			DialogController.ActionOfSubmit();
			Assert.True(RunUntil(() => GameFlow.Frame.getAdditionStateInstance<LLState_Lobby_OtherDegree>() == null));
		}

		/// <summary>
		/// The item list as the screen's prefab loader fills it (VALVORIAOtherItem on the row
		/// template), from the items of the user data (the profile's, put in the item table).
		/// </summary>
		GameObject ItemList(string items)
		{
			var screen = SettingsTests.Screen<Lobby_OtherItem>(server, typeof(LLState_Lobby_OtherItem), new Dictionary<string, string> {
				{ "GetUserData", GameServer.Ok("[{\"nickname\":\"Pilot\",\"userItemList\":" + items + ",\"battleContainer\":{\"unlockRemainingTime\":0}}]") },
				{ "GetAllUserDataList", GameServer.Ok("[{\"item\":" + items + "}]") } });
			Table<MstItem>("[{\"index\":\"10\",\"name\":\"Potion\",\"caption\":\"Heals\"},{\"index\":\"11\",\"name\":\"Ticket\",\"caption\":\"Opens\"}]");
			var row = LobbyParts.Parts(screen, "list/grid/item", "list/grid/item/Label_num:UILabel", "list/grid/item/item_name:UILabel", "list/grid/item/explain:UILabel", "list/grid:UIGrid", "list:UIScrollView");
			new VALVORIAOtherItem { newpref = row, parent_transform = screen.transform }.PostAction();
			return row.transform.parent.gameObject;
		}

		[Fact]
		public void TheItemsOfTheUserDataAreListedWithTheirCounts()
		{
			var grid = ItemList("[{\"index\":\"0\",\"mstId\":10,\"category\":1,\"num\":3},{\"index\":\"1\",\"mstId\":11,\"category\":30,\"num\":1}]");
			Assert.True(RunUntil(() => grid.transform.Find("item_11") != null));
			Assert.Equal("3", grid.transform.Find("item_10/Label_num").GetComponent<UILabel>().text);
			Assert.Equal("Potion", grid.transform.Find("item_10/item_name").GetComponent<UILabel>().text);
			Assert.Equal("Opens", grid.transform.Find("item_11/explain").GetComponent<UILabel>().text);
			Assert.False(grid.transform.Find("item").gameObject.activeSelf);
			Assert.False(GameFlow.DialogShown);
		}

		/// <summary>
		/// Items of category 30 alone make no list: a notice leads back to the other menu.
		/// </summary>
		[Fact]
		public void WithoutItemsToListANoticeLeadsBackToTheOtherMenu()
		{
			ItemList("[{\"index\":\"0\",\"mstId\":11,\"category\":30,\"num\":1}]");
			Assert.True(RunUntil(() => GameFlow.DialogShown));
			DialogController.ActionOfSubmit();
			Assert.True(RunUntil(() => GameFlow.Frame.getAdditionStateInstance<LLState_Lobby_OtherItem>() == null));
		}

		/// <summary>
		/// The stamp slots start from the profile's stamp setting; a stamp chosen from those owned
		/// (StampManager: owned ones that the master knows) fills the first empty slot, or the one
		/// tapped, swapping with the slot that had it; the slots are sent when the screen is left.
		/// </summary>
		[Fact]
		public void AStampChosenFillsAnEmptyOrTheTappedSlotAndTheSlotsAreSentOnLeaving()
		{
			var screen = SettingsTests.Screen<Lobby_OtherStampSetting>(server, typeof(LLState_Lobby_OtherStampSetting), new Dictionary<string, string> {
				{ "GetUserData", GameServer.Ok("[{\"nickname\":\"Pilot\",\"stampSetting\":\"1,,3\",\"battleContainer\":{\"unlockRemainingTime\":0}}]") } });
			Table<MstStamp>("[{\"index\":\"1\",\"img\":\"s1\"},{\"index\":\"2\",\"img\":\"s2\"},{\"index\":\"3\",\"img\":\"s3\"}]");
			Table<TrnStamp>("[{\"index\":\"0\",\"mstId\":2},{\"index\":\"1\",\"mstId\":3},{\"index\":\"2\",\"mstId\":9}]");
			Icons();
			var setting = LocationEntityBase<Lobby_OtherStampSetting>.getInstance();
			var slots = LobbyParts.Parts(screen, "slots", "slots/0/icon:UISprite", "slots/1/icon:UISprite", "slots/2/icon:UISprite", "slots/3/icon:UISprite");
			setting.AttachSelectStampList(slots);
			Assert.True(RunUntil(() => setting.StampIds.Length == 2));
			Assert.Equal(new[] { "1", "3" }, setting.StampIds);

			var owned = LobbyParts.Parts(screen, "stamps:StampManager").GetComponent<StampManager>().JoinOfHaving().ToArray();
			Assert.Equal(new[] { "2", "3" }, owned.Select(s => s.mst.index));
			// The list's cards of the owned stamps.
			foreach (var stamp in owned) LobbyParts.Parts(screen, "card" + stamp.mst.index + ":UICardControllStamp").GetComponent<UICardControllStamp>().StampJoin = stamp;
			UICamera.Notify(screen.transform.Find("card2").gameObject, "OnClick", null);
			Assert.Equal(new[] { "1", "3", "2" }, setting.StampIds);

			// One tap a frame.
			EngineLoop.Step();
			UICamera.Notify(slots.transform.Find("0").gameObject, "OnClick", null);
			EngineLoop.Step();
			UICamera.Notify(screen.transform.Find("card3").gameObject, "OnClick", null);
			Assert.Equal(new[] { "3", "1", "2" }, setting.StampIds);

			// Leaving the screen sends the slots, which the profile takes once the server does.
			server.Reply("SetStampSetting", GameServer.Ok("[]"));
			GameFlow.Frame.getAdditionStateInstance(typeof(LLState_Lobby_OtherStampSetting)).OnBackButton();
			Assert.True(RunUntil(() => ParameterUserProfile.OwnerProfile.stampSetting == "3,1,2"));
			Assert.Equal("3,1,2", server.Requests.Single(r => r.Api == "SetStampSetting").Form["stamp_setting"]);
		}

		/// <summary>
		/// The ticket list, opened by the other menu's button, its list part handed on by the loader,
		/// with the item box of the user data: ticket 11 (category 2: its use draws gacha 21) or an
		/// item of another category; the draw answered with drawReply. Its row is used (yes to the
		/// dialog) with an empty item box to read next. Returns the list's grid.
		/// </summary>
		GameObject Ticket(string drawReply, string category = "2")
		{
			// Masks and the result's way back that earlier tests may have left.
			OneTimeMaskManager.ClearMask();
			ScreenMaskController.Clear();
			APEvent_Lobby_GachaResult._BeckState = null;
			GachaTests.Lobby(server, typeof(LLState_Lobby_Other), 0, 0, new Dictionary<string, string> { { "GachaMain", drawReply },
				{ "GetAllUserDataList", GameServer.Ok("[{\"itemBox\":[{\"index\":\"0\",\"mstId\":11,\"category\":" + category + ",\"num\":1},{\"index\":\"1\",\"mstId\":12,\"category\":2,\"num\":0}]}]") },
				{ "GetGachaList", GameServer.Ok("[{\"index\":\"0\",\"gachaId\":21,\"itemId\":11}]") }, { "UseEffectItem", GameServer.Ok("[]") } });
			// The gacha settings, as the gacha tab loads them (the draw's result reads them).
			var settings = LocationEntityBase<Lobby>.getInstance().gameObject.AddComponent<LoadJsons_Gachasetting>();
			Assert.True(RunUntil(() => settings.isLoaded()));
			OtherMessages("<text index='APEvent_Lobby_Other.Event_Select_UseItem'>Use|Use {0}?|Yes|No</text><text index='APEvent_Lobby_Other.UseItem_Complete1'>Open,{0} days,OK</text>");
			LobbyParts.Send("APEvent_Lobby_Other", "Event_Select_Ticket");
			Assert.True(RunUntil(() => Screens.Active(typeof(LLState_Lobby_OtherTicket))));
			Table<MstItem>("[{\"index\":\"11\",\"name\":\"Ticket\",\"category\":\"" + category + "\"},{\"index\":\"12\",\"name\":\"Other\"}]");
			var screen = LocationEntityBase<Lobby_OtherTicket>.getInstance();
			var list = LobbyParts.Parts(screen.gameObject, "list:UIScrollView", "list/grid:UIGrid", "list/grid/row/btn_use:UIButton", "list/grid/row/parts_name:UILabel");
			screen.SendMessage("Attach", new VALVORIASendMessageTelegram { gameObject = list });
			var grid = list.transform.Find("grid");
			var rows = Rows(grid);
			Assert.Equal(new[] { "Ticket" }, rows.Select(r => r.transform.Find("parts_name").GetComponent<UILabel>().text));
			Assert.Same(screen.GetComponentInChildren<OtherListUIGridTicket>(), rows[0].ListView);
			server.Reply("GetAllUserDataList", GameServer.Ok("[{\"itemBox\":[]}]"));
			UICamera.Notify(rows[0].transform.Find("btn_use").gameObject, "OnClick", null);
			Assert.True(RunUntil(() => GameFlow.DialogShown));
			Assert.Contains("Use Ticket?", Shown);
			DialogController.ActionOfYes();
			return grid.gameObject;
		}

		/// <summary>
		/// The rows shown in the list's grid.
		/// </summary>
		static OtherItem[] Rows(Transform grid)
		{
			return grid.GetComponentsInChildren<OtherItem>().Where(r => r.gameObject.activeSelf).ToArray();
		}

		/// <summary>
		/// A ticket used (yes to its dialog) draws gacha type 3 of the ticket; a period in the result
		/// is told first. The result screen leads back to the tickets, whose list is read again.
		/// </summary>
		[Theory]
		[InlineData("", false)]
		[InlineData("172800", true)]
		public void ATicketUsedDrawsItsGachaWhoseResultLeadsBackToTheTickets(string otherParam, bool notice)
		{
			var grid = Ticket(GameServer.Ok("[{\"otherParam\":\"" + otherParam + "\",\"pointResult\":{\"rarePoint\":5}}]"));
			if (notice)
			{
				Assert.True(RunUntil(() => GameFlow.DialogShown && Shown == "2 days"));
				DialogController.ActionOfSubmit();
			}
			Assert.True(RunUntil(() => GameFlow.Frame.getAdditionStateInstance<LLState_Lobby_GachaResult>() != null));
			Assert.Equal("3/11", string.Join(",", server.Requests.Where(r => r.Api == "GachaMain").Select(r => r.Form["gacha_type"] + "/" + r.Form["container_num"])));
			var state = GameFlow.Frame.getAdditionStateInstance<LLState_Lobby_GachaResult>();
			Assert.Equal(5, state.GachaResult.pointResult.rarePoint);
			Assert.Equal(21, state.GachaSetting.gachaId);
			Assert.Equal(typeof(LLState_Lobby_OtherTicket), APEvent_Lobby_GachaResult._BeckState);
			// The item box, read again after the draw, holds no ticket now.
			Assert.True(RunUntil(() => Rows(grid.transform).Length == 0));
		}

		/// <summary>
		/// An item that opens no gacha is used with UseEffectItem, and the list is read again.
		/// </summary>
		[Fact]
		public void AnItemOfAnotherKindIsUsedAndTheListReadAgain()
		{
			var grid = Ticket("", "10");
			Assert.True(RunUntil(() => Rows(grid.transform).Length == 0));
			Assert.Equal("11", server.Requests.Single(r => r.Api == "UseEffectItem").Form["item_id"]);
			Assert.DoesNotContain(server.Requests, r => r.Api == "GachaMain");
		}

		/// <summary>
		/// A draw answered with a data status (inventory full) shows its warning, opens no result and
		/// frees the screen for the next tap.
		/// </summary>
		[Fact]
		public void ATicketAnsweredWithADataStatusShowsTheWarningAndFreesTheScreen()
		{
			Ticket(GameServer.Ok("[]", (int)LoadJsons_GachaMain.DataStatus.inventory_over));
			Assert.True(RunUntil(() => server.Requests.Any(r => r.Api == "GachaMain") && GameFlow.DialogShown));
			DialogController.ActionOfYes();
			EngineLoop.Run(1f, true);
			Assert.Null(GameFlow.Frame.getAdditionStateInstance<LLState_Lobby_GachaResult>());
			Assert.False(ScreenMaskController.getInstance().gameObject.activeSelf);
		}
	}
}
