/*
 * Runs the battle tab of the lobby and its own set of battle sub-screens. On activation it can
 * start a player guide, locking the lobby footer until the guide's completion action unlocks it.
 * changeLobbyState switches among the sub-screens in states and records the chosen one in
 * currentLobbyState. Execute holds a loading flag until the state's callbacks run.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class LLState_Lobby_Battle : LLState_Lobby_Base<Lobby_Battle>{

    //------------------------------------------------------------------
    // PlayerGuide主管   ロビーの戦闘のコルーチンを呼んだフラグ
    //------------------------------------------------------------------
    bool mCCAGWFlag;
    // PlayerGuide主管   プレイヤーガイドのラベル名
    string mCCAGWGuide;
    // PlayerGuide主管   チュートリアルが終わったときの処理
    System.Action mCCAGWAction;

    //------------------------------------------------------------------
    // コルーチンを呼ぶ
    //------------------------------------------------------------------
    public override void callActive()
    {
        // base.callActive only starts the fade coroutine, so the code below runs before the panel
        // has finished activating.
        base.callActive();
        LLState_Lobby_BattleSetting.eventBattle = false;

        // Only the guide coroutine, or a missing coroutine root, clears this flag. The early return and the path without a guide
        // window leave it set, so later activations skip the guide check.
        if (mCCAGWFlag == false)
        {
            mCCAGWFlag = true;
            mCCAGWAction = null;

            // The guide is skipped when IsIntoWindow is false or when the battle guide label is
            // already cleared.
            if (APEvent_PlayerGuide.IsIntoWindow())
            {
                mCCAGWGuide = ".PGuide_Battle";
                if (APEvent_PlayerGuide.isClear(mCCAGWGuide))
                {
                    return;
                }

                SystemBase<LobbyFooterController>.Instance.ExecuteLock();

                mCCAGWAction = () =>
                {
                    SystemBase<LobbyFooterController>.Instance.ExecuteUnLock();
                };

                System.Collections.IEnumerator RET = this.Coroutine_CallActive_GuideWait();

                // With no coroutine root, the footer is unlocked at once and the flag cleared, so
                // the guide is tried again on the next activation.
                if (PlayerGuide.CorutineRoot)
                {
                    PlayerGuide.CorutineRoot.StartCoroutine(RET);
                }
                else
                {
                    mCCAGWAction();
                    mCCAGWFlag = false;
                }
            }
        }
    }

    //------------------------------------------------------------------
    // プレイヤーガイド連携コルーチン
    //------------------------------------------------------------------
    System.Collections.IEnumerator Coroutine_CallActive_GuideWait()
    {
        // The label is checked again because it can be cleared by the time the coroutine runs; the
        // loop lets a guide that is already running finish before this one opens.
        if (!string.IsNullOrEmpty(this.mCCAGWGuide) && !APEvent_PlayerGuide.isClear(this.mCCAGWGuide))
        {
            while (APEvent_PlayerGuide.IsPlayerGuideExec()) { yield return true; }

            APEvent_PlayerGuide.OnPlayerGuide(this.mCCAGWGuide, true, this.mCCAGWAction, false);
        }

        this.mCCAGWFlag = false;
    }
	ILocationLoaderOnState[] states
		= new ILocationLoaderOnState[]{
			new LLState_Lobby_BattleSetting(false)
			,new LLState_Lobby_BattleStageSelect(false)
			,new LLState_Lobby_BattleLists(false)
			,new LLState_Lobby_BattlePilot(false)
			,new LLState_Lobby_BattleLarge(false)
			,new LLState_Lobby_BattleCoopInfo()
			, new LLState_Lobby_BattleEventInfo(false)
			,new LLState_Lobby_BattleShowRanking(false)
			,new LLState_Lobby_BattleShowRankingReward(false)
			,new LLState_Lobby_BattleMatchingSelect()
			,new LLState_Lobby_CoopBattleSetting(false)
			,new LLState_Lobby_BattleTrainingSelect(false)
			, new LLState_Lobby_BattleTrainingInfo()
		};

	public LLState_Lobby_Battle(bool startup_setactive = false):base(startup_setactive){
	}
	public System.Type currentLobbyState{get;set;}
	public override ILocationLoaderOnState[] subStateArray(){
		return states;
	}
	public override void changeSubState(System.Type t){
		changeLobbyState(t);	
	}


	/// <summary>
	/// Unlike the lobby's version, a loaded sibling that is already inactive is removed from
	/// BackGroundFrame instead of being deactivated again, while an active one is faded out.
	/// </summary>
	public void changeLobbyState(System.Type t){
		foreach (ILocationLoaderOnState s in states){
			if (LocationEntityBase<BackGroundFrame>.getInstance().getAdditionStateInstance(s.GetType()) == null){
				if (s.GetType() == t){
					Debug.Log("changeLobbyState  ...{0}, {1}", s.GetType(), t);
					currentLobbyState = t;					
					s.SetConstructor(true);
					BackGroundFrame.additive_state = s;
					s.callActive();
					//実行
				}
			}else{
				if (s.GetType() == t){
					Debug.Log("changeLobbyState  ...{0}, {1}", s.GetType(), t);
					currentLobbyState = t;
					s.callActive();					
				}else if (s.isActive() == false){
					LocationEntityBase<BackGroundFrame>.RemoveLocation(s);		
				}else{
					s.callNonActive();
				}

			}
		}
    }

	public override void Close(){
		base.Close();
	}
	/// <summary>
	/// The loading flag is keyed by this instance and cleared by a callback added here, after the
	/// ones from the constructor.
	/// </summary>
	public override void Execute(){
		LoadBase.isLoading(true, this);
        callback += () => {
			LoadBase.isLoading(false, this);
		};
		base.Execute();
	}
}
