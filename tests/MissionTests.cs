using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The mission list (LLState_Lobby_MissionList, MissionList, MissionListItem): the list read
	/// with LoadJsons_GetMissionList, a reward received with LoadJsons_ReceiptMissionReward and the
	/// clear states. The screen's prefab parts and the mission master file are the test's own.
	/// </summary>
	public class MissionTests : EngineTest
	{
		public override void Dispose()
		{
			LobbyParts.Cleanup();
			base.Dispose();
		}

		static string Mission(int id, int status)
		{
			return "{\"index\":\"" + id + "\",\"name\":\"m" + id + "\",\"status\":" + status + ",\"clearCount\":" + (status == 0 ? 1 : 3)
				+ ",\"needClearCount\":3,\"present\":\"null\"}";
		}

		/// <summary>
		/// Into the lobby and the mission list, whose screen is built and started; the owner's
		/// missions are 1 (not cleared), 2 (cleared) and 3 (received), all normal ones of day 1, and 4
		/// (not cleared), a limited one.
		/// </summary>
		static MissionList Open(GameServer server, Dictionary<string, string> replies)
		{
			LobbyParts.File("Json/LoadJsons_MissionDetail.txt", "[" + string.Join(",", new[] { 1, 2, 3, 4 }.Select(id =>
				"{\"index\":\"" + id + "\",\"content\":\"Mission " + id + "\",\"reward\":\"Reward " + id + "\",\"mission_type\":" + (id / 4) + ",\"day\":1}")) + "]");
			replies["GetMissionDetailInfo"] = GameServer.Ok("[" + Mission(1, 0) + "," + Mission(2, 1) + "," + Mission(3, 2) + "," + Mission(4, 0) + "]");
			Parts.Lobby(server, typeof(LLState_Lobby_MissionList), replies);
			var location = LocationEntityBase<Lobby_MissionList>.getInstance().gameObject;
			// The mission master, which the list reads.
			location.AddComponent<LoadJsons_MissionDetail>();

			var root = LobbyParts.Parts(location, "MissionList");
			LobbyParts.Parts(root, "scroll_view:UIPanel,UIScrollView", "scroll_view/grid:UIGrid");
			foreach (var template in new[] { "btn_01", "btn_02", "btn_03" })
				LobbyParts.Parts(root, template + ":UIButton", template + "/new:UISprite", template + "/btn_release:UIButton", template + "/btn_detail:UIButton",
					template + "/mission_name:UILabel", template + "/remuneration:UILabel", template + "/situation:UILabel", template + "/limit:UISprite", template + "/limit/Label:UILabel");
			var list = root.AddComponent<MissionList>();
			list.listGrid = root.GetComponentInChildren<UIGrid>();
			list.listPanel = root.GetComponentInChildren<UIPanel>();
			typeof(MissionList).GetField("scrollview", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
				.SetValue(list, root.GetComponentInChildren<UIScrollView>());
			// The received mission (3) has no row shown.
			Assert.True(RunUntil(() => list.missionListStep == MissionList.MissionListStep.ListView && Rows(list).Length == 2));
			// The cleared mission is announced once; the notice's button keeps it from the next one.
			Assert.True(RunUntil(() => GameFlow.DialogShown));
			DialogController.ActionOfSubmit();
			Assert.True(RunUntil(() => !DialogController.instance.gameObject.activeSelf));
			return list;
		}

		static MissionListItem[] Rows(MissionList list)
		{
			return list.GetComponentsInChildren<MissionListItem>();
		}

		static MissionListItem Row(MissionList list, string name)
		{
			return Rows(list).Single(r => r.Label_mission_name.text == name);
		}

		static string[] Calls(GameServer server, string after)
		{
			return server.Requests.Select(r => r.Api).SkipWhile(a => a != after).ToArray();
		}

		[Fact]
		public void TheListShowsTheMissionsClearedFirstAndOffersTheRewardOfTheClearedOneOnly()
		{
			using (var server = new GameServer())
			{
				var list = Open(server, new Dictionary<string, string>());
				Assert.Equal("1", server.Requests.Single(r => r.Api == "GetMissionDetailInfo").Form["mission_info_id"]);
				Assert.Equal(new[] { "Mission 2", "Mission 1" }, Rows(list).Take(2).Select(r => r.Label_mission_name.text));
				Assert.DoesNotContain("Mission 3", Rows(list).Select(r => r.Label_mission_name.text));
				Assert.Equal("1/3", Row(list, "Mission 1").Label_situation.text);
				Assert.Equal(new[] { true, false }, Rows(list).Take(2).Select(r => r.btn_release.activeSelf));
				Assert.Equal(new[] { false, true }, Rows(list).Take(2).Select(r => r.btn_detail.activeSelf));
			}
		}

		[Fact]
		public void ReceivingARewardSendsTheMissionAndReadsTheProfileAndTheListAgain()
		{
			using (var server = new GameServer())
			{
				var list = Open(server, new Dictionary<string, string> { { "GetMissionPrize", GameServer.Ok("[]") } });
				UICamera.Notify(Row(list, "Mission 2").btn_release, "OnClick", null);
				Assert.True(RunUntil(() => server.Requests.Any(r => r.Api == "GetMissionPrize") && GameFlow.DialogShown));
				Assert.Equal("2", server.Requests.Single(r => r.Api == "GetMissionPrize").Form["mission_detail_id"]);
				Assert.True(RunUntil(() => Calls(server, "GetMissionPrize").Contains("GetUserData")));
				server.Reply("GetMissionDetailInfo", GameServer.Ok("[" + Mission(1, 0) + "," + Mission(2, 2) + "," + Mission(3, 2) + "]"));
				DialogController.ActionOfSubmit();
				Assert.True(RunUntil(() => Calls(server, "GetMissionPrize").Contains("GetMissionDetailInfo")));
				// The received one leaves the list; no row keeps an earlier mission.
				Assert.True(RunUntil(() => list.missionListStep == MissionList.MissionListStep.ListView));
				Assert.Equal(new[] { "Mission 1" }, Rows(list).Select(r => r.Label_mission_name.text));
			}
		}

		/// <summary>
		/// A reward already received or not there: a dialog says so, and the list is shown again as
		/// it was, without reading it again.
		/// </summary>
		[Theory]
		[InlineData(280003)]
		[InlineData(280004)]
		public void ARefusedRewardLeavesTheListAsItWas(int status)
		{
			using (var server = new GameServer())
			{
				var list = Open(server, new Dictionary<string, string> { { "GetMissionPrize", GameServer.Ok("[]", status) } });
				UICamera.Notify(Row(list, "Mission 2").btn_release, "OnClick", null);
				Assert.True(RunUntil(() => server.Requests.Any(r => r.Api == "GetMissionPrize") && GameFlow.DialogShown));
				DialogController.ActionOfSubmit();
				Assert.True(RunUntil(() => list.missionListStep == MissionList.MissionListStep.ListView));
				EngineLoop.Run(1f, true);
				Assert.DoesNotContain("GetMissionDetailInfo", Calls(server, "GetMissionPrize"));
			}
		}

		/// <summary>
		/// A tab of the mission list, opened by its button, its list part (rows with the label
		/// given) handed on by the loader once it has rows.
		/// </summary>
		static GameObject Tab<T>(string tab, string label = "Label_mission_name") where T : class
		{
			LobbyParts.Send("APEvent_Lobby_MissionList", "MissionList_Select_" + tab);
			Component page = null;
			Assert.True(RunUntil(() => (page = LocationEntityBase<T>.getInstance() as Component) != null));
			var part = LobbyParts.Parts(page.gameObject, "list", "list/grid:UIGrid", "list/grid/row/" + label + ":UILabel", "list/grid/row/btn_release:UIButton");
			page.SendMessage("Attach", new VALVORIASendMessageTelegram { gameObject = part });
			Assert.True(RunUntil(() => part.GetComponentsInChildren<ScrollViewItemBase>().Length > 0));
			return part;
		}

		static string[] TabRows(GameObject part)
		{
			return part.GetComponentsInChildren<MissionScrollItem>().OrderBy(r => r.name).Select(r => r.Item.detail.content).ToArray();
		}

		/// <summary>
		/// The normal and limited tabs list their own missions when opened; the buttons of the tab
		/// shown act on its list.
		/// </summary>
		[Fact]
		public void TheTabsListTheirMissionsAndTheirButtonsActOnTheList()
		{
			using (var server = new GameServer())
			{
				Open(server, new Dictionary<string, string>());
				Assert.Equal(new[] { "Mission 4" }, TabRows(Tab<Lobby_MissionListSpecial>("Special")));

				var part = Tab<Lobby_MissionListNormal>("Normal");
				Assert.Equal(new[] { "Mission 1", "Mission 2", "Mission 3" }, TabRows(part));
				LobbyParts.Send("APEvent_Lobby_MissionListNormal", "OnOrder");
				Assert.Equal(new[] { "Mission 3", "Mission 2", "Mission 1" }, TabRows(part));
			}
		}

		/// <summary>
		/// The story tab lists the cleared stories of the story list, each with its scenario's
		/// title.
		/// </summary>
		[Fact]
		public void TheStoryTabListsTheClearedStories()
		{
			LobbyParts.File("Json/LoadJsons_StoryViewerList.txt", "[{\"index\":\"3\",\"cleared\":1},{\"index\":\"4\",\"cleared\":0},{\"index\":\"5\",\"cleared\":1}]");
			LobbyParts.File("Json/LoadJsons_Scenario.txt", "[{\"index\":\"3\",\"title\":\"Story 3\"},{\"index\":\"5\",\"title\":\"Story 5\"}]");
			using (var server = new GameServer())
			{
				Open(server, new Dictionary<string, string>());
				var part = Tab<Lobby_MissionListStory>("Story", "Label_explanatory");
				Assert.True(RunUntil(() => part.GetComponentsInChildren<UILabel>().Select(l => l.text).SequenceEqual(new[] { "Story 3", "Story 5" })));
			}
		}

		/// <summary>
		/// Every cleared reward of a tab received: the profile is read again and the mission list's
		/// message names the rewards, and the list is read again after its button; a refused one
		/// gets the mission list's failure message, and the list is not read again.
		/// </summary>
		[Theory]
		[InlineData(0, "Reward 2")]
		[InlineData(280003, "Refused")]
		public void ARewardReceivedFromATabIsShownOrItsRefusal(int status, string said)
		{
			using (var server = new GameServer())
			{
				LobbyParts.Messages("Lobby_MissionList", "MissionList.Release", "Mission,{0},OK", "MissionList.bReceivesFailure", "Mission,Refused,OK");
				Open(server, new Dictionary<string, string> { { "GetMissionPrize", GameServer.Ok("[]", status) } });
				Tab<Lobby_MissionListNormal>("Normal");
				LobbyParts.Send("APEvent_Lobby_MissionListNormal", "OnGetAllItem");
				Assert.True(RunUntil(() => GameFlow.DialogShown && DialogController.instance.label.text == said));
				Assert.Equal("2", server.Requests.Single(r => r.Api == "GetMissionPrize").Form["mission_detail_id"]);
				Assert.True(RunUntil(() => Calls(server, "GetMissionPrize").Contains("GetUserData")));
				DialogController.ActionOfSubmit();
				EngineLoop.Run(1f, true);
				Assert.Equal(status == 0, Calls(server, "GetMissionPrize").Contains("GetMissionDetailInfo"));
			}
		}
	}
}
