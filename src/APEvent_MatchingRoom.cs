/*
 * Forwards the matching room's lower-right button presses (ready, leave and stamp) to the
 * MatchingRoomController singleton. Each handler holds no state and returns without doing anything
 * when no controller exists.
 */
using UnityEngine;

//----------------------------------------------------------------------------------------------------------------
//
//
//                            マッチングルーム（SceneName: com.lanterio.ufo.matchingroom )用のイベント群です
//
//
//----------------------------------------------------------------------------------------------------------------
public class APEvent_MatchingRoom : AttachPrefabEvent_Base {

	//--------------------------------------------------------------------------------------------------
	//
	//													コントローラからのイベント系統
	//
	//--------------------------------------------------------------------------------------------------


	//--------------------------------------------------------------------------------------------------
	//										右下のボタン
	//--------------------------------------------------------------------------------------------------

	// 右下の緑ボタン押下
	public void EventSelectReady()
	{
		// The HasInstance check lets a press that arrives before the controller is created, or
		// after it is torn down, do nothing instead of reaching a missing instance.
		if( !SingletonByMonoBehaviour<MatchingRoomController>.HasInstance() )
			return;

		SingletonByMonoBehaviour<MatchingRoomController>.Instance.SetReady();
	}

	// 右下の赤ボタン押下
	public void EventSelectLeave()
	{
		if( !SingletonByMonoBehaviour<MatchingRoomController>.HasInstance() )
			return;

		SingletonByMonoBehaviour<MatchingRoomController>.Instance.Leave();
	}

	// 右下のスタンプボタン押下
	public void EventSelectStamp()
	{
		if( !SingletonByMonoBehaviour<MatchingRoomController>.HasInstance() )
			return;

		SingletonByMonoBehaviour<MatchingRoomController>.Instance.SelectedStampWindow();
	}

}
