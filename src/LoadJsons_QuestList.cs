/*
 * Loader for the quest list master; setCategory must run first, because the resource name and the
 * values filled into each record are taken from the stored category. A category with a positive
 * type selects a type-specific resource; otherwise the map id picks it, falling back to 1.
 */
using UnityEngine;
using System;
using LitJson;

public class LoadJsons_QuestList : ILoadJsonUserDefault<QuestList> {

    public QuestDataCombine target_quest_data;
    /// <summary>
    /// {1:d3} pads the number to three digits, so base name X with map id 7 gives "X_007".
    /// </summary>
    private static readonly string file_format = "{0}_{1:d3}";
    public void setCategory(QuestDataCombine quest) {
        Debug.Log("<color=#ff0000>quest : {0}</color>", quest.categ == null ? "empty" : quest.categ.ToString());
        target_quest_data = quest;
    }

    public override string getMyApiName() {
        // A positive type wins over mapId: type 2 gives "<base>_Type_002" whatever the map id is.
        if (target_quest_data.categ != null && target_quest_data.categ.type > 0) {
            return string.Format(file_format, base.getMyApiName() + "_Type", target_quest_data.categ.type);
        } else {

			Debug.Log("<color=#ff0000>getMyApiName      : {0}</color>", base.getMyApiName());
			Debug.Log("<color=#ff0000>target_quest_data : {0}</color>", target_quest_data.categ == null || String.IsNullOrEmpty(target_quest_data.categ.mapId) ? 1 : int.Parse(target_quest_data.categ.mapId));

			// A null category or an empty mapId uses 1, so the name ends in "_001"; a mapId that
			// is not an integer makes int.Parse throw.
			return string.Format(file_format, base.getMyApiName(), target_quest_data.categ == null || String.IsNullOrEmpty(target_quest_data.categ.mapId) ? 1 : int.Parse(target_quest_data.categ.mapId));
            
        }
    }

    protected override void setParamExtension(ref ISetting val) {
        QuestList over = val as QuestList;
        // Uses the same fallback as getMyApiName, so each record's mapId matches the resource it
        // came from; partId is then copied from the record's index.
        over.mapId = target_quest_data.categ == null || String.IsNullOrEmpty(target_quest_data.categ.mapId) ? "1" : target_quest_data.categ.mapId;
        over.partId = over.index;
        base.setParamExtension(ref val);
    }
}

[Serializable]
public class QuestList : QuestInfo {

	public string name;
    public string mapInventoryId;
	public bool isEnabled;
    public bool nextFlag;
}
