using System.Collections.Generic;

public class MstPlayerLevelGetter : ISettingGetter<MstPlayerLevel>
{
	/// <summary>
	/// Returns null when no data is loaded or when the level has no row.
	/// </summary>
	public static MstPlayerLevel GetPlayerLevel(int level)
	{
		Dictionary<string, MstPlayerLevel> data = GetAll();
		string key = level.ToString();
		if (data != null && data.ContainsKey(key))
		{
			return data[key];
		}
		return null;
	}
}
