/// <summary>
/// 戦歴の結果. The result stored in the battle log: 0 not set, 1 won, 2 lost.
/// </summary>
public static class battlestatus
{
	public enum Result
	{
		Win = 1,
		Lose = 2,
	}
}
