using System.Collections.Generic;
using LitJson;

/// <summary>
/// 効果アイテム使用: uses item ItemId on equipment EquipId to raise its Ex level by AddExlv.
/// </summary>
public class LoadJsons_UserEffectItem : ILoadJsonUserNlib<JsonData, JsonData>
{
	public int ItemId;
	public int EquipId;
	public int AddExlv;
	/// <summary>
	/// The server's answer: 0 when done.
	/// </summary>
	public int data_status;

	public override string getMyApiName() { return ApiTarget.Name.UseEffectItem.ToString(); }

	protected override Dictionary<string, object> getNlibPostParameter()
	{
		Dictionary<string, object> param = new Dictionary<string, object>();
		param.Add("item_id", ItemId);
		param.Add("equip_id", EquipId);
		param.Add("add_exlv", AddExlv);
		return param;
	}

	public override void OnDataStatus(int status)
	{
		data_status = status;
		base.OnDataStatus(status);
	}
}
