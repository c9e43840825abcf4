/// <summary>
/// 称号マスター. atlas and img name the title icon; icon is its sprite in the item icon atlas.
/// </summary>
[System.Serializable]
public class MstTitle : ISetting
{
	public string name;
	public string discription;
	public string atlas;
	public string img;
	public string icon;
}
