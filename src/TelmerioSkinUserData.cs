/// <summary>
/// 所持衣装. The master id of a skin the user owns.
/// </summary>
[System.Serializable]
public class TelmerioSkinUserData : ISetting
{
	public int mstId { get; set; }
}
