/*
 * Data shapes for the quest start response: the player's and enemy's monster decks with their
 * equipment, an instance id, and a status block with stamina, points, update times and battle
 * data. QuestStartResult is what LoadJsons_QuestStart.getQuestStartResult returns.
 */
using UnityEngine;

/// <summary>
/// クエスト開始情報
/// </summary>
[System.Serializable]
public class QuestStartResult : ISetting {
    public TrnMonster[] deckData;
    public equipDeckData[] equipDeckData;
    public TrnMonster[] deckDataEnemy;
    public equipDeckData[] equipDeckDataEnemy;

    public int instanceId { get; set; }
    public ApiRes_QuestStatus status{ get; set; }

    public QuestStartResult() {
    }
}

/// <summary>
/// デッキ情報
/// </summary>
[System.Serializable]
public class equipDeckData:ISetting
{
    /// <summary>
    /// ユーザー装備ID
    /// </summary>
    public int userEquipId;
    /// <summary>
    /// レベル
    /// </summary>
    public int level;
    /// <summary>
    /// 経験値
    /// </summary>
    public int exp;
    /// <summary>
    /// レア度
    /// </summary>
    public int rare;
    /// <summary>
    /// 装備ID
    /// </summary>
    public int equipId;
    public bool locked;
    public string effect;
}

public class ApiRes_QuestStatus {
    public int stamina;
    public int friendPoint;
    public MyDateTime lastUpdateStaminaDate;
    public int battlePoint;
    public MyDateTime lastUpdatePointDate;
    public int battleState;
    /// <summary>
    /// XmlIgnore keeps the raw LitJson battleData out of XmlSerializer output.
    /// </summary>
    [System.Xml.Serialization.XmlIgnore]
    public LitJson.JsonData battleData;
    public MyDateTime eventEndDate;

}
