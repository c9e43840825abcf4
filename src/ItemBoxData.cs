/// <summary>
/// アイテムボックスの1件. The item's master id, its category (50 trade tickets, 60 part
/// level-up items, ...) and how many the user has.
/// </summary>
[System.Serializable]
public class ItemBoxData : ISetting
{
	public int mstId { get; set; }
	public int category { get; set; }
	public int num { get; set; }
}
