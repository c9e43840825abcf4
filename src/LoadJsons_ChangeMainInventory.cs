/*
 * Posts one unit id to the ChangeMainInventory API; both type arguments are JsonData, so the reply
 * rows stay untyped json.
 */
using System.Collections.Generic;
using LitJson;

/// <summary>
/// 編成Zoidsをメインに登録: makes the unit UserInventoryId the main one.
/// </summary>
public class LoadJsons_ChangeMainInventory : ILoadJsonUserNlib<JsonData, JsonData>
{
	public int UserInventoryId;

	public override string getMyApiName() { return ApiTarget.Name.ChangeMainInventory.ToString(); }

	protected override Dictionary<string, object> getNlibPostParameter()
	{
		Dictionary<string, object> param = new Dictionary<string, object>();
		// The id is sent as it stands, as 0 when the field was never set.
		param.Add("user_inventory_id", UserInventoryId);
		return param;
	}
}
