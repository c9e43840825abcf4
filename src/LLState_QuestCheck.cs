/*
 * A quest check state. When callback runs, the quest constructor copies the current LLState_Quest
 * start result into the given quest, hides its indicator and calls callQuestEnd.
 */
using System;
using UnityEngine;

public class LLState_QuestCheck : LLState_Base<DummyLocation>{
	public QuestCheckTelegram telegram;
    public object loadingHundle = "LLState_QuestCheck.Loading";

    public LLState_QuestCheck() { }

	public LLState_QuestCheck (int questtype, int mapid, int placeid, int questid, int level = 1, int deck = 1, int[] freeDeck = null, bool fromSave = false) { }

    public LLState_QuestCheck (Quest quest, System.Action nextAction)
    {
        LLState_Quest state = LocationEntityBase<BackGroundFrame>.getInstance().state as LLState_Quest;
        LoadBase.isLoading(true, loadingHundle);
        callback += () =>
        {
            // onclear holds only for a start result with a nonzero instanceId, and a missing
            // result becomes an empty QuestStartResult.
            quest.questtelegram.onclear = state.questtelegram.QuestStartResultData != null && state.questtelegram.QuestStartResultData.instanceId != 0;
            quest.questtelegram.QuestStartResultData = state.questtelegram.QuestStartResultData ?? new QuestStartResult();
            telegram = quest.questtelegram;

            LoadBase.isLoading(false, loadingHundle);
            callQuestEnd(nextAction);
        };
    }

	public void callQuestStart(System.Action _callback){}

    private void callQuestEnd(System.Action _callback){}
}
