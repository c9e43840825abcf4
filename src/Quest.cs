using UnityEngine;

/// <summary>
/// The battle (quest) location. Its state, LLState_Quest, carries the telegram of the quest being
/// played; the quest menu and the battle read it from here.
/// </summary>
public class Quest : LocationDefault<Quest>
{
	public QuestCheckTelegram questtelegram
	{
		get
		{
			LLState_Quest quest = state as LLState_Quest;
			return quest != null ? quest.questtelegram : null;
		}
	}

	/// <summary>
	/// Map, part and quest ids of the telegram; null while there is none.
	/// </summary>
	public QuestInfo questInfo
	{
		get
		{
			QuestCheckTelegram telegram = questtelegram;
			if (telegram == null)
			{
				return null;
			}
			return new QuestInfo
			{
				mapId = telegram.mapid.ToString(),
				partId = telegram.partid.ToString(),
				questId = telegram.questid.ToString(),
			};
		}
	}
}
