/*
 * Finds the tutorial UI layout stored under an "objectName_aspectIndex" key.
 */
using System.Collections.Generic;

public class TutorialUISettingGetter : ISettingGetter<TutorialUISetting>
{
	public static TutorialUISetting GetTutorialUISetting(string _id)
	{
		Dictionary<string, TutorialUISetting> data = GetAll();
		// Null comes back when there is no table or the key is unknown.
		if (data != null && data.ContainsKey(_id))
		{
			return data[_id];
		}
		return null;
	}
}
