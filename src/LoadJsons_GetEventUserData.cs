/*
 * Requests the player's event data with no parameters. When at least one row arrives, it copies
 * stamina, its maximum and both recovery timers into the Lobby_CoopBattleConfig singleton before
 * running the base OnLoad. data_status keeps the last status code. The nested DataStatus hides the
 * base one and names 2000003 event_not_open.
 */
#pragma warning disable 0219
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;

public class LoadJsons_GetEventUserData : ILoadJsonUserNlib<JsonData, EventUserData>
{
    public int data_status;
    public new enum DataStatus
    {
        event_not_open = 2000003
    }

    public override string getMyApiName()
    {
        return ApiTarget.Name.GetEventUserData.ToString();
    }

    protected override Dictionary<string, object> getNlibPostParameter()
    {
        return new Dictionary<string, object>();
    }

    public override void OnDataStatus(int status)
    {
        data_status = status;
    }
    public override void OnLoad()
    {
        System.Collections.Generic.Dictionary<string, EventUserData> dic = GetAll(true);
        // A null or empty result leaves the lobby's values unchanged, and the base OnLoad still
        // runs.
        if (dic != null && dic.Count > 0) {
            EventUserData data = dic.First().Value;
            //ゲームにデータ反映
            SingletonByMonoBehaviour<Lobby_CoopBattleConfig>.Instance.BP = data.stamina;
            SingletonByMonoBehaviour<Lobby_CoopBattleConfig>.Instance.BPMax = data.maxStamina;
            SingletonByMonoBehaviour<Lobby_CoopBattleConfig>.Instance.BPRecoverElapsedTime = data.recoverElapsedTime;
            SingletonByMonoBehaviour<Lobby_CoopBattleConfig>.Instance.BPRecoverTime = data.recoverTime;
        }
        base.OnLoad();
    }
}

/// <summary>
/// An event ranking entry: rank and accumulated point total.
/// </summary>
public class EventUserRankingInfo
{
    public int rank;
    public long point;
}

/// <summary>
/// Event stamina state, a result-display flag, ranking and whether the event is running, as sent by
/// the server.
/// </summary>
[Serializable]
public class EventUserData : ISetting
{
    /// <summary> スタミナ </summary>
    public int stamina;
    /// <summary> スタミナ最大値 </summary>
    public int maxStamina;
    /// <summary> 最終で減っていったスタミナを計算した日時 </summary>
    public MyDateTime lastUpdateStaminaDate;
    /// <summary> 0スタミナになってから回復する時間 </summary>
    public int recoverElapsedTime;
    /// <summary> スタミナ回復量が1増えるたびにかかる回復時間 </summary>
    public int recoverTime;
    /// <summary> イベント更新のときのゲーム内時間 </summary>
    public MyDateTime nowDataTime;
    /// <summary> リザルト表示を一度以上確認したか </summary>
    public bool resultDispFlg;
    /// <summary> ランキング情報 </summary>
    public EventUserRankingInfo ranking;
    /// <summary> イベント開催中か否か </summary>
    public bool isEventHold;
}
