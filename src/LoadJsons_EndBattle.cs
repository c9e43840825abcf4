/*
 * Sends the end-of-battle report to the EndBattle API. Callers fill write-only properties, and
 * getNlibPostParameter packs them under the server's keys, with enums sent as integers. It turns
 * that set into one LitJson string. That string's UTF-8 bytes are encrypted in place with the
 * session key and posted as a single Base64 "enc_data" value.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using LitJson;
using UnityEngine.Assertions;

public class LoadJsons_EndBattle : ILoadJsonUserNlib<JsonData, JsonData>
{

    /// <summary>
    /// Sent as its integer value: None 0 through Draw 3. DisConnection is pinned to 5, so
    /// GeneralUnitDestory is 6 and DestoryBaseAll 7, and nothing maps to 4.
    /// </summary>
    public enum FinishReason
    {
        None,
        BaseDestory,
        TimeUp,
        Draw,
        DisConnection = 5,
        GeneralUnitDestory,
        DestoryBaseAll,
    }

    //=============================
    //変数宣言
    //=============================
    private string _RoomId;
    private FinishReason _ResultType;
    private ChrDefine.UnitTeam _WinnerTeamNum;
    private int _RemainingEmpireBase;
    private int _RemainingRepublicBase;
    private int _EmpireScore;
    private int _RepublicScore;
    private int _RemainingTime;
    /// <summary>
    /// The repair flag and the score counters are strings and are sent as given, without checks.
    /// </summary>
    private string _User_Use_Repair_Cnt;
    private string _Kill;
    private string _Death;
    private string _Damage;
    private string _S_Kill;
    private string _S_Support;
    private string _P_Support;
    private string _RetryCount;


    /// <summary> ルームID </summary>
    public string RoomId { set { _RoomId = value; } }
    /// <summary> 終了時の状態 </summary>
    public FinishReason ResultType { set { _ResultType = value; } }
    /// <summary> 勝利したチーム番号 </summary>
    public ChrDefine.UnitTeam WinnerTeamNum { set { _WinnerTeamNum = value; } }
    /// <summary> 帝国軍の基地残数 </summary>
    public int RemainingEmpireBase { set { _RemainingEmpireBase = value; } }
    /// <summary> 共和国軍の基地残数 </summary>
    public int RemainingRepublicBase { set { _RemainingRepublicBase = value; } }
    /// <summary> 帝国軍の獲得得点 </summary>
    public int EmpireScore { set { _EmpireScore = value; } }
    /// <summary> 共和国軍の獲得得点 </summary>
    public int RepublicScore { set { _RepublicScore = value; } }
    /// <summary> 勝負がついたときの残り時間 </summary>
    public int RemainingTime { set { _RemainingTime = value; } }
    /// <summary> 0.リペア未使用 / 1.リペア使用 </summary>
    public string User_Use_Repair_Cnt { set { _User_Use_Repair_Cnt = value; } }
    public string Kill { set { _Kill = value; } }
    public string Death { set { _Death = value; } }
    public string Damage { set { _Damage = value; } }
    public string S_Kill { set { _S_Kill = value; } }
    public string S_Support { set { _S_Support = value; } }
    public string P_Support { set { _P_Support = value; } }
    public string RetryCount { set { _RetryCount = value; } }


    public override string getMyApiName() { return ApiTarget.Name.EndBattle.ToString(); }

    /// <summary>
    /// Empire values go under the _2 keys and Republic values under the _1 keys, the same pairing
    /// BattleResultData reads back. Unset string fields are sent as null, and unset numbers as 0.
    /// </summary>
    protected override Dictionary<string, object> getNlibPostParameter() {
        Dictionary<string, object> paramA = new Dictionary<string, object>();
        paramA.Add("room_id", _RoomId);
        paramA.Add("result_type", (int)_ResultType);
        paramA.Add("winner_team_num", (int)_WinnerTeamNum);
        paramA.Add("remaining_base_2", _RemainingEmpireBase);
        paramA.Add("remaining_base_1", _RemainingRepublicBase);
        paramA.Add("score_2", _EmpireScore);
        paramA.Add("score_1", _RepublicScore);
        paramA.Add("remaining_time", _RemainingTime);
        paramA.Add("user_repair_cnt", _User_Use_Repair_Cnt);
        paramA.Add("kill", _Kill);
        paramA.Add("death", _Death);
        paramA.Add("damage", _Damage);
        paramA.Add("s_kill", _S_Kill);
        paramA.Add("s_support", _S_Support);
        paramA.Add("p_support", _P_Support);
        paramA.Add("user_reconnect_cnt", _RetryCount);

        var pDictionary = new Dictionary<string, object>();
        // Only the encrypted form of this JSON is posted; no parameter travels in plain form.
        string paramAstr = LitJson.JsonMapper.ToJson(paramA);

        // Account.Param.session_key must be set before this runs; with a null key enc_data is an
        // empty string.
        getCryptPostParameter(pDictionary, paramAstr, Account.Param.session_key);

        return pDictionary;
    }

    private void getCryptPostParameter(Dictionary<string, object> param, string enc, string key)
    {
        param.Add("enc_data", cryptString(enc, key));
    }

    private string cryptString(string data, string key)
    {
        if (data == null || key == null)
        {
            return string.Empty;
        }
        byte[] crypParam = System.Text.Encoding.UTF8.GetBytes(data);
        int crypParamNum = crypParam.Length;
        // cryptDataFromKey rewrites the array in place, so the Base64 covers the same byte count
        // as the UTF-8 text.
        PackUtility.cryptDataFromKey(true, crypParam, 0, crypParamNum, key, true);
        string result = System.Convert.ToBase64String(crypParam, 0, crypParamNum);
        return result;
    }
}
