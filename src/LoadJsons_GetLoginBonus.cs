/// <summary>
/// ログインボーナス取得: the player's login bonus sheet, one row.
/// </summary>
public class LoadJsons_GetLoginBonus : ILoadJsonUserNlib<JsonData_GetLoginBonus, LoginBonusSheet>
{
	public override string getMyApiName()
	{
		return ApiTarget.Name.GetLoginBonus.ToString();
	}
}
