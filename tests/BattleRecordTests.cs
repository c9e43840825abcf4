using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The battle record: the logs that the login saves from the server's receivable battle
	/// results (LLState_LoginCheck) are listed by the home's record button (Lobby_BattleRecord,
	/// BattleRecordListItem), newest first. The screen's prefab parts are built by the test.
	/// </summary>
	public class BattleRecordTests : EngineTest
	{
		static string Result(int result, int remainingBase, int leaguePoint, string date)
		{
			return GameServer.Ok("[{\"result\":" + result + ",\"team\":1,\"remainingBase_1\":" + remainingBase + ",\"remainingBase_2\":" + remainingBase
				+ ",\"leaguePointDiff\":" + leaguePoint + ",\"telmerioRepublic\":[1],\"telmerioEmpire\":[2],\"battleEndDate\":{\"date\":\"" + date
				+ "\",\"timezone_type\":3,\"timezone\":\"Asia/Tokyo\"}}]");
		}

		[Fact]
		public void TheRecordButtonListsTheBattlesSavedAtLoginNewestFirst()
		{
			SaveGameList<BattleLog, BattleLogSaveJsonData>.cache = null;
			using (var server = new GameServer())
			{
				// Battle r1 won (7) breaking two bases, r2 lost (3) breaking none.
				server.Reply("GetBattleResult", req => req.Form["room_id"] == "r1" ? Result(7, 1, 12, "2030-01-02 03:04:05") : Result(3, 3, -5, "2030-01-03 04:05:06"));
				LobbyParts.Lobby(server, new Dictionary<string, string> { { "GetReceivableBattleResult", GameServer.Ok("[{\"battleLogIds\":[\"r1\",\"r2\"]}]") } });
				LobbyParts.Send("APEvent_Lobby_Home", "Event_Select_BattleRecord");
				Assert.True(RunUntil(() => LocationEntityBase<Lobby_BattleRecord>.getInstance()));
				var screen = LocationEntityBase<Lobby_BattleRecord>.getInstance().gameObject;
				LobbyParts.Parts(screen, "scroll_view:UIPanel", "scroll_view/grid:UIGrid", "item_00/date:UILabel", "item_00/result/win", "item_00/result/lose",
					"item_00/base:UILabel", "item_00/point:UILabel");
				Assert.True(RunUntil(() => screen.GetComponentsInChildren<BattleRecordListItem>().Length == 2));
				var rows = screen.GetComponentsInChildren<BattleRecordListItem>().Select(row => string.Join(" ",
					row.GetComponentsInChildren<UILabel>().Select(l => l.text).Concat(new[] { row.transform.Find("result/win").gameObject.activeSelf ? "won" : "lost" })));
				Assert.Equal(new[] { "2030/01/03 04:05 0 -5 lost", "2030/01/02 03:04 2 12 won" }, rows);
				Assert.False(screen.transform.Find("item_00").gameObject.activeSelf);
			}
		}
	}
}
