/// <summary>
/// Debug screen that picks a battle to view; back returns to the title.
/// </summary>
public class BattleViewerSelect : LocationDefault<BattleViewerSelect>
{
}
