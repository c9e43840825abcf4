using System.Collections.Generic;
using System.Linq;
using LitJson;

/// <summary>
/// ニックネーム変更: renames the player to nickname; data_status 0 when accepted.
/// </summary>
public class LoadJsons_ChangeNickName : ILoadJsonUserNlib<JsonData, ChangeNickName>
{
	public string nickname;
	/// <summary>
	/// The server's answer: 0 when done.
	/// </summary>
	public int data_status;

	public override string getMyApiName() { return ApiTarget.Name.ChangeNickName.ToString(); }

	protected override Dictionary<string, object> getNlibPostParameter()
	{
		Dictionary<string, object> param = new Dictionary<string, object>();
		param.Add("nickname", nickname);
		return param;
	}

	public override void OnDataStatus(int status)
	{
		data_status = status;
		base.OnDataStatus(status);
	}

	/// <summary>
	/// The name the server stored, from the live request; null before its reply.
	/// </summary>
	public static ChangeNickName getChangeNickNameResult()
	{
		var loader = ILoadJsonUserDefault<ChangeNickName>.GetInstance();
		return loader == null || loader.GetAll().Count == 0 ? null : loader.GetAll().First().Value;
	}
}
