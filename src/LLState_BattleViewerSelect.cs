/*
 * Screen state for BattleViewerSelect; pressing back tells BackGroundFrame to switch next to a new
 * LLState_BootFrame(true).
 */
using UnityEngine;

public class LLState_BattleViewerSelect : LLState_Base<BattleViewerSelect>
{
	/**
	 *	Constructor
	 */
	public LLState_BattleViewerSelect()
		:base()
	{
	}

	/**
	 *	バックボタンを押したときの処理
	 */
	public override void OnBackButton()
	{
		//	BackGroundFrameに、次の状態を指示
		BackGroundFrame.next_state = new LLState_BootFrame (true);
	}
}
