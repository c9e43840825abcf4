using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class BattleTests : EngineTest
	{
		public override void Dispose()
		{
			BattleStage.End();
			base.Dispose();
		}

		const string Result = "[{\"result\":7,\"team\":1,\"telmerioRepublic\":[1],\"telmerioEmpire\":[2],\"battleEndDate\":{\"date\":\"2020-01-01 00:00:00\",\"timezone_type\":3,\"timezone\":\"Asia/Tokyo\"}}]";

		/// <summary>
		/// A friend match started as the friend room starts it runs its clock out: the score manager
		/// names the team with fewer lost bases the winner, the host sends EndBattle, and the result
		/// and score the server gives end on the result screen.
		/// </summary>
		[Fact]
		public void FriendMatch_TimeUp_ReportsEndBattleAndShowsResult()
		{
			using (var server = new GameServer())
			{
				server.Reply("EndBattle", GameServer.Ok("[]"));
				server.Reply("GetBattleResult", GameServer.Ok(Result));
				server.Reply("GetBattleScore", GameServer.Ok("[{\"myData\":{\"kill\":2}}]"));
				BattleStage.StartFriendMatch(server);
				BattleStage.Begin();
				BattleScoreManager.Instance.CountUpDestroyedBase(ChrDefine.UnitTeam.Empire);

				EngineLoop.Run(62f);
				Assert.Equal(BattleProcessStep.BattleFinish, BattleProcessController.Instance.Step);
				// The completion banner's animation ends.
				BattleUIManager.Instance.UnRegisterUI(UnityEngine.Object.FindObjectOfType<UIViewByComplete>());
				Assert.True(RunUntil(() => BattleProcessController.Instance.Step == BattleProcessStep.BattleResult));

				var sent = BattleStage.Decrypt(server.Requests.Single(r => r.Api == "EndBattle"));
				Assert.Equal((int)LoadJsons_EndBattle.FinishReason.TimeUp, (int)sent["result_type"]);
				Assert.Equal((int)ChrDefine.UnitTeam.Republic, (int)sent["winner_team_num"]);
				Assert.Equal("A:0,B:0", (string)sent["kill"]);
				Assert.Equal(BattleStage.BattleRoom, server.Requests.Single(r => r.Api == "GetBattleScore").Form["room_id"]);
				Assert.Equal(2, ResultController.Instance.BattleScore.myData.kill);
				EngineLoop.Step();
				Assert.Equal(UIViewByClear.BattleResult.Win, UnityEngine.Object.FindObjectOfType<UIViewByClear>().Result);
			}
		}

		/// <summary>
		/// When every enemy player leaves the room during the battle, the battle settles at once as a
		/// disconnection and the host reports it.
		/// </summary>
		[Fact]
		public void EnemyLeaves_SettlesByDisconnection()
		{
			using (var server = new GameServer())
			{
				server.Reply("EndBattle", GameServer.Ok("[]"));
				BattleStage.StartFriendMatch(server);
				BattleStage.Begin();

				PhotonNetwork.RemoveRemotePlayer(PhotonNetwork.otherPlayers[0]);
				EngineLoop.Run(0.5f);
				Assert.Equal(BattleProcessStep.BattleFinish, BattleProcessController.Instance.Step);
				BattleUIManager.Instance.UnRegisterUI(UnityEngine.Object.FindObjectOfType<UIViewByComplete>());

				Assert.True(RunUntil(() => server.Requests.Any(r => r.Api == "EndBattle")));
				var sent = BattleStage.Decrypt(server.Requests.Single(r => r.Api == "EndBattle"));
				Assert.Equal((int)LoadJsons_EndBattle.FinishReason.DisConnection, (int)sent["result_type"]);
				Assert.Equal((int)ChrDefine.UnitTeam.Republic, (int)sent["winner_team_num"]);
			}
		}

		/// <summary>
		/// At time up the team that lost fewer bases wins; with equal bases the victory points decide,
		/// and equal points make a draw. A disconnection counts as the own team's loss.
		/// </summary>
		[Theory]
		[InlineData(1, 0, 0, 0, LoadJsons_EndBattle.FinishReason.TimeUp, ChrDefine.UnitTeam.Empire, LoadJsons_EndBattle.FinishReason.TimeUp)]
		[InlineData(0, 2, 5, 0, LoadJsons_EndBattle.FinishReason.TimeUp, ChrDefine.UnitTeam.Republic, LoadJsons_EndBattle.FinishReason.TimeUp)]
		[InlineData(1, 1, 1, 2, LoadJsons_EndBattle.FinishReason.TimeUp, ChrDefine.UnitTeam.Empire, LoadJsons_EndBattle.FinishReason.TimeUp)]
		[InlineData(1, 1, 2, 2, LoadJsons_EndBattle.FinishReason.TimeUp, ChrDefine.UnitTeam.None, LoadJsons_EndBattle.FinishReason.Draw)]
		[InlineData(0, 1, 3, 0, LoadJsons_EndBattle.FinishReason.DisConnection, ChrDefine.UnitTeam.Republic, LoadJsons_EndBattle.FinishReason.DisConnection)]
		public void FinishReason_DecidesWinner(int republicBasesLost, int empireBasesLost, int soldiersByRepublic, int soldiersByEmpire,
			LoadJsons_EndBattle.FinishReason reason, ChrDefine.UnitTeam winner, LoadJsons_EndBattle.FinishReason finish)
		{
			BattleStage.StartOffline();
			var score = BattleScoreManager.Instance;
			for (int i = 0; i < republicBasesLost; i++) score.CountUpDestroyedBase(ChrDefine.UnitTeam.Republic);
			for (int i = 0; i < empireBasesLost; i++) score.CountUpDestroyedBase(ChrDefine.UnitTeam.Empire);
			for (int i = 0; i < soldiersByRepublic; i++) score.CountUpDestroyedSoldier(ChrDefine.UnitTeam.Republic);
			for (int i = 0; i < soldiersByEmpire; i++) score.CountUpDestroyedSoldier(ChrDefine.UnitTeam.Empire);

			score.FinishReason = reason;
			// Once finished, a lost base no longer counts.
			score.CountUpDestroyedBase(ChrDefine.UnitTeam.Republic);

			Assert.Equal(winner, score.WinnerTeam);
			Assert.Equal(finish, score.FinishReason);
			Assert.Equal(republicBasesLost, score.DestroyedRepublicBase);
			Assert.Equal(soldiersByRepublic * 3, BattleSystemManager.Instance.ScoreRepublic);
		}

		/// <summary>
		/// The power gauge shows the republic's share of the victory points.
		/// </summary>
		[Fact]
		public void PowerGauge_ShowsTheRepublicShareOfThePoints()
		{
			BattleStage.StartOffline();
			var hud = new GameObject("Power");
			var gauge = LobbyParts.Parts(hud, "power_gauge:UISlider", "Label_right:UILabel", "Label_left:UILabel").GetComponent<UISlider>();
			hud.AddComponent<UIViewByPower>();
			var score = BattleScoreManager.Instance;
			score.CountUpDestroyedSoldier(ChrDefine.UnitTeam.Republic);
			score.CountUpDestroyedSoldier(ChrDefine.UnitTeam.Republic);
			score.CountUpDestroyedSoldier(ChrDefine.UnitTeam.Empire);

			EngineLoop.Step();
			Assert.Equal(6f / 9f, gauge.value, 3);
		}

		/// <summary>
		/// A destroyed player gives the other team the share of the points that the own battle strength
		/// has of all members' strength, times the member count; without strengths the full points.
		/// Co-op battles give none.
		/// </summary>
		[Theory]
		[InlineData(100, 300, false, 50)]
		[InlineData(0, 0, false, 100)]
		[InlineData(100, 300, true, 0)]
		public void DestroyedPlayer_GivesPointsByStrengthShare(int ownStrength, int otherStrength, bool coop, int points)
		{
			var bsm = BattleStage.StartFriendMatch(null);
			bsm.IsCoopBattle = coop;
			BattleStage.Table(new BattleDefineData { index = "0" });
			bsm.MemberDatabase.SetMemberDataList(new List<BattleMemberData> {
				new BattleMemberData { gameuserId = PhotonNetwork.player.name, spec = ownStrength },
				new BattleMemberData { gameuserId = "B", spec = otherStrength } });

			BattleScoreManager.Instance.CountUpDestroyedPlayer(ChrDefine.UnitTeam.Empire);

			Assert.Equal(points, BattleScoreManager.Instance.GetVictoryPoint(ChrDefine.UnitTeam.Empire));
			Assert.Equal(1, BattleScoreManager.Instance.GetDestroyedCount(ChrDefine.UnitTeam.Empire));
		}
	}

	/// <summary>
	/// Combat: a weapon made by the weapon manager fires a bullet that flies to the enemy, and the
	/// hit takes the enemy's HP; the killing hit marks it dead and earns the shooter a medal.
	/// </summary>
	public class BattleCombatTests : EngineTest
	{
		[Fact]
		public void Bullet_HitsEnemy_TakesHpAndKills()
		{
			var weapon = Weapon(2);
			var shooter = ObjectPlayer.Instance.PlayableChar;
			var enemy = ObjectPlayer.Instance.GetHostilePlayers()[0];
			enemy.transform.position = new Vector3(0f, 0f, 10f);

			weapon.Exec(enemy);
			Assert.True(RunUntil(() => enemy.HitPoint < 100, 2f));
			Assert.Equal(40, enemy.HitPoint);
			Assert.False(enemy.IsDeath);

			weapon.Exec(enemy);
			Assert.True(RunUntil(() => enemy.IsDeath, 2f));
			Assert.Equal(BattleDefine.ZOIDSMEDAL_CRUSH_TELMERIO, BattleScoreManager.Instance.Medal);
			Assert.Equal(100, shooter.ScoreCtrl.GiveDamage);
		}

		/// <summary>
		/// A shot flies through characters of its own team and ends when its life time is over.
		/// </summary>
		[Fact]
		public void Bullet_PassesAllies_AndEndsAtItsLifeTime()
		{
			var weapon = Weapon(3);
			var ally = BattleStage.Player(2, ChrDefine.UnitTeam.Republic, "C", false);
			ally.transform.position = new Vector3(0f, 0f, 10f);
			ObjectPlayer.Instance.GetHostilePlayers()[0].transform.position = new Vector3(20f, 0f, 0f);

			weapon.Exec();
			var bullet = UnityEngine.Object.FindObjectOfType<BulletBase>();
			EngineLoop.Run(1.9f);
			Assert.True(bullet.gameObject.activeSelf);
			EngineLoop.Run(0.2f);

			Assert.Equal(100, ally.HitPoint);
			Assert.False(bullet.gameObject.activeSelf);
		}

		/// <summary>
		/// An offline battle whose playable unit carries a straight, single-hit gun made by the weapon
		/// manager (60 against units, 2 s of flight).
		/// </summary>
		static WeaponBase Weapon(int players)
		{
			BattleStage.StartOffline(players);
			BattleStage.Table(new BallisticSetting { index = "1", Kind = BallisticKind.Straight });
			BattleStage.Table(new HitTriggerSetting { index = "1", Kind = HitTriggerKind.Single });
			var status = new WeaponStatus { index = "10", Kind = WeaponKind.Bullet, Ballistic = "1", HitTrigger = "1", EffectName = "0001",
				AttackTelmerio = 60, subC = 1, Speed = 30, LifeTime = 2, MagazineCount = 5, BulletCount = 5, Collider = new Vector3(0.5f, 1f, 2f) };
			return WeaponManager.Instance.CreateWeapon(ObjectPlayer.Instance.PlayableChar, status);
		}
	}

	/// <summary>
	/// Effects that a camera step spawns on its target: the step's Effect action places them with
	/// the offsets on the effect's own object (world position), and a following effect is placed
	/// again on every frame.
	/// </summary>
	public class BattleCameraEffectTests : EngineTest
	{
		public override void Dispose()
		{
			BattleStage.End();
			base.Dispose();
		}

		/// <summary>
		/// The own team's camera that the finished battle moves to starts a following effect one
		/// unit above the camera marker; frames later it is still one unit above it.
		/// </summary>
		[Fact]
		public void FollowingEffect_KeepsItsOffsetFrameAfterFrame()
		{
			using (var server = new GameServer())
			{
				server.Reply("EndBattle", GameServer.Ok("[]"));
				BattleStage.StartFriendMatch(server);
				BattleStage.Table(new ParticleSetting { index = "fx", effectName = "fx", isParent = true, lifeTime = 10f, offset_anchor = "0,1,0" });
				var step = new CameraSetting { index = "0", target_index = "p1",
					trigger_actions = new[] { new CameraTriggerAction { tgt = "p1", command = "Effect", parameter = "fx" } } };
				BattleStage.Table(new[] { "republic_cam", "empire_cam", "result_win", "result_lose" }.Select(o =>
					new CameraStack { index = o, data = o == "republic_cam" ? new List<CameraSetting> { step } : new List<CameraSetting>() }).ToArray());
				BattleStage.Begin();

				PhotonNetwork.RemoveRemotePlayer(PhotonNetwork.otherPlayers[0]);
				Assert.True(RunUntil(() => UnityEngine.Object.FindObjectOfType<ParticleController>() != null, 2f));
				var effect = UnityEngine.Object.FindObjectOfType<ParticleController>();
				EngineLoop.Run(0.5f);

				Assert.True(effect.isPlaying);
				Assert.Equal(new Vector3(0f, 1f, 0f), effect.RootObject.transform.localPosition);
			}
		}
	}

	/// <summary>
	/// Melee weapons made by the weapon manager for a unit of the own player.
	/// </summary>
	public class BattleMeleeTests : EngineTest
	{
		/// <summary>
		/// A second use of the shield dash while the first dash still runs does nothing, and so
		/// costs no energy.
		/// </summary>
		[Fact]
		public void ShieldDash_UsedAgainWhileDashing_CostsNoEnergy()
		{
			BattleStage.StartOffline(3);
			// The dash of the unit's model ("TEST_01"): 6 ahead from frame 0 to 30.
			BattleStage.Table(new AttackSetting { index = "TEST",
				MeleeMoveStartFrame = new Dictionary<string, int> { { "ATK_01", 0 } }, MeleeMoveEndFrame = new Dictionary<string, int> { { "ATK_01", 30 } },
				MelleMoveLength = new Dictionary<string, float> { { "ATK_01", 6f } } });
			var owner = BattleStage.Player(2, ChrDefine.UnitTeam.Republic, "C", true);
			BattleStage.Table(new WeaponStatus { index = "21", Kind = WeaponKind.Shield, Collider = Vector3.one });
			var weapon = WeaponManager.Instance.CreateWeapon(owner, new WeaponStatus { index = "20", Kind = WeaponKind.MeleeShield, _MotionName = "ATK_01", SubWeaponId = "21", Cost = 10 });
			// Energy for three uses.
			owner.Energy = 30;

			weapon.Exec();
			EngineLoop.Step();
			weapon.Exec();

			Assert.Equal(20, owner.Energy);
		}
	}

	/// <summary>
	/// What a battle finds around it in the game: the lobby it starts from, the quest screen, the
	/// battle field and HUD objects of its prefabs, and master tables.
	/// The battle's own steps from the quest's loading on (BattleSystemManager's TransitionQuest,
	/// InitializedPlayer, LoadingResource, StartMapView, BattleSetting) need engine packages that
	/// are not on this machine: the quest's asset bundles with the battle screen and the map
	/// (AssetBundleDLFromXML.getAssetOnQuest, the map's "BG_" bundle) and the character model
	/// bundles (the CharacterSetting rows' assetbundle and resource). So Field and Player build
	/// what those steps leave, and Begin goes on from the step that follows them (BattleStart).
	/// </summary>
	static class BattleStage
	{
		/// <summary>
		/// Undoes what a battle test leaves in the stand-ins' static state: the Photon connection
		/// and the session key.
		/// </summary>
		public static void End()
		{
			PhotonNetwork.Disconnect();
			EngineLoop.RunUntil(() => PhotonNetwork.connectionStateDetailed == ClientState.Disconnected || PhotonNetwork.connectionStateDetailed == ClientState.PeerCreated, 1f);
			Account.Param.session_key = null;
			BackGroundFrame.GoToTrainingMenu = false;
			Screens.Cleanup();
			if (offline != null) offline.Dispose();
			offline = null;
		}

		/// <summary>
		/// The server of a battle that calls none (its lobby is still reached through the login).
		/// </summary>
		static GameServer offline;

		/// <summary>
		/// Logged in to the lobby (LobbyParts.Lobby) on server, where the battles start; replies
		/// are the test's own besides the boot's and the login's.
		/// </summary>
		public static void Lobby(GameServer server, IDictionary<string, string> replies = null)
		{
			LobbyParts.Lobby(server ?? (offline = offline ?? new GameServer()), replies);
		}

		/// <summary>
		/// An offline battle started by the battle setting screen's offline start, with the field,
		/// HUD and two players.
		/// </summary>
		public static BattleSystemManager StartOffline(int players = 2)
		{
			Lobby(null);
			LobbyParts.Send("APEvent_Lobby_BattleSetting", "Event_Select_OfflineBattleStart");
			Field();
			Table(new BattleDefineData { index = "0" });
			ObjectPlayer.Instance.Initialize(players);
			Player(0, ChrDefine.UnitTeam.Republic, "A", true);
			Player(1, ChrDefine.UnitTeam.Empire, "B", false);
			return BattleSystemManager.Instance;
		}

		/// <summary>
		/// A friend match started by the matching select screen's room creation (two members, no
		/// password, the room the server makes) and readied in its matching room, which moves to the
		/// server's battle room; there the other client ("B") joins, the server's start reply gives
		/// the members and the time limit, and the matching room's team sort hands on to the quest
		/// (the matching room's prefab and data are those of MatchingTests). Then the field, HUD and
		/// two players that the quest's loading leaves.
		/// </summary>
		public static BattleSystemManager StartFriendMatch(GameServer server)
		{
			End();
			server = server ?? (offline = new GameServer());
			string friendRoom = "room" + Guid.NewGuid().ToString("N");
			BattleRoom = friendRoom + "battle";
			server.Reply("CreateFriendRoom", GameServer.Ok("[{\"roomId\":\"" + friendRoom + "\",\"roomUserMaxCount\":2,\"battleUserData\":{\"useInventoryId\":1,\"useLargeInventoryId\":0,\"useSubPilotId\":0},"
				+ "\"teamId\":1,\"teamUserMaxCount\":1,\"password\":\"\"}]"));
			server.Reply("MatchingFriendRoom", GameServer.Ok("[{\"roomId\":\"" + BattleRoom + "\",\"teamId\":1}]"));
			server.Reply("StartBattle", GameServer.Ok("[{\"fieldId\":0,\"timeLimit\":61,\"equipSpDamage\":[],\"teamStatusList\":[{\"team\":1},{\"team\":2}],\"roomMemberList\":["
				+ "{\"gameuserId\":\"" + GameFlow.UserId + "\",\"nickname\":\"A\",\"team\":1,\"parts\":[]},{\"gameuserId\":\"B\",\"nickname\":\"B\",\"team\":2,\"parts\":[]}]}]"));
			LobbyParts.Messages("Lobby_BattleMatchingSelect", "Lobby_BattleMatchingSelect.ShowCanEnterPassword", "Room,A password?,No,Yes");
			// The login gives the session key that the battle's reports are encrypted with.
			Lobby(server, new Dictionary<string, string> { { "GetAllUserDataList", LobbyParts.Units },
				{ "Login", GameServer.Ok("[{\"gameuser_id\":\"" + GameFlow.UserId + "\",\"session_id\":\"" + GameFlow.Session + "\",\"session_key\":\"key\"}]") } });
			LobbyParts.Character();
			MatchingTests.RoomData();
			Table<LargeTelmerioInfo>();
			Assert.True(GameFlow.OpenLobbyScreen(typeof(LLState_Lobby_BattleMatchingSelect)));
			var select = LocationEntityBase<Lobby_BattleMatchingSelect>.getInstance().gameObject;
			LobbyParts.Parts(select, "password:FriendRoomPasswordDialog");
			var create = LobbyParts.Parts(select, "create_room:CreateFriendRoomDialog", "create_room/btn_two", "create_room/btn_four", "create_room/btn_cancel");
			foreach (var button in new[] { "Two", "Four", "Cancel" })
				create.SendMessage("Attach", new VALVORIASendMessageTelegram { gameObject = create.transform.Find("btn_" + button.ToLower()).gameObject, Parameter = button });
			LobbyParts.Send("APEvent_Lobby_BattleMatchingSelect", "EventSelectCreateRoom");
			EngineLoop.Step();
			UICamera.Notify(create.transform.Find("btn_two").gameObject, "OnClick", null);
			Assert.True(EngineLoop.RunUntil(() => GameFlow.DialogShown, 10f, true));
			DialogController._Execute_Dialog_Action_Of_Selector(DialogController.selector.bottom);
			Assert.True(EngineLoop.RunUntil(() => BattleSystemManager.HasInstance(), 10f, true));
			var bsm = BattleSystemManager.Instance;
			Assert.True(bsm.IsFriendMatch);

			// The matching room: this player alone in its team's room, then ready.
			Assert.True(EngineLoop.RunUntil(() => LocationEntityBase<MatchingRoomLocation>.getInstance() != null, 10f, true));
			var room = MatchingTests.MatchingRoomPrefab(LocationEntityBase<MatchingRoomLocation>.getInstance().gameObject);
			var ready = room.gameObject.FindComponent<UIButton>("stage/state/btn_OK");
			Assert.True(EngineLoop.RunUntil(() => PhotonNetwork.inRoom && ready.isEnabled, 10f, true));
			Assert.Equal(friendRoom, PhotonNetwork.room.name);
			UICamera.Notify(ready.gameObject, "OnClick", null);

			// The battle room that the server gives: the other client joins it and syncs.
			Assert.True(EngineLoop.RunUntil(() => PhotonNetwork.inRoom && PhotonNetwork.room.name == BattleRoom, 10f, true));
			var other = PhotonNetwork.AddRemotePlayer("B");
			Assert.True(EngineLoop.RunUntil(() => PhotonController.Instance.IndexOf("B") == 1, 10f, true));
			var view = PhotonNetwork.InstantiateFor(other, "PhotonSyncObject", Vector3.zero, Quaternion.identity, 0, new object[] { other.ID, 1 }).GetComponent<PhotonView>();
			Assert.True(EngineLoop.RunUntil(() => BattleProcessController.Instance.Step == BattleProcessStep.MatchingFinish, 10f, true));
			// Its client ends the team sort too and answers the host's ping request.
			view.RpcFrom(other, "OnSendSyncDataOnRPC", PhotonSyncDataType.MemberProgress, "1|" + (int)BattleMemberDatabase.MemberProgress.TeamSortFinish);
			view.RpcFrom(other, "OnSendSyncDataOnRPC", PhotonSyncDataType.PhotonSyncData, "2|" + other.ID + "|80");
			Assert.True(EngineLoop.RunUntil(() => BattleProcessController.Instance.Step >= BattleProcessStep.TransitionQuest, 10f, true));
			Assert.True(PhotonController.IsHost);

			Field();
			ObjectPlayer.Instance.Initialize(2);
			Player(0, ChrDefine.UnitTeam.Republic, "A", true);
			Player(1, ChrDefine.UnitTeam.Empire, "B", false);
			return bsm;
		}

		/// <summary>
		/// The battle room of the last friend match (the server's MatchingFriendRoom reply). Rooms
		/// outlive a test in the Photon stand-in, so each match names its own.
		/// </summary>
		public static string BattleRoom { get; private set; }

		public static ILoadJsonUserDefault<T> Table<T>(params T[] rows) where T : class
		{
			var table = ILoadJsonUserDefault<T>.GetInstance() ?? new GameObject(typeof(T).Name).AddComponent<ILoadJsonUserDefault<T>>();
			table.AddData(rows.ToDictionary(r => ((ISetting)(object)r).index));
			table.setLoaded();
			return table;
		}

		/// <summary>
		/// The quest screen, the field with its camera and build points, and the HUD parts the battle
		/// reads; the master tables the characters read. In the game they come from the quest's
		/// asset bundles (LLState_Quest.StartQuestMainMenu) and the map's "BG_" bundle, engine
		/// packages that are not here.
		/// </summary>
		public static void Field()
		{
			var menu = LocationEntityBase<QuestMainMenu>.getInstance() ?? LocationEntityBase<QuestMainMenu>.LoadLocation(() => { });
			new GameObject("UILayer").transform.parent = menu.transform;
			Table<AttackSetting>();
			Table<MotionSetting>();
			Table<CharacterRollSetting>();
			Table<ParticleSetting>();
			Table<LargeTelmerioInfo>();
			Table(new[] { "republic_cam", "empire_cam", "result_win", "result_lose" }.Select(o => new CameraStack { index = o, data = new List<CameraSetting>() }).ToArray());
			new GameObject("CameraController").AddComponent<CameraController>();
			var camera = new GameObject("BattleCamera");
			camera.transform.parent = new GameObject("CameraRoot").transform;
			camera.AddComponent<CameraEntity_Default>();
			new GameObject("Field").AddComponent<FieldInterface>()._MapName = "SD_TEST";
			new GameObject("BuildPoint").AddComponent<BuildPointController>();
			new GameObject("BulletBox");
			new GameObject("BattleField").AddComponent<BattleFieldController>();
			new GameObject(PrefabPath.battle_panel).AddComponent<UIPanel>();
			new GameObject("BattleObject").AddComponent<BattleObjectController>();
			new GameObject("Result").AddComponent<ResultController>();
			new GameObject("Warning").AddComponent<UIViewByWarning>();
			var info = new GameObject("Information");
			info.AddComponent<Animator>();
			new GameObject("Label").AddComponent<UILabel>().transform.parent = info.transform;
			info.AddComponent<UIViewByInformation>();
			new GameObject("BaseCount").AddComponent<BreakBaseCountController>();
			var board = new GameObject("TelmerioCount");
			foreach (var side in new[] { "player", "enemy" })
			{
				var part = new GameObject(side);
				part.transform.parent = board.transform;
				new GameObject("deco_big_icon").transform.parent = part.transform;
				new GameObject("Label_num").AddComponent<UILabel>().transform.parent = part.transform;
			}
			board.AddComponent<BreakTelmerioCountController>();
			// The mini map, beside the icon that its large units' icons are copied from.
			var map = new GameObject("MiniMapRoot");
			LobbyParts.Child(map, "MiniMap/map_icon");
			LobbyParts.Child(new GameObject(":LargeZoidIcon"), "icon").transform.parent.SetParent(map.transform);
			map.transform.Find("MiniMap").gameObject.AddComponent<UIViewByMiniMapIcon>();
		}

		/// <summary>
		/// The battle's start step (BattleStart), which moves the battle on to BattleMain (a tutorial
		/// battle's script starts there). The battle setting step before it hands on to it once it
		/// has loaded the sub pilot's atlas (the "CommonIcon" bundle), waited for the map's "BG_"
		/// bundle and the base builder's particle prefab: engine packages that are not here, so the
		/// step is entered here. The start banner (UI_parts_anim_start) is a prefab of the quest's
		/// asset bundles that its animation ends; its end is given here, as that animation would.
		/// </summary>
		public static void Begin()
		{
			BattleProcessController.Instance.SetProcess(BattleProcessStep.BattleStart);
			Assert.True(EngineLoop.RunUntil(() => UnityEngine.Object.FindObjectOfType<UIViewbyBattleStart>() != null, 1f));
			BattleUIManager.Instance.UnRegisterUI(UnityEngine.Object.FindObjectOfType<UIViewbyBattleStart>());
			Assert.True(EngineLoop.RunUntil(() => BattleProcessController.Instance.Step >= BattleProcessStep.BattleMain, 1f));
		}

		/// <summary>
		/// A player as the character loader builds it from its deck row, registered with ObjectPlayer
		/// and counted for reconnects as the battle setting step does. The loader
		/// (CharacterLoadManager.PlayerLoad) instantiates the model prefab from the asset bundle that
		/// the deck row names, and the battle setting step (which fills UserReconnectCounter) runs only
		/// after it and after the map's "BG_" bundle has come: engine packages that are not here.
		/// </summary>
		public static PlayerCore Player(int index, ChrDefine.UnitTeam team, string nick, bool self)
		{
			var go = new GameObject(nick);
			go.transform.parent = (GameObject.Find("PlayerBox") ?? new GameObject("PlayerBox")).transform;
			var core = go.AddComponent<PlayerCore>();
			core.IsPlayer = self;
			core.Initialize();
			core.OwnTeam = team;
			var setting = new CharacterSetting { model_id = "TEST_01", hp_max = 100, telmerio_rate = 1, down_resistance = 100, main_roll_lv = 1, equipIds = new string[0], unique_id = (uint)index };
			if (PhotonController.IsOnline)
			{
				setting.MemberData = new BattleMemberData { gameuserId = nick, team = (int)team, hitPoint = 100, parts = new List<BattleMemberPartsData>() };
			}
			core.ParameterSetting(setting);
			core.NickName = nick;
			var body = go.AddComponent<Rigidbody>();
			body.isKinematic = true;
			var collider = go.AddComponent<CapsuleCollider>();
			collider.center = new Vector3(0f, 0.5f, 0f);
			collider.radius = 0.8f;
			collider.height = 2f;
			ObjectPlayer.Instance.AddPlayer(index, core);
			core.ScoreCtrl = go.AddComponent<ScoreController>();
			BattleSystemManager.Instance.UserReconnectCounter[nick] = 0;
			if (self) BreakTelmerioCountController.Instance.CreateBaseUIObject();
			return core;
		}

		/// <summary>
		/// The fields of an EndBattle request, decrypted with the session key as the server does.
		/// </summary>
		public static LitJson.JsonData Decrypt(GameServer.Request request)
		{
			var data = Convert.FromBase64String(request.Form["enc_data"]);
			PackUtility.cryptDataFromKey(false, data, 0, data.Length, Account.Param.session_key, true);
			return LitJson.JsonMapper.ToObject(Encoding.UTF8.GetString(data));
		}
	}
}
