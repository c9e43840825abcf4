using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The battle containers of the lobby's container tab (Container, ContainerDialogItem): the
	/// unlock timer set with LoadJsons_SetContainerUnlockTimer, a container opened at once with
	/// LoadJsons_UnlockBattleContainer and drawn with LoadJsons_GachaMain, and its result
	/// (LLState_Lobby_ContainerResult). The screen's prefab parts are built by the test.
	/// </summary>
	public class ContainerTests : EngineTest
	{
		/// <summary>
		/// The owner's containers: a normal one (501, an hour to unlock) in slot 1 and a rare one
		/// (502) in slot 2; shortening takes 10 paid points a 10 minutes.
		/// </summary>
		static string Profile(int paid = 100, int target = 0, int remaining = 0)
		{
			return GameServer.Ok("[{\"nickname\":\"Pilot\",\"achieveState\":\".PGuide_BattleContainer,.PGuide_BattleContainer2\",\"totalPaidPoint\":" + paid
				+ ",\"battleContainer\":{\"maxBattleContainerStockNum\":4,\"battleContainer_1\":501,\"battleContainer_2\":502,\"unlockTargetNum\":" + target
				+ ",\"unlockRemainingTime\":" + remaining + ",\"unlockCostMin\":10,\"unlockShortenTimeMin\":600}}]");
		}

		const string Gachas = "[{\"gachaId\":501,\"name\":\"Normal\",\"containerType\":2,\"unlockNeedTime\":3600},{\"gachaId\":502,\"name\":\"Rare\",\"containerType\":3,\"unlockNeedTime\":7200}]";

		/// <summary>
		/// The containers as the server gives them back with slot 1's timer running for an hour.
		/// </summary>
		const string Timer = "[{\"max_battle_container_stock_num\":4,\"battle_container_1\":501,\"battle_container_status_1\":0,\"battle_container_2\":502,"
			+ "\"battle_container_status_2\":0,\"battle_container_3\":0,\"battle_container_status_3\":0,\"battle_container_4\":0,\"battle_container_status_4\":0,"
			+ "\"unlock_target_num\":1,\"unlock_remaining_time\":3600}]";

		static void Attach(Component to, string message, GameObject part, string parameter = null)
		{
			to.SendMessage(message, new VALVORIASendMessageTelegram { gameObject = part, Parameter = parameter });
		}

		/// <summary>
		/// Into the lobby and the container tab, whose screen is built and shown.
		/// </summary>
		static Container Open(GameServer server, string profile, Dictionary<string, string> replies = null)
		{
			replies = replies ?? new Dictionary<string, string>();
			replies["GetGachaList"] = GameServer.Ok(Gachas);
			replies["GetUserData"] = profile;
			Parts.Lobby(server, typeof(LLState_Lobby_Container), replies);
			new GameObject("LobbyCharacterManager").AddComponent<LobbyCharacterManager>();
			new GameObject("OneTimeMaskManager").AddComponent<OneTimeMaskManager>();
			var mask = new GameObject("OneTimeMask");
			mask.AddComponent<UISprite>();
			Resources.Prefabs["Prefabs/Parts/System/Screen/OneTimeMask"] = mask;

			var container = LobbyParts.Parts(LocationEntityBase<Lobby_Container>.getInstance().gameObject, "Container").AddComponent<Container>();
			for (int i = 0; i < 5; i++)
				Attach(container, "Attach_ContainerButton", LobbyParts.Parts(container.gameObject, "button" + i, "button" + i + "/container_01/btn_open:UIButton", "button" + i + "/stock:UILabel",
					"button" + i + "/container_01/btn_non:UIButton", "button" + i + "/container_01/btn_non/Labe_num:UILabel", "button" + i + "/container_01/btn_non/Labe_time:UILabel",
					"button" + i + "/container_01/btn_unlock:UIButton", "button" + i + "/container_01/btn_unlock/Labe_num:UILabel", "button" + i + "/container_01/btn_unlock/Labe_time:UILabel"));
			foreach (var model in new[] { "Container00_01", "Container00_00", "Container01_00", "Container01_01", "Container02_00", "Container03_00" })
				Attach(container, "Attach_ContainerPrefab", new GameObject(model), model);
			var dialog = new GameObject("ContainerDialog");
			LobbyParts.Parts(dialog, "popup_window/btn_close:UIButton", "popup_window/btn_open:UIButton", "popup_window/btn_open/label_num:UILabel",
				"popup_window/btn_unlock:UIButton", "popup_window/container_area/container_icon:UISprite", "popup_window/container_area/label_time:UILabel",
				"popup_window/container_area/resource_area/parts_num:UILabel", "popup_window/name_area/label_name:UILabel");
			Attach(container, "Attach_ContainerDialog", dialog);
			Assert.True(RunUntil(() => container.Step == Container.ContainerStep.ContainerList));
			return container;
		}

		static void Click(Component root, string path)
		{
			UICamera.Notify(root.transform.Find(path).gameObject, "OnClick", null);
		}

		static string Text(Component root, string path)
		{
			return root.transform.Find(path).GetComponent<UILabel>().text;
		}

		/// <summary>
		/// Taps the container of slot 1 and waits for its dialog to show it.
		/// </summary>
		static ContainerDialogItem Slot1(Container container)
		{
			Click(container, "button0/container_01/btn_non");
			ContainerDialogItem dialog = null;
			Assert.True(RunUntil(() => (dialog = container.GetComponentInChildren<ContainerDialogItem>()) != null && Text(dialog, "popup_window/name_area/label_name") != ""));
			return dialog;
		}

		static GameServer.Request Last(GameServer server, string api)
		{
			return server.Requests.Last(r => r.Api == api);
		}

		[Fact]
		public void TheUnlockButtonSetsTheTimerOfTheTappedContainerAndItsCountdownShows()
		{
			using (var server = new GameServer())
			{
				var container = Open(server, Profile(), new Dictionary<string, string> { { "SetContainerUnlockTimer", GameServer.Ok(Timer) } });
				var dialog = Slot1(container);
				Assert.Equal("アンロックまで 1:00:00", Text(dialog, "popup_window/container_area/label_time"));
				// An hour at 10 points a 10 minutes.
				Assert.Equal("60", Text(dialog, "popup_window/btn_open/label_num"));

				Click(dialog, "popup_window/btn_unlock");
				Assert.True(RunUntil(() => !container.GetComponentInChildren<ContainerDialogItem>() && container.Step == Container.ContainerStep.ContainerList));
				Assert.Equal("1", Last(server, "SetContainerUnlockTimer").Form["battle_container_num"]);
				Assert.Equal(1, ParameterUserProfile.OwnerProfile.battleContainer.unlockTargetNum);
				Assert.InRange((LocalPush.nextOpenedTime - System.DateTime.Now).TotalSeconds, 3500, 3600);
				Assert.True(container.transform.Find("button0/container_01/btn_unlock").gameObject.activeSelf);
				Assert.Matches("^(1:00:00|0:59:..)$", Text(container, "button0/container_01/btn_unlock/Labe_num"));
			}
		}

		/// <summary>
		/// The timed unlock is offered while no timer runs, or when the running one has ended.
		/// </summary>
		[Theory]
		[InlineData(0, 0, true)]
		[InlineData(2, 100, false)]
		[InlineData(2, 0, true)]
		public void OnlyOneContainerUnlocksAtATime(int target, int remaining, bool offered)
		{
			using (var server = new GameServer())
			{
				var dialog = Slot1(Open(server, Profile(100, target, remaining)));
				Assert.Equal(offered, dialog.transform.Find("popup_window/btn_unlock").GetComponent<UIButton>().isEnabled);
			}
		}

		[Fact]
		public void OpeningAtOnceAfterTheConfirmationUnlocksTheContainerDrawsItAndShowsItsResult()
		{
			using (var server = new GameServer())
			{
				var container = Open(server, Profile(), new Dictionary<string, string> {
					{ "UnlockBattleContainer", GameServer.Ok(Timer.Replace("\"unlock_target_num\":1,\"unlock_remaining_time\":3600", "\"unlock_target_num\":0,\"unlock_remaining_time\":0")) },
					{ "GachaMain", GameServer.Ok("[{\"pointResult\":{\"rarePoint\":15}}]") },
				});
				Click(Slot1(container), "popup_window/btn_open");
				Assert.True(RunUntil(() => GameFlow.DialogShown));
				Assert.DoesNotContain(server.Requests, r => r.Api == "UnlockBattleContainer");
				DialogController.ActionOfYes();

				Assert.True(RunUntil(() => GameFlow.Frame.getAdditionStateInstance<LLState_Lobby_ContainerResult>() != null));
				Assert.Equal("1", Last(server, "UnlockBattleContainer").Form["battle_container_num"]);
				Assert.Equal(new[] { "2", "1" }, new[] { Last(server, "GachaMain").Form["gacha_type"], Last(server, "GachaMain").Form["container_num"] });
				var result = GameFlow.Frame.getAdditionStateInstance<LLState_Lobby_ContainerResult>();
				Assert.Equal(15, result.GachaResult.pointResult.rarePoint);
				Assert.Equal(501, result.GachaSetting.gachaId);
				// The balance and the drawn parts are read again.
				var after = server.Requests.Select(r => r.Api).SkipWhile(a => a != "GachaMain");
				Assert.True(RunUntil(() => after.Contains("GetUserData") && after.Contains("GetAllUserDataList")));
			}
		}

		/// <summary>
		/// A draw of an unlocked container answered with a data status (inventory full) shows its
		/// warning and lets the container be opened again.
		/// </summary>
		[Fact]
		public void ADrawAnsweredWithADataStatusShowsTheWarningAndFreesTheScreen()
		{
			using (var server = new GameServer())
			{
				var container = Open(server, Profile().Replace("\"battleContainer_1\":501", "\"battleContainer_1\":501,\"battleContainerStatus_1\":1"),
					new Dictionary<string, string> { { "GachaMain", GameServer.Ok("[]", (int)LoadJsons_GachaMain.DataStatus.inventory_over) } });
				Click(container, "button0/container_01/btn_open");
				Assert.True(RunUntil(() => server.Requests.Any(r => r.Api == "GachaMain") && GameFlow.DialogShown));
				DialogController.ActionOfYes();
				Assert.True(RunUntil(() => container.Step == Container.ContainerStep.ContainerList && !SystemBase<LobbyFooterController>.Instance.IsLoeck));
				Click(container, "button0/container_01/btn_open");
				Assert.True(RunUntil(() => server.Requests.Count(r => r.Api == "GachaMain") == 2));
			}
		}

		[Fact]
		public void WithTooFewPaidPointsOpeningAtOnceOffersTheShopInstead()
		{
			using (var server = new GameServer())
			{
				var container = Open(server, Profile(59));
				Click(Slot1(container), "popup_window/btn_open");
				Assert.True(RunUntil(() => GameFlow.DialogShown));
				DialogController.ActionOfYes();
				Assert.True(RunUntil(() => GameFlow.Frame.getAdditionStateInstance(typeof(LLState_Purchase)) != null && GameFlow.Frame.getAdditionStateInstance(typeof(LLState_Purchase)).isActive()));
				Assert.DoesNotContain(server.Requests, r => r.Api == "UnlockBattleContainer");
			}
		}

		/// <summary>
		/// A timer the server refuses (already unlocked, no container, no timer to set): an error
		/// dialog whose button closes the container and goes back to the title.
		/// </summary>
		[Theory]
		[InlineData(1400001)]
		[InlineData(1400002)]
		[InlineData(1400003)]
		public void ARefusedTimerShowsTheErrorAndGoesBackToTheTitle(int status)
		{
			using (var server = new GameServer())
			{
				var container = Open(server, Profile(), new Dictionary<string, string> { { "SetContainerUnlockTimer", GameServer.Ok("[]", status) } });
				Click(Slot1(container), "popup_window/btn_unlock");
				Assert.True(RunUntil(() => GameFlow.DialogShown));
				Assert.Equal(0, ParameterUserProfile.OwnerProfile.battleContainer.unlockTargetNum);
				DialogController.ActionOfYes();
				Assert.True(RunUntil(() => GameFlow.Frame.state is LLState_BootFrame));
			}
		}
	}
}
