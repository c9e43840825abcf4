using LitJson;

/// <summary>
/// 戦歴一件. One entry of the battle record list, made from a saved BattleLog;
/// BattleRecordListItem keeps and shows the one it is given.
/// </summary>
[System.Serializable]
public class BattleRecordOne
{
	/// <summary>0 unset, 1 won, 2 lost (BattleLog.Result).</summary>
	public int result;
	public int breakBaseCount;
	public int leaguePoint;
	public MyDateTime battleDate;

	public BattleRecordOne(BattleLog log)
	{
		result = log.Result;
		breakBaseCount = log.BreakBaseCnt;
		leaguePoint = log.GetLeaguePoint;
		// BattleDate holds the battle's end date as MyDateTime.ToJson wrote it.
		battleDate = new MyDateTime(JsonMapper.ToObject(log.BattleDate));
	}
}
