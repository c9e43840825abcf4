/*
 * Requests recovery of event battle stamina, sending no parameters. The response gives the current
 * stamina, the amount recovered and the item used. The status code is kept in data_status so the
 * caller can compare it with already_recover.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// イベントバトルのスタミナを回復する
/// </summary>
public class LoadJsons_RecoveryEventBattlePoint : ILoadJsonUserNlib<JsonData, RecoveryEventBattleInfo>
{
    public enum DataStatus
    {
        already_recover = 2000004,              //既に回復済み
    }

    /// <summary>
    /// Holds the last status received; it is 0 until OnDataStatus runs.
    /// </summary>
    public int data_status;

    public override string getMyApiName()
    {
        return ApiTarget.Name.RecoveryEventBattlePoint.ToString();
    }

    protected override Dictionary<string, object> getNlibPostParameter()
    {
        Dictionary<string, object> data = new Dictionary<string, object>();
        return data;
    }

    /// <summary>
    /// Only records the status and does not call the base class handler.
    /// </summary>
    public override void OnDataStatus(int status)
    {
        data_status = status;
    }
}

//回復アイテムデータ
[System.Serializable]
public class RecoveryEventBattleItemData
{
    public int usedItemId;
    public int usedItemNum;
}

[System.Serializable]
public class RecoveryEventBattleInfo : ISetting
{
    public int stamina;
    public int recoveryStamina;
    public RecoveryEventBattleItemData itemData;
}
