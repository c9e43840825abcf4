using System;
using UnityEngine;

/// <summary>
/// Event login bonus screen. The sheet comes from the GetEventLoginBonus request once it has
/// loaded.
/// </summary>
public class EventLoginBonus : LocationDefault<EventLoginBonus>
{
	public EventLoginBonusSheet GetSheet()
	{
		var loader = ILoadJsonUserNlib<JsonData_GetEventLoginBonus, EventLoginBonusSheet>.GetInstance();
		return loader != null && loader.isLoaded() ? loader.Get("0") : null;
	}

	/// <summary>
	/// True while today's event bonus is not due (already received), so the sheet is only shown.
	/// </summary>
	public static bool GetReadOnlyFlg()
	{
		UserProfile profile = ParameterUserProfile.OwnerProfile;
		if (profile == null)
		{
			return true;
		}
		return !(profile.EventNextLoginBonusDate != default(DateTime) && (profile.NowDateTime - profile.EventNextLoginBonusDate).TotalSeconds > 0);
	}
}
