/*
 * Runs the matching room and the start of an online battle through the engine loop against one
 * GameServer per test. The constructor boots the background frame with that server as the api
 * root, seeds the owner's profile, monster tables and the lobby's shown character, then registers
 * the sync object prefab. The helpers build the select screen, matching dialog and room prefab
 * parts by path. The other clients are simulated by hosting remote rooms, instantiating sync
 * objects on their behalf and sending RPCs from them. Tests check the recorded server requests,
 * PhotonController's indices and BattleSystemManager's state, and Dispose disconnects before the
 * server goes.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The matching room and the online battle's start: a friend room entered from the matching
	/// select screen (MatchingRoomController, MatchingRoom, FriendMatch) and a league match
	/// (MatchingController, MatchingDialog), both over PhotonController and BattleMemberDatabase.
	/// The other clients are played here through the Photon stand-in.
	/// </summary>
	public class MatchingTests : EngineTest
	{
		/// <summary>
		/// The id given to Account.Param and expected in this player's slot; StartBattle's JSON and
		/// the "me*rival" check spell it out literally, so a change here must be made there too.
		/// </summary>
		const string Me = "me";
		/// <summary>
		/// Each test instance gets its own server; the constructor passes its Root to UrlTarget, so
		/// every api call a test triggers is recorded in its Requests and answered by its Reply
		/// entries.
		/// </summary>
		readonly GameServer server = new GameServer();
		// Rooms held for other clients outlive a test in the Photon stand-in, so each test names its own.
		readonly string room1 = "room" + Guid.NewGuid().ToString("N");
		/// <summary>
		/// Used in LeagueRoom's reply, and compared with PhotonNetwork.room.name and the
		/// StartBattle form's room_id.
		/// </summary>
		readonly string league1 = "league" + Guid.NewGuid().ToString("N");

		public MatchingTests()
		{
			// The boot object stays inactive while its components are added and wired, so none of
			// them wakes up before its fields are set.
			var boot = new GameObject("OnBoot");
			boot.SetActive(false);
			var setting = boot.AddComponent<LoaderSetting>();
			Host.BootScene.Settings(setting);
			var url = boot.AddComponent<UrlTarget>();
			url.ApiRoot = server.Root;
			var onBoot = boot.AddComponent<OnBoot>();
			onBoot.loadersetting = setting;
			onBoot.urltarget = url;
			onBoot.ApplicationThreadObject = boot;
			// OnBoot stays disabled, so its own start-up does not run; the setting and url
			// components are initialised by hand below instead.
			onBoot.enabled = false;
			boot.SetActive(true);
			setting.Init();
			url.Init();
			// The empty callback only starts the load; the 0.2 seconds of engine time let the
			// background frame come up before the lobby screens are loaded on top of it.
			LocationEntityBase<BackGroundFrame>.LoadLocation(() => { });
			EngineLoop.Run(0.2f);

			new GameObject("audio").AddComponent<AudioManager2>();
			Account.Param.gameuser_id = Me;
			ParameterUserProfile.OwnerProfile = new UserProfile { nickname = "Me", battleContainer = new BattleContainerData() };
			// Master monster 5 and one owned monster with inventory id 100, the id that Initilize
			// and every room reply's useInventoryId use.
			ProfileTests.Table<MstMonster>("[{\"index\":\"5\",\"model_id\":\"m005\"}]");
			ProfileTests.Table<TrnMonster>("[{\"index\":\"1\",\"mstId\":5,\"userInventoryId\":100,\"level\":1}]");
			// The owned-monster cache is reset after the tables change; Dispose resets it again so
			// the next test does not see these rows.
			MonsterManager.ResetHavingCache();
			var chara = new GameObject("chara").AddComponent<LobbyCharacterController>();
			chara.Initilize(100);
			// The lobby's shown character (its model comes from an asset bundle).
			var lobbyChars = new GameObject("lobbychars").AddComponent<LobbyCharacterManager>();
			// The private field is set by reflection: if it were renamed, GetField would return
			// null and SetValue would throw a NullReferenceException.
			typeof(LobbyCharacterManager).GetField("_ShowCharacter", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(lobbyChars, chara);

			RoomData();
		}

		/// <summary>
		/// The matching room's settings, fields and model placements (data files), and the sync
		/// object's prefab that every client of a room instantiates.
		/// </summary>
		public static void RoomData()
		{
			// One settings row, keyed "1", with no stamps.
			Screens.Json("MatchingRoomSetting", "[{\"index\":\"1\",\"stampIds\":\"\",\"matchingTimeout\":60,\"showStampTime\":3,\"matchedWaitTime\":1,\"RTT\":1000}]");
			Screens.Json("FieldInfo", "[{\"index\":\"0\",\"Name\":\"Field\",\"Image\":\"field\"}]");
			Screens.Json("ModelPlacement", "[]");

			var template = new GameObject("syncobject");
			// The template stays inactive, so its own components never run; it is only a source
			// for the instances that InstantiateFor makes under the "PhotonSyncObject" name.
			template.SetActive(false);
			// Its view sends what the sync object queues.
			template.AddComponent<PhotonView>().ObservedComponents.Add(template.AddComponent<PhotonSyncObject2>());
			PhotonNetwork.PrefabCache["PhotonSyncObject"] = template;
		}

		public override void Dispose()
		{
			// It disconnects only when still connected, then waits up to one second of engine
			// time, so the next test starts from a disconnected PhotonController.
			if (!PhotonController.IsDisconnected)
			{
				PhotonNetwork.Disconnect();
				EngineLoop.RunUntil(() => PhotonController.IsDisconnected, 1f);
			}
			server.Dispose();
			// The prefab entry and the monster cache are static, so they are cleared here to stop
			// them leaking into the next test.
			PhotonNetwork.PrefabCache.Remove("PhotonSyncObject");
			MonsterManager.ResetHavingCache();
			base.Dispose();
		}

		// The lobby's matching select screen with its friend room list and matching dialog (the
		// prefab's parts that FriendMatch and MatchingDialog read).
		static Lobby_BattleMatchingSelect MatchingSelect()
		{
			// The lobby is loaded before the select screen, which is found and returned; both are
			// given null callbacks.
			LocationEntityBase<Lobby>.LoadLocation(null);
			var select = LocationEntityBase<Lobby_BattleMatchingSelect>.LoadLocation(null);
			Dialog(select.gameObject);
			// The child paths are the ones FriendMatch reads; each row of the list is cloned from
			// this item, so its labels and sprites must already exist.
			var list = LobbyParts.Child(select.gameObject, "friendmatch");
			list.AddComponent<FriendMatch>();
			var item = LobbyParts.Child(list, "popup_window/scroll_view/friend_list");
			foreach (string label in new[] { "Label_name", "Label_point" })
				LobbyParts.Child(item, label).AddComponent<UILabel>();
			foreach (string sprite in new[] { "icon", "emblem", "member_01", "member_02", "member_03", "member_04" })
				LobbyParts.Child(item, sprite).AddComponent<UISprite>();
			LobbyParts.Child(item, "btn_room/lock");
			LobbyParts.Child(item, "btn_player");
			LobbyParts.Child(list, "popup_window/scroll_view/Grid");
			LobbyParts.Child(list, "popup_window/announce");
			// A short run lets the new components start before the caller uses the screen.
			EngineLoop.Run(0.2f);
			return select;
		}

		// The matching dialog of a screen's prefab (the parts that MatchingDialog reads).
		public static void Dialog(GameObject screen)
		{
			// MatchingDialog is added last, after its labels and cancel button exist under it.
			var dialog = LobbyParts.Child(screen, "matching_dialog");
			foreach (string label in new[] { "member_number", "countcounting", "Label" })
				LobbyParts.Child(dialog, label).AddComponent<UILabel>();
			LobbyParts.Child(dialog, "btn_cancel").AddComponent<UIButton>();
			dialog.AddComponent<MatchingDialog>();
		}

		// The matching room prefab: stage, background, announce, stamps and eight player windows.
		public static MatchingRoom MatchingRoomPrefab(GameObject location)
		{
			var root = LobbyParts.Child(location, "MatchingRoom");
			LobbyParts.Child(root, "stage/Label_stage").AddComponent<UILabel>();
			LobbyParts.Child(root, "stage/btn_stamp").AddComponent<UIButton>();
			// OK and Back each get a UIButton and a BoxCollider, so that UICamera.Notify clicks
			// reach them and their isEnabled can be checked.
			LobbyParts.Parts(root, "stage/state/btn_OK:UIButton,BoxCollider", "stage/state/btn_back:UIButton,BoxCollider");
			LobbyParts.Child(root, "stamp_window/UI_layout_stamp_icon");
			LobbyParts.Child(root, "stamp_window/Grid");
			LobbyParts.Child(root, "bg");
			LobbyParts.Child(root, "announce").AddComponent<Animator>();
			LobbyParts.Child(root, "announce/Label_announce").AddComponent<UILabel>();
			for (int i = 1; i <= 8; i++)
			{
				// Every player window starts in the hidden state; WindowAnimation then maps the
				// room's triggers to shown or hidden.
				LobbyParts.Child(root, "player/" + i).AddComponent<Animator>().Play(WindowAnimation.Hidden);
				LobbyParts.Child(root, "player/" + i).AddComponent<WindowAnimation>();
				LobbyParts.Child(root, "Character/Model/" + i);
			}
			return root.AddComponent<MatchingRoom>();
		}

		// Picks room1 (the one room) in the friend room list of the matching select screen; the
		// server answers the entry with enterReply.
		Lobby_BattleMatchingSelect OpenFriendRoomList(string enterReply)
		{
			// The list holds only room1, with one of two users and no password, so the room row's
			// click goes straight to the entry request.
			server.Reply("GetFriendRoomList", GameServer.Ok("[{\"friendRoomList\":[{\"roomId\":\"" + room1 + "\",\"teamId\":1,\"maxUsers\":2,\"joinUsers\":1,\"needPassword\":0,\"userData\":{\"nickname\":\"Host\"}}]}]"));
			server.Reply("EnterFriendRoom", enterReply);
			var select = MatchingSelect();
			select.StartFriendMatch();
			// The wait ends only when exactly one row is shown, so a stale or duplicated list
			// fails here and not later.
			Assert.True(RunUntil(() => select.GetComponentsInChildren<FriendMatchRoomInfo>().Length == 1));
			UICamera.Notify(select.GetComponentInChildren<FriendMatchRoomInfo>().gameObject.FindGameObject("btn_room"), "OnClick", null);
			return select;
		}

		// The entry succeeds and leads to the matching room.
		MatchingRoom OpenFriendRoom()
		{
			// A successful entry for room1 with four users and teams of two, which leads to the
			// matching room location.
			OpenFriendRoomList(GameServer.Ok("[{\"roomId\":\"" + room1 + "\",\"roomUserMaxCount\":4,\"battleUserData\":{\"useInventoryId\":100,\"useLargeInventoryId\":0,\"useSubPilotId\":0},\"teamId\":1,\"teamUserMaxCount\":2,\"password\":\"\"}]"));
			Assert.True(RunUntil(() => LocationEntityBase<MatchingRoomLocation>.getInstance() != null));
			// The prefab's parts are added only once the location exists, since they are built
			// under its game object.
			return MatchingRoomPrefab(LocationEntityBase<MatchingRoomLocation>.getInstance().gameObject);
		}

		// In room1 the host's client (played here) gives this player slot 1 and window 1 and sends
		// its own data for window 0.
		MatchingRoom EnterFriendRoom(out PhotonView hostView)
		{
			// The host's room exists before the entry, so the client's join finds it and the host
			// sits in otherPlayers[0].
			PhotonNetwork.HostRemoteRoom(room1, new RoomOptions { MaxPlayers = 2 }, "host");
			var room = OpenFriendRoom();
			Assert.True(RunUntil(() => PhotonNetwork.inRoom));
			var host = PhotonNetwork.otherPlayers[0];
			// The instantiation data carries the owner's id and its slot, 0 for the host.
			hostView = PhotonNetwork.InstantiateFor(host, "PhotonSyncObject", Vector3.zero, Quaternion.identity, 0, new object[] { host.ID, 0 }).GetComponent<PhotonView>();
			hostView.RpcFrom(host, "OnSendSyncDataOnRPC", PhotonSyncDataType.PhotonSyncData, "1|" + PhotonNetwork.player.ID + "|1");
			// The room sync messages are sent only after CanSync is true; sent earlier, the room
			// might not yet be taking them.
			Assert.True(RunUntil(() => PhotonController.CanSync));
			hostView.RpcFrom(host, "OnSendSyncDataOnRPC", PhotonSyncDataType.MatchingRoomSync, "7|" + PhotonNetwork.player.ID + "|1");
			hostView.RpcFrom(host, "OnSendSyncDataOnRPC", PhotonSyncDataType.MatchingRoomSync, "0|0|1|Host|5|0|0|0|1|0|0|0|0|False|host|0");
			// Slot 1 showing this player's id confirms that the room has applied the host's
			// messages.
			Assert.True(RunUntil(() => room.GetPlayerInfo(1).GameuserId == Me));
			return room;
		}

		// The player window's animator controller (an asset): a window ends in its shown state after
		// a "state_in" trigger and in its hidden state after a "state_out" one.
		class WindowAnimation : MonoBehaviour
		{
			public const string Hidden = "UI_layout_match@state_disable";

			void Update()
			{
				// The animator has no controller, so this Update stands in for it: each frame it
				// turns any set trigger into a direct Play. For example, "state_out_down" plays
				// Hidden, while "state_in" and "state_in_down" both play the default state.
				var animator = GetComponent<Animator>();
				foreach (string trigger in new[] { "state_in", "state_in_down", "state_out", "state_out_down" })
				{
					if (!animator.GetBool(trigger)) continue;
					// The trigger is reset, so each one acts once and a window does not replay its
					// state every frame.
					animator.ResetTrigger(trigger);
					animator.Play(trigger.StartsWith("state_in") ? "UI_layout_match@state_default" : Hidden);
				}
			}
		}

		[Fact]
		public void JoiningAFriendRoomFromTheListSeatsThePlayerBesideTheHost()
		{
			PhotonView hostView;
			var room = EnterFriendRoom(out hostView);

			Assert.Equal("host", room.GetPlayerInfo(0).GameuserId);
			Assert.False(PhotonController.IsHost);
			Assert.Equal(1, PhotonController.Instance.IndexOf(Me));
			// Pressing OK must mark slot 1 ready both in the room and in the member database's
			// progress.
			UICamera.Notify(room.gameObject.FindGameObject("stage/state/btn_OK"), "OnClick", null);
			Assert.True(room.GetPlayerInfo(1).IsReady);
			Assert.True(BattleSystemManager.Instance.MemberDatabase.CheckProgressClear(BattleMemberDatabase.MemberProgress.MatchingRoomRaedy));
		}

		[Fact]
		public void WhenTheTeamIsReadyItMovesToTheBattleRoomAndIsSortedIntoTeams()
		{
			PhotonView hostView;
			var room = EnterFriendRoom(out hostView);
			UICamera.Notify(room.gameObject.FindGameObject("stage/state/btn_OK"), "OnClick", null);
			// This host message is sent only after this player is ready, and the announce is then
			// awaited.
			hostView.RpcFrom(hostView.owner, "OnSendSyncDataOnRPC", PhotonSyncDataType.MatchingRoomSync, "1|0|1|0|True");
			Assert.True(RunUntil(() => room.Announce.IsShow));
			// Ready and Leave are off while the room changes.
			EngineLoop.Step();
			Assert.All(new[] { "btn_OK", "btn_back" }, button => Assert.False(room.gameObject.FindComponent<UIButton>("stage/state/" + button).isEnabled));

			// The host got the battle room from the server; the rivals wait there.
			var battle = PhotonNetwork.HostRemoteRoom(room1 + "battle", new RoomOptions { MaxPlayers = 4 }, "host", "e1", "e2");
			hostView.RpcFrom(hostView.owner, "OnSendSyncDataOnRPC", PhotonSyncDataType.MatchingRoomSync, "4|0|" + battle.name + "|12");
			Assert.True(RunUntil(() => PhotonNetwork.inRoom && PhotonNetwork.room == battle));
			// Their clients take slots 0, 2 and 3; the host gives this player slot 1.
			var views = new PhotonView[4];
			int[] slots = { 0, 2, 3 };
			for (int i = 0; i < 3; i++)
			{
				var owner = PhotonNetwork.otherPlayers[i];
				views[slots[i]] = PhotonNetwork.InstantiateFor(owner, "PhotonSyncObject", Vector3.zero, Quaternion.identity, 0, new object[] { owner.ID, slots[i] }).GetComponent<PhotonView>();
			}
			// Only the host's view (slot 0) sends the sync message, after which the battle process
			// is awaited at RequestStartBattleAPI.
			views[0].RpcFrom(views[0].owner, "OnSendSyncDataOnRPC", PhotonSyncDataType.PhotonSyncData, "1|" + PhotonNetwork.player.ID + "|1");
			Assert.True(RunUntil(() => BattleProcessController.Instance.Step == BattleProcessStep.RequestStartBattleAPI));

			// The host's start of the battle: the server's member list, then the next step.
			string[] members = { "host", Me, "e1", "e2" };
			// Teams come from the index: i = 0 and 1 (host and this player) get team 1, and i = 2
			// and 3 (e1 and e2) get team 2.
			for (int i = 0; i < 4; i++)
				views[0].RpcFrom(views[0].owner, "OnSendSyncDataOnRPC", PhotonSyncDataType.BattleMemberData, i + "|{\"gameuserId\":\"" + members[i] + "\",\"team\":" + (i < 2 ? 1 : 2) + ",\"parts\":[]}");
			views[0].RpcFrom(views[0].owner, "OnSendSyncDataOnRPC", PhotonSyncDataType.BattleProcess, "5");
			Assert.True(RunUntil(() => room.Announce.IsShow && BattleSystemManager.Instance.MemberDatabase.CheckProgressClear(BattleMemberDatabase.MemberProgress.TeamSortFinish)));
			// Six windows after sorting: team 1 fills windows 0 and 1, windows 2 and 3 are empty,
			// and team 2 fills 4 and 5.
			Assert.Equal(new[] { "host", Me, "", "", "e1", "e2" }, Enumerable.Range(0, 6).Select(i => room.GetPlayerInfo(i).GameuserId));
		}

		[Fact]
		public void TheHostLeavingFreesItsWindowAndHandsTheRoomOver()
		{
			PhotonView hostView;
			var room = EnterFriendRoom(out hostView);

			// Removing the host must clear its index and window 0 (UniqueId -1) and make this
			// client host at index 1 without raising an error.
			PhotonNetwork.RemoveRemotePlayer(PhotonNetwork.otherPlayers[0]);
			Assert.True(RunUntil(() => PhotonController.Instance.IndexOf("host") == -1));
			Assert.Equal(-1, room.GetPlayerInfo(0).UniqueId);
			Assert.True(PhotonController.IsHost);
			Assert.Equal(1, PhotonController.HostPlayerIndex);
			Assert.False(BattleSystemManager.Instance.IsError);
		}

		// others: the players already in the room (none: the room has gone).
		[Theory]
		[InlineData(0, true)]
		[InlineData(2, true)]
		[InlineData(1, false)]
		public void AFriendRoomThatIsGoneFullOrClosedEndsTheMatching(int others, bool open)
		{
			// names[..others] takes the first others names. With 0, no room is hosted; with 2 and
			// an open room, the room is full; with 1 and a closed room, it cannot be joined.
			var names = new[] { "host", "friend" };
			if (others > 0) PhotonNetwork.HostRemoteRoom(room1, new RoomOptions { MaxPlayers = 2, IsOpen = open }, names[..others]);
			OpenFriendRoom();
			// Each case must end the same way: an error, no online battle, the process at Wait,
			// and a disconnect.
			Assert.True(RunUntil(() => BattleSystemManager.Instance.IsError));
			Assert.False(BattleSystemManager.Instance.IsOnlineBattle);
			Assert.Equal(BattleProcessStep.Wait, BattleProcessController.Instance.Step);
			Assert.True(RunUntil(() => PhotonController.IsDisconnected));
		}

		[Fact]
		public void AFriendRoomTheServerNoLongerHasReloadsTheList()
		{
			// The entry reply carries status 800022. The list must be requested a second time,
			// return to ListView with the one row, and create no BattleSystemManager.
			var list = OpenFriendRoomList(GameServer.Ok("[]", 800022)).GetComponentInChildren<FriendMatch>();
			Assert.True(RunUntil(() => server.Requests.Count(r => r.Api == "GetFriendRoomList") == 2 && list.Step == FriendMatch.ProcessStep.ListView));
			Assert.Single(list.GetComponentsInChildren<FriendMatchRoomInfo>());
			Assert.False(BattleSystemManager.HasInstance());
		}

		[Fact]
		public void ALostConnectionWhileMatchingIsReportedAndEndsTheMatching()
		{
			PhotonView hostView;
			EnterFriendRoom(out hostView);
			// The log's reply is registered before the drop, so the report request the loss
			// triggers gets an answer.
			server.Reply("PhotonDisconnectLog", GameServer.Ok("[]"));

			PhotonNetwork.LoseConnection(DisconnectCause.DisconnectByServerTimeout);
			Assert.True(RunUntil(() => server.Requests.Any(r => r.Api == "PhotonDisconnectLog")));
			var log = server.Requests.First(r => r.Api == "PhotonDisconnectLog");
			Assert.Equal("1041", log.Form["disconnect_cause"]);
			Assert.Equal("11", log.Form["rule_id"]);
			// Besides the report, the lost connection must also end the online battle and put the
			// process at Wait.
			Assert.True(BattleSystemManager.Instance.IsError);
			Assert.False(BattleSystemManager.Instance.IsOnlineBattle);
			Assert.Equal(BattleProcessStep.Wait, BattleProcessController.Instance.Step);
		}

		[Fact]
		public void ALostConnectionInBattleRejoinsTheRoom()
		{
			// The table's retryMax is 3; the assertion below expects one successful rejoin to
			// leave MaxRetryCount at 2.
			ProfileTests.Table<RetrySettingInfo>("[{\"index\":\"1\",\"retryMax\":3,\"retryInMax\":5}]");
			PhotonView hostView;
			EnterFriendRoom(out hostView);
			// The battle goes on (paused) when the connection drops.
			BattleProcessController.Instance.SetProcessNotSync(BattleProcessStep.BattlePause);

			PhotonNetwork.LoseConnection(DisconnectCause.DisconnectByServerTimeout);
			Assert.True(RunUntil(() => PhotonNetwork.inRoom));
			Assert.Equal(room1, PhotonNetwork.room.name);
			Assert.Equal(2, PhotonController.Instance.MaxRetryCount);
			Assert.False(BattleSystemManager.Instance.IsError);
			// A rejoin that succeeds sends no disconnect report.
			Assert.DoesNotContain(server.Requests, r => r.Api == "PhotonDisconnectLog");
		}

		[Fact]
		public void ARejoinThatKeepsFailingGivesUpAfterItsTries()
		{
			PhotonView hostView;
			EnterFriendRoom(out hostView);
			server.Reply("PhotonDisconnectLog", GameServer.Ok("[]"));
			BattleProcessController.Instance.SetProcessNotSync(BattleProcessStep.BattlePause);

			// The room closes meanwhile: every rejoin fails.
			PhotonNetwork.room.open = false;
			PhotonNetwork.LoseConnection(DisconnectCause.DisconnectByServerTimeout);
			// Rejoins are tried again and again, so up to 30 seconds of engine time is allowed
			// before the error must show.
			Assert.True(EngineLoop.RunUntil(() => BattleSystemManager.Instance.IsError, 30f));
			Assert.Equal(0, PhotonController.Instance.MaxRetryInCount);
			Assert.True(RunUntil(() => server.Requests.Any(r => r.Api == "PhotonDisconnectLog")));
			Assert.Equal("10001", server.Requests.First(r => r.Api == "PhotonDisconnectLog").Form["disconnect_cause"]);
		}

		/// <summary>
		/// The reply is built from league1, so it is a property of the instance and not a constant.
		/// </summary>
		string LeagueRoom { get { return "[{\"roomId\":\"" + league1 + "\",\"roomUserMaxCount\":2,\"battleUserData\":{\"useInventoryId\":100,\"useLargeInventoryId\":0,\"useSubPilotId\":0}}]"; } }

		/// <summary>
		/// Field 3, with this player on team 1 and "rival" on team 2; these ids must match Me and
		/// the name RivalJoins uses.
		/// </summary>
		const string StartBattle = "[{\"fieldId\":3,\"equipSpDamage\":[],\"teamStatusList\":[{\"team\":1},{\"team\":2}],\"roomMemberList\":[{\"gameuserId\":\"me\",\"team\":1,\"parts\":[]},{\"gameuserId\":\"rival\",\"team\":2,\"parts\":[]}]}]";

		// A rival joins the league room that this player opened; its client's sync object takes slot 1.
		public static PhotonView RivalJoins()
		{
			var rival = PhotonNetwork.AddRemotePlayer("rival");
			// The rival must hold index 1 before its sync object is made with slot 1 in the
			// instantiation data.
			Assert.True(RunUntil(() => PhotonController.Instance.IndexOf("rival") == 1));
			return PhotonNetwork.InstantiateFor(rival, "PhotonSyncObject", Vector3.zero, Quaternion.identity, 0, new object[] { rival.ID, 1 }).GetComponent<PhotonView>();
		}

		[Fact]
		public void ALeagueMatchFillsItsRoomAndStartsTheBattleWithTheServersMembers()
		{
			ProfileTests.Table<LargeTelmerioInfo>("[]");
			server.Reply("GetRoomId", GameServer.Ok(LeagueRoom));
			server.Reply("StartBattle", GameServer.Ok(StartBattle));
			MatchingSelect().StartLeagueRankMath();
			Assert.True(RunUntil(() => PhotonNetwork.inRoom));
			Assert.Equal(league1, PhotonNetwork.room.name);
			Assert.Equal(2, PhotonNetwork.room.maxPlayers);
			// The player who opened the league room is its host, and so the one who requests
			// StartBattle.
			Assert.True(PhotonController.IsHost);

			var rivalView = RivalJoins();
			Assert.True(RunUntil(() => server.Requests.Any(r => r.Api == "StartBattle")));
			var start = server.Requests.First(r => r.Api == "StartBattle");
			// The member ids are joined with '*' in slot order: this player (slot 0), then the
			// rival (slot 1).
			Assert.Equal("me*rival", start.Form["room_member_ids"]);
			Assert.Equal(league1, start.Form["room_id"]);
			Assert.Equal("1", server.Requests.First(r => r.Api == "GetRoomId").Form["rule_id"]);
			// The rival answers the host's ping request: the host keeps the room and the battle goes on.
			rivalView.RpcFrom(rivalView.owner, "OnSendSyncDataOnRPC", PhotonSyncDataType.PhotonSyncData, "2|" + rivalView.ownerId + "|80");
			// The check uses >= because the process may have moved past TransitionQuest by the
			// time the wait looks.
			Assert.True(RunUntil(() => BattleProcessController.Instance.Step >= BattleProcessStep.TransitionQuest));
			var members = BattleSystemManager.Instance.MemberDatabase;
			Assert.Equal(0, members.PlayerId);
			Assert.Equal("rival", members.GetMemberData(1).gameuserId);
			Assert.Equal(3, BattleConfig.Instance.FieldId);
			Assert.True(PhotonController.IsHost);
		}

		[Theory]
		[InlineData(800022, 2)]
		[InlineData(800007, 1)]
		public void TheRoomSearchAsksAgainWhileNoRoomIsFoundAndEndsOnAnError(int status, int searches)
		{
			int calls = 0;
			// Only the first search gets the given status; later ones succeed. With 800022 the
			// search is asked again and a room is joined (2 calls); with 800007 the matching ends
			// after one call.
			server.Reply("GetRoomId", r => calls++ == 0 ? GameServer.Ok(LeagueRoom, status) : GameServer.Ok(LeagueRoom));
			MatchingSelect().StartLeagueRankMath();
			// The program waits out its second between searches on the wall clock.
			if (searches == 2) Assert.True(RunUntil(() => PhotonNetwork.inRoom, 30f));
			else Assert.True(RunUntil(() => !BattleSystemManager.HasInstance()));
			Assert.Equal(searches, calls);
		}

		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void ARivalLeavingBeforeTheBattleStartsEndsTheMatching(bool synced)
		{
			ProfileTests.Table<LargeTelmerioInfo>("[]");
			server.Reply("GetRoomId", GameServer.Ok(LeagueRoom));
			server.Reply("StartBattle", GameServer.Ok(StartBattle));
			MatchingSelect().StartLeagueRankMath();
			Assert.True(RunUntil(() => PhotonNetwork.inRoom));
			var rival = PhotonNetwork.AddRemotePlayer("rival");
			Assert.True(RunUntil(() => PhotonController.Instance.IndexOf("rival") == 1));
			// With synced set, the rival's sync object is made and the process reaches
			// MatchingFinish before it leaves; the last assertion expects StartBattle to have been
			// requested only in this case.
			if (synced)
			{
				PhotonNetwork.InstantiateFor(rival, "PhotonSyncObject", Vector3.zero, Quaternion.identity, 0, new object[] { rival.ID, 1 });
				Assert.True(RunUntil(() => BattleProcessController.Instance.Step == BattleProcessStep.MatchingFinish));
			}

			PhotonNetwork.RemoveRemotePlayer(rival);
			// Whether or not the rival had synced, its leaving must end in an error, the Wait step
			// and a disconnect.
			Assert.True(RunUntil(() => BattleSystemManager.Instance.IsError));
			Assert.Equal(BattleProcessStep.Wait, BattleProcessController.Instance.Step);
			Assert.True(RunUntil(() => PhotonController.IsDisconnected));
			Assert.Equal(synced, server.Requests.Any(r => r.Api == "StartBattle"));
		}

		[Fact]
		public void CancellingTheMatchingDialogLeavesTheRoomAndEndsTheBattle()
		{
			server.Reply("GetRoomId", GameServer.Ok(LeagueRoom));
			var select = MatchingSelect();
			select.StartLeagueRankMath();
			Assert.True(RunUntil(() => PhotonNetwork.inRoom));
			var dialog = select.GetComponentInChildren<MatchingDialog>();
			Assert.True(dialog.gameObject.activeSelf);

			// Closing the dialog must remove the battle manager, leave the room and hide the
			// dialog.
			dialog.CloseDialog();
			Assert.True(RunUntil(() => !BattleSystemManager.HasInstance()));
			Assert.True(PhotonController.IsDisconnected);
			Assert.False(dialog.gameObject.activeSelf);
		}
	}
}
