using System.Collections.Generic;
using LitJson;

/// <summary>
/// ユニット強化: raises unit UserInventoryId by AddLevel levels.
/// </summary>
public class LoadJsons_TuneUpInventoryLevel : ILoadJsonUserNlib<JsonData, JsonData>
{
	public int UserInventoryId;
	public int AddLevel;
	/// <summary>
	/// The server's answer: 0 when done.
	/// </summary>
	public int data_status;

	public override string getMyApiName() { return ApiTarget.Name.TuneUpInventoryLevel.ToString(); }

	protected override Dictionary<string, object> getNlibPostParameter()
	{
		Dictionary<string, object> param = new Dictionary<string, object>();
		param.Add("user_inventory_id", UserInventoryId);
		param.Add("add_level", AddLevel);
		return param;
	}

	public override void OnDataStatus(int status)
	{
		data_status = status;
		base.OnDataStatus(status);
	}

	/// <summary>
	/// A level up changes the unit and spends rare points, so both are read again; the screen
	/// waits for the profile (OwnerProfileManager.isFinishReload).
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
