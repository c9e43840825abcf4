/// <summary>
/// 称号マスター. atlas and img name the title icon.
/// </summary>
[System.Serializable]
public class MstTitle : ISetting
{
	public string name;
	public string discription;
	public string atlas;
	public string img;
}
