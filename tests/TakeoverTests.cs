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

		void OpenTakeover()
		{
			GameFlow.TitleButton("Event_The_Touch_AccountTransfer");
			Assert.True(RunUntil(() => Screen != null && Screen.isEnd_Loaded));
		}

		/// <summary>
		/// Runs a code loader on the takeover screen and gives whether it reported success.
		/// </summary>
		bool? Send<T>(System.Action<T> set, System.Action<T, System.Action, System.Action> report) where T : Component
		{
			var loader = Screen.gameObject.AddComponent<T>();
			set(loader);
			bool? result = null;
			report(loader, () => result = true, () => result = false);
			RunUntil(() => result != null);
			return result;
		}

		bool? Check(string uid, string code)
		{
			return Send<LoadJsons_TakeoverCheck>(c => { c.uid = uid; c.code = code; }, (c, ok, error) => { c.OnSucceedDelegete = ok; c.OnErrorDelegete = error; });
		}

		[Fact]
		public void TheTitlesTransferButtonOpensTheTakeoverScreenAndBackClosesIt()
		{
			OpenTakeover();
			Assert.NotNull(GameFlow.Frame.getAdditionStateInstance<LLState_Takeover>());

			GameFlow.Frame.state.OnBackButton();
			Assert.True(RunUntil(() => Screen == null));
			Assert.Null(GameFlow.Frame.getAdditionStateInstance<LLState_Takeover>());
			Assert.False(GameFlow.DialogShown);
		}

		[Fact]
		public void ARightCodeIsCheckedThenTheTakeoverEndedWithThisDevice()
		{
			server.Reply("CheckTakeover", GameServer.Ok("[{}]"));
			server.Reply("EndTakeover", GameServer.Ok("[{\"gameuserId\":\"300003\"}]"));
			OpenTakeover();

			Assert.True(Check(" 12345 ", "6789 "));
			var check = server.Requests.Last(r => r.Api == "CheckTakeover");
			Assert.Equal("12345", check.Form["uid"]);
			Assert.Equal("6789", check.Form["code"]);
			Assert.Equal(DevelopPlayerSettings.instance.backupid, check.Form["backup_id"]);

			Assert.True(Send<LoadJsons_TakeoverEnd>(c => { c.uid = "12345"; c.code = "6789"; }, (c, ok, error) => { c.OnSucceedDelegete = ok; c.OnErrorDelegete = error; }));
			Assert.Equal(DevelopPlayerSettings.instance.backupid, server.Requests.Last(r => r.Api == "EndTakeover").Form["backup_id"]);
		}

		/// <summary>
		/// A wrong or expired code: an error reply, or a good reply whose status refuses it.
		/// </summary>
		[Theory]
		[InlineData(1001, 0)]
		[InlineData(0, 300002)]
		[InlineData(0, 300001)]
		public void AWrongCodeIsReportedAsAnError(int resultCode, int dataStatus)
		{
			server.Reply("CheckTakeover", resultCode != 0 ? GameServer.Error(resultCode, "wrong code") : GameServer.Ok("[{}]", dataStatus));
			OpenTakeover();

			Assert.False(Check("12345", "0000"));
			Assert.DoesNotContain(server.Requests, r => r.Api == "EndTakeover");
		}

		[Theory]
		[InlineData(0, true)]
		[InlineData(2100019, false)]
		[InlineData(2100021, false)]
		public void AConnectCodeLinksOnlyWhenTheServerFindsIt(int dataStatus, bool linked)
		{
			server.Reply("ConnectStartToApp", GameServer.Ok("[{\"gameuserId\":\"300003\"}]", dataStatus));
			OpenTakeover();

			Assert.Equal(linked, Send<LoadJsons_ConnectCodeEnd>(c => { c.uid = " 12345"; c.code = "ab12 "; }, (c, ok, error) => { c.OnSucceedDelegete = ok; c.OnErrorDelegete = error; }));
			var request = server.Requests.Last(r => r.Api == "ConnectStartToApp");
			Assert.Equal("12345", request.Form["user_uid"]);
			Assert.Equal("ab12", request.Form["code"]);
			Assert.Equal("0", request.Form["is_check"]);
		}
	}
}
