/// <summary>
/// 副官マスター. img is the icon sprite ("name_01"); its part before the last underscore names the
/// atlas. The skill ids join with the user's EXLV to give the skill rows ("id_01").
/// </summary>
[System.Serializable]
public class MstSubPilot : ISetting
{
	public string name;
	public string name_eng;
	public string job;
	public string age;
	public string sex;
	public string discription;
	public string img;
	public int active_skill_id;
	public int passive_skill_id;
}
