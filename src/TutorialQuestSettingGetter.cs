/*
 * Finds the tutorial battle setting stored under a training id.
 */
using System.Collections.Generic;

public class TutorialQuestSettingGetter : ISettingGetter<TutorialQuestSetting>
{
	public static TutorialQuestSetting GetTutorialQuestSetting(string _id)
	{
		Dictionary<string, TutorialQuestSetting> data = GetAll();
		// Checking the key first avoids the indexer's KeyNotFoundException for an unknown id.
		if (data != null && data.ContainsKey(_id))
		{
			return data[_id];
		}
		return null;
	}
}
