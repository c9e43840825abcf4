using System.Collections.Generic;
using LitJson;

/// <summary>
/// ユニット装備: puts equipment EquipId in part slot SubPartsNumber (1 to 3) of unit UserInventoryId.
/// </summary>
public class LoadJsons_EquipInventoryParts : ILoadJsonUserNlib<JsonData, JsonData>
{
	public int UserInventoryId;
	public int SubPartsNumber;
	public int EquipId;

	public override string getMyApiName() { return ApiTarget.Name.EquipInventoryParts.ToString(); }

	protected override Dictionary<string, object> getNlibPostParameter()
	{
		Dictionary<string, object> param = new Dictionary<string, object>();
		param.Add("user_inventory_id", UserInventoryId);
		param.Add("sub_parts_number", SubPartsNumber);
		param.Add("equip_id", EquipId);
		return param;
	}
}
