/// <summary>
/// ニックネーム変更の結果. The nickname as the server stored it.
/// </summary>
[System.Serializable]
public class ChangeNickName : ISetting
{
	public string nickname;
}
