using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Gacha: the gacha tab's menu (GachaTopMenu) reads the list, its buy buttons check the balance
	/// and GachaExecutor sends the draw (LoadJsons_GachaMain), whose result opens
	/// LLState_Lobby_GachaResult and its GachaResult screen.
	/// </summary>
	public class GachaTests : EngineTest
	{
		// One enclosure (7) with a single draw (cost 30), a ten draw (cost 300) and a paid-only draw (cost 30).
		const string List = "[{\"gachaId\":11,\"type\":1,\"cost\":30,\"groupId\":1,\"dischargeNumber\":1,\"enclosureId\":7,\"containerType\":2},"
			+ "{\"gachaId\":12,\"type\":1,\"cost\":300,\"groupId\":2,\"dischargeNumber\":10,\"enclosureId\":7,\"containerType\":2},"
			+ "{\"gachaId\":13,\"type\":1,\"cost\":30,\"groupId\":3,\"dischargeNumber\":1,\"enclosureId\":7,\"containerType\":2}]";

		public GachaTests()
		{
			OneTimeMaskManager.ClearMask();
		}

		/// <summary>
		/// Into the lobby with the given balance (and the profile's fields given), with the lobby's parts (LobbyParts) and the screen
		/// mask and character manager that its prefab also holds.
		/// </summary>
		internal static void Lobby(GameServer server, System.Type tab, int totalPaidPoint, int paidPoint, Dictionary<string, string> replies, string fields = "")
		{
			replies["GetUserData"] = LobbyParts.Profile(",\"totalPaidPoint\":" + totalPaidPoint + ",\"paidPoint\":" + paidPoint + ",\"rarePoint\":" + totalPaidPoint + fields);
			Assert.True(GameFlow.LoginToLobby(server, tab, replies));
			LobbyParts.Build();
			new GameObject("LobbyCharacterManager").AddComponent<LobbyCharacterManager>();
			new GameObject("OneTimeMaskManager").AddComponent<OneTimeMaskManager>();
			var mask = new GameObject("OneTimeMask");
			mask.AddComponent<UISprite>();
			mask.SetActive(false);
			Resources.Prefabs["Prefabs/Parts/System/Screen/OneTimeMask"] = mask;
		}

		/// <summary>
		/// The gacha tab's menu with its list and the main panel's three buy buttons, shown once the list is read.
		/// </summary>
		static GameObject Menu(GameServer server, int totalPaidPoint, int paidPoint, string drawReply, string list = List)
		{
			Lobby(server, typeof(LLState_Lobby_Gasha), totalPaidPoint, paidPoint, new Dictionary<string, string> {
				{ "GetGachaList", GameServer.Ok(list) }, { "GachaMain", drawReply } });
			var root = LobbyParts.Child(LocationEntityBase<Lobby_Gasha>.getInstance().gameObject, "UI_layout_lottery");
			root.AddComponent<Animator>();
			LobbyParts.Child(root, "detail/window/base/image").AddComponent<UISprite>();
			foreach (var button in new[] { "btn_1/btn_1pack", "btn_10/btn_10pack", "btn_comp/btn_compensation" })
				LobbyParts.Child(root, "detail/" + button + "/Label").AddComponent<UILabel>();
			foreach (var label in new[] { "btn_1/1point_base/num", "btn_10/10point_base/num", "btn_comp/compensation_base/num", "btn_comp/compensation_have/num" })
				LobbyParts.Child(root, "detail/" + label).AddComponent<UILabel>();
			var scroll = LobbyParts.Child(root, "list/window/scroll_view");
			scroll.AddComponent<UIPanel>();
			scroll.AddComponent<UIScrollView>();
			LobbyParts.Child(scroll, "button_01").AddComponent<UISprite>();
			LobbyParts.Child(scroll, "grid").AddComponent<UIGrid>();
			LobbyParts.Child(root, "list/window/Label").AddComponent<UILabel>();
			root.AddComponent<GachaTopMenu>();
			if (list == List)
				Assert.True(RunUntil(() => LobbyParts.Child(root, "detail/btn_10/10point_base/num").GetComponent<UILabel>().text == "300"));
			return root;
		}

		static void Press(GameObject menu, string button)
		{
			UICamera.Notify(LobbyParts.Child(menu, "detail/" + button), "OnClick", null);
			Assert.True(RunUntil(() => GameFlow.DialogShown));
		}

		static string[] Draws(GameServer server)
		{
			return server.Requests.Where(r => r.Api == "GachaMain").Select(r => r.Form["gacha_type"] + "/" + r.Form["container_num"]).ToArray();
		}

		/// <summary>
		/// A list without paid draws leaves the menu empty, and the screen mask raised for the
		/// request is lifted again.
		/// </summary>
		[Fact]
		public void AnEmptyListLiftsTheScreenMask()
		{
			using (var server = new GameServer())
			{
				Menu(server, 0, 0, GameServer.Ok("[]"), "[]");
				Assert.True(RunUntil(() => server.Requests.Any(r => r.Api == "GetGachaList") && !ScreenMaskController.getInstance().gameObject.activeSelf));
			}
		}

		[Fact]
		public void ADrawIsSentAfterTheConfirmAndItsResultOpensTheResultScreen()
		{
			using (var server = new GameServer())
			{
				var menu = Menu(server, 300, 0, GameServer.Ok("[{\"pointResult\":{\"rarePoint\":5,\"exPoint\":2}}]"));
				Press(menu, "btn_10/btn_10pack");
				Assert.Empty(Draws(server));
				DialogController.ActionOfYes();
				Assert.True(RunUntil(() => GameFlow.Frame.getAdditionStateInstance<LLState_Lobby_GachaResult>() != null));
				Assert.Equal(new[] { "1/12" }, Draws(server));
				var state = GameFlow.Frame.getAdditionStateInstance<LLState_Lobby_GachaResult>();
				Assert.Equal(12, state.GachaSetting.gachaId);
				Assert.Equal(5, state.GachaResult.pointResult.rarePoint);
				// The balance and the drawn parts are read again.
				var after = server.Requests.Select(r => r.Api).SkipWhile(a => a != "GachaMain");
				Assert.True(RunUntil(() => after.Contains("GetUserData") && after.Contains("GetAllUserDataList")));

				// The result screen (its prefab) lists the prizes: metal and EX points in its detail's header.
				Assert.True(RunUntil(() => LocationEntityBase<Lobby_GachaResult>.getInstance() && LocationEntityBase<Lobby_GachaResult>.getInstance().isProgressFinish));
				var screen = LobbyParts.Child(LocationEntityBase<Lobby_GachaResult>.getInstance().gameObject, "result");
				var result = screen.AddComponent<GachaResult>();
				var detail = LobbyParts.Child(screen, "detail");
				LobbyParts.Child(detail, "popup_window/scroll_view/item_00");
				foreach (var label in new[] { "Label_title", "metal/Label_metal", "ex/Label_ex" })
					LobbyParts.Child(detail, "popup_window/" + label).AddComponent<UILabel>();
				detail.AddComponent<Animator>();
				detail.AddComponent<LotteryResultDetail>();
				for (int i = 0; i < 6; i++)
				{
					var container = LobbyParts.Child(screen, "container" + i + "_" + i);
					container.AddComponent<Animator>();
					result.SendMessage("Attach_GachaPrefab_0" + i, new VALVORIASendMessageTelegram { gameObject = container });
				}
				Assert.True(RunUntil(() => LobbyParts.Child(detail, "popup_window/metal/Label_metal").GetComponent<UILabel>().text == "5"));
				Assert.Equal("2", LobbyParts.Child(detail, "popup_window/ex/Label_ex").GetComponent<UILabel>().text);
			}
		}

		/// <summary>
		/// A reply with a data status (here: the inventory full) shows its warning, opens no result
		/// and reads the list again.
		/// </summary>
		[Fact]
		public void ADrawAnsweredWithADataStatusShowsTheWarningAndReloadsTheList()
		{
			using (var server = new GameServer())
			{
				var menu = Menu(server, 100, 0, GameServer.Ok("[]", (int)LoadJsons_GachaMain.DataStatus.inventory_over));
				Press(menu, "btn_1/btn_1pack");
				DialogController.ActionOfYes();
				Assert.True(RunUntil(() => server.Requests.Count(r => r.Api == "GetGachaList") == 2 && GameFlow.DialogShown));
				Assert.Equal(new[] { "1/11" }, Draws(server));
				EngineLoop.Run(1f, true);
				Assert.Null(GameFlow.Frame.getAdditionStateInstance<LLState_Lobby_GachaResult>());
			}
		}

		/// <summary>
		/// The single and ten draws are paid from all points, the paid-only draw from the paid
		/// points alone: below the cost the shortage dialog sends no draw and offers the purchase screen.
		/// </summary>
		[Theory]
		[InlineData("btn_1/btn_1pack", 29, 29)]
		[InlineData("btn_comp/btn_compensation", 1000, 29)]
		public void ABalanceBelowTheCostSendsNoDrawAndOffersThePurchaseScreen(string button, int totalPaidPoint, int paidPoint)
		{
			using (var server = new GameServer())
			{
				var menu = Menu(server, totalPaidPoint, paidPoint, GameServer.Ok("[{}]"));
				Press(menu, button);
				DialogController.ActionOfYes();
				Assert.True(RunUntil(() => GameFlow.Frame.getAdditionStateInstance<LLState_Purchase>() != null));
				Assert.Empty(Draws(server));
			}
		}
	}
}
