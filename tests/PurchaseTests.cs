using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Purchases: the purchase screen (LLState_Purchase) starts a payment of a product (Purchase,
	/// PaymentControll, InAppPurchaseManager) in the billing stand-in, which answers unpaid unless
	/// the test sets a receipt (PaymentPlugin.NextPurchaseReceipt); a paid receipt goes to the
	/// server (LoadJsons_PaymentGoogle) and its reply is applied. While no age is saved, the age
	/// page (PurchaseConfirmAge, APEvent_PurchaseConfirmAge) asks the birthday first.
	/// </summary>
	public class PurchaseTests : EngineTest
	{
		/// <summary>
		/// The store of a new device: no purchase open.
		/// </summary>
		public PurchaseTests()
		{
			while (PaymentPlugin.GetTransactionCount() > 0) PaymentPlugin.FinishTransaction(PaymentPlugin.GetReceiptListAtIndex_TransactionId(0));
			PaymentPlugin.ClearPurchaseLastCancel();
		}

		/// <summary>
		/// The purchase screen's messages, from this test's own file: each dialog's title names it.
		/// </summary>
		static void Messages()
		{
			Directory.CreateDirectory(Path.Combine(Application.streamingAssetsPath, "Message"));
			File.WriteAllText(Path.Combine(Application.streamingAssetsPath, "Message", "Message_PurchaseTests.xml"), "<root>"
				+ "<text index='Purchase.StartPayment'>Paying,wait</text>"
				+ "<text index='Purchase.Cancel'>Cancel,x,OK</text>"
				+ "<text index='Purchase.Failed'>Failed,x,OK</text>"
				+ "<text index='Purchase.Bought'>Bought,{0},OK</text>"
				+ "<text index='Purchase.BoughtBonus'>Bonus,{0} {1},OK</text></root>");
			global::Messages.Remove("Purchase");
			global::Messages.setTable("Purchase", new Message_ja("PurchaseTests"));
			Assert.True(RunUntil(() => global::Messages.isLoaded("Purchase")));
		}

		static string Shown { get { return DialogController.instance.head_label.text; } }

		/// <summary>
		/// Into the lobby's shop (the server's date 2020-06-01) and its coin page (the purchase
		/// screen's product list, Lobby_ShopCoin), with the messages; the first row's button is
		/// returned (Rows).
		/// </summary>
		static GameObject Screen(GameServer server, Func<GameServer.Request, string> payment)
		{
			GachaTests.Lobby(server, typeof(LLState_Lobby_Shop), 0, 0, new Dictionary<string, string> { { "GetPaymentProductList", GameServer.Ok(
				"[{\"product_id\":\"points_120\",\"name\":\"120 points\",\"item_quantity\":120,\"price\":120},{\"product_id\":\"points_500\",\"name\":\"500 points\",\"item_quantity\":500,\"price\":480}]") } },
				",\"nowDataTime\":{\"date\":\"2020-06-01 12:00:00\",\"timezone_type\":3,\"timezone\":\"Asia/Tokyo\"}");
			server.Reply("PaymentGoogle", payment);
			Messages();
			LobbyParts.Send("APEvent_Lobby_Shop", "Shop_Select_Coin");
			return Rows();
		}

		/// <summary>
		/// The coin page's prefab parts (the row template and the box of rows); the rows of the
		/// product list are shown and the first one's button (product points_120) is returned.
		/// </summary>
		static GameObject Rows()
		{
			Assert.True(RunUntil(() => LocationEntityBase<Lobby_ShopCoin>.getInstance()));
			var page = LocationEntityBase<Lobby_ShopCoin>.getInstance();
			page.bannerbox = LobbyParts.Parts(page.gameObject, "scroll_view/grid:UIGrid");
			page.originbannerline = LobbyParts.Parts(page.gameObject, "scroll_view/product", "scroll_view/product/name:UILabel", "scroll_view/product/btn_buy:UIButton");
			Assert.True(RunUntil(() => page.bannerbox.transform.childCount == 2));
			Assert.Equal(new[] { "120 points", "500 points" }, page.bannerbox.GetComponentsInChildren<UILabel>().Select(l => l.text));
			EngineLoop.Run(1f, true);
			return page.bannerbox.transform.GetChild(0).Find("btn_buy").gameObject;
		}

		/// <summary>
		/// The age page that a payment shows while no age is saved, with its prefab's parts: the
		/// birthday fields, OK button and warning (AgeInputController) and the agreement dialog
		/// (AgeAgreementController).
		/// </summary>
		static Transform AgePage()
		{
			Assert.True(RunUntil(() => LocationEntityBase<PurchaseConfirmAge>.getInstance()));
			var page = LocationEntityBase<PurchaseConfirmAge>.getInstance().gameObject;
			var input = LobbyParts.Parts(page, "input", "input/popup_window/Label_warning", "input/popup_window/field_birthday/btn_01:UIButton",
				"input/popup_window/field_birthday/field_year:UIInput", "input/popup_window/field_birthday/field_month:UIInput", "input/popup_window/field_birthday/field_day:UIInput");
			var agreement = LobbyParts.Parts(page, "agreement", "agreement/fade:BoxCollider", "agreement/popup_window:BRINENEX_Animator_Controll",
				"agreement/popup_window/popup_btn_02_right:BoxCollider", "agreement/popup_window/popup_btn_02_left:BoxCollider", "agreement/popup_window/btn_text:BoxCollider");
			input.AddComponent<AgeInputController>();
			agreement.AddComponent<AgeAgreementController>();
			EngineLoop.Step();
			return page.transform;
		}

		/// <summary>
		/// The birthday entered on the age page and its OK button pressed.
		/// </summary>
		static void Birthday(Transform page, DateTime date)
		{
			foreach (var field in new Dictionary<string, int> { { "year", date.Year }, { "month", date.Month }, { "day", date.Day } })
				page.Find("input/popup_window/field_birthday/field_" + field.Key).GetComponent<UIInput>().value = field.Value.ToString();
			EngineLoop.Step();
			LobbyParts.Send("APEvent_PurchaseConfirmAge", "Event_Select_Ok");
		}

		/// <summary>
		/// A first payment: the product's button, then the age page's birthday (of an 18 year old)
		/// and the agreement dialog's yes.
		/// </summary>
		static void Pay(GameObject buy)
		{
			UICamera.Notify(buy, "OnClick", null);
			Birthday(AgePage(), new DateTime(2002, 1, 1));
			SystemBase<AgeAgreementController>.Instance.CallAction();
		}

		static GameServer.Request[] Payments(GameServer server)
		{
			return server.Requests.Where(r => r.Api == "PaymentGoogle").ToArray();
		}

		/// <summary>
		/// The receipts as sent: deflated, encrypted with the session key and in base64.
		/// </summary>
		static string Receipts(GameServer.Request request)
		{
			var data = Convert.FromBase64String(request.Form["receipt_data"]);
			PackUtility.cryptDataFromKey(false, data, 0, data.Length, Account.Param.session_key, true);
			using (var inflate = new StreamReader(new DeflateStream(new MemoryStream(data), CompressionMode.Decompress)))
				return inflate.ReadToEnd();
		}

		[Fact]
		public void AnUnpaidPurchaseSendsNoReceiptAndGrantsNothing()
		{
			using (var server = new GameServer())
			{
				var buy = Screen(server, req => GameServer.Ok("[{\"paidPoint\":120}]"));
				int users = server.Requests.Count(r => r.Api == "GetUserData");
				Pay(buy);
				Assert.True(RunUntil(() => GameFlow.DialogShown && Shown == "Cancel"));
				EngineLoop.Run(1f, true);
				Assert.Empty(Payments(server));
				Assert.Equal(users, server.Requests.Count(r => r.Api == "GetUserData"));
				Assert.Equal(0, PaymentPlugin.GetTransactionCount());
			}
		}

		/// <summary>
		/// The resume of an open purchase (the boot's resume dialog: LLState_LoginWorkFlow with the
		/// purchase screen) goes into the lobby, which opens the purchase screen once it has loaded.
		/// </summary>
		[Fact]
		public void AResumedPurchaseOpensThePurchaseScreenInTheNewLobby()
		{
			using (var server = new GameServer())
			{
				GachaTests.Lobby(server, null, 0, 0, new Dictionary<string, string>());
				var old = LocationEntityBase<Lobby>.getInstance();
				BackGroundFrame.next_state = new LLState_LoginWorkFlow(typeof(LLState_Purchase));
				Assert.True(RunUntil(() => LocationEntityBase<Lobby>.getInstance() && LocationEntityBase<Lobby>.getInstance() != old));
				LobbyParts.Build();
				Assert.True(RunUntil(() => GameFlow.InLobby && !ScreenMaskController.getInstance().gameObject.activeSelf
					&& GameFlow.Frame.getAdditionStateInstance(typeof(LLState_Purchase)) != null && GameFlow.Frame.getAdditionStateInstance(typeof(LLState_Purchase)).isActive()));
			}
		}

		/// <summary>
		/// A paid purchase (the test's receipt) sends its receipt; the server's answer for it
		/// decides: processed, the store's transaction is finished, refused, it stays open for a
		/// later try; the profile is read again either way.
		/// </summary>
		[Theory]
		[InlineData("", "Bought", 0)]
		[InlineData("receipt_invalid", "Failed", 1)]
		public void APaidPurchaseSendsItsReceiptAndTheServersAnswerIsApplied(string info, string shown, int open)
		{
			using (var server = new GameServer())
			{
				var buy = Screen(server, req => GameServer.Ok("[{\"paidPoint\":120,\"periodPaymentPrice\":120,\"paymentList\":[{\"info\":\"" + info
					+ "\",\"product_id\":\"points_120\",\"order_id\":\"" + req.Form["transaction_ids"] + "\",\"addPaidPoint\":120}]}]"));
				server.Reply("GetUserData", LobbyParts.Profile(",\"paidPoint\":120,\"periodPaymentPrice\":120"));
				PaymentPlugin.NextPurchaseReceipt = "receipt-1";
				Pay(buy);
				Assert.True(RunUntil(() => GameFlow.DialogShown && Shown == shown));
				var payment = Payments(server).Single();
				Assert.Contains("\"receipt\":\"receipt-1\"", Receipts(payment));
				Assert.Equal(open, PaymentPlugin.GetTransactionCount());
				Assert.True(RunUntil(() => ParameterUserProfile.OwnerProfile.paidPoint == 120 && Purchase.PeriodPaymentPrice == 120));
			}
		}

		/// <summary>
		/// A first payment asks the birthday: the age page's OK takes no empty date and shows the
		/// warning for a future one; a birthday of an 18 year old, agreed, pays with the bracket
		/// over16 (age_type 2). A second payment goes straight to the store.
		/// </summary>
		[Fact]
		public void AFirstPaymentAsksTheBirthdayAndSendsItsAgeBracket()
		{
			using (var server = new GameServer())
			{
				var buy = Screen(server, req => GameServer.Ok("[{\"paidPoint\":120,\"paymentList\":[{\"product_id\":\"points_120\",\"order_id\":\"" + req.Form["transaction_ids"] + "\"}]}]"));
				PaymentPlugin.NextPurchaseReceipt = "receipt-1";
				UICamera.Notify(buy, "OnClick", null);
				var page = AgePage();
				Assert.False(page.Find("input/popup_window/field_birthday/btn_01").GetComponent<UIButton>().isEnabled);
				Birthday(page, DateTime.Now.AddDays(1));
				Assert.True(page.Find("input/popup_window/Label_warning").gameObject.activeSelf);
				Assert.False(page.Find("agreement/fade").gameObject.activeSelf);
				Assert.Equal(0, PaymentPlugin.GetTransactionCount());

				Birthday(page, new DateTime(2002, 1, 1));
				SystemBase<AgeAgreementController>.Instance.CallAction();
				Assert.True(RunUntil(() => GameFlow.DialogShown && Shown == "Bought"));
				Assert.Equal("2", Payments(server).Single().Form["age_type"]);
				DialogController.ActionOfSubmit();

				UICamera.Notify(Rows(), "OnClick", null);
				Assert.True(RunUntil(() => GameFlow.DialogShown && Shown == "Cancel"));
				Assert.Null(LocationEntityBase<PurchaseConfirmAge>.getInstance());
			}
		}
	}
}
