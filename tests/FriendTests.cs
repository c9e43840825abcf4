/*
 * Drives the lobby's friend menu and the friend rooms of the matching select screen against a fake
 * GameServer, whose reply for each API is set before the screen is built and which records every
 * request so its form fields can be checked. Menu builds the friend screen from its prefab parts
 * and a message table, then waits for the friend list; Show, Names and Row switch tabs and read
 * rows by their name label. RoomScreen builds the matching select screen with its password and
 * room making dialogs, and Decide types a password and confirms it. Dispose drops the message
 * table, leaves Photon if still connected, then disposes the server.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Friends in the lobby: the friend menu (FriendMenu, FriendListItem) with its list, search,
	/// request, answer and release calls, and the friend rooms of the matching select screen
	/// (CreateFriendRoomDialog, FriendMatch, FriendRoomPasswordDialog).
	/// </summary>
	public class FriendTests : EngineTest
	{
		/// <summary>
		/// One server per test instance; xUnit makes a new instance for each test, so replies and
		/// recorded requests never carry over between tests.
		/// </summary>
		readonly GameServer server = new GameServer();

		/// <summary>
		/// The order matters: the table and the Photon connection go before the server, and the
		/// engine's own teardown runs last.
		/// </summary>
		public override void Dispose()
		{
			Messages.Remove("Lobby_FriendMenu");
			// Only the room tests connect; a test that never connected skips the disconnect and
			// the wait.
			if (!PhotonController.IsDisconnected)
			{
				PhotonNetwork.Disconnect();
				EngineLoop.RunUntil(() => PhotonController.IsDisconnected, 1f);
			}
			server.Dispose();
			base.Dispose();
		}

		/// <summary>
		/// One user entry of the server's lists. As the tests expect, status 1 lands on the friends
		/// tab, 2 on the requests tab, 4 on the search tab as a past opponent, and 0 is a search
		/// result.
		/// </summary>
		static string User(string id, string name, int status, int lp)
		{
			return "{\"gameuserId\":\"" + id + "\",\"nickname\":\"" + name + "\",\"status\":" + status + ",\"leaguePoint\":" + lp + "}";
		}

		/// <summary>
		/// Two friends, a request to answer and a past opponent.
		/// </summary>
		static readonly string Friends = "[{\"friendList\":[" + User("201", "Ann", 1, 900) + "," + User("202", "Bob", 2, 500) + ","
			+ User("203", "Cid", 1, 1200) + "," + User("204", "Dan", 4, 100) + "]}]";

		/// <summary>
		/// Names to ids for checking target_gameuser_id; Cid has no row test, so it is absent.
		/// </summary>
		static readonly Dictionary<string, string> Ids = new Dictionary<string, string> { { "Ann", "201" }, { "Bob", "202" }, { "Dan", "204" } };

		/// <summary>
		/// The friend menu's prefab parts: the row templates (a friend, a request), the list, the sort
		/// and search areas and the three menu toggles (friends, search, requests).
		/// </summary>
		FriendMenu Menu()
		{
			// Set before the screen is built, so the list read made on entering the menu gets
			// these four users.
			server.Reply("GetFriendList", GameServer.Ok(Friends));
			var screen = SettingsTests.Screen<Lobby_FriendMenu>(server, typeof(LLState_Lobby_FriendMenu));
			// Each text has three comma-separated parts; the dialog label shows the middle one, so
			// the tests compare against words like NotFound or NoFriend.
			Directory.CreateDirectory(Path.Combine(Application.streamingAssetsPath, "Message"));
			File.WriteAllText(Path.Combine(Application.streamingAssetsPath, "Message", "Message_FriendTests.xml"),
				"<root><text index='FriendMenu.UserNotFound'>Search,NotFound,OK</text><text index='FriendMenu.NotInputPlayerName'>Search,NoInput,OK</text>"
				+ "<text index='FriendMenu.FriendReleaseErrorNoFriend'>Release,NoFriend,OK</text><text index='FriendMenu.FriendRequestErrorAlreadyFriend'>Request,AlreadyFriend,OK</text>"
				+ "<text index='FriendMenu.FriendApprovalErrorNoFriendRequest'>Approval,NoRequest,OK</text></root>");
			// Removed first so setTable does not meet an entry left from an earlier table.
			Messages.Remove("Lobby_FriendMenu");
			Messages.setTable("Lobby_FriendMenu", new Message_ja("FriendTests"));
			// Parts builds each path, adding the components named after a colon, and gives back
			// the "menu" root the later Finds start from.
			var root = LobbyParts.Parts(screen, "menu", "menu/item_00/btn_player/Label_name:UILabel", "menu/item_00/btn_release/Label:UILabel",
				"menu/item_01/btn_player/Label_name:UILabel", "menu/item_01/btn_release", "menu/item_01/btn_approval",
				"menu/scroll_view/panel:UIPanel,UIScrollView", "menu/scroll_view/panel/grid:UIGrid",
				"menu/popup_window/sort/Label_friend:UILabel", "menu/popup_window/sort/Label_friend_num:UILabel", "menu/popup_window/sort/btn_LP:UIToggle",
				"menu/popup_window/sort/btn_LP/btn_Label:UILabel", "menu/popup_window/sort/btn_login:UIToggle", "menu/popup_window/sort/btn_updown/btn_Label:UILabel",
				"menu/popup_window/search/field:UIInput", "menu/popup_window/search/btn_right", "menu/popup_window/announce/Label_announce:UILabel",
				"menu/left_area/null/grid/btn01:UIToggle", "menu/left_area/null/grid/btn02:UIToggle", "menu/left_area/null/grid/btn03:UIToggle");
			// Group 1 makes the three toggles exclusive: turning one on turns the others off.
			foreach (var toggle in root.transform.Find("left_area/null/grid").GetComponentsInChildren<UIToggle>()) toggle.group = 1;
			// The friends toggle starts on, matching the FriendList step awaited below.
			root.transform.Find("left_area/null/grid/btn01").GetComponent<UIToggle>().value = true;
			// Added only after every part and toggle state is in place, so the menu finds them
			// when it starts.
			var menu = root.AddComponent<FriendMenu>();
			Assert.True(RunUntil(() => menu.Step == FriendMenu.eStep.FriendList));
			return menu;
		}

		/// <summary>
		/// A tap on the menu toggle (1 friends, 2 search, 3 requests), until its list is shown.
		/// </summary>
		static void Show(FriendMenu menu, int toggle)
		{
			UICamera.Notify(menu.transform.Find("left_area/null/grid/btn0" + toggle).gameObject, "OnClick", null);
			// Toggle 2 maps to SearchAndRequest and 3 to Approval; a number outside 1 to 3 throws.
			var shown = new[] { FriendMenu.eStep.FriendList, FriendMenu.eStep.SearchAndRequest, FriendMenu.eStep.Approval }[toggle - 1];
			Assert.True(RunUntil(() => menu.Step == shown));
		}

		static string[] Names(FriendMenu menu)
		{
			// Rows come in hierarchy order, so the array shows the grid's sort.
			return menu.GetComponentsInChildren<FriendListItem>().Select(i => i.transform.Find("btn_player/Label_name").GetComponent<UILabel>().text).ToArray();
		}

		static FriendListItem Row(FriendMenu menu, string name)
		{
			// Single throws if no row or more than one row carries the name.
			return menu.GetComponentsInChildren<FriendListItem>().Single(i => i.transform.Find("btn_player/Label_name").GetComponent<UILabel>().text == name);
		}

		int Calls(string api) { return server.Requests.Count(r => r.Api == api); }

		static string Shown { get { return DialogController.instance.label.text; } }

		[Fact]
		public void TheListShowsTheFriendsWithTheMostLeaguePointsFirst()
		{
			var menu = Menu();
			// Cid (1200) is listed before Ann (900); Bob's request and Dan as an opponent belong
			// to other tabs.
			Assert.Equal(new[] { "Cid", "Ann" }, Names(menu));
			Assert.Equal("解除", Row(menu, "Ann").transform.Find("btn_release/Label").GetComponent<UILabel>().text);
			Show(menu, 3);
			Assert.Equal(new[] { "Bob" }, Names(menu));
			Show(menu, 2);
			Assert.Equal(new[] { "Dan" }, Names(menu));
		}

		/// <summary>
		/// A search for an id lists who was found; nobody found (a data status) or no id shows why.
		/// </summary>
		[Theory]
		[InlineData("301", 0, "Eve")]
		[InlineData("309", 150010, "NotFound")]
		[InlineData("", 0, "NoInput")]
		public void ASearchByIdListsTheUserFoundOrSaysWhyNot(string uid, int status, string shown)
		{
			// The same reply serves every case; with status 150010 the user in it is not listed,
			// and with no id typed it is never asked for.
			server.Reply("SearchUserFromUid", GameServer.Ok("[{\"searchUserList\":[" + User(uid, "Eve", 0, 0) + "]}]", status));
			var menu = Menu();
			Show(menu, 2);
			menu.transform.Find("popup_window/search/field").GetComponent<UIInput>().value = uid;
			UICamera.Notify(menu.transform.Find("popup_window/search/btn_right").gameObject, "OnClick", null);

			Assert.True(RunUntil(() => GameFlow.DialogShown || menu.Step == FriendMenu.eStep.SearchResult));
			// With nothing typed no request is made, and the fallback "" matches the empty id of
			// that case.
			Assert.Equal(uid, server.Requests.LastOrDefault(r => r.Api == "SearchUserFromUid")?.Form["uid"] ?? "");
			Assert.Equal(shown, GameFlow.DialogShown ? Shown : Names(menu).Single());
		}

		/// <summary>
		/// A row's button, confirmed: a friend released, a past opponent asked, a request approved
		/// or refused; the list is read again after the reply, or an error status is shown.
		/// </summary>
		[Theory]
		[InlineData(1, "Ann", "btn_release", "FriendRelease", "", 0, null)]
		[InlineData(2, "Dan", "btn_release", "RequestFriend", "", 0, null)]
		[InlineData(3, "Bob", "btn_approval", "ReplyRequestFriend", "1", 0, null)]
		[InlineData(3, "Bob", "btn_release", "ReplyRequestFriend", "0", 0, null)]
		[InlineData(1, "Ann", "btn_release", "FriendRelease", "", 150007, "NoFriend")]
		[InlineData(2, "Dan", "btn_release", "RequestFriend", "", 150003, "AlreadyFriend")]
		[InlineData(3, "Bob", "btn_approval", "ReplyRequestFriend", "1", 150009, "NoRequest")]
		public void ARowsButtonConfirmedSendsItsCallForThatUser(int toggle, string name, string button, string api, string consent, int status, string error)
		{
			// Status 0 is success; any other status is answered with its error text.
			server.Reply(api, GameServer.Ok("[]", status));
			var menu = Menu();
			if (toggle > 1) Show(menu, toggle);
			// Counted before the tap, so a list read after the reply shows as a higher count.
			int lists = Calls("GetFriendList");
			UICamera.Notify(Row(menu, name).transform.Find(button).gameObject, "OnClick", null);
			Assert.True(RunUntil(() => GameFlow.DialogShown));
			// ActionOfNo is the confirming answer in this dialog, as the call sent afterwards
			// shows.
			DialogController.ActionOfNo();

			// The list is read again after the reply even when the reply carries an error status.
			Assert.True(RunUntil(() => Calls(api) == 1 && Calls("GetFriendList") > lists));
			var call = server.Requests.Single(r => r.Api == api);
			Assert.Equal(Ids[name], call.Form["target_gameuser_id"]);
			// Only the request answer sends consent: "1" approves, "0" refuses; the other calls
			// send none, compared as "".
			Assert.Equal(consent, call.Form.ContainsKey("consent") ? call.Form["consent"] : "");
			if (error == null) return;
			// The error dialog comes up after the list read, so the loop runs a while before
			// checking it.
			EngineLoop.Run(1f);
			Assert.True(GameFlow.DialogShown);
			Assert.Equal(error, Shown);
		}

		/// <summary>
		/// The matching select screen with the lobby's shown character (its inventory from the user
		/// data) and the prefab's friend room parts: the password dialog (input, cancel, decision)
		/// and the room making dialog (two, four, cancel).
		/// </summary>
		FriendRoomPasswordDialog RoomScreen()
		{
			// The inventory entry 100 with mstId 5 is the one the shown character is initialised
			// with, and row 5 of MstMonster gives its model.
			var screen = SettingsTests.Screen<Lobby_BattleMatchingSelect>(server, typeof(LLState_Lobby_BattleMatchingSelect), new Dictionary<string, string> {
				{ "GetAllUserDataList", GameServer.Ok("[{\"inventory\":[{\"index\":\"1\",\"mstId\":5,\"userInventoryId\":100,\"level\":1}]}]") } });
			ProfileTests.Table<MstMonster>("[{\"index\":\"5\",\"model_id\":\"m005\"}]");
			var chara = new GameObject("chara").AddComponent<LobbyCharacterController>();
			chara.Initilize(100);
			// The private _ShowCharacter field is set by reflection on a new manager, so the
			// screen finds a shown character; its inventory id 100 is what the room request sends.
			typeof(LobbyCharacterManager).GetField("_ShowCharacter", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(new GameObject("lobbychars").AddComponent<LobbyCharacterManager>(), chara);
			var dialog = LobbyParts.Parts(screen, "password:UIPanel,FriendRoomPasswordDialog", "password/Password:UIInput", "password/Cancel", "password/Decision").GetComponent<FriendRoomPasswordDialog>();
			var create = LobbyParts.Parts(screen, "create:CreateFriendRoomDialog", "create/Two", "create/Four", "create/Cancel").GetComponent<CreateFriendRoomDialog>();
			// Each part is attached with its own name as the parameter, which tells the dialog
			// which role the part plays.
			foreach (var part in new[] { "Password", "Cancel", "Decision" }) SettingsTests.Attach(dialog, "Attach", dialog.transform.Find(part).gameObject, part);
			foreach (var part in new[] { "Two", "Four", "Cancel" }) SettingsTests.Attach(create, "Attach", create.transform.Find(part).gameObject, part);
			return dialog;
		}

		/// <summary>
		/// The password typed and the dialog's decision button.
		/// </summary>
		static void Decide(FriendRoomPasswordDialog dialog, string password)
		{
			Assert.True(RunUntil(() => dialog.gameObject.activeSelf));
			dialog.transform.Find("Password").GetComponent<UIInput>().value = password;
			UICamera.Notify(dialog.transform.Find("Decision").gameObject, "OnClick", null);
		}

		/// <summary>
		/// A room for two with a password: only digits pass (spaces at the edges dropped); the room
		/// made is handed to the matching room.
		/// </summary>
		[Theory]
		[InlineData("12a", null)]
		[InlineData("+12", null)]
		[InlineData(" 0042 ", "0042")]
		public void ARoomIsMadeOnlyWithDigitsAsItsPassword(string typed, string sent)
		{
			server.Reply("CreateFriendRoom", GameServer.Ok("[{\"roomId\":\"room1\",\"roomUserMaxCount\":4,\"battleUserData\":{\"useInventoryId\":100,\"useLargeInventoryId\":0,\"useSubPilotId\":0},\"teamId\":1,\"teamUserMaxCount\":2,\"password\":\"0042\"}]"));
			var dialog = RoomScreen();
			LobbyParts.Send("APEvent_Lobby_BattleMatchingSelect", "EventSelectCreateRoom");
			// One engine step lets the event open the room making dialog before its Two button is
			// tapped.
			EngineLoop.Step();
			UICamera.Notify(LocationEntityBase<Lobby_BattleMatchingSelect>.getInstance().transform.Find("create/Two").gameObject, "OnClick", null);
			// Asked whether the room gets a password: yes.
			Assert.True(RunUntil(() => GameFlow.DialogShown));
			// ActionOfNo again is the confirming answer.
			DialogController.ActionOfNo();
			Decide(dialog, typed);

			// "12a" and "+12" are refused with a dialog: the password dialog stays open and no
			// room is asked for.
			if (sent == null)
			{
				Assert.True(RunUntil(() => GameFlow.DialogShown));
				Assert.True(dialog.gameObject.activeSelf);
				Assert.DoesNotContain(server.Requests, r => r.Api == "CreateFriendRoom");
				return;
			}
			Assert.True(RunUntil(() => MatchingRoomController.Instance != null && MatchingRoomController.Instance.RoomInfo != null));
			var call = server.Requests.Single(r => r.Api == "CreateFriendRoom");
			// " 0042 " is sent as "0042": the edges trimmed and the leading zeros kept, since the
			// password stays a string.
			Assert.Equal(sent, call.Form["password"]);
			// The Two button asks for two users per team.
			Assert.Equal("2", call.Form["team_user_max_count"]);
			Assert.Equal("100", call.Form["user_inventory_id"]);
			Assert.Equal("room1", MatchingRoomController.Instance.RoomInfo.roomId);
			Assert.True(BattleSystemManager.Instance.IsFriendMatch);
		}

		[Fact]
		public void ARoomWithAPasswordAsksForItAndARefusalReadsTheListAgain()
		{
			// needPassword 1 makes joining ask for a password; the enter call is answered with
			// status 800023 as a refusal.
			server.Reply("GetFriendRoomList", GameServer.Ok("[{\"friendRoomList\":[{\"roomId\":\"room1\",\"teamId\":1,\"maxUsers\":2,\"joinUsers\":1,\"needPassword\":1,\"userData\":{\"nickname\":\"Host\"}}]}]"));
			server.Reply("EnterFriendRoom", GameServer.Ok("[]", 800023));
			var dialog = RoomScreen();
			var item = "friendmatch/popup_window/scroll_view/friend_list/";
			var list = LobbyParts.Parts(LocationEntityBase<Lobby_BattleMatchingSelect>.getInstance().gameObject, "friendmatch:FriendMatch",
				item + "Label_name:UILabel", item + "Label_point:UILabel", item + "icon:UISprite", item + "emblem:UISprite", item + "member_01:UISprite",
				item + "member_02:UISprite", item + "member_03:UISprite", item + "member_04:UISprite", item + "btn_room/lock", item + "btn_player",
				"friendmatch/popup_window/scroll_view/Grid", "friendmatch/popup_window/announce").GetComponent<FriendMatch>();
			// One step lets the FriendMatch settle with its parts before the friend match starts.
			EngineLoop.Step();
			LocationEntityBase<Lobby_BattleMatchingSelect>.getInstance().StartFriendMatch();
			Assert.True(RunUntil(() => list.GetComponentsInChildren<FriendMatchRoomInfo>().Length == 1));
			UICamera.Notify(list.GetComponentInChildren<FriendMatchRoomInfo>().gameObject.FindGameObject("btn_room"), "OnClick", null);

			Decide(dialog, "0042");
			Assert.True(RunUntil(() => server.Requests.Any(r => r.Api == "EnterFriendRoom")));
			Assert.Equal("0042", server.Requests.Single(r => r.Api == "EnterFriendRoom").Form["password"]);
			// Two list reads: the first on opening and a second after the refusal, with the list
			// shown again.
			Assert.True(RunUntil(() => server.Requests.Count(r => r.Api == "GetFriendRoomList") == 2 && list.Step == FriendMatch.ProcessStep.ListView));
			// The refused password is cleared from the dialog.
			Assert.Equal("", dialog.Password);
		}
	}
}
