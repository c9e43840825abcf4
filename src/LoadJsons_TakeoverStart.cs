using System.Collections.Generic;

/// <summary>
/// 引き継ぎ条件通知API
/// </summary>
public class LoadJsons_TakeoverStart : ILoadJsonUserNlib<JsonData_TakeoverStart, TakeOverStart>
{
	/// <summary> 通信先の登録名 </summary>
	public override string getMyApiName()
	{
		// The request body is empty, with no account or device fields.
		return ApiTarget.Name.StartTakeover.ToString();
	}
	/// <summary> ゲームサーバーに渡すパラメータ </summary>
	protected override Dictionary<string, object> getNlibPostParameter()
	{
		//引数なし
		return new Dictionary<string, object>
		{
		};
	}
}
