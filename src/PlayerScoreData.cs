using System.Collections.Generic;

/// <summary>
/// プレイヤースコア. The player's best records per kind, best first.
/// </summary>
[System.Serializable]
public class PlayerScoreData : ISetting
{
	[System.Serializable]
	public class Rank
	{
		public int num;
	}

	public List<Rank> killRankList = new List<Rank>();
	public List<Rank> deathRankList = new List<Rank>();
	public List<Rank> damageRankList = new List<Rank>();
	public List<Rank> sKillRankList = new List<Rank>();
	public List<Rank> sSupportRankList = new List<Rank>();
	public List<Rank> pSupportRankList = new List<Rank>();
}
