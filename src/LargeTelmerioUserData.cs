/// <summary>
/// 所持大型ゾイド. The machine's master id and its EX level (status, 0 for none).
/// </summary>
[System.Serializable]
public class LargeTelmerioUserData : ISetting
{
	public int mstId { get; set; }
	public int status { get; set; }
}
