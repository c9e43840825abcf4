using System.Collections.Generic;
using LitJson;

/// <summary>
/// 編成Zoidsにスキンを登録: dresses the unit UserInventoryId in skin SkinId; the reply row is the changed unit.
/// </summary>
public class LoadJsons_ChangeInventorySkin : ILoadJsonUserNlib<JsonData, ChangeInventorySkin_TrnMonster>
{
	public int UserInventoryId;
	public int SkinId;

	public override string getMyApiName() { return ApiTarget.Name.ChangeInventorySkin.ToString(); }

	protected override Dictionary<string, object> getNlibPostParameter()
	{
		Dictionary<string, object> param = new Dictionary<string, object>();
		param.Add("user_inventory_id", UserInventoryId);
		param.Add("skin_id", SkinId);
		return param;
	}
}
