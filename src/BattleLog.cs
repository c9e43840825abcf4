/*
 * Defines the battle record that ResultController appends to the saved battle history, with an
 * empty SaveJsonData subclass serving as its save type.
 */
using System.Collections.Generic;

public class BattleLogSaveJsonData : SaveJsonData
{

}

public class BattleLog
{
    // メンバーリスト
    public List<int> MemberList_R = null;
    public List<int> MemberList_E = null;

    // 結果
    public int Result { get; set; }

    // 破壊した基地の数
    public int BreakBaseCnt { get; set; }

    // 獲得したリーグポイント
    public int GetLeaguePoint { get; set; }

    // 日付
    public string BattleDate { get; set; }
}
