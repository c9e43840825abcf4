/*
 * Finds one tutorial step by its "questId_step" key.
 */
using System.Collections.Generic;

public class TutorialSettingGetter : ISettingGetter<TutorialSetting>
{
	public static TutorialSetting GetTutorialSetting(string _id)
	{
		Dictionary<string, TutorialSetting> data = GetAll();
		// Gives null rather than throwing when GetAll has no table or the step is absent.
		if (data != null && data.ContainsKey(_id))
		{
			return data[_id];
		}
		return null;
	}
}
