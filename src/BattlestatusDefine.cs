/// <summary>
/// バトル結果の定義.
/// </summary>
public static class BattlestatusDefine
{
	/// <summary>
	/// The result code of a battle (BattleResultData.result), by how it was decided. The numbers
	/// are the result screen's (UIViewByResultView.ResultReason): three ways to win, four to lose.
	/// </summary>
	public enum Result
	{
		Victory						= UIViewByResultView.ResultReason.Win,			//勝利
		VictoryBySuriviveOverTime	= UIViewByResultView.ResultReason.Dominant,		//時間切れで優勢
		VictoryByLifeDefenseSurvive	= UIViewByResultView.ResultReason.PERFECT,		//完全勝利
		Lose						= UIViewByResultView.ResultReason.Lose,			//敗北
		LoseOverTime				= UIViewByResultView.ResultReason.Recessive,	//時間切れで劣勢
		LoseByBaseBroken			= UIViewByResultView.ResultReason.Surrender,
		LoseByLifeDefenseBroken		= UIViewByResultView.ResultReason.Disconnection,
	}
}
