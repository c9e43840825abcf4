using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The tutorial: a new account that the server marks for it (tutorial) is taken by the login
	/// through the name screen and the start prompt into battle 1, or out of the tutorial when the
	/// player skips it; each battle's end is reported (EndTutorial) and recorded on the account, and
	/// the next start of the game goes on from the recorded step.
	/// </summary>
	public class TutorialTests : EngineTest
	{
		public override void Dispose()
		{
			BattleStage.End();
			LobbyParts.Cleanup();
			base.Dispose();
		}

		static Dictionary<string, string> TutorialLogin()
		{
			return new Dictionary<string, string> {
				{ "Login", GameServer.Ok("[{\"gameuser_id\":\"" + GameFlow.UserId + "\",\"session_id\":\"" + GameFlow.Session + "\",\"tutorial\":true}]") },
				{ "EndTutorial", GameServer.Ok("[]") },
				{ "ChangeNickName", GameServer.Ok("[{\"nickname\":\"Tester\"}]") },
			};
		}

		static Dictionary<string, string> Form(GameServer server, string api)
		{
			return server.Requests.Last(r => r.Api == api).Form;
		}

		/// <summary>
		/// From the title of a new device to the start prompt: the terms, the account made, the
		/// name screen, where the name typed is sent and, once accepted, closes the screen; then
		/// the prompt.
		/// </summary>
		static void NewAccountToPrompt(GameServer server)
		{
			GameFlow.NewDevice();
			Assert.True(GameFlow.BootToTitle(server, TutorialLogin()));
			System.IO.Directory.CreateDirectory(System.IO.Path.Combine(Application.streamingAssetsPath, "Message"));
			System.IO.File.WriteAllText(System.IO.Path.Combine(Application.streamingAssetsPath, "Message", "Message_TutorialTests.xml"),
				"<root><text index='APEvent_NameModify.DispResult'>Name,Done,OK,Long,Empty,e121005,e121002,e121003,Error</text></root>");
			Messages.setTable("NameModify", new Message_ja("TutorialTests"));
			GameFlow.TapTitle();
			Assert.True(EngineLoop.RunUntil(() => GameFlow.AgreementShown, 20f, true));
			BackGroundFramePrefab.Agree();
			Assert.True(EngineLoop.RunUntil(() => GameFlow.DialogShown, 20f, true));
			DialogController.ActionOfYes();

			Assert.True(EngineLoop.RunUntil(() => GameFlow.Frame.getAdditionStateInstance<LLState_NameModify>() != null, 20f, true));
			Assert.True(Account.IsTutorial && Account.IsNameModify);
			EngineLoop.Run(1f, true);
			var screen = LocationEntityBase<NameModify>.getInstance().gameObject;
			var field = LobbyParts.Parts(screen, "field_name:UIInput,APEvent_NameModify").GetComponent<UIInput>();
			var decide = LobbyParts.Parts(screen, "btn_decide:APEvent_NameModify");
			EngineLoop.Step();
			field.value = " Tester ";
			decide.SendMessage("Event_Name_Decide");
			Assert.True(EngineLoop.RunUntil(() => GameFlow.DialogShown, 20f, true));
			Assert.Equal("Done", DialogController.instance.label.text);
			Assert.Equal("Tester", Form(server, "ChangeNickName")["nickname"]);
			DialogController.ActionOfSubmit();
			Assert.True(EngineLoop.RunUntil(() => GameFlow.DialogShown && DialogController.instance.head_label.text == "確認", 20f, true));
		}

		/// <summary>
		/// The prompt answered: yes records the answer and the prologue and sets up battle 1 (quest
		/// 99); no reports the skipped end (init_game 1, skip_flag 1), finishes the tutorial (kept in
		/// the account's save) and goes on into the lobby.
		/// </summary>
		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void ANewAccountGetsTheNameScreenThenThePromptThatStartsOrSkipsTheTutorial(bool start)
		{
			using (var server = new GameServer())
			{
				NewAccountToPrompt(server);
				if (start)
				{
					DialogController.ActionOfYes();
					Assert.True(RunUntil(() => BattleSystemManager.Instance != null && BattleSystemManager.Instance.TutorialQuestID == 99, 20f));
					Assert.True(BattleSystemManager.Instance.IsTutorialBattle && !BattleSystemManager.Instance.IsOnlineBattle);
					Assert.True(Account.IsTutorial && !Account.IsTutorialSkip && Account.IsEndBattleTutorial_1);
					Assert.DoesNotContain(server.Requests, r => r.Api == "EndTutorial");
				}
				else
				{
					DialogController.ActionOfNo();
					Assert.True(RunUntil(() => GameFlow.InLobby, 30f));
					Assert.Equal("1", Form(server, "EndTutorial")["init_game"]);
					Assert.Equal("1", Form(server, "EndTutorial")["skip_flag"]);
					GameFlow.NewProcess();
					Assert.True(GameFlow.BootToTitle(server));
					Assert.True(Account.isAccount && !Account.IsTutorial);
				}
			}
		}

		const string HomeSteps = "EndBattleTutorial_1,BattleContainerOpen,BattleContainerUnLock,LabTelmerioLevelup,LabTelmerioPartsSet";

		/// <summary>
		/// The next start of a device whose account is in the tutorial goes on from the recorded
		/// step: battle 1 (quest 99) until it is over, then the home steps in the lobby (no battle),
		/// then battle 2 (quest 100).
		/// </summary>
		[Theory]
		[InlineData("", 99)]
		[InlineData("EndBattleTutorial_1,BattleContainerOpen", 0)]
		[InlineData(HomeSteps, 100)]
		public void TheNextStartGoesOnFromTheRecordedStep(string steps, int quest)
		{
			using (var server = new GameServer())
			{
				GameFlow.NewDevice();
				Assert.True(GameFlow.BootToTitle(server, TutorialLogin()));
				Account.Activate(new LoginCheckparams { gameuser_id = GameFlow.UserId, password = GameFlow.Password, tutorial = true });
				Account.AddTutorialStep(Account.TutorialStep.TutorialSkip);
				Account.AddTutorialStep(Account.TutorialStep.PlayProlog);
				foreach (var step in steps.Split(new[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries)) Account.AddTutorialStep(step);
				if (quest == 0)
				{
					GameFlow.TapTitle();
					Assert.True(RunUntil(() => GameFlow.InLobby, 30f));
					Assert.Null(BattleSystemManager.Instance);
					Assert.True(APEvent_PlayerGuide.IsHomeTutorial());
					return;
				}
				GameFlow.TapTitle();
				Assert.True(RunUntil(() => BattleSystemManager.Instance != null && BattleSystemManager.Instance.TutorialQuestID == quest, 20f));
				Assert.True(BattleSystemManager.Instance.IsTutorialBattle);
				Assert.Equal(GameFlow.UserId, Form(server, "Login")["gameuser_id"]);
				Assert.Null(GameFlow.Frame.getAdditionStateInstance<LLState_NameModify>());
			}
		}

		/// <summary>
		/// The tutorial battle's end row (CALLAPI_END_TUTORIAL): battle 1 reports its end without
		/// the reset (init_game 0) and the home steps follow (the container first); battle 2
		/// reports the end of the tutorial (init_game 1), which is then over, and the next login
		/// downloads the packages first (GetTutorialClear).
		/// </summary>
		[Theory]
		[InlineData(99, "0")]
		[InlineData(100, "1")]
		public void TheEndOfATutorialBattleIsReportedAndRecordedAndTheNextStepFollows(int quest, string initGame)
		{
			using (var server = new GameServer())
			{
				GameFlow.NewDevice();
				var replies = TutorialLogin();
				replies["EndTraining"] = GameServer.Ok("[]");
				// The quest's master row, read with the masters at login.
				LobbyParts.File("Json/LoadJsons_TutorialQuestSetting.txt", "[{\"index\":\"" + quest + "\",\"usezoidsIDs\":\"101\",\"useweaponsetIDs\":\"1\",\"skip_mapview\":\"true\"}]");
				Assert.True(GameFlow.BootToTitle(server, replies));
				Account.Activate(new LoginCheckparams { gameuser_id = GameFlow.UserId, password = GameFlow.Password, tutorial = true });
				Account.AddTutorialStep(Account.TutorialStep.TutorialSkip);
				Account.AddTutorialStep(Account.TutorialStep.PlayProlog);
				if (quest == 100) foreach (var step in HomeSteps.Split(',')) Account.AddTutorialStep(step);
				// The title's tap goes on from the recorded step into the tutorial battle.
				GameFlow.TapTitle();
				Assert.True(RunUntil(() => GameFlow.Frame.state is LLState_Quest, 20f));
				Assert.Equal(quest, BattleSystemManager.Instance.TutorialQuestID);
				EngineLoop.Run(1f, true);
				BattleStage.Field();
				ObjectPlayer.Instance.Initialize(2);
				BattleStage.Player(0, ChrDefine.UnitTeam.Republic, "A", true);
				BattleStage.Player(1, ChrDefine.UnitTeam.Empire, "B", false);
				BattleStage.Table(new TutorialSetting { index = quest + "_1", order = "CALLAPI_END_TUTORIAL" });

				BattleStage.Begin();

				Assert.True(RunUntil(() => server.Requests.Any(r => r.Api == "EndTraining")));
				Assert.Equal(initGame, Form(server, "EndTutorial")["init_game"]);
				Assert.Equal("0", Form(server, "EndTutorial")["skip_flag"]);
				Assert.Equal(quest == 99, APEvent_PlayerGuide.IsHomeTutorial() && Account.IsBattleContainer && !Account.IsEndBattleTutorial_2);
				Assert.Equal(quest == 100, !Account.IsTutorial && Account.GetTutorialClear);
			}
		}

		/// <summary>
		/// From the title of a new device into the lobby (lobbyState opened) as an account in the
		/// tutorial whose home steps are recorded up to the lab's level up, so the parts set is next;
		/// the profile's guides seen, and the lobby's parts built.
		/// </summary>
		internal static void PartsStepLobby(GameServer server, Dictionary<string, string> replies, System.Type lobbyState = null)
		{
			foreach (var reply in TutorialLogin()) replies[reply.Key] = reply.Value;
			replies["GetUserData"] = LobbyParts.Profile();
			GameFlow.NewDevice();
			Assert.True(GameFlow.BootToTitle(server, replies));
			Account.Activate(new LoginCheckparams { gameuser_id = GameFlow.UserId, password = GameFlow.Password, tutorial = true });
			Account.AddTutorialStep(Account.TutorialStep.TutorialSkip);
			Account.AddTutorialStep(Account.TutorialStep.PlayProlog);
			foreach (var step in HomeSteps.Split(',').Take(4)) Account.AddTutorialStep(step);
			Assert.True(GameFlow.TitleToLobby(lobbyState));
			LobbyParts.Build();
		}

		/// <summary>
		/// Battle 2 started from the lobby: once the parts set is recorded in the home steps, the
		/// co-op setting's start button starts the tutorial battle of quest 100, whose row is read.
		/// </summary>
		[Fact]
		public void TheCoopSettingsStartAfterThePartsSetStartsBattle2()
		{
			using (var server = new GameServer())
			{
				LobbyParts.File("Json/LoadJsons_TutorialQuestSetting.txt", "[{\"index\":\"100\",\"usezoidsIDs\":\"101\",\"useweaponsetIDs\":\"1\",\"skip_mapview\":\"true\"}]");
				PartsStepLobby(server, new Dictionary<string, string>());
				Account.AddTutorialStep(Account.TutorialStep.LabTelmerioPartsSet);
				Assert.True(GameFlow.OpenLobbyScreen(typeof(LLState_Lobby_CoopBattleSetting)));

				LobbyParts.Send("APEvent_Lobby_CoopBattleSetting", "Event_Select_BattleStart");

				Assert.True(RunUntil(() => GameFlow.Frame.state is LLState_Quest, 20f));
				Assert.Equal(100, BattleSystemManager.Instance.TutorialQuestID);
				Assert.Equal(new[] { 101 }, TutorialSystemManager.Instance.TutorialTrnMonsterIDs);
			}
		}

		/// <summary>
		/// The tutorial's name screen (in the lobby): a name of 1 to 9 letters (spaces trimmed) is
		/// sent (ChangeNickName); a longer or empty one gets its notice and nothing is sent.
		/// </summary>
		[Theory]
		[InlineData(" Tester ", true)]
		[InlineData("ABCDEFGHIJ", false)]
		[InlineData("   ", false)]
		public void TheNameScreenSendsAValidNameAndRefusesATooLongOrEmptyOne(string name, bool sent)
		{
			using (var server = new GameServer())
			{
				Assert.True(GameFlow.LoginToLobby(server, null, new Dictionary<string, string> {
					{ "ChangeNickName", GameServer.Ok("[{\"nickname\":\"Tester\"}]") } }));
				var screen = LocationEntityBase<Lobby_TutorialName>.LoadLocation(null);
				var handler = new GameObject("name");
				handler.transform.parent = screen.transform;
				var field = new GameObject("name_field");
				field.transform.parent = handler.transform;
				var input = field.AddComponent<UIInput>();
				handler.AddComponent(typeof(OnBoot).Assembly.GetType("APEvent_Lobby_TutorialName"))
					.SendMessage("SetTarget_Tutorial", new VALVORIASendMessageTelegram { gameObject = field, Parameter = "name_field,true" });
				EngineLoop.Run(0.5f, true);

				input.value = name;
				handler.SendMessage("Event_TutorialName");
				Assert.True(RunUntil(() => sent ? server.Requests.Any(r => r.Api == "ChangeNickName") : GameFlow.DialogShown));
				Assert.Equal(sent, server.Requests.Any(r => r.Api == "ChangeNickName"));
				Assert.Equal(name.Trim(), input.value);
				if (sent) Assert.Equal("Tester", Form(server, "ChangeNickName")["nickname"]);
			}
		}

		const string Guide = ".PGuide_Test";

		static string GuideFile()
		{
			return System.IO.Path.Combine(Application.streamingAssetsPath, "UriOfPrefab", "UriOfPrefab_PlayerGuide.xml");
		}

		/// <summary>
		/// The guide screen's configure: its guide root (ToXml_SetCamera) and for each guide code
		/// a guide of a window (a part, loaded from the file) and one page whose text label
		/// registers it (ToXml_Find).
		/// </summary>
		internal static string GuideConfigure(params string[] codes)
		{
			return "<configure>" +
				"<content index=\"PlayerGuide\"><elements><item name=\"guide\" APEvent=\"APEvent_PlayerGuide\" SendMessage=\"ToXml_SetCamera\"/></elements></content>" +
				string.Concat(codes.Select(code =>
				"<content index=\"" + code + "\"><elements><item name=\"window\" include=\"UriOfPrefab_PlayerGuide@window\"/><item name=\"page\"><content><elements><item name=\"frame\"><content><elements>" +
				"<item name=\"Label_explanation\" UILabel=\"\" APEvent=\"APEvent_PlayerGuide\" SendMessage=\"ToXml_Find\" SendMessage_Parameter=\"Hello\"/>" +
				"</elements></content></item></elements></content></item></elements></content>")) +
				"<content index=\"window\"><elements/></content>" +
				"</configure>";
		}

		static void WriteGuide()
		{
			System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(GuideFile()));
			System.IO.File.WriteAllText(GuideFile(), GuideConfigure(Guide));
		}

		/// <summary>
		/// A guide shown from the guide screen's configure: the touch on its last page ends it, the
		/// end is sent (SetUserAcieveState) and saved, and the guide is not shown again.
		/// </summary>
		[Fact]
		public void AGuideEndsOnTheTouchOfItsLastPageIsSentAndRecordedAndNotShownAgain()
		{
			WriteGuide();
			try
			{
				using (var server = new GameServer())
				{
					Assert.True(GameFlow.LoginToLobby(server, null, new Dictionary<string, string> { { "SetUserAcieveState", GameServer.Ok("[]") } }));
					bool ended = false;
					Assert.True(APEvent_PlayerGuide.OnPlayerGuide(Guide, true, () => ended = true));
					Assert.True(RunUntil(() => APEvent_PlayerGuide.mCurrentObj != null && APEvent_PlayerGuide.mCurrentObj.IsViewOfLabel));
					Assert.Equal("Hello", APEvent_PlayerGuide.mCurrentObj.Label.text);
					Assert.False(ended);

					LocationEntityBase<PlayerGuide>.getInstance().Call_NGUI_Touch();
					Assert.True(RunUntil(() => server.Requests.Any(r => r.Api == "SetUserAcieveState")));
					Assert.Equal(Guide, Form(server, "SetUserAcieveState")["achieve_state"]);
					Assert.True(ended && APEvent_PlayerGuide.isClear(Guide));
					Assert.False(APEvent_PlayerGuide.OnPlayerGuide(Guide));
				}
			}
			finally
			{
				System.IO.File.Delete(GuideFile());
			}
		}
	}
}
