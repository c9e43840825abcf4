using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The story viewer: a story row of the mission list asks the server to play its scenario
	/// (PlayScenario), and the sequence file the reply names is loaded into VSequence and played by
	/// its steps (the sequence UI built, a text shown, a wait, the close), its lines kept in the log,
	/// its end reported to the row and recorded as viewed.
	/// </summary>
	public class StoryTests : EngineTest
	{
		const string Sequence = "10203";

		/// <summary>
		/// The test's sequence: the UI the text step writes to (name, message, next icon, log window,
		/// the screen to touch), a text, a wait and the close.
		/// </summary>
		static void WriteSequence(string id, string line)
		{
			File(Path.Combine("AdvSequence", "Adv_VSequence_" + id + ".xml"),
				"<configure>" +
				"<content index=\"VSequence\"><elements>" +
				"<item seq=\"initial\" seq_time=\"0.5\"/><item seq=\"text\" name=\"line1\"/><item seq=\"wait\" seq_time=\"0.5\"/><item seq=\"close\"/>" +
				"</elements></content>" +
				"<content index=\"initial\"><elements>" +
				"<item name=\"touch\" APEvent=\"APEvent_VSequence_UI\" UIButtonMessage=\"Event_The_Touch_Screen\"/>" +
				"<item name=\"user\" UILabel=\"\" APEvent=\"APEvent_VSequence_UI\" SendMessage=\"Attach_PlayerNameArea\"/>" +
				"<item name=\"message\" UILabel=\"\" APEvent=\"APEvent_VSequence_UI\" SendMessage=\"Attach_MessageWindow\"/>" +
				"<item name=\"next\" UILabel=\"\" APEvent=\"APEvent_VSequence_UI\" SendMessage=\"Attach_NextIcon\"/>" +
				"<item name=\"log\" UILabel=\"\" APEvent=\"APEvent_VSequence_UI\" SendMessage=\"Attach_LogWindow\"/>" +
				"</elements></content>" +
				"<content index=\"close\"><elements/></content>" +
				"</configure>");
			File(Path.Combine("AdvText", "Txt_VSequence_" + id + ".xml"),
				"<messages><message index=\"line1\">" + line + "</message></messages>");
		}

		static void File(string path, string text)
		{
			path = Path.Combine(Application.streamingAssetsPath, path);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			System.IO.File.WriteAllText(path, text);
		}

		static GameObject Find(string name)
		{
			var vs = LocationEntityBase<VSequence>.getInstance();
			return vs == null ? null : vs.GetComponentsInChildren<Transform>(true).Where(t => t.name == name).Select(t => t.gameObject).FirstOrDefault();
		}

		/// <summary>
		/// A story row of the mission list (scenario 3) in the lobby, clicked.
		/// </summary>
		static MissionItemStory ClickStory(GameServer server, string reply)
		{
			File(Path.Combine("Json", "LoadJsons_Scenario.txt"), "[{\"index\":\"3\",\"title\":\"Story 3\"}]");
			Assert.True(GameFlow.LoginToLobby(server, null, new Dictionary<string, string> { { "PlayScenario", reply } }));
			var row = new GameObject("row");
			var item = row.AddComponent<MissionItemStory>();
			item.SetMissionItem(new MissionDataListStory { mstId = 3 });
			EngineLoop.Run(0.2f, true);
			UICamera.Notify(row, "OnClick", null);
			return item;
		}

		static int Plays(GameServer server)
		{
			return server.Requests.Count(r => r.Api == "PlayScenario");
		}

		/// <summary>
		/// The sequence has ended: its state and location are gone and the row's end action has
		/// run, so the row plays again on the next click.
		/// </summary>
		static void AssertEnded(GameServer server, GameObject row)
		{
			Assert.True(RunUntil(() => GameFlow.Frame.getAdditionStateInstance<LLState_VSequence>() == null && LocationEntityBase<VSequence>.getInstance() == null));
			int plays = Plays(server);
			UICamera.Notify(row, "OnClick", null);
			Assert.True(RunUntil(() => Plays(server) == plays + 1));
		}

		[Fact]
		public void AStoryRowPlaysItsSequenceShowsTheTextKeepsTheLogAndReportsTheEnd()
		{
			WriteSequence(Sequence, "Guide,Hello {0}");
			using (var server = new GameServer())
			{
				var row = ClickStory(server, GameServer.Ok("[{\"fileName\":\"" + Sequence + "\"}]"));
				Assert.True(RunUntil(() => Plays(server) == 1));
				Assert.Equal("3", server.Requests.Last(r => r.Api == "PlayScenario").Form["scenario_id"]);

				// The text step writes the speaker and the line (the player's name in it).
				Assert.True(RunUntil(() => Find("message") != null && Find("message").GetComponent<UILabel>().text == "Hello Pilot"));
				Assert.Equal("Guide", Find("user").GetComponent<UILabel>().text);

				// The log holds the line; a touch while it is open only closes it. The window starts
				// hidden, as the sequence prefab holds it.
				Find("log").SetActive(false);
				Find("touch").SendMessage("Event_The_Touch_LogView");
				var log = SequenceLogPanelController.getInstance();
				Assert.True(log.gameObject.activeSelf);
				Assert.Equal("Guide/Hello Pilot", string.Join(";", log.messagecollection.Select(m => m.user + "/" + m.message)));
				UICamera.Notify(Find("touch"), "OnClick", null);
				EngineLoop.Run(1f, true);
				Assert.False(log.gameObject.activeSelf);
				Assert.NotNull(LocationEntityBase<VSequence>.getInstance());

				// The next touch ends the text; the wait and the close follow, and the sequence
				// is recorded as viewed.
				UICamera.Notify(Find("touch"), "OnClick", null);
				AssertEnded(server, row.gameObject);
				Assert.False(LLState_VSequence.isFirsttimeSequence(long.Parse(Sequence)));
			}
		}

		/// <summary>
		/// The first login plays the tutorial's first story (the tutorial master) before the lobby.
		/// </summary>
		[Fact]
		public void TheFirstLoginPlaysTheTutorialsFirstStoryBeforeTheLobby()
		{
			WriteSequence("10300", "Guide,Welcome");
			File(Path.Combine("Json", "LoadJsons_MstTutorial.txt"), "[{\"index\":\"10300\"}]");
			try
			{
				using (var server = new GameServer())
				{
					GameFlow.NewDevice();
					Assert.True(GameFlow.BootToTitle(server));
					GameFlow.TapTitle();
					Assert.True(RunUntil(() => GameFlow.AgreementShown));
					BackGroundFramePrefab.Agree();
					Assert.True(RunUntil(() => GameFlow.DialogShown));
					DialogController.ActionOfYes();
					Assert.True(RunUntil(() => Find("message") != null && Find("message").GetComponent<UILabel>().text == "Welcome", 20f));
					Find("log").SetActive(false);
					UICamera.Notify(Find("touch"), "OnClick", null);
					Assert.True(RunUntil(() => GameFlow.InLobby, 20f));
				}
			}
			finally
			{
				System.IO.File.Delete(Path.Combine(Application.streamingAssetsPath, "Json", "LoadJsons_MstTutorial.txt"));
			}
		}

		/// <summary>
		/// The skip button during the text, or a sequence whose file is missing
		/// (VSequence.OnMissingConfig): the sequence ends there and the row gets its end.
		/// </summary>
		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void ASkippedOrMissingSequenceEndsAndReportsTheEnd(bool skip)
		{
			if (skip) WriteSequence(Sequence, "Guide,Hello");
			using (var server = new GameServer())
			{
				var row = ClickStory(server, GameServer.Ok("[{\"fileName\":\"" + (skip ? Sequence : "10299") + "\"}]"));
				if (skip)
				{
					Assert.True(RunUntil(() => Find("message") != null && Find("message").GetComponent<UILabel>().text == "Hello"));
					Find("touch").SendMessage("Event_Select_Skip");
				}
				AssertEnded(server, row.gameObject);
			}
		}

		/// <summary>
		/// A scenario the server refuses (a data status): its warning, and no sequence.
		/// </summary>
		[Fact]
		public void ALockedScenarioShowsTheWarningAndPlaysNothing()
		{
			using (var server = new GameServer())
			{
				ClickStory(server, GameServer.Ok("[]", 1));
				Assert.True(RunUntil(() => GameFlow.DialogShown));
				Assert.Null(GameFlow.Frame.getAdditionStateInstance<LLState_VSequence>());
				Assert.Null(LocationEntityBase<VSequence>.getInstance());
			}
		}

		/// <summary>
		/// After the warning of a refused scenario the row asks the server again on the next click.
		/// </summary>
		[Fact]
		public void ARowWhoseScenarioWasRefusedAsksAgainOnTheNextClick()
		{
			using (var server = new GameServer())
			{
				var row = ClickStory(server, GameServer.Ok("[]", 1));
				Assert.True(RunUntil(() => GameFlow.DialogShown));
				DialogController.ActionOfYes();
				Assert.True(RunUntil(() => !GameFlow.DialogShown));
				UICamera.Notify(row.gameObject, "OnClick", null);
				Assert.True(RunUntil(() => Plays(server) == 2));
			}
		}
	}
}
