using System.Collections.Generic;
using LitJson;

/// <summary>
/// 装備ライブラリID取得: the equipment the player has ever owned (the parts catalog).
/// </summary>
public class LoadJsons_EquipLibrary : ILoadJsonUserNlib<JsonData_EquipLibrary, EquipLibrary>
{

	public override string getMyApiName() { return ApiTarget.Name.GetEquipLibraryId.ToString(); }

	protected override Dictionary<string, object> getNlibPostParameter()
	{
		Dictionary<string, object> param = new Dictionary<string, object>();
		return param;
	}
}
