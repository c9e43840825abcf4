/*
 * Holds the resume record for sequence playback, written by LLState_VSequence.Init and read back
 * by Resume, plus a DataPreproduction source that yields an empty dictionary for every name.
 */
using UnityEngine;
using System.Collections.Generic;

/**
@brief VSequence用セーブデータ
*/
public class Savedata_VSequence 
{
    /// <summary>
    /// Null unless the sequence was started from a QuestCheckTelegram.
    /// </summary>
    public QuestCheckTelegram questtelegram;
    /**
    中断した際の state
    @note #LLState_Lobby
    @note #LLState_LoginCheck
    @note #LLState_Quest
    @note #LLState_Lobby_Dungeon
    */
    public string state;

    /**
    再生対象id
    */
    public long eventid;
}

internal class DataPreproduction : DataAccess
{
    private string _dataname;

    public DataPreproduction(string dataname) : base()
    { _dataname = dataname; }

    /// <summary>
    /// Discards its input, so getData never reflects writes.
    /// </summary>
    public override void setData(Dictionary<int, string> data)
    { }

    public override System.Collections.Generic.Dictionary<int, string> getData()
    {
        Dictionary<int, string> t = new Dictionary<int, string>();
        switch (_dataname)
        {
            case ":EnemyList":
                t = new Dictionary<int, string> { };
                break;

            case ":HealthGauge":
                t = new Dictionary<int, string> { };
                break;
        }
        return t;
    }

}
