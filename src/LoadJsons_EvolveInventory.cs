using System.Collections.Generic;
using LitJson;

/// <summary>
/// ユニット進化: evolves unit BaseUserInventoryId into EvolvedInventoryId.
/// </summary>
public class LoadJsons_EvolveInventory : ILoadJsonUserNlib<JsonData, EvolveInventoryResult>
{
	public int BaseUserInventoryId;
	public int EvolvedInventoryId;
	/// <summary>
	/// The server's answer: 0 when done.
	/// </summary>
	public int data_status;

	public override string getMyApiName() { return ApiTarget.Name.EvolveInventory.ToString(); }

	protected override Dictionary<string, object> getNlibPostParameter()
	{
		Dictionary<string, object> param = new Dictionary<string, object>();
		param.Add("base_user_inventory_id", BaseUserInventoryId);
		param.Add("evolved_inventory_id", EvolvedInventoryId);
		return param;
	}

	public override void OnDataStatus(int status)
	{
		data_status = status;
		base.OnDataStatus(status);
	}

	/// <summary>
	/// An evolution replaces the unit and spends its materials, so both are read again; the
	/// screens wait for both reloads (isFinishReload).
	/// </summary>
	public override void OnLoad()
	{
		if (data_status == 0)
		{
			MonsterManager.Reload();
			OwnerProfileManager.Reload(OwnerProfileManager.reloadtype.ownerprofile_noachive);
		}
		base.OnLoad();
	}
}
