/// <summary>
/// 所持アイテム. The item's master id, its category and how many the user has.
/// </summary>
[System.Serializable]
public class GetItemUserData : ISetting
{
	public int mstId { get; set; }
	public int category { get; set; }
	public int num { get; set; }
}
