using System.Collections.Generic;

/// <summary>
/// ユーザー情報検索: the users whose id matches Keyword. Any data_status means nobody was found.
/// </summary>
public class LoadJsons_SearchUserFromUid : ILoadJsonUserNlib<JsonData_FindFriendData, FindUserListData>
{
	public string Keyword;
	public bool IsNotFound;

	public override string getMyApiName() { return ApiTarget.Name.SearchUserFromUid.ToString(); }

	protected override Dictionary<string, object> getNlibPostParameter()
	{
		Dictionary<string, object> param = new Dictionary<string, object>();
		param.Add("uid", Keyword);
		return param;
	}

	public override void OnDataStatus(int status)
	{
		IsNotFound = status != 0;
		base.OnDataStatus(status);
	}
}
