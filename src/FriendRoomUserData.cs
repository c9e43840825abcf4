/// <summary>
/// The owner of a friend room as the room list shows it: profile, record and the machine, large
/// machine and sub pilot in use.
/// </summary>
[System.Serializable]
public class FriendRoomUserData
{
	public string gameuserId;
	public string nickname;
	public int level;
	public int leaguePoint;
	public int maxLeaguePoint;
	public int leagueRank;
	public int titleId;
	public int inventoryNum;
	public int equipmentNum;
	public int battleWinCnt;
	public int battleLoseCnt;
	public int battleDrawCnt;
	public int inventoryId;
	public int useLargeInventoryId;
	public int useLargeInventoryStatus;
	public int useSubPilotId;
	public int subPilotExlv;
}
