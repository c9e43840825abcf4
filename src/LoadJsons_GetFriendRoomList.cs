using System.Collections.Generic;
using System.Linq;
using LitJson;

/// <summary>
/// ルームリスト取得: the friend rooms that can be entered. IsNotFoundRoom is set when there are
/// none (or data_status says so).
/// </summary>
public class LoadJsons_GetFriendRoomList : ILoadJsonUserNlib<JsonData, FriendRoomRequest>
{
	public bool IsNotFoundRoom;

	public static new LoadJsons_GetFriendRoomList GetInstance()
	{
		return ILoadJsonUserDefault<FriendRoomRequest>.GetInstance() as LoadJsons_GetFriendRoomList;
	}

	public override string getMyApiName() { return ApiTarget.Name.GetFriendRoomList.ToString(); }

	protected override Dictionary<string, object> getNlibPostParameter()
	{
		return new Dictionary<string, object>();
	}

	public override void OnDataStatus(int status)
	{
		IsNotFoundRoom = status != 0;
		base.OnDataStatus(status);
	}

	public override void OnLoad()
	{
		var request = data.Count > 0 ? data.First().Value : null;
		if (request == null || request.friendRoomList == null || request.friendRoomList.Count == 0)
		{
			IsNotFoundRoom = true;
		}
		base.OnLoad();
	}
}
