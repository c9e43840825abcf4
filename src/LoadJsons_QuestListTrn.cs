/*
 * Loader and record type for the part list returned by the GetPartList API. The loader posts the
 * map id and type of the category stored by setCategory, keys records by partId, and empties the
 * static QuestListTrn.cache before each load is processed. LoadToQuestListMerge starts this loader
 * together with the quest list master loader.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using LitJson;

/// <summary>
/// クエスト一覧
/// </summary>
public class LoadJsons_QuestListTrn : ILoadJsonUserNlib<JsonData_QuestListTrn, QuestListTrn> {
    public QuestDataCombine target_quest_data;

    public readonly string REMOVE_JSON_PARAMS = " gone ";
    public void setCategory(QuestDataCombine quest) {
        Debug.Log("<color=#ff0000>quest trn : {0}</color>", quest.categ == null ? "empty" : quest.categ.ToString());
        target_quest_data = quest;
    }

    /// <summary>
    /// 送信先
    /// </summary>
    public override string getMyApiName() {
        return ApiTarget.Name.GetPartList.ToString();
    }


    /// <summary>
    /// signの元になるパラメータ追加
    /// </summary>
    protected override void setParamExtension(ref ISetting val) {
        QuestListTrn trn = val as QuestListTrn;
        // Each record is indexed by its part id, unlike the per-quest loader, which uses questId.
        trn.index = trn.partId;
        val = trn;
        base.setParamExtension(ref val);
    }

    protected override Dictionary<string, object> getNlibPostParameter() {
        Dictionary<string, object> set_param = new Dictionary<string, object>();
        // Needs a non-null category, since categ is read with no null check.
        set_param.Add("map_id", target_quest_data.categ.mapId);
        set_param.Add("type", target_quest_data.categ.type);
        return set_param;
    }

    public override void OnLoad() {
        // The cache is emptied before the base load runs, so entries kept from an earlier response
        // are gone when the new data is handled.
        QuestListTrn.cache.Clear();
        base.OnLoad();
    }
}

/// <summary>
/// クエストリストマスターとトランザクションデータ
/// </summary>
[Serializable]
public class QuestListTrn : QuestInfo {
    public bool isEnabled;
    public bool nextFlag;
    public int type;

    /// <summary>
    /// Static and shared by every caller: two levels of string keys mapping to QuestList records.
    /// </summary>
    public static Dictionary<string, Dictionary<string, QuestList>> cache = new Dictionary<string, Dictionary<string, QuestList>>();

    public static void LoadToQuestListMerge(GameObject hundle, QuestDataCombine comb, Action callback) {
        QuestDataUtility.LoadToMasterAndTransaction <LoadJsons_QuestList, LoadJsons_QuestListTrn>(hundle, comb, callback);
    }

}
