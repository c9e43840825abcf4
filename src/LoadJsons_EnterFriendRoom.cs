/*
 * Builds the room-entry post parameters from the public fields and sends them to the
 * EnterFriendRoom API. When the reply's data_status is 0, it turns the reply json into RoomInfo.
 */
using System.Collections.Generic;
using LitJson;

/// <summary>
/// ルーム入室: enters the friend room RoomId on team TeamId. RoomInfo stays null when the room
/// could not be entered.
/// </summary>
public class LoadJsons_EnterFriendRoom : ILoadJsonUserNlib<JsonData, JsonData>
{
	public int UserInventoryId;
	public int SubPartsNum;
	public int LargeInventoryId;
	public int Rule_Id;
	public string Password;
	public string RoomId;
	public int TeamId;

	public BattleRoomInfo RoomInfo;

	public override string getMyApiName() { return ApiTarget.Name.EnterFriendRoom.ToString(); }

	protected override Dictionary<string, object> getNlibPostParameter()
	{
		Dictionary<string, object> param = new Dictionary<string, object>();
		param.Add("user_inventory_id", UserInventoryId);
		// SubPartsNum goes out under the key sub_pilot_id.
		param.Add("sub_pilot_id", SubPartsNum);
		param.Add("large_inventory_id", LargeInventoryId);
		param.Add("rule_id", Rule_Id);
		param.Add("room_id", RoomId);
		param.Add("team_id", TeamId);
		param.Add("password", Password);
		return param;
	}

	protected override void setParamExtensionParseBefore(ref JsonData val)
	{
		// A non-zero data_status leaves RoomInfo as it was, which is null on a new loader.
		if (response_container.data_status == 0)
		{
			RoomInfo = new BattleRoomInfo(val, true);
		}
	}
}
