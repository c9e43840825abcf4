/*
 * Plain serializable data for the owner profile: an empty JsonData subclass used as the loader's
 * type key, the battle container slots with their statuses and unlock timers, and two saved lists
 * of mission ids that have already been shown in a clear notice.
 * BattleContainerData.BattleContainerNum counts the slots whose id is non-zero.
 */
using UnityEngine;
using LitJson;
using System;

public class JsonData_OwnerProfile : JsonData
{
}

[Serializable]
public class BattleContainerData
{
	public int maxBattleContainerStockNum;
	public int battleContainer_1;
	public int battleContainerStatus_1;
	public int battleContainer_2;
	public int battleContainerStatus_2;
	public int battleContainer_3;
	public int battleContainerStatus_3;
	public int battleContainer_4;
	public int battleContainerStatus_4;
	public int unlockTargetNum;
	public int unlockRemainingTime;
	public int unlockCostMin;
	public int unlockShortenTimeMin;

	/// <summary>
	/// 保持してる数を返す
	/// </summary>
	public int BattleContainerNum
	{
		get
		{
			// A slot counts as held when its id is non-zero, and the status fields play no part,
			// so ids in slots 1 and 3 only give 2.
			var num = 0;
			if(battleContainer_1 != 0)
			{
				num++;
			}
			if(battleContainer_2 != 0)
			{
				num++;
			}
			if(battleContainer_3 != 0)
			{
				num++;
			}
			if(battleContainer_4 != 0)
			{
				num++;
			}

			return num;
		}
	}
}

/// <summary>
/// ミッションクリア通知済みミッションID
/// </summary>
[System.Serializable]
public class SaveData_Mission : ISavedata
{
	/// <summary>
	/// Starts as an empty array, so a fresh save holds no ids rather than null.
	/// </summary>
	public int[] clearStateMissionIds = new int[0];
}

/// <summary>
/// 期間限定ミッションクリア通知済みミッションID
/// </summary>
[Serializable]
public class SaveData_DailyMission : ISavedata
{
	public int[] clearStateMissionIds = new int[0];
}
