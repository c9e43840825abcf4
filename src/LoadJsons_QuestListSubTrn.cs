/*
 * Loader and record type for the per-quest user data sent back by the GetQuestList API. The loader
 * posts the stored category's map id and type, overwrites each returned record's challengeFlag
 * before mapping, and keys records by questId. QuestListSubTrn adds the static helpers that filter
 * the master quests for the last selected quest and start loading the master and transaction data
 * together.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;
using LitJson;

/// <summary>
/// クエスト一覧
/// </summary>
public class LoadJsons_QuestListSubTrn : ILoadJsonUserNlib<JsonData_QuestListSubTrn,QuestListSubTrn>
{
    public QuestDataCombine target_quest_data;

    public readonly string REMOVE_JSON_PARAMS = " gone ";
    public void setCategory(QuestDataCombine quest)
    {
        Debug.Log("<color=#ff0000>quest sub trn : {0}</color>", quest.categ == null ? "empty" : quest.categ.ToString());
        target_quest_data = quest;
    }

    /// <summary>
    /// 送信先
    /// </summary>
    public override string getMyApiName()
    {
        return ApiTarget.Name.GetQuestList.ToString();
    }


    /// <summary>
    /// signの元になるパラメータ追加
    /// </summary>
    protected override void setParamExtension(ref ISetting val)
    {
        QuestListSubTrn trn = val as QuestListSubTrn;
        // Copies questId into index before the base step, so each record is indexed by its quest
        // id.
        trn.index = trn.questId;
        val = trn;
        base.setParamExtension(ref val);
    }

    protected override Dictionary<string, object> getNlibPostParameter()
    {
        Dictionary<string, object> set_param = new Dictionary<string, object>();
        // categ is dereferenced with no null check here, so setCategory must have stored a quest
        // whose category is set.
        set_param.Add("map_id", target_quest_data.categ.mapId);
        set_param.Add("type", target_quest_data.categ.type);
        return set_param;
    }

    protected override JsonData setParamPreFilter(JsonData val) {

        string field_name = "challengeFlag";

        // Every returned record gets its challengeFlag replaced by a newly constructed
        // ChallengeFlags, converted to JSON and back to JsonData; whatever the server sent in that
        // field is overwritten, and a failure on any record is swallowed so the remaining records
        // are still processed.
        foreach (JsonData jsonData in val) {
            var flags = new ChallengeFlags();
            try {
                jsonData[field_name] = JsonMapper.ToObject(JsonMapper.ToJson(flags));
            } catch (Exception) { }
        }
        return val;
    }
}

[Serializable]

public class QuestListSubTrn : QuestInfo {
    public int clear;
    public int playCount;
    public int boostType;
    public int type;
    public ChallengeFlags challengeFlag;
    public LimitConditions limitConditions;
    public string restTime;
    public ClearTimeRanking clearTimeRanking;
    public bool IsClearTimeRanking { get { return clearTimeRanking == null ? false : clearTimeRanking.openFlg; } }
    public static Dictionary<string, QuestListSub> mergeMaster() {
        Dictionary<string, QuestListSub> data = ISettingGetter<JsonData, QuestListSub>.GetAll()
            .Where(c => QuestDataUtility.lastQuestDataCombine.quest.mapId == c.Value.mapId && QuestDataUtility.lastQuestDataCombine.quest.partId == c.Value.partId || QuestDataUtility.lastQuestDataCombine.categ.type > 0)
            .ToDictionary(c => c.Key, c => c.Value);
        // A second pass drops entries whose active flag is false, so the result never holds
        // inactive quests.
        return data.Where(c => c.Value.active == true).ToDictionary(c => c.Key, c => c.Value);
    }

    public static void LoadToQuestListMerge(GameObject hundle, QuestDataCombine comb, Action callback) {
        //ファームのみ仕様
        QuestDataUtility.LoadToMasterAndTransaction<LoadJsons_QuestListSub, LoadJsons_QuestListSubTrn>(hundle, comb, callback);
    }
}
