using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Account takeover and ID connect: the takeover screen opened from the title, and the code
	/// checks its loaders send (LoadJsons_TakeoverCheck, LoadJsons_TakeoverEnd, LoadJsons_ConnectCodeEnd).
	/// </summary>
	public class TakeoverTests : EngineTest
	{
		readonly GameServer server = new GameServer();

		public TakeoverTests()
		{
			GameFlow.NewDevice();
			Assert.True(GameFlow.BootToTitle(server));
		}

		public override void Dispose()
		{
			server.Dispose();
			base.Dispose();
		}

		static Takeover Screen { get { return LocationEntityBase<Takeover>.getInstance(); } }

		static string Shown { get { return DialogController.instance.label.text; } }

		UIInput uid, code;
		GameObject decide;

		/// <summary>
		/// A screen of the title opened by its button, with its messages from this test's file (the
		/// result: title, done, the button, then the refusals), the two fields of its prefab under
		/// its handler, and its decide button.
		/// </summary>
		void Open<T>(string button, string handler) where T : LocationEntityBase<T>
		{
			GameFlow.TitleButton(button);
			Assert.True(RunUntil(() => LocationEntityBase<T>.getInstance() != null && LocationEntityBase<T>.getInstance().isEnd_Loaded));
			var screen = LocationEntityBase<T>.getInstance().gameObject;
			Directory.CreateDirectory(Path.Combine(Application.streamingAssetsPath, "Message"));
			File.WriteAllText(Path.Combine(Application.streamingAssetsPath, "Message", "Message_TakeoverTests.xml"),
				"<root><text index='" + handler + ".DispResult'>Takeover,Done,OK,Refused,Expired,Error</text></root>");
			Messages.Remove(typeof(T).Name);
			Messages.setTable(typeof(T).Name, new Message_ja("TakeoverTests"));
			Assert.True(RunUntil(() => Messages.isLoaded(typeof(T).Name)));
			uid = LobbyParts.Parts(screen, "field_uid:UIInput," + handler).GetComponent<UIInput>();
			code = LobbyParts.Parts(screen, "field_code:UIInput," + handler).GetComponent<UIInput>();
			decide = LobbyParts.Parts(screen, "btn_decide:" + handler);
			EngineLoop.Step();
		}

		/// <summary>
		/// The id and code typed, the decide button pressed (its handler method sent): the result
		/// shown.
		/// </summary>
		string Decide(string id, string password, string method)
		{
			uid.value = id;
			code.value = password;
			decide.SendMessage(method);
			Assert.True(RunUntil(() => GameFlow.DialogShown));
			return Shown;
		}

		[Fact]
		public void TheTitlesTransferButtonOpensTheTakeoverScreenAndBackClosesIt()
		{
			GameFlow.TitleButton("Event_The_Touch_AccountTransfer");
			Assert.True(RunUntil(() => Screen != null && Screen.isEnd_Loaded));
			Assert.NotNull(GameFlow.Frame.getAdditionStateInstance<LLState_Takeover>());

			GameFlow.Frame.state.OnBackButton();
			Assert.True(RunUntil(() => Screen == null));
			Assert.Null(GameFlow.Frame.getAdditionStateInstance<LLState_Takeover>());
			Assert.False(GameFlow.DialogShown);
		}

		/// <summary>
		/// The right id and code (typed with spaces) are checked, the takeover ended with this
		/// device, and back at the title the next tap logs in as the account taken over.
		/// </summary>
		[Fact]
		public void ARightCodeEndsTheTakeoverAndTheNextTapLogsInAsThatAccount()
		{
			server.Reply("CheckTakeover", GameServer.Ok("[{}]"));
			server.Reply("EndTakeover", GameServer.Ok("[{\"gameuserId\":\"300003\"}]"));
			server.Reply("Login", GameServer.Ok("[{\"gameuser_id\":\"300003\",\"session_id\":\"" + GameFlow.Session + "\"}]"));
			Open<Takeover>("Event_The_Touch_AccountTransfer", "APEvent_Takeover");

			Assert.Equal("Done", Decide(" 12345 ", "6789 ", "Event_Takeover_Decide"));
			foreach (var api in new[] { "CheckTakeover", "EndTakeover" })
			{
				var form = server.Requests.Last(r => r.Api == api).Form;
				Assert.Equal("12345", form["uid"]);
				Assert.Equal("6789", form["code"]);
				Assert.Equal(DevelopPlayerSettings.instance.backupid, form["backup_id"]);
			}
			DialogController.ActionOfSubmit();
			Assert.True(RunUntil(() => Screen == null && GameFlow.TitleReady));

			Assert.True(GameFlow.TitleToLobby());
			Assert.Equal("300003", server.Requests.Last(r => r.Api == "Login").Form["gameuser_id"]);
			Assert.DoesNotContain(server.Requests, r => r.Api == "CreateAccount");
		}

		/// <summary>
		/// A wrong or expired code (an error reply, or a reply whose status refuses it) gets its
		/// message and ends nothing; the right code typed next then goes through.
		/// </summary>
		[Theory]
		[InlineData(1001, 0, "Error")]
		[InlineData(0, 300002, "Expired")]
		[InlineData(0, 300001, "Refused")]
		public void AWrongCodeIsRefusedWithItsMessageAndTheRightOneThenGoesThrough(int resultCode, int dataStatus, string shown)
		{
			server.Reply("CheckTakeover", r => r.Form["code"] == "6789" ? GameServer.Ok("[{}]")
				: resultCode != 0 ? GameServer.Error(resultCode, "wrong code") : GameServer.Ok("[{}]", dataStatus));
			server.Reply("EndTakeover", GameServer.Ok("[{\"gameuserId\":\"300003\"}]"));
			Open<Takeover>("Event_The_Touch_AccountTransfer", "APEvent_Takeover");

			Assert.Equal(shown, Decide("12345", "0000", "Event_Takeover_Decide"));
			Assert.DoesNotContain(server.Requests, r => r.Api == "EndTakeover");
			DialogController.ActionOfSubmit();
			Assert.True(RunUntil(() => !DialogController.IsActiveDialog));
			Assert.NotNull(Screen);

			Assert.Equal("Done", Decide("12345", "6789", "Event_Takeover_Decide"));
			Assert.Equal("6789", server.Requests.Last(r => r.Api == "EndTakeover").Form["code"]);
			Assert.Equal("300003", Account.Param.gameuser_id);
		}

		/// <summary>
		/// The ID connect screen of the title: the number and code (trimmed) are sent, and only a
		/// code that the server finds makes this device the account linked.
		/// </summary>
		[Theory]
		[InlineData(0, "Done")]
		[InlineData(2100019, "Refused")]
		[InlineData(2100021, "Expired")]
		public void AConnectCodeLinksOnlyWhenTheServerFindsIt(int dataStatus, string shown)
		{
			server.Reply("ConnectStartToApp", GameServer.Ok("[{\"gameuserId\":\"300003\"}]", dataStatus));
			Open<AndAppConnect>("Event_The_Touch_AndAppConnect", "APEvent_AndAppConnect");

			Assert.Equal(shown, Decide(" 12345", "ab12 ", "Event_AndAppConnect_Decide"));
			var request = server.Requests.Last(r => r.Api == "ConnectStartToApp");
			Assert.Equal("12345", request.Form["user_uid"]);
			Assert.Equal("ab12", request.Form["code"]);
			Assert.Equal("0", request.Form["is_check"]);
			DialogController.ActionOfSubmit();
			Assert.True(RunUntil(() => (LocationEntityBase<AndAppConnect>.getInstance() == null) == (dataStatus == 0)));
			Assert.Equal(dataStatus == 0, Account.Param.gameuser_id == "300003");
		}

		/// <summary>
		/// The other menu's issue screen: its issue button has a takeover id issued (StartTakeover),
		/// kept in the save, and the issued screen opens to show it.
		/// </summary>
		[Fact]
		public void TheIssueButtonOfTheOtherMenuIssuesATakeoverIdAndTheIssuedScreenShowsIt()
		{
			const string Date = "{\"date\":\"2030-01-02 03:04:05\",\"timezone_type\":3,\"timezone\":\"Asia/Tokyo\"}";
			var screen = SettingsTests.Screen<Lobby_OtherIdUnissued>(server, typeof(LLState_Lobby_OtherIdUnissued), new System.Collections.Generic.Dictionary<string, string> {
				{ "StartTakeover", GameServer.Ok("[{\"uid\":\"12345\",\"code\":\"6789\",\"expiration\":" + Date + "}]") } });
			// The other menu's handler, which reads the saved id.
			LobbyParts.Parts(LocationEntityBase<Lobby_Other>.getInstance().gameObject, "menu:APEvent_Lobby_Other");
			EngineLoop.Step();

			LobbyParts.Parts(screen, "btn_issue:APEvent_Lobby_OtherIdUnissued").SendMessage("Event_Select_Issue");
			Assert.True(RunUntil(() => {
				var issued = GameFlow.Frame.getAdditionStateInstance<LLState_Lobby_OtherIdIssued>();
				return issued != null && issued.isActive() && GameFlow.InLobby;
			}));
			var saved = BackGroundFrame.getSaveInstance().Read<Savedata_OtherIdIssued>();
			Assert.Equal("12345", saved.uid);
			Assert.Equal("6789", saved.code);
		}
	}
}
