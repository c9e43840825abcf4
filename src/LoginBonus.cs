using System;
using UnityEngine;

/// <summary>
/// Daily login bonus screen. The sheet comes from the GetLoginBonus request once it has loaded.
/// </summary>
public class LoginBonus : LocationDefault<LoginBonus>
{
	public LoginBonusSheet GetSheet()
	{
		var loader = ILoadJsonUserNlib<JsonData_GetLoginBonus, LoginBonusSheet>.GetInstance();
		return loader != null && loader.isLoaded() ? loader.Get("0") : null;
	}

	/// <summary>
	/// True while today's bonus is not due (already received), so the sheet is only shown.
	/// Due means the next bonus date is set and has passed, as the profile check reads it.
	/// </summary>
	public static bool GetReadOnlyFlg()
	{
		UserProfile profile = ParameterUserProfile.OwnerProfile;
		if (profile == null)
		{
			return true;
		}
		return !(profile.NormalNextLoginBonusDate != default(DateTime) && (profile.NowDateTime - profile.NormalNextLoginBonusDate).TotalSeconds > 0);
	}
}
