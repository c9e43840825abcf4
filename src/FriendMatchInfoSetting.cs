/// <summary>
/// フレンドマッチ情報の設定. The seconds between two friend match checks, and the seconds without
/// input after which the checks stop.
/// </summary>
[System.Serializable]
public class FriendMatchInfoSetting : ISetting
{
	public float RequestInterval;
	public float StopRequestTime;
}
