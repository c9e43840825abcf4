using System;
using UnityEngine;

/// <summary>
/// Daily login bonus screen. The location loads the sheet (LoadJsons_GetLoginBonus) with itself.
/// </summary>
public class LoginBonus : LocationDefault<LoginBonus>
{
	protected override ILoadStreamUserCollection<LoginBonus> getLSUserCollectionClass()
	{
		return collection ?? (collection = new LSUser_LoginBonus<LoginBonus>() { gameObject = gameObject });
	}

	ILoadStreamUserCollection<LoginBonus> collection;

	bool bonusCalled;

	/// <summary>
	/// Once the sheet has set today's stamp and both prefabs are attached, today's bonus is
	/// stamped and its window opened (a read-only day is only shown), once. The pilot is the
	/// president of the other menu.
	/// </summary>
	void Update()
	{
		var controller = SystemBase<LoginBonusController>.Instance;
		if (!bonusCalled && controller != null && controller.CheckReady())
		{
			bonusCalled = true;
			controller.CallBonus(GetReadOnlyFlg(), "11");
		}
	}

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

public class LSUser_LoginBonus<T> : ILoadStreamUserCollection<T>
{
	public override Type[] List()
	{
		return new Type[]
		{
			typeof(LoadJsons_GetLoginBonus),
		};
	}
}
