/*
 * Builds a battle's stage info from the stage setting whose index is the given number, keeping the
 * turn limit at least one.
 */
using UnityEngine;

public class BattleStageParamsDefault : IBattleStageParams {
	StageGetter Getter{get;set;}

	public BattleStageParamsDefault(int num):base(num){
		Getter = new StageGetter (num.ToString ());
		SetStage (num);
	}

	protected override void SetStage (int num){
		// A stored max_turn of 0 or -3 becomes 1.
		info = new StageInfo {
			stage_name = Getter.name,
			max_turn = Getter.max_turn<=0?1:Getter.max_turn
		};
		Refresh ();
	}
	public override void Refresh (){
	}
}
