using System;
using LitJson;

/// <summary>
/// One user of the friend list or of a search result: the profile shown on the list row and in
/// the profile dialog, the friend status and the dates of the last login and of the request.
/// </summary>
[Serializable]
public class FriendData : UserProfileBase
{
	public LoadJsons_GetFriendList.FriendStatus status;
	public MyDateTime requestDate;			// 申請日 (null when there is no request)

	public int leaguePoint;
	public int maxLeaguePoint;
	public int leagueRank;
	public int titleId;

	public int inventoryNum;				// ゾイド所持数
	public int equipmentNum;				// 装備所持数
	public int battleWinCnt;
	public int battleLoseCnt;
	public int battleDrawCnt;

	public string useInventoryId;			// 使用中ゾイドID
	public int useLargeInventoryId;
	public int useLargeInventoryStatus;
	public int useSubPilotId;
	public int useSubPilotStatus;

	public FriendData()
	{
	}

	/// <summary>
	/// Each field must be present with a matching JSON type, or the casts throw. requestDate is
	/// read only when it is a JSON object.
	/// </summary>
	public FriendData(JsonData v)
	{
		gameuserId = (string)v["gameuserId"];
		nickname = (string)v["nickname"];
		level = (int)v["level"];
		lastLoginDate = new MyDateTime(v["lastLoginDate"]);
		status = (LoadJsons_GetFriendList.FriendStatus)(int)v["status"];
		if (v.ContainsKey("requestDate") && v["requestDate"] != null && v["requestDate"].IsObject)
		{
			requestDate = new MyDateTime(v["requestDate"]);
		}

		leaguePoint = (int)v["leaguePoint"];
		maxLeaguePoint = (int)v["maxLeaguePoint"];
		leagueRank = (int)v["leagueRank"];
		titleId = (int)v["titleId"];

		inventoryNum = (int)v["inventoryNum"];
		equipmentNum = (int)v["equipmentNum"];
		battleWinCnt = (int)v["battleWinCnt"];
		battleLoseCnt = (int)v["battleLoseCnt"];
		battleDrawCnt = (int)v["battleDrawCnt"];

		useInventoryId = v["useInventoryId"].ToString();
		useLargeInventoryId = (int)v["useLargeInventoryId"];
		useLargeInventoryStatus = (int)v["useLargeInventoryStatus"];
		useSubPilotId = (int)v["useSubPilotId"];
		useSubPilotStatus = (int)v["useSubPilotStatus"];
	}
}
