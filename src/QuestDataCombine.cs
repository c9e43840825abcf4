/// <summary>
/// The category and the quest a quest list is loaded for.
/// </summary>
public class QuestDataCombine
{
	public QuestCategList categ;
	public QuestInfo quest;
}
