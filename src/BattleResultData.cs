using System;
using System.Collections.Generic;

/// <summary>
/// Battle outcome from the server. Fields ending in _2 belong to the Empire and _1 to the Republic,
/// the same split as the EndBattle request.
/// </summary>
[Serializable]
public class BattleResultData : ISetting
{
    /// <summary> 帝国軍の土台の残り </summary>
    public int remainingBase_2;
    /// <summary> 共和国軍の土台の残り </summary>
    public int remainingBase_1;
    /// <summary> 帝国軍の獲得スコア </summary>
    public int score_2;
    /// <summary> 共和国軍の獲得スコア </summary>
    public int score_1;
    /// <summary> 勝負がついた時の時間 </summary>
    public int remainingTime;

    /// <summary> リーグのポイントの増減 </summary>
    public int leaguePointDiff;

    /// <summary>0:NULL / 1:勝利 / 2:敗北 / 3:引き分け</summary>
    public int result;

    /// <summary>
    /// The codes of result as the login check sorts them into won and lost. The numbers are the
    /// result screen's (UIViewByResultView.ResultReason): three ways to win and four to lose.
    /// </summary>
    public enum Result
    {
        WIN_CUZ_ENEMY_LOSE      = UIViewByResultView.ResultReason.Win,
        WIN_OR_LOSE_BOSS        = UIViewByResultView.ResultReason.PERFECT,
        WIN_OR_LOSE_BOSS_ESCAPE = UIViewByResultView.ResultReason.Dominant,
        LOSE_CUZ_NOBASE         = UIViewByResultView.ResultReason.Surrender,
        DRAW_OPPOWIN            = UIViewByResultView.ResultReason.Recessive,
        DRAW_OPPOLOSE           = UIViewByResultView.ResultReason.Lose,
        ESCAPE                  = UIViewByResultView.ResultReason.Disconnection,
    }

    /// <summary> コンテナID </summary>
    public int containerId;

    /// <summary> コンテナのタイプ </summary>
    //
    // 1 ブロンズ
    // 2 シルバー
    // 3 ゴールド
    // 4 ジェット
    // 5 ヘル
    public int containerType;

    /// <summary> コンテナの名前 </summary>
    public string containerName;

    /// <summary> コンテナ獲得ステータス </summary>
    public int containerGetStatus;

    /// <summary> コンテナ獲得スロット </summary>
    public int containerGetNumber;

    /// <summary> プレイヤー経験値 </summary>
    public int addExp;

    /// <summary> ベテランポイント変動 </summary>
    public int vipExp;

    /// <summary> レアポイント</summary>
    public int addRarePoint;

    /// <summary> VIP加算レアポイント</summary>
    public int vipRarePoint;

    /// <summary> レアポイント数(有料)</summary>
    public int addPaidPoint;

    /// <summary> ベテランポイント</summary>
    public string[] vipper;

    /// <summary> プレイヤーレベルが上がったかどうか </summary>
    public bool isLevelUp;

    /// <summary> プレイヤーレベル </summary>
    public int level;

    /// <summary> プレイヤー累計経験値 </summary>
    public int exp;

    /// <summary> 次のレベルまでの経験値 </summary>
    public int nextExp;

    /// <summary> リパブリック軍のパーティーID </summary>
    public int[] telmerioRepublic;

    /// <summary> エンパイア軍のパーティーID </summary>
    public int[] telmerioEmpire;

    /// <summary> チーム番号 </summary>
    public int team;

    /// <summary> 戦闘終了日時 </summary>
    public MyDateTime battleEndDate;

    public int num;

    /// <summary> isコープか</summary>
    public bool isCoop;
    /// <summary> クリックした時のゲーム内ランク </summary>
    public int oldLeagueRank;
    /// <summary> クリック後のゲーム内ランク </summary>
    public int newLeagueRank;

    /// <summary> 現在の最好ランキング保存済か否か </summary>
    public bool isFirstRankup;

    /// <summary>
    /// Per-level entries, each paired with the level in getLevel.
    /// </summary>
    public List<UpperLevelCapData> levelCap;

    /// <summary>
    /// Per-level entries, each paired with the level in getLevel.
    /// </summary>
    public List<UpperRepairItemNumData> repairItem;

    /// <summary>
    /// Rewards granted on level-up. Each entry names an item by category and itemId, with a count
    /// and the level that grants it.
    /// </summary>
    public List<LevelUpBonusData> levelUpBonus;

    public int scoreBonusLP;
    public int scoreBonusExp;
}

[Serializable]
public class LevelUpBonusData
{
    /// <summary> カテゴリ </summary>
    public int category;
    /// <summary> アイテムID </summary>
    public int itemId;
    /// <summary> 数量 </summary>
    public int count;
    /// <summary> 報酬がもらえるレベル </summary>
    public int getLevel;
}

[Serializable]
public class UpperLevelCapData
{
    public bool isLevelCap;
    public int getLevel;
}

/// <summary>リペア道具獲得数上昇中か否か、 </summary>
[Serializable]
public class UpperRepairItemNumData {
    public bool isRepairItemNum;
    public int getLevel;
}
