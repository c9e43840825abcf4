/// <summary>
/// 所持称号. The master id (MstTitle) of a title the user owns.
/// </summary>
[System.Serializable]
public class userTitleList : ISetting
{
	public int mstId { get; set; }
}
