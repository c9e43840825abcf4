using System.Collections.Generic;
using LitJson;

/// <summary>
/// ルーム作成: makes a friend room for TeamUserMaxCount players per team. The reply row is the
/// room (BattleRoomInfo with team and password); any data_status is an error.
/// </summary>
public class LoadJsons_CreateFriendRoom : ILoadJsonUserNlib<JsonData, JsonData>
{
	public int UserInventoryId;
	public int SubPartsNum;
	public int LargeInventoryId;
	public int Rule_Id;
	public string Password;
	public int TeamUserMaxCount;

	public BattleRoomInfo RoomInfo;
	public bool IsError;

	public override string getMyApiName() { return ApiTarget.Name.CreateFriendRoom.ToString(); }

	protected override Dictionary<string, object> getNlibPostParameter()
	{
		Dictionary<string, object> param = new Dictionary<string, object>();
		param.Add("user_inventory_id", UserInventoryId);
		param.Add("sub_pilot_id", SubPartsNum);
		param.Add("large_inventory_id", LargeInventoryId);
		param.Add("rule_id", Rule_Id);
		param.Add("team_user_max_count", TeamUserMaxCount);
		param.Add("password", Password);
		return param;
	}

	protected override void setParamExtensionParseBefore(ref JsonData val)
	{
		RoomInfo = new BattleRoomInfo(val, true);
	}

	public override void OnDataStatus(int status)
	{
		IsError = status != 0;
		base.OnDataStatus(status);
	}

	public override void OnError(object message)
	{
		IsError = true;
		base.OnError(message);
	}
}
