using System.Collections.Generic;
using LitJson;

/// <summary>
/// ライブラリIDを取得: the units the player has ever owned (the unit catalog).
/// </summary>
public class LoadJsons_TrnMonsterLibrary : ILoadJsonUserNlib<JsonData_TrnMonsterLibrary, TrnMonsterLibrary>
{

	public override string getMyApiName() { return ApiTarget.Name.GetLibraryId.ToString(); }

	protected override Dictionary<string, object> getNlibPostParameter()
	{
		Dictionary<string, object> param = new Dictionary<string, object>();
		return param;
	}
}
