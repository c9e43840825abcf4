using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The shop: the Telmerio shop of the shop tab (ShopTelmerioLayout) reads its list
	/// (LoadJsons_GetShopItemList) and buys its item with points (LoadJsons_BuyShopItem), with the
	/// checks before the purchase and the server's answers after it.
	/// </summary>
	public class ShopTests : EngineTest
	{
		static string List(string item)
		{
			return GameServer.Ok("[{\"itemList\":[{\"shopItemId\":5,\"category\":1,\"itemCategory\":1,\"itemId\":101,\"name\":\"Zoid\",\"price\":500,\"isSale\":true,\"costType\":"
				+ item + "}],\"bundleList\":[]}]");
		}

		/// <summary>
		/// The shop's messages, from this test's own file: each dialog's title names it.
		/// </summary>
		static void Messages()
		{
			Directory.CreateDirectory(Path.Combine(Application.streamingAssetsPath, "Message"));
			File.WriteAllText(Path.Combine(Application.streamingAssetsPath, "Message", "Message_ShopTests.xml"), "<root>"
				+ "<text index='APEvent_Lobby_Shop.UsePointName'>p0,p1,p2,p3,p4</text>"
				+ "<text index='APEvent_Lobby_Shop.Event_Select_BuyItem'>Buy,{0} {1} {2},Yes,No</text>"
				+ "<text index='APEvent_Lobby_Shop.TradeItem'>Trade,{0} {1} {2},Yes,No</text>"
				+ "<text index='APEvent_Lobby_Shop.Eror_BuyStoneOnNotEnough'>Short,{0},Yes,No</text>"
				+ "<text index='LoadJsons_BuyShopItem.cost_short'>CostShort,{0},OK</text>"
				+ "<text index='LoadJsons_BuyShopItem.Eror_BuyIsLockedLimit'>Locked,x,OK</text>"
				+ "<text index='LoadJsons_BuyShopItem.limit_buy_item'>Limit,x,OK</text>"
				+ "<text index='LoadJsons_BuyShopItem.sale_info_diff'>Changed,x,OK</text>"
				+ "<text index='Lobby_Shop.BuyShopItem_Complete'>Bought,{0},OK</text></root>");
			global::Messages.Remove("Lobby_Shop");
			global::Messages.setTable("Lobby_Shop", new Message_ja("ShopTests"));
			Assert.True(RunUntil(() => global::Messages.isLoaded("Lobby_Shop")));
		}

		static string Shown { get { return DialogController.instance.head_label.text; } }

		static string[] Buys(GameServer server)
		{
			return server.Requests.Where(r => r.Api == "BuyShopItem").Select(r => string.Join("&", r.Form.Where(f => f.Key != "session_id").Select(f => f.Key + "=" + f.Value))).ToArray();
		}

		/// <summary>
		/// The Telmerio shop open with the list of one item (101, price 500, its costType and the
		/// fields after it given) and the points given; the buy button pressed.
		/// </summary>
		static GameObject Buy(GameServer server, int points, string item, string buyReply)
		{
			GachaTests.Lobby(server, typeof(LLState_Lobby_ShopTelmerio), points, 0, new Dictionary<string, string> {
				{ "GetShopItemList", List(item) }, { "BuyShopItem", buyReply } });
			ILoadJsonUserDefault<MstMonster>.GetInstance().Add("101", new MstMonster { index = "101" });
			Messages();
			var location = LocationEntityBase<Lobby_ShopTelmerio>.getInstance().gameObject;
			var layout = LobbyParts.Child(location, "UI_layout_shop_zoid");
			layout.AddComponent<ShopTelmerioLayout>();
			Assert.True(RunUntil(() => location.GetComponent<LoadJsons_GetShopItemList>() && location.GetComponent<LoadJsons_GetShopItemList>().isLoaded()));
			layout.SendMessage("ZoidBuyOnButtonClick");
			Assert.True(RunUntil(() => GameFlow.DialogShown));
			return layout;
		}

		[Fact]
		public void TheListIsReadAndAConfirmedPurchaseIsSentAndReloadsTheProfile()
		{
			using (var server = new GameServer())
			{
				Buy(server, 500, "1", GameServer.Ok("[{\"name\":\"Zoid\"}]"));
				Assert.Equal("1", server.Requests.Last(r => r.Api == "GetShopItemList").Form["category_id"]);
				Assert.Equal("Buy", Shown);
				Assert.Empty(Buys(server));
				server.Reply("GetUserData", LobbyParts.Profile(",\"totalPaidPoint\":0"));
				DialogController.ActionOfYes();
				Assert.True(RunUntil(() => GameFlow.DialogShown && Shown == "Bought"));
				Assert.Equal(new[] { "category_id=1&shop_item_id=5&is_sale=1&price=500&shop_bundle_id=0&exchange_item_id=0" }, Buys(server));
				Assert.True(RunUntil(() => ParameterUserProfile.OwnerProfile.totalPaidPoint == 0));
			}
		}

		/// <summary>
		/// Checked before anything is sent: a locked item, points below the price (the dialog
		/// offers the purchase screen) and, for an item traded for rare points, too few of those.
		/// </summary>
		[Theory]
		[InlineData("1,\"isLocked\":true,\"limitType\":1", 500, "Locked")]
		[InlineData("1", 499, "Short")]
		[InlineData("2", 499, "CostShort")]
		public void APurchaseTheShopRefusesSendsNothing(string item, int points, string shown)
		{
			using (var server = new GameServer())
			{
				Buy(server, points, item, GameServer.Ok("[{\"name\":\"Zoid\"}]"));
				Assert.Equal(shown, Shown);
				DialogController.ActionOfYes();
				DialogController.ActionOfSubmit();
				EngineLoop.Run(1f, true);
				Assert.Empty(Buys(server));
				Assert.Equal(shown == "Short", GameFlow.Frame.getAdditionStateInstance<LLState_Purchase>() != null);
			}
		}

		/// <summary>
		/// The server's refusals by data status: the purchase limit reached, and a sale that has
		/// changed, after which the list is read again.
		/// </summary>
		[Theory]
		[InlineData(271012, "Limit", 1)]
		[InlineData(271025, "Changed", 2)]
		public void AStatusOfThePurchaseShowsItsMessage(int status, string shown, int lists)
		{
			using (var server = new GameServer())
			{
				Buy(server, 500, "1", GameServer.Ok("[]", status));
				DialogController.ActionOfYes();
				Assert.True(RunUntil(() => Buys(server).Length == 1 && GameFlow.DialogShown && Shown == shown));
				DialogController.ActionOfSubmit();
				EngineLoop.Run(1f, true);
				Assert.Equal(lists, server.Requests.Count(r => r.Api == "GetShopItemList"));
			}
		}

		/// <summary>
		/// An item of the item shop's list (ShopItem, as its list fills it; here one of the time
		/// sale): with a purchase limit and none left its buy button is off, and the count left is
		/// on the button.
		/// </summary>
		[Theory]
		[InlineData(3, 0, false, "購入(0/3)")]
		[InlineData(3, 1, true, "購入(1/3)")]
		[InlineData(0, 0, true, "")]
		public void AShopItemWithNoneLeftOfItsLimitCannotBeBought(int limitCount, int remainingCount, bool buyable, string label)
		{
			var row = new GameObject("item_00");
			LobbyParts.Child(row, "btn_buy/Label").AddComponent<UILabel>();
			LobbyParts.Child(row, "btn_buy").AddComponent<UIButton>();
			row.AddComponent<ShopItem>().SetShopItemList(new ShopItemData { category = 3, name = "Ticket", price = 10, limitCount = limitCount, remainingCount = remainingCount });
			Assert.Equal(buyable, row.transform.Find("btn_buy").GetComponent<UIButton>().isEnabled);
			Assert.Equal(label, row.transform.Find("btn_buy/Label").GetComponent<UILabel>().text);
		}

	}
}
