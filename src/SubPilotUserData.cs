/// <summary>
/// 所持副官. The sub pilot's master id and its EX level (status), which picks its skills.
/// </summary>
[System.Serializable]
public class SubPilotUserData : ISetting
{
	public int mstId { get; set; }
	public int status { get; set; }
}
