/*
 * Enters the tutorial dummy location, then starts an offline tutorial battle for the stored quest
 * id.
 */
using UnityEngine;

public class LLState_TutorialDummyLocation : LLState_Base<TutorialDummyLocation> {

    public LLState_TutorialDummyLocation(int _questID)
    {
        mQuestID = _questID;
    }

    public override void callActive()
    {
        base.callActive();
        Debug.LogError("callactive");
    }

    public override void Execute(){
        base.Execute();
        // The flags and quest id are set on the new battle manager before Initialize.
        SingletonByMonoBehaviour<BattleSystemManager>.CreateInstance(true);
        BattleSystemManager inst = SingletonByMonoBehaviour<BattleSystemManager>.Instance;
        inst.IsTutorialBattle = true;
        inst.TutorialQuestID = mQuestID;
        inst.IsOnlineBattle = false;
        
        inst.Initialize();

    }
    private int mQuestID = 0;
}
