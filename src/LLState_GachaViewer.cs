/*
 * Box display state whose back button returns to the boot state.
 */
using UnityEngine;

/*
 * ボックス表示のためのクラス
 */


public class LLState_GachaViewer : LLState_Base<GachaViewer>
{
	public LLState_GachaViewer ()
	{
	}

	public override void OnBackButton ()
	{
		BackGroundFrame.next_state = new LLState_BootFrame();
	}

}
