/*
 * Finds one tutorial unit's weapon list by its key.
 */
using System.Collections.Generic;

public class TutorialWeaponSettingGetter : ISettingGetter<TutorialWeaponSetting>
{
	public static TutorialWeaponSetting GetTutorialWeaponSetting(string _id)
	{
		Dictionary<string, TutorialWeaponSetting> data = GetAll();
		// A missing table or key gives null, so callers check before reading weaponids.
		if (data != null && data.ContainsKey(_id))
		{
			return data[_id];
		}
		return null;
	}
}
