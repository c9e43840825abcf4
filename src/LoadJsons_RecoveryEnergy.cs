using System.Collections.Generic;
using LitJson;

/// <summary>
/// エネルギー回復: refills the stamina for points or an item; the reply row is the new balance.
/// </summary>
public class LoadJsons_RecoveryEnergy : ILoadJsonUserNlib<JsonData_RecoveryEnergy, RecoveryEnergy>
{

	public override string getMyApiName() { return ApiTarget.Name.RecoveryEnergy.ToString(); }

	protected override Dictionary<string, object> getNlibPostParameter()
	{
		Dictionary<string, object> param = new Dictionary<string, object>();
		return param;
	}
}
