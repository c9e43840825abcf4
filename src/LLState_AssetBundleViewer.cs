/*
 * Screen state for AssetBundleViewer; pressing back tells BackGroundFrame to switch next to a new
 * LLState_BootFrame(true).
 */
using UnityEngine;

public class LLState_AssetBundleViewer : LLState_Base<AssetBundleViewer>
{
	/**
	 *	Constructor
	 */
	public LLState_AssetBundleViewer()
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
