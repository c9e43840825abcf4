using System;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class TrainingBattleTests : EngineTest
	{
		public override void Dispose()
		{
			BattleStage.End();
			base.Dispose();
		}

		/// <summary>
		/// The training stage chosen from the server's stage list and started from the training info
		/// screen: an offline tutorial battle of that stage's units, which hands the quest state the
		/// stage's quest with those units as the deck.
		/// </summary>
		[Fact]
		public void TrainingStart_SetsUpTutorialBattleAndEntersItsQuest()
		{
			using (var server = new GameServer())
			{
				var bsm = StartTraining(server);

				Assert.True(RunUntil(() => LocationEntityBase<BackGroundFrame>.getInstance().state is LLState_Quest, 3f));
				var quest = ((LLState_Quest)LocationEntityBase<BackGroundFrame>.getInstance().state).questtelegram;
				Assert.Equal(5, quest.questid);
				Assert.Equal(new[] { 101, 102 }, quest.freeDeck);
				Assert.True(bsm.IsTutorialBattle && !bsm.IsOnlineBattle && bsm.SkipMapView);
				Assert.Equal(2, bsm.MemberDatabase.BattleMemberCount);
				Assert.Equal(new[] { "1", "2" }, TutorialSystemManager.Instance.TutorialTrnMonsterUseWeaponSetIDs);
				Assert.Equal(BattleProcessStep.TransitionQuest, BattleProcessController.Instance.Step);
			}
		}

		/// <summary>
		/// The training's last script row reports the end (EndTraining with the stage id and status 1);
		/// the first row of the reply becomes a won result, and a reply without rows leaves none.
		/// </summary>
		[Theory]
		[InlineData("[{\"addExp\":30,\"level\":2}]", 30)]
		[InlineData("[]", -1)]
		public void TrainingEnd_ReportsEndTraining(string rows, int exp)
		{
			using (var server = new GameServer())
			{
				server.Reply("EndTraining", GameServer.Ok(rows));
				StartTraining(server);
				BattleStage.Field();
				ObjectPlayer.Instance.Initialize(2);
				BattleStage.Player(0, ChrDefine.UnitTeam.Republic, "A", true);
				BattleStage.Player(1, ChrDefine.UnitTeam.Empire, "B", false);
				BattleStage.Table(new TutorialSetting { index = "5_1", order = "CALLAPI_END_TUTORIAL" });

				BattleStage.Begin();

				Assert.True(RunUntil(() => server.Requests.Any(r => r.Api == "EndTraining")));
				var sent = server.Requests.Single(r => r.Api == "EndTraining").Form;
				Assert.Equal("5", sent["training_id"]);
				Assert.Equal("1", sent["end_status"]);
				Assert.True(BackGroundFrame.GoToTrainingMenu);
				var endTraining = TutorialSystemManager.Instance.GetComponent<LoadJsons_EndTraining>();
				Assert.True(RunUntil(() => endTraining.isLoaded()));
				EngineLoop.Run(0.5f);
				var result = ResultController.Instance.BattleResult;
				Assert.Equal(exp, result == null ? -1 : result.addExp);
				Assert.True(result == null || result.result == (int)BattlestatusDefine.Result.Victory);
			}
		}

		/// <summary>
		/// The training select's buttons are built also when the stage list's loader comes after
		/// the button list.
		/// </summary>
		[Fact]
		public void TrainingSelect_BuildsTheButtonsWhenTheStageListComesLater()
		{
			using (var server = new GameServer())
			{
				server.Reply("GetTrainingStageList", GameServer.Ok("[{\"stageName\":\"S1\",\"stageImg\":\"img\",\"trainingId\":5,\"isAdventure\":false,\"isClear\":false}]"));
				BattleStage.Lobby(server);
				Assert.True(GameFlow.OpenLobbyScreen(typeof(LLState_Lobby_Battle)));
				EngineLoop.Step();
				LobbyParts.Send("APEvent_Lobby_Battle", "Event_Select_Training");
				BattleMenuTests.Reach<LLState_Lobby_BattleTrainingSelect>();
				var list = LobbyParts.Parts(LocationEntityBase<Lobby_BattleTrainingSelect>.getInstance().gameObject, "ButtonList",
					"ButtonList/button_01/Label:UILabel", "ButtonList/adv_01/Label:UILabel", "ButtonList/grid:UIGrid");
				LobbyParts.Send("APEvent_Lobby_BattleTrainingSelect", "Attach_ButtonList", new VALVORIASendMessageTelegram { gameObject = list });
				EngineLoop.Step();
				list.AddComponent<LoadJsons_GetTrainingStageList>();
				Assert.True(EngineLoop.RunUntil(() => list.transform.Find("grid").childCount == 1, 5f, true));
			}
		}

		/// <summary>
		/// The lobby state of a chosen training stage: the stage's quest setting, the training select
		/// of the battle tab with the server's stage list, the stage's button, then the training
		/// info's start button.
		/// </summary>
		static BattleSystemManager StartTraining(GameServer server)
		{
			server.Reply("GetTrainingStageList", GameServer.Ok("[{\"stageName\":\"S1\",\"stageImg\":\"img\",\"trainingId\":5,\"isAdventure\":false,\"isClear\":false}]"));
			BattleStage.Lobby(server);
			BattleStage.Table(new TutorialQuestSetting { index = "5", usezoidsIDs = "101,102", useweaponsetIDs = "1,2", use_republic_general = "g1", use_empire_general = "g2", repairkit_cnt = 1, skip_mapview = "true" });
			// The battle tab opened as the lobby opens it, and its training button.
			Assert.True(GameFlow.OpenLobbyScreen(typeof(LLState_Lobby_Battle)));
			EngineLoop.Step();
			LobbyParts.Send("APEvent_Lobby_Battle", "Event_Select_Training");
			BattleMenuTests.Reach<LLState_Lobby_BattleTrainingSelect>();
			// The lobby's training config, and the training select's button list (templates and
			// grid); nothing in the program starts the stage list's loader when the screen opens,
			// so the screen's prefab holds it, beside the list.
			LobbyParts.Parts(LocationEntityBase<Lobby>.getInstance().gameObject, "TrainingConfig:Lobby_TrainingBattleConfig");
			var list = LobbyParts.Parts(LocationEntityBase<Lobby_BattleTrainingSelect>.getInstance().gameObject, "ButtonList:LoadJsons_GetTrainingStageList",
				"ButtonList/button_01/Label:UILabel", "ButtonList/adv_01/Label:UILabel", "ButtonList/grid:UIGrid");
			LobbyParts.Send("APEvent_Lobby_BattleTrainingSelect", "Attach_ButtonList", new VALVORIASendMessageTelegram { gameObject = list });
			Assert.True(EngineLoop.RunUntil(() => list.transform.Find("grid").childCount == 1, 5f, true));
			UICamera.Notify(list.transform.Find("grid/normal_00").gameObject, "OnClick", null);
			BattleMenuTests.Reach<LLState_Lobby_BattleTrainingInfo>();
			LobbyParts.Send("APEvent_Lobby_BattleTrainingInfo", "Event_Select_BattleStart");
			return BattleSystemManager.Instance;
		}
	}
}
