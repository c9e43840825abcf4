/*
 * Shows one stamp in a multiplayer room and reports clicks on it: setting MstId looks up that
 * stamp's master data and draws it on the child sprite named "stamp", and Awake wires a click
 * handler that passes the same data to MatchingRoomController.
 */
using UnityEngine;

/// <summary>
/// マルチルームスタンプ
/// </summary>
public class MatchingRoomStamp : MonoBehaviour
{
	public string MstId { set { InternalCall_SetStampData(value); } }
	MstStamp _StampData = null;
	UISprite _Sprite;

	void InternalCall_ClickStamp()
	{
		// _StampData stays null until an MstId lookup succeeds.
		SingletonByMonoBehaviour<MatchingRoomController>.Instance.SelectedStampIcon(_StampData);
	}

	void InternalCall_SetStampData(string mstId)
	{
		if (ILoadJsonUserDefault<MstStamp>.GetInstance() == null ||
			ILoadJsonUserDefault<MstStamp>.GetInstance().isLoaded() == false)
		{
			Debug.LogError("MstStamp Not Instance");
			return;
		}

		_StampData = ILoadJsonUserDefault<MstStamp>.GetInstance().Get(mstId);
		if (_StampData == null)
		{
			Debug.LogError("Not Find MstStamp Data. Index:{0}", mstId);
			return;
		}

		if (_Sprite == null) _Sprite = base.gameObject.GetComponentFromTarget<UISprite>("stamp", false, true);
		UtilityUI.SetStamp(_Sprite, _StampData);
	}

	void Awake()
	{
		// The handler is bound by its method name as a string, so renaming InternalCall_ClickStamp
		// silently stops clicks.
		LPDNGUI.AddEventTrigger(gameObject, this, "InternalCall_ClickStamp", "onClick");
	}
}
