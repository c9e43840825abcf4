/*
 * Finds the tutorial adventure setting stored under a training id.
 */
using System.Collections.Generic;

public class TutorialAdventureSettingGetter : ISettingGetter<TutorialAdventureSetting>
{
	public static TutorialAdventureSetting GetTutorialAdventureSetting(string _id)
	{
		Dictionary<string, TutorialAdventureSetting> data = GetAll();
		// A missing table or an absent id both give null.
		if (data != null && data.ContainsKey(_id))
		{
			return data[_id];
		}
		return null;
	}
}
