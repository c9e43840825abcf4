using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Login, account creation and login errors: from the title tap through LLState_LoginCheck,
	/// LLState_CreateAccount and LLState_LoginError, against the test's own server.
	/// </summary>
	public class LoginTests : EngineTest
	{
		public LoginTests()
		{
			GameFlow.NewDevice();
		}

		static string[] Calls(GameServer server, params string[] apis)
		{
			return server.Requests.Select(r => r.Api).Where(apis.Contains).ToArray();
		}

		static GameServer.Request Last(GameServer server, string api)
		{
			return server.Requests.Last(r => r.Api == api);
		}

		[Fact]
		public void TheFirstLoginCreatesTheAccountKeepsItAndTheNextStartLogsInWithIt()
		{
			using (var server = new GameServer())
			{
				Assert.True(GameFlow.LoginToLobby(server));
				// Asked once, then made after the dialog's yes (skip=1); the login sends the new account.
				Assert.Equal(new[] { "CreateAccount", "CreateAccount", "Login" }, Calls(server, "CreateAccount", "Login"));
				Assert.Equal("1", Last(server, "CreateAccount").Form["skip"]);
				Assert.Equal(GameFlow.UserId, Last(server, "Login").Form["gameuser_id"]);
				Assert.Equal(GameFlow.Password, Last(server, "Login").Form["password"]);
				Assert.Equal(GameFlow.Session, Last(server, "GetUserData").Form["session_id"]);
			}

			GameFlow.NewProcess();
			using (var server = new GameServer())
			{
				Assert.True(GameFlow.BootToTitle(server) && GameFlow.TitleToLobby());
				Assert.Equal(new[] { "Login" }, Calls(server, "CreateAccount", "Login"));
				Assert.Equal(GameFlow.UserId, Last(server, "Login").Form["gameuser_id"]);
				Assert.Equal(GameFlow.Password, Last(server, "Login").Form["password"]);
			}
		}

		/// <summary>
		/// The creation reply is confirmed in a dialog: no keeps that account, while a reply that
		/// needs fixing is taken without asking; either way it is made once and logged in with.
		/// </summary>
		[Theory]
		[InlineData("")]
		[InlineData("need_fix")]
		public void TheCreatedAccountIsTakenAsRepliedWhenTheDialogIsDeclinedOrTheReplyNeedsFixing(string info)
		{
			using (var server = new GameServer())
			{
				GameFlow.BootToTitle(server, new Dictionary<string, string> {
					{ "CreateAccount", GameServer.Ok("[{\"gameuser_id\":\"200002\",\"password\":\"pw2\",\"result_info\":\"" + info + "\"}]") },
				});
				GameFlow.TapTitle();
				Assert.True(RunUntil(() => GameFlow.AgreementShown));
				BackGroundFramePrefab.Agree();
				Assert.True(RunUntil(() => GameFlow.DialogShown || Calls(server, "Login").Any()));
				Assert.Equal(info == "", GameFlow.DialogShown);
				if (info == "") DialogController.ActionOfNo();

				Assert.True(RunUntil(() => GameFlow.InLobby));
				Assert.Equal(new[] { "CreateAccount", "Login" }, Calls(server, "CreateAccount", "Login"));
				Assert.False(Last(server, "CreateAccount").Form.ContainsKey("skip"));
				Assert.Equal("200002", Last(server, "Login").Form["gameuser_id"]);
				Assert.Equal("pw2", Last(server, "Login").Form["password"]);
			}
		}

		/// <summary>
		/// An error reply to the login, or no server at the api address when the account is made:
		/// the login error dialog, whose button goes back to the title, from where the next try
		/// gets into the lobby.
		/// </summary>
		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void AFailedLoginShowsTheLoginErrorWhoseButtonLeadsBackToTheTitleForAnotherTry(bool refused)
		{
			using (var server = new GameServer())
			{
				var dead = new GameServer();
				dead.Dispose();
				GameFlow.BootToTitle(server, new Dictionary<string, string> {
					{ "Login", GameServer.Error(1001, "login failed") },
					{ "GetApiEndpoint", GameServer.Ok("[{\"api_endpoint\":\"" + (refused ? dead.Root : server.Root) + "\"}]") },
				});
				GameFlow.TapTitle();
				Assert.True(RunUntil(() => GameFlow.AgreementShown));
				BackGroundFramePrefab.Agree();
				if (!refused)
				{
					Assert.True(RunUntil(() => GameFlow.DialogShown));
					DialogController.ActionOfYes();
				}

				Assert.True(RunUntil(() => GameFlow.Frame.state is LLState_LoginError && GameFlow.DialogShown));
				Assert.Equal(LLState_LoginError.Viewtype.LOGINERROR, ((LLState_LoginError)GameFlow.Frame.state).view_type);
				Assert.Contains("ログインエラー", DialogController.instance.head_label.text);

				server.Remove("Login");
				server.Remove("GetApiEndpoint");
				DialogController.ActionOfSubmit();
				Assert.True(GameFlow.TitleToLobby());
			}
		}
	}
}
