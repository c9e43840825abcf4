/// <summary>
/// One entry of a mission list: the mission (detail) and the user's progress on it (data, null
/// while there is none).
/// </summary>
public class MissionItemList
{
	public MissionDetail detail;
	public MissionDetailData data;
}
