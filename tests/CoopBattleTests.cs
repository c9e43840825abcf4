using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class CoopBattleTests : EngineTest
	{
		readonly GameServer server = new GameServer();

		public override void Dispose()
		{
			BattleStage.End();
			server.Dispose();
			base.Dispose();
		}

		/// <summary>
		/// A co-op battle on the "defeat the generals" rule, started as the stage's difficulty button
		/// starts it: the co-op manager opens one slot per enemy general point, and the battle is won
		/// only after every enemy general has arrived and none is left standing.
		/// </summary>
		[Fact]
		public void GeneralRule_WinsOnceEveryArrivedEnemyGeneralFalls()
		{
			var bsm = StartCoop(BattleConfig.JudgementType.DestoryOfGeneralUnit);
			foreach (var point in new[] { "2,0,0,General", "2,1,0,General", "1,0,0,General" })
				new GameObject("BuildPoint").AddComponent<BuildPoint>().SendMessage("SetParam", new VALVORIASendMessageTelegram { Parameter = point });
			BattleStage.Begin();
			EngineLoop.Run(0.2f);

			var first = General(ChrDefine.UnitTeam.Empire);
			first.SetChrFlag(BattleDefine.CHR_FLAG_DEATH);
			EngineLoop.Run(0.2f);
			// One of two enemy generals has come and fallen: not yet won.
			Assert.Equal(BattleProcessStep.BattleMain, BattleProcessController.Instance.Step);

			var second = General(ChrDefine.UnitTeam.Empire);
			EngineLoop.Run(0.2f);
			Assert.Equal(BattleProcessStep.BattleMain, BattleProcessController.Instance.Step);
			second.SetChrFlag(BattleDefine.CHR_FLAG_DEATH);
			EngineLoop.Run(0.2f);

			Assert.Equal(BattleProcessStep.BattleFinish, BattleProcessController.Instance.Step);
			Assert.Equal(LoadJsons_EndBattle.FinishReason.GeneralUnitDestory, BattleScoreManager.Instance.FinishReason);
			Assert.Equal(ChrDefine.UnitTeam.Republic, BattleScoreManager.Instance.WinnerTeam);
			Assert.Equal(new[] { first, second }, CoopModeManager.Instance.GetAllGeneralCore().Where(g => g != null).ToArray());
		}

		/// <summary>
		/// In co-op, time up and a disconnection are both the enemy's win, and destroyed soldiers give
		/// no victory points.
		/// </summary>
		[Theory]
		[InlineData(LoadJsons_EndBattle.FinishReason.TimeUp)]
		[InlineData(LoadJsons_EndBattle.FinishReason.DisConnection)]
		public void CoopFinish_IsTheEnemysWin(LoadJsons_EndBattle.FinishReason reason)
		{
			StartCoop(BattleConfig.JudgementType.DestoryOfGeneralUnit);
			BattleScoreManager.Instance.CountUpDestroyedSoldier(ChrDefine.UnitTeam.Republic);
			BattleScoreManager.Instance.CountUpDestroyedBase(ChrDefine.UnitTeam.Empire);

			BattleScoreManager.Instance.FinishReason = reason;

			Assert.Equal(ChrDefine.UnitTeam.Empire, BattleScoreManager.Instance.WinnerTeam);
			Assert.Equal(0, BattleScoreManager.Instance.GetVictoryPoint(ChrDefine.UnitTeam.Republic));
		}

		/// <summary>
		/// The co-op start of the stage's difficulty button (online co-op battle): in the lobby,
		/// the stage picked by its button on the stage select, the co-op info's start, the co-op
		/// setting screen's difficulty panel and its hard button; its matching dialog opens, the
		/// other player joins the room of the search, and the start reply gives the battle's rule
		/// (the dialog and the room's data are those of MatchingTests). Then the field, HUD and the
		/// two players the loading leaves.
		/// </summary>
		BattleSystemManager StartCoop(BattleConfig.JudgementType rule)
		{
			string room = "coop" + Guid.NewGuid().ToString("N");
			server.Reply("GetRoomId", GameServer.Ok("[{\"roomId\":\"" + room + "\",\"roomUserMaxCount\":2,\"battleUserData\":{\"useInventoryId\":100,\"useLargeInventoryId\":0,\"useSubPilotId\":0}}]"));
			server.Reply("StartBattle", GameServer.Ok("[{\"judgementType\":" + (int)rule + ",\"isCoop\":true,\"equipSpDamage\":[],\"teamStatusList\":[{\"team\":1},{\"team\":2}],\"roomMemberList\":["
				+ "{\"gameuserId\":\"" + GameFlow.UserId + "\",\"team\":1,\"parts\":[]},{\"gameuserId\":\"rival\",\"team\":1,\"parts\":[]}]}]"));
			// The stage select's first button (the stage "Desert", rules 11 and 12), as the button
			// list built from the server's stages gives it its handler.
			var grid = BattleMenuTests.StageSelect(server, new Dictionary<string, string> { { "GetAllUserDataList", LobbyParts.Units } });
			UICamera.Notify(grid.transform.Find("normal_00").gameObject, "OnClick", null);
			BattleMenuTests.Reach<LLState_Lobby_BattleCoopInfo>();
			LobbyParts.Send("APEvent_Lobby_BattleCoopInfo", "Event_Select_Random");
			BattleMenuTests.Reach<LLState_Lobby_CoopBattleSetting>();
			var screen = LocationEntityBase<Lobby_CoopBattleSetting>.getInstance().gameObject;
			LobbyParts.Character();
			MatchingTests.RoomData();
			var setting = LobbyParts.Parts(screen, "CoopBattleSetting/container_full", "CoopBattleSetting/arrow", "CoopBattleSetting/difficulty/item_twitter:UIEventTrigger",
				"CoopBattleSetting/difficulty/item_review:UIEventTrigger", "CoopBattleSetting/difficulty/collider:UIEventTrigger").transform.parent.gameObject;
			setting.AddComponent<CoopBattleSetting>();
			MatchingTests.Dialog(setting);
			setting.SendMessage("AttactCoopDifficulty", new VALVORIASendMessageTelegram { gameObject = setting.transform.Find("difficulty").gameObject });
			// The screen's start button shows the panel.
			LobbyParts.Send("APEvent_Lobby_CoopBattleSetting", "Event_Select_BattleStart");
			UICamera.Notify(setting.transform.Find("difficulty/item_twitter").gameObject, "OnClick", null);
			var bsm = BattleSystemManager.Instance;
			Assert.True(bsm.IsOnlineBattle && bsm.IsCoopBattle);
			Assert.True(RunUntil(() => PhotonNetwork.inRoom && MatchingDialog.Instance.gameObject.activeSelf));
			var other = MatchingTests.RivalJoins();
			Assert.True(RunUntil(() => server.Requests.Any(r => r.Api == "StartBattle")));
			Assert.Equal("12", server.Requests.First(r => r.Api == "GetRoomId").Form["rule_id"]);
			var start = server.Requests.First(r => r.Api == "StartBattle");
			Assert.Equal(GameFlow.UserId + "*rival", start.Form["room_member_ids"]);
			Assert.Equal(room, start.Form["room_id"]);
			// The other player's client answers the host's ping request.
			other.RpcFrom(other.owner, "OnSendSyncDataOnRPC", PhotonSyncDataType.PhotonSyncData, "2|" + other.ownerId + "|80");
			Assert.True(RunUntil(() => BattleProcessController.Instance.Step >= BattleProcessStep.TransitionQuest));
			BattleStage.Field();
			BattleStage.Table(new BattleDefineData { index = "0" });
			ObjectPlayer.Instance.Initialize(2);
			BattleStage.Player(0, ChrDefine.UnitTeam.Republic, "A", true);
			BattleStage.Player(1, ChrDefine.UnitTeam.Republic, "B", false);
			return bsm;
		}

		/// <summary>
		/// A general as its unit spawns it, registering with the co-op manager. GeneralUnit.CreateUnit
		/// instantiates the general's model (CharacterLoadManager.GetCharacterPrefab), which the
		/// resource loading step loads from the general's character model asset bundle, an engine
		/// package that is not here.
		/// </summary>
		static GeneralCore General(ChrDefine.UnitTeam team)
		{
			var core = new GameObject("General").AddComponent<GeneralCore>();
			core.OwnTeam = team;
			CoopModeManager.Instance.AddGeneralCore(core);
			return core;
		}
	}
}
