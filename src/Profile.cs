/// <summary>
/// Profileのデータクラス
/// </summary>
[System.Serializable]
public class Profile : ISetting
{
	//詳細
	public string detail;
	
}
