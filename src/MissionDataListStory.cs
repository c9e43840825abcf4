/// <summary>
/// One entry of the story mission list: the scenario it plays.
/// </summary>
public class MissionDataListStory
{
	public int mstId;
}
