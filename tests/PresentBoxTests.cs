using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The present box (LLState_Lobby_PresentBox, PresentBox, PresentListItem): the list read with
	/// LoadJsons_GetPresentBox, presents received one by one or all at once with
	/// LoadJsons_ReceiptPresent, and the statuses of a receipt. The screen's prefab parts are built
	/// by the test.
	/// </summary>
	public class PresentBoxTests : EngineTest
	{
		const string Date = "{\"date\":\"2030-01-02 03:04:05\",\"timezone_type\":3,\"timezone\":\"Asia/Tokyo\"}";

		/// <summary>
		/// A present of three of item 7.
		/// </summary>
		static string Present(int id)
		{
			return "{\"index\":\"" + id + "\",\"category\":4,\"itemId\":7,\"count\":3,\"param\":\"bonus\",\"createDate\":" + Date
				+ ",\"receiveLimitDate\":" + Date + ",\"receiveDate\":" + Date + ",\"present\":[{\"category\":4,\"itemId\":7,\"count\":3}]}";
		}

		static string Box(params int[] ids)
		{
			return GameServer.Ok("[" + string.Join(",", ids.Select(Present)) + "]");
		}

		/// <summary>
		/// Into the lobby and the present box, whose screen is built and shown; the box holds
		/// presents 11 and 12 until a receipt, then what is left of them.
		/// </summary>
		static PresentBox Open(GameServer server, string receipt)
		{
			var left = new List<int> { 11, 12 };
			Parts.Lobby(server, typeof(LLState_Lobby_PresentBox));
			server.Reply("GetPresentBoxData", req => Box(left.ToArray()));
			server.Reply("GetPresent", req => {
				var ids = req.Form.ContainsKey("present_ids") ? req.Form["present_ids"].Split('*') : new[] { req.Form["present_id"] };
				if (receipt.Contains("\"data_status\":0,")) left.RemoveAll(id => ids.Contains(id.ToString()));
				return receipt;
			});
			ILoadJsonUserDefault<MstItem>.GetInstance().Add("7", new MstItem { index = "7", name = "Potion" });
			new GameObject("IconResManager").AddComponent<IconResManager>();
			var root = LobbyParts.Parts(LocationEntityBase<Lobby_PresentBox>.getInstance().gameObject, "PresentBox");
			LobbyParts.Parts(root, "btn_history:UIButton", "btn_history/Label:UILabel", "btn_package:UIButton", "popup_window/announce",
				"scroll_view:UIPanel,UIScrollView", "scroll_view/grid:UIGrid",
				"item_00/num:UILabel", "item_00/present_name:UILabel", "item_00/receiving:UILabel", "item_00/acquisition:UILabel",
				"item_00/Label_receiving:UILabel", "item_00/term:UILabel", "item_00/term/term_date:UILabel", "item_00/frame/icon:UISprite",
				"item_00/btn_release:UIButton");
			var box = root.AddComponent<PresentBox>();
			Assert.True(RunUntil(() => Rows(box).Length == 2));
			// The rows' buttons are set up on their first frame.
			EngineLoop.Step();
			return box;
		}

		static PresentListItem[] Rows(PresentBox box)
		{
			return box.GetComponentsInChildren<PresentListItem>();
		}

		static void Click(Component row, string button)
		{
			UICamera.Notify(row.transform.Find(button).gameObject, "OnClick", null);
		}

		static string[] Calls(GameServer server)
		{
			return server.Requests.Select(r => r.Api).SkipWhile(a => a != "GetPresent").ToArray();
		}

		[Fact]
		public void OpeningTheBoxListsItsPresentsAndReceivingOneSendsItsIdThenReadsTheBoxAndTheProfileAgain()
		{
			using (var server = new GameServer())
			{
				var box = Open(server, GameServer.Ok("[11]"));
				Assert.Equal("0", server.Requests.Single(r => r.Api == "GetPresentBoxData").Form["received"]);
				Assert.Equal("Potion", Rows(box)[0].transform.Find("present_name").GetComponent<UILabel>().text);

				Click(Rows(box)[0], "btn_release");
				// What was received is shown; its button goes on to read the box again.
				Assert.True(RunUntil(() => GameFlow.DialogShown));
				Assert.Equal("11", server.Requests.Single(r => r.Api == "GetPresent").Form["present_id"]);
				DialogController.ActionOfSubmit();
				Assert.True(RunUntil(() => Rows(box).Length == 1));
				Assert.Contains("GetPresentBoxData", Calls(server));
				Assert.Contains("GetUserData", Calls(server));
			}
		}

		[Fact]
		public void ReceivingAllSendsEveryListedPresentInOneCall()
		{
			using (var server = new GameServer())
			{
				var box = Open(server, GameServer.Ok("[11,12]"));
				UICamera.Notify(box.transform.Find("btn_package").gameObject, "OnClick", null);
				Assert.True(RunUntil(() => GameFlow.DialogShown));
				Assert.Equal("11*12", server.Requests.Single(r => r.Api == "GetPresent").Form["present_ids"]);
				DialogController.ActionOfSubmit();
				Assert.True(RunUntil(() => Rows(box).Length == 0 && box.transform.Find("popup_window/announce").gameObject.activeSelf));
			}
		}

		/// <summary>
		/// A present gone, already received or with no room for it: a dialog says so. Past its time
		/// limit: no dialog. Either way the box is read again.
		/// </summary>
		[Theory]
		[InlineData(140001, "Gone")]
		[InlineData(140002, "Already received")]
		[InlineData(140004, "No room")]
		[InlineData(140003, null)]
		public void AReceiptThatIsRefusedLeavesThePresentAndReadsTheBoxAgain(int status, string said)
		{
			using (var server = new GameServer())
			{
				LobbyParts.Messages("Lobby_PresentBox", "ReceiptPresent.NoPresent", "Present,Gone,OK",
					"ReceiptPresent.ReceivedPresent", "Present,Already received,OK", "ReceiptPresent.OverflowCardBox", "Present,No room,OK");
				var box = Open(server, GameServer.Ok("[]", status));
				Click(Rows(box)[1], "btn_release");
				Assert.True(RunUntil(() => Calls(server).Contains("GetPresentBoxData")));
				Assert.Equal("12", server.Requests.Single(r => r.Api == "GetPresent").Form["present_id"]);
				Assert.True(RunUntil(() => Rows(box).Length == 2));
				Assert.Equal(said != null, GameFlow.DialogShown);
				if (said != null) Assert.Equal(said, DialogController.instance.label.text);
			}
		}
	}

	/// <summary>
	/// What the lobby screens of the lab, containers, missions and present box need besides
	/// LobbyParts.
	/// </summary>
	static class Parts
	{
		/// <summary>
		/// Into the lobby with the replies given (the owner's profile of LobbyParts.Profile unless
		/// they give one), on screen lobbyState, with the lobby's parts.
		/// </summary>
		public static void Lobby(GameServer server, System.Type lobbyState, Dictionary<string, string> replies = null)
		{
			replies = replies ?? new Dictionary<string, string>();
			if (!replies.ContainsKey("GetUserData")) replies["GetUserData"] = LobbyParts.Profile();
			Assert.True(GameFlow.LoginToLobby(server, lobbyState, replies));
			LobbyParts.Build();
		}
	}
}
