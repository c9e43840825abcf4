/// <summary>
/// 戦歴一件. One entry of the battle record list; BattleRecordListItem keeps the one it shows.
/// </summary>
[System.Serializable]
public class BattleRecordOne
{
}
