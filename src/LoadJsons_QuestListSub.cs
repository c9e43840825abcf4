/*
 * Loader and record type for the per-quest master list. The loader chooses its resource from the
 * category stored by setCategory, which must be called first, and QuestListSub holds each quest's
 * master values along with small helpers that derive its display state and boost type from the
 * numeric fields.
 */
using UnityEngine;
using System;
using LitJson;

public class LoadJsons_QuestListSub : ILoadJsonUserDefault<QuestListSub> {

    public QuestDataCombine target_quest_data;
    private static readonly string file_format = "{0}_{1:d3}";
    public void setCategory(QuestDataCombine quest) {
        Debug.Log("<color=#ff0000>quest sub : {0}</color>", quest.categ == null ? "empty" : quest.categ.ToString());
        target_quest_data = quest;
    }

    public override string getMyApiName() {
        if (target_quest_data.categ != null && target_quest_data.categ.type > 0) {
            return string.Format(file_format, base.getMyApiName() + "_Type", target_quest_data.categ.type);
        } else {
            // Unlike the quest list loader, the fallback number comes from categ.index rather than
            // mapId: a null category gives 1, and index "12" gives "<base>_012".
            return string.Format(file_format, base.getMyApiName(), target_quest_data.categ == null ? 1 : int.Parse(target_quest_data.categ.index));

        }
    }

    protected override void setParamExtension(ref ISetting val) {
        base.setParamExtension(ref val);
    }
}

[Serializable]
public class QuestListSub : QuestInfo {
    public string name;
	public int level;
	public int stamina;
	public string remain;
	public int clear;
	public int playCount;
	public int boostType;
	public bool current;
	public bool isEnabled;
    public bool active;
    public int sort;
    public LimitConditions limitConditions;
    public ClearTimeRanking clearTimeRanking;
    /// <summary>
    /// False when no ranking object was received, otherwise the ranking's openFlg.
    /// </summary>
    public bool IsClearTimeRanking { get { return clearTimeRanking == null ? false : clearTimeRanking.openFlg; } }
    public ChallengeFlags challengeFlags = new ChallengeFlags();
    /// <summary>
    /// stateLabels and stateColors both have six entries; the last four colors are the same green.
    /// </summary>
    public string[] stateLabels = { "New", "Clear", "EXPアップ", "Drop UP!", "TPアップ", "消費EN減少" };
    public Color[] stateColors = {
        new Color(236F / 255F, 47F / 255F, 47F / 255F),     
        new Color(255F / 255F, 222F / 255F, 23F / 255F),    
        new Color(0F          , 205F / 255F, 1F / 255F),    
        new Color(0F          , 205F / 255F, 1F / 255F),    
        new Color(0F          , 205F / 255F, 1F / 255F),   
        new Color(0F          , 205F / 255F, 1F / 255F),  
    };

    public enum boostTypeEnum {
        none        = 0, //アップではない
        exp         = 1, //経験値アップ
        drop        = 2, //ドロップアップ
        money       = 3, //賞金アップ
        ap          = 4, //AP使用量ダウン
    }

    public static void SetEventDetail() {
    }

    public static void HiddenButtons() {
    }

    public QuestListSub.boostTypeEnum getBootType {
        get {
            // Parses the number's text, so boostType 2 gives drop; Enum.Parse also accepts a
            // number with no named member, so 7 returns (boostTypeEnum)7 instead of throwing.
            return (QuestListSub.boostTypeEnum)Enum.Parse(typeof(QuestListSub.boostTypeEnum), boostType.ToString());
        }
    }

    public int stateindex {
        get {
            // With boostType 0 or less the result is clear, so a quest with clear 0 gives 0 and
            // with clear 1 gives 1; otherwise boostType is shifted by one, so exp (1) gives 2 and
            // ap (4) gives 5.
            return boostType <= 0 ? clear : (1 + boostType);
        }
    }

    public void SetClearTimeRanking()
    {
    }
}
