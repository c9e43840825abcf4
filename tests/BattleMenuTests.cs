using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The battle tab of the lobby and its screens: battle setting, pilot, stage select, matching
	/// select, event info, ranking and ranking reward, as the screens' handlers move between them.
	/// </summary>
	public class BattleMenuTests : EngineTest
	{
		readonly GameServer server = new GameServer();

		public override void Dispose()
		{
			server.Dispose();
			LobbyParts.Cleanup();
			base.Dispose();
		}

		static bool Shown<T>() where T : ILocationLoaderOnState
		{
			var state = GameFlow.Frame.getAdditionStateInstance<T>();
			return state != null && state.isActive();
		}

		/// <summary>
		/// Runs until the screen is shown, the others faded out and the lobby settled, then one
		/// frame more (a state changes once a frame).
		/// </summary>
		internal static void Reach<T>() where T : ILocationLoaderOnState
		{
			Assert.True(RunUntil(() => Shown<T>() && GameFlow.InLobby && !ScreenMaskController.getInstance().gameObject.activeSelf), typeof(T).Name);
			EngineLoop.Step();
		}

		static GameObject Screen<T>(params string[] parts) where T : LocationEntityBase<T>
		{
			return LobbyParts.Parts(LocationEntityBase<T>.getInstance().gameObject, parts);
		}

		/// <summary>
		/// Into the lobby with the owner's units (LobbyParts.Units) and its character, the battle
		/// tab by the footer's button, then the setting screen of a random battle with its
		/// prefab's part.
		/// </summary>
		BattleSetting Setting(IDictionary<string, string> replies = null, params string[] parts)
		{
			var all = new Dictionary<string, string> { { "GetAllUserDataList", LobbyParts.Units } };
			if (replies != null) foreach (var r in replies) all[r.Key] = r.Value;
			LobbyParts.Lobby(server, all);
			LobbyParts.Character();
			LobbyParts.Send("APEvent_Lobby", "OnSelect_Battle");
			Reach<LLState_Lobby_Battle>();
			LobbyParts.Send("APEvent_Lobby_Battle", "Event_Select_Random");
			Reach<LLState_Lobby_BattleSetting>();
			return Screen<Lobby_BattleSetting>(new[] { "BattleSetting", "BattleSetting/arrow" }.Concat(parts).ToArray()).AddComponent<BattleSetting>();
		}

		[Fact]
		public void TheBattleTabLeadsThroughTheSettingToTheMatchingSelectAndBackIsTheWayOut()
		{
			LLState_Lobby_BattleSetting.coopBattle = LLState_Lobby_BattleSetting.rankingBattle = true;
			Setting();
			Assert.False(LLState_Lobby_BattleSetting.coopBattle || LLState_Lobby_BattleSetting.rankingBattle);
			Assert.True(LobbyFooterController.IsFooterBackAndHomeOnly());

			LobbyParts.Send("APEvent_Lobby_BattleSetting", "Event_Select_BattleStart");
			Reach<LLState_Lobby_BattleMatchingSelect>();

			// Back from the matching select shows the setting again, and back from there leaves
			// for the battle tab with the footer back in.
			LobbyParts.Send("APEvent_Lobby_BattleSetting", "Event_Select_Back");
			Reach<LLState_Lobby_BattleSetting>();
			Assert.False(Shown<LLState_Lobby_BattleMatchingSelect>());
			LobbyParts.Send("APEvent_Lobby_BattleSetting", "Event_Select_Back");
			Assert.True(RunUntil(() => !Shown<LLState_Lobby_BattleSetting>() && LLState_Base<Lobby>.currentChildState == typeof(LLState_Lobby_Battle) && GameFlow.InLobby));
			Assert.False(LobbyFooterController.IsFooterBackAndHomeOnly());
		}

		/// <summary>
		/// A flick on the setting screen picks the next or the previous owned unit for the battle,
		/// round the ends of the list.
		/// </summary>
		[Fact]
		public void FlicksOnTheSettingPickTheNextOrPreviousOwnedUnitRoundTheEnds()
		{
			var setting = Setting();
			var picked = new List<int>();
			foreach (var left in new[] { true, true, false })
			{
				if (left) setting.OnFlickLeft(); else setting.OnFlickRight();
				picked.Add(LocationEntityBase<Lobby>.getInstance().SelectUseInventoryId);
			}
			Assert.Equal(new[] { 101, 100, 101 }, picked);
		}

		/// <summary>
		/// A pilot set for the battle with no pilots in the owner's data still leaves the units to
		/// flick through.
		/// </summary>
		[Fact]
		public void WithAPilotSetButNoPilotDataFlicksStillPickTheNextUnit()
		{
			var setting = Setting(new Dictionary<string, string> { { "GetUserData", LobbyParts.Profile(",\"useSubPilotId\":7") },
				{ "GetAllUserDataList", LobbyParts.Units.Replace("]}]", "],\"subPilot\":[]}]") } }, "BattleSetting/setting/skill/chara_base/chara");
			setting.OnFlickLeft();
			Assert.Equal(101, LocationEntityBase<Lobby>.getInstance().SelectUseInventoryId);
		}

		[Fact]
		public void ThePilotPickedOnThePilotScreenIsTheOneItsOkButtonSetsForTheBattle()
		{
			Setting(new Dictionary<string, string> { { "GetAllUserDataList", LobbyParts.Units.Replace("]}]", "],\"subPilot\":[{\"index\":\"1\",\"mstId\":7,\"status\":1}]}]") } });
			ILoadJsonUserDefault<MstSubPilot>.GetInstance().Add("7", new MstSubPilot { index = "7", name = "Irvine", name_eng = "IRVINE", img = "p7_01", active_skill_id = 3, passive_skill_id = 4 });
			ILoadJsonUserDefault<ActiveSkill>.GetInstance().Add("3_01", new ActiveSkill { index = "3_01", name = "Snipe" });
			ILoadJsonUserDefault<PassiveSkill>.GetInstance().Add("4_01", new PassiveSkill { index = "4_01", name = "Guard" });
			new GameObject("IconResManager").AddComponent<IconResManager>();
			LobbyParts.Send("APEvent_Lobby_BattleSetting", "Battle_Select_Pilot");
			Reach<LLState_Lobby_BattlePilot>();
			string icon = "chara_select/Grid/select_base_00/UI_parts_item_icon/UI_parts_item_icon", selected = "chara_select/Grid/select_base_00/UI_parts_item_icon_select/UI_parts_item_icon_select";
			var pilot = Screen<Lobby_BattlePilot>("Pilot", "Pilot/chara_base/arrow_up", "Pilot/chara_base/arrow_down", "Pilot/chara_select/Grid:UIGrid",
				"Pilot/" + icon + ":UIButton,BoxCollider", "Pilot/" + icon + "/icon:UISprite", "Pilot/" + selected + ":UIButton,UIButtonScale", "Pilot/" + selected + "/icon:UISprite",
				"Pilot/setting/skill/chara_name:UILabel", "Pilot/setting/skill/chara_name_english:UILabel", "Pilot/setting/skill/chara_base/chara:UISprite",
				"Pilot/setting/skill/active_skill/skill_icon:UISprite", "Pilot/setting/skill/active_skill/skill_name:UILabel", "Pilot/setting/skill/active_skill/description:UILabel",
				"Pilot/setting/skill/passive_skill/skill_icon:UISprite", "Pilot/setting/skill/passive_skill/skill_name:UILabel", "Pilot/setting/skill/passive_skill/description:UILabel");
			pilot.AddComponent<BattlePilot>();
			Assert.Equal("-----", pilot.transform.Find("setting/skill/chara_name").GetComponent<UILabel>().text);

			var entry = pilot.transform.Find("chara_select/Grid/select_zoid_00");
			UICamera.Notify(entry.Find("UI_parts_item_icon/UI_parts_item_icon").gameObject, "OnClick", null);
			Assert.Equal("Irvine", pilot.transform.Find("setting/skill/chara_name").GetComponent<UILabel>().text);
			Assert.Equal("Snipe", pilot.transform.Find("setting/skill/active_skill/skill_name").GetComponent<UILabel>().text);
			Assert.True(entry.Find("UI_parts_item_icon_select").gameObject.activeSelf);
			Assert.Equal(0, ParameterUserProfile.OwnerProfile.useSubPilotId);

			LobbyParts.Send("APEvent_Lobby_BattlePilot", "Event_Select_Ok");
			Reach<LLState_Lobby_BattleSetting>();
			Assert.Equal(7, ParameterUserProfile.OwnerProfile.useSubPilotId);
		}
			/// <summary>
		/// The co-op stages of the server: stage 0 a normal one, stage 1 the event 9.
		/// </summary>
		const string Stages = "[{\"stageName\":\"Desert\",\"ruleIdEasy\":11,\"ruleIdHard\":12,\"isEvent\":false},"
			+ "{\"stageName\":\"Festival\",\"ruleIdEasy\":21,\"ruleIdHard\":22,\"isEvent\":true,\"eventSubdueData\":{\"eventId\":9}}]";

		/// <summary>
		/// From the battle tab's co-op button to the stage select, whose prefab holds the stage
		/// list's loader (nothing in the program starts it when the screen opens), the lobby's
		/// co-op config and the button list (templates and grid); the stage buttons are built once
		/// the list has come. Returns the grid.
		/// </summary>
		internal static GameObject StageSelect(GameServer server, IDictionary<string, string> replies = null)
		{
			var all = new Dictionary<string, string> { { "GetCoopStageList", GameServer.Ok(Stages) } };
			if (replies != null) foreach (var r in replies) all[r.Key] = r.Value;
			LobbyParts.Lobby(server, all);
			// The battle tab opened as the lobby opens it (the footer's button would also ask for
			// the home music, whose asset is not here).
			Assert.True(GameFlow.OpenLobbyScreen(typeof(LLState_Lobby_Battle)));
			EngineLoop.Step();
			LobbyParts.Send("APEvent_Lobby_Battle", "Event_Select_Coop");
			Reach<LLState_Lobby_BattleStageSelect>();
			LobbyParts.Parts(LocationEntityBase<Lobby>.getInstance().gameObject, "CoopBattleConfig:Lobby_CoopBattleConfig");
			var list = Screen<Lobby_BattleStageSelect>("ButtonList:LoadJsons_GetCoopStageList", "ButtonList/button_01/Label:UILabel", "ButtonList/event_01/Label:UILabel", "ButtonList/grid:UIGrid");
			LobbyParts.Send("APEvent_Lobby_BattleStageSelect", "Attach_ButtonList", new VALVORIASendMessageTelegram { gameObject = list });
			Assert.True(RunUntil(() => list.transform.Find("grid").childCount == 2));
			return list.transform.Find("grid").gameObject;
		}

		/// <summary>
		/// The stage select's event stage button pressed: the event's info screen.
		/// </summary>
		void EventInfo(IDictionary<string, string> replies = null)
		{
			UICamera.Notify(StageSelect(server, replies).transform.Find("event_01").gameObject, "OnClick", null);
			Reach<LLState_Lobby_BattleEventInfo>();
		}

		/// <summary>
		/// The stage select lists the server's stages, an event stage on the event template; a
		/// stage's button leads to the event's info or the co-op info with that stage selected,
		/// and back returns to the stage select.
		/// </summary>
		[Fact]
		public void TheStageSelectListsTheStagesAndAStageLeadsToItsInfoAndBack()
		{
			var grid = StageSelect(server);
			Assert.Equal("Desert", grid.transform.Find("normal_00").GetComponentInChildren<UILabel>().text);
			Assert.Equal("Festival", grid.transform.Find("event_01").GetComponentInChildren<UILabel>().text);

			UICamera.Notify(grid.transform.Find("event_01").gameObject, "OnClick", null);
			Reach<LLState_Lobby_BattleEventInfo>();
			Assert.True(LLState_Lobby_BattleSetting.eventBattle);
			Assert.Equal(9, SelectedStage().eventSubdueData.eventId);
			Assert.True(LobbyFooterController.IsFooterBackAndHomeOnly());

			LobbyParts.Send("APEvent_Lobby_BattleEventInfo", "Event_Select_Back");
			Reach<LLState_Lobby_BattleStageSelect>();
			UICamera.Notify(grid.transform.Find("normal_00").gameObject, "OnClick", null);
			Reach<LLState_Lobby_BattleCoopInfo>();
			Assert.False(LLState_Lobby_BattleSetting.eventBattle);
			Assert.Equal("Desert", SelectedStage().stageName);
		}

		static CoopStageData SelectedStage()
		{
			var config = LocationEntityBase<Lobby>.getInstance().GetComponentInChildren(typeof(Lobby).Assembly.GetType("Lobby_CoopBattleConfig"));
			return (CoopStageData)config.GetType().GetProperty("SelectedStage").GetValue(config);
		}

		/// <summary>
		/// The event info's reward button opens the event's reward page once, however often it is
		/// pressed while the page is open.
		/// </summary>
		[Fact]
		public void TheEventInfosRewardButtonOpensTheEventsRewardPageOnce()
		{
			EventInfo();
			LobbyParts.Send("APEvent_Lobby_BattleEventInfo", "Event_Select_Reward");
			Assert.True(RunUntil(() => GameFlow.Frame.getAdditionStateInstance<LLState_WebPageBanner>() != null));
			Assert.Equal("reward&eventId=9", GameFlow.Frame.getAdditionStateInstance<LLState_WebPageBanner>().setting.SubCategory);
			LobbyParts.Send("APEvent_Lobby_BattleEventInfo", "Event_Select_Reward");
			EngineLoop.Run(0.5f, true);
			Assert.Single(GameFlow.Frame.additive_state_collect.OfType<LLState_WebPageBanner>());
		}

		static string[] Texts(GameObject grid, string label)
		{
			return grid.GetComponentsInChildren<Transform>().Where(t => t.name == label).Select(t => t.GetComponent<UILabel>().text).ToArray();
		}

		const string Ranking = "[{\"userRank\":2,\"rankingUserDataList\":[{\"gameuserId\":\"7\",\"rank\":1,\"name\":\"Ace\",\"point\":900},{\"gameuserId\":\"" + GameFlow.UserId + "\",\"rank\":2,\"name\":\"Pilot\",\"point\":800}]}]";
		const string Near = "[{\"userRank\":2,\"rankingUserDataList\":[{\"gameuserId\":\"" + GameFlow.UserId + "\",\"rank\":2,\"name\":\"Pilot\",\"point\":800},{\"gameuserId\":\"8\",\"rank\":3,\"name\":\"Rookie\",\"point\":10}]}]";

		/// <summary>
		/// The ranking screen of the event info: its prefab's row templates (rank 1, 2, 3, other)
		/// and grid; the rows come from the ranking of the server.
		/// </summary>
		GameObject RankingScreen(string top)
		{
			EventInfo(new Dictionary<string, string> {
				{ "GetUserData", LobbyParts.Profile(",\"gameuserId\":\"" + GameFlow.UserId + "\"") },
			});
			server.Reply("GetRankingList", req => GameServer.Ok(req.Form["mode"] == "0" ? top : Near));
			LobbyParts.Send("APEvent_Lobby_BattleEventInfo", "Event_Select_Ranking");
			Reach<LLState_Lobby_BattleShowRanking>();
			var paths = new List<string> { "Ranking", "Ranking/scroll_view:UIScrollView", "Ranking/scroll_view/grid:UIGrid", "Ranking/scroll_view/bar:UIScrollBar", "Ranking/label_title:UILabel",
				"Ranking/left_area/null/grid/btn01/label_item_01:UILabel", "Ranking/left_area/null/grid/btn02/label_item_01:UILabel" };
			foreach (var item in new[] { "item_01", "item_02", "item_03", "item_04" })
				paths.AddRange(new[] { "Ranking/rows/" + item + "/player", "Ranking/rows/" + item + "/label_name:UILabel", "Ranking/rows/" + item + "/label_num_pt:UILabel", "Ranking/rows/" + item + "/label_rank_num:UILabel" });
			var ranking = Screen<Lobby_BattleShowRanking>(paths.ToArray());
			ranking.GetComponentInChildren<UIScrollView>().verticalScrollBar = ranking.GetComponentInChildren<UIScrollBar>();
			ranking.transform.Find("left_area/null/grid/btn02/label_item_01").GetComponent<UILabel>().text = "NEAR";
			ranking.AddComponent<RankingSetting>();
			return ranking.transform.Find("scroll_view/grid").gameObject;
		}

		/// <summary>
		/// The ranking lists the top of the event's ranking with the player's own row marked, and
		/// its near tab the players ranked about the player.
		/// </summary>
		[Fact]
		public void TheRankingListsTheTopAndItsNearTabThePlayersAboutThePlayer()
		{
			var grid = RankingScreen(Ranking);
			Assert.True(RunUntil(() => grid.transform.childCount == 2));
			Assert.Equal(new[] { "Ace", "Pilot" }, Texts(grid, "label_name"));
			Assert.Equal(new[] { "1", "2" }, Texts(grid, "label_rank_num"));
			Assert.Equal(new[] { false, true }, grid.transform.Cast<Transform>().Select(row => row.Find("player").gameObject.activeSelf).ToArray());
			Assert.Equal(new[] { "0", "1" }, server.Requests.Where(r => r.Api == "GetRankingList").Select(r => r.Form["mode"]).Distinct().ToArray());

			LobbyParts.Send("APEvent_Lobby_BattleShowRanking", "Event_Select_ShowRanking_Near");
			EngineLoop.Step();
			Assert.Equal(new[] { "Pilot", "Rookie" }, Texts(grid, "label_name"));
			Assert.Equal(new[] { "800", "10" }, Texts(grid, "label_num_pt"));
			Assert.Equal("NEAR", RankingTitle(grid));
		}

		static string RankingTitle(GameObject grid)
		{
			return grid.transform.parent.parent.Find("label_title").GetComponent<UILabel>().text;
		}

		/// <summary>
		/// While the ranking is being counted (data status 2000002) the screen says so, and the
		/// dialog's button goes back to the event info.
		/// </summary>
		[Fact]
		public void ARankingStillBeingCountedIsSaidAndLeadsBackToTheEventInfo()
		{
			LobbyParts.Messages("Lobby", "RankingEvent.Aggregating", "Ranking,Counting,OK");
			RankingScreen(GameServer.Ok("[]", 2000002));
			Assert.True(RunUntil(() => GameFlow.DialogShown && DialogController.instance.label.text == "Counting"));
			DialogController.ActionOfSubmit();
			Reach<LLState_Lobby_BattleEventInfo>();
			Assert.False(Shown<LLState_Lobby_BattleShowRanking>());
		}

		/// <summary>
		/// The ranking reward screen lists the player's rewards of the event, and its all tab every
		/// reward of the event with its condition.
		/// </summary>
		[Fact]
		public void TheRankingRewardListsThePlayersRewardsAndItsAllTabEveryReward()
		{
			LLState_Lobby_BattleSetting.rankingBattle = false;
			EventInfo(new Dictionary<string, string> { { "GetEventRewardInfo", GameServer.Ok("[{"
				+ "\"userRewardDataList\":[{\"conditions\":\"1st\",\"cleared\":true,\"category\":4,\"itemId\":31,\"count\":3}],"
				+ "\"rankingRewardDataList\":[],"
				+ "\"totalRewardDataList\":[{\"conditions\":\"1st\",\"cleared\":true,\"category\":4,\"itemId\":31,\"count\":3},{\"conditions\":\"10th\",\"cleared\":false,\"category\":4,\"itemId\":32,\"count\":1}]}]") } });
			foreach (var id in new[] { 31, 32 })
				ILoadJsonUserDefault<MstItem>.GetInstance().Add(id.ToString(), new MstItem { index = id.ToString(), name = "Medal" + id });
			new GameObject("IconResManager").AddComponent<IconResManager>();
			LobbyParts.Send("APEvent_Lobby_BattleEventInfo", "Event_Select_RankingReward");
			Reach<LLState_Lobby_BattleShowRankingReward>();
			var reward = Screen<Lobby_BattleShowRankingReward>("Reward", "Reward/scroll_view:UIScrollView", "Reward/scroll_view/grid:UIGrid", "Reward/label_title:UILabel",
				"Reward/left_area/null/grid:UIGrid", "Reward/left_area/null/grid/btn01/label_item_01:UILabel", "Reward/left_area/null/grid/btn02/label_item_01:UILabel", "Reward/left_area/null/grid/btn03/label_item_01:UILabel",
				"Reward/rows/item_00/num:UILabel", "Reward/rows/item_00/acquisition:UILabel", "Reward/rows/item_00/present_name:UILabel", "Reward/rows/item_00/icon:UISprite");
			reward.AddComponent<RankingRewardSetting>();
			var grid = reward.transform.Find("scroll_view/grid").gameObject;
			Assert.True(RunUntil(() => grid.transform.childCount == 1));
			Assert.Equal(new[] { "Medal31" }, Texts(grid, "present_name"));
			Assert.Equal(new[] { "×3" }, Texts(grid, "num"));
			Assert.Equal(9.ToString(), server.Requests.Last(r => r.Api == "GetEventRewardInfo").Form["event_code"]);
			// Outside a ranking battle the ranking tab is gone.
			Assert.Null(reward.transform.Find("left_area/null/grid/btn02"));

			LobbyParts.Send("APEvent_Lobby_BattleShowRankingReward", "Event_Select_ShowReward_All");
			EngineLoop.Step();
			Assert.Equal(new[] { "Medal31", "Medal32" }, Texts(grid, "present_name"));
			Assert.Equal(new[] { "1st", "10th" }, Texts(grid, "acquisition"));
		}
	}
}
