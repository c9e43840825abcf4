/*
 * Turns a horizontal drag into a page change: movement accumulates while pressed, and once its
 * horizontal size passes mSwipeRange the side control flips a page and the gesture ends.
 */
using UnityEngine;

/// <summary>
/// ガチャ: スワイプでページ切替
/// </summary>
public class GachaSwipe : MonoBehaviour {
	private bool    mPress;                  //!< 押下中フラグ
	private Vector2 mMove;                   //!< 押下中の移動量
	public  GachaTopSide mSide;              //!< 左右切替先
	private float   mSwipeRange = 100f;      //!< スワイプと判定する移動量

	/// <summary>
	/// 押下・解放時
	/// </summary>
	void OnPress(bool isPressed) {
		mMove.x = mMove.y = 0f;
		mPress = isPressed;
	}

	/// <summary>
	/// ドラッグ時
	/// </summary>
	void OnDrag(Vector2 delta) {
		if (mPress) {
			mMove += delta;
			float moveX = Mathf.Abs(mMove.x);
			// Example: drags of +60 and +50 sum to 110, past 100, so OnButtonLeft fires; a sum of
			// -110 calls OnButtonRight.
			if (moveX > mSwipeRange) {
				if (mMove.x > 0f) {
					if (mSide != null) {
						mSide.OnButtonLeft();
					}
				} else if (mSide != null) {
					mSide.OnButtonRight();
				}
				// Clearing the press stops further flips until the next press.
				OnPress(false);
			}
		}
	}
}
