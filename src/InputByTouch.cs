/*
 * Maps Unity touch and keyboard input onto one shared enum, so callers test a single set of phases
 * whatever the source. Touch phase and touch position come only from the first touch (index 0).
 * With no touch, they report None or the zero vector. GetTouchWorldPosition passes that screen
 * position through a camera, and GetKey turns key down, held and up into Begin, Press and Ended.
 */
using UnityEngine;

/// <summary>
/// タッチ操作時におけるinput
/// </summary>
public static class InputByTouch
{
    /// <summary>
    /// タッチ情報の列挙型
    /// </summary>
    public enum TouchInfo
    {
        /// <summary>
        /// 99 lies outside TouchPhase's values, so a cast touch phase can never be mistaken for no
        /// touch.
        /// </summary>
        None = 99,          // (タッチなし) マウスやキーワードでの判定はいれません
		Begin = (int)TouchPhase.Began,
		Moved = (int)TouchPhase.Moved,
		Stationary = (int)TouchPhase.Stationary,
		Ended = (int)TouchPhase.Ended,
		Canceled = (int)TouchPhase.Canceled,
		/// <summary>
		/// 5 follows Canceled (4), so keyboard and mouse holds get a value no touch phase uses.
		/// </summary>
		Press = 5,			// キーワード, マウスクリック中の判定での使用
    }
    
    /// <summary>
    /// タッチ座標
    /// </summary>
    private static Vector3 TouchPosition = Vector3.zero;

    /// <summary>
    /// マウスボタンを押下しているかの判定. mouseButton に式を認める
    /// </summary>
    /// <param name="button"></param>
    /// <returns></returns>
    public static InputByTouch.TouchInfo GetMouseButton(int button = 0)
	{
		if (Input.touchCount > 0) {
            // The cast is valid because the enum members above reuse TouchPhase's integer values.
            return (InputByTouch.TouchInfo)Input.GetTouch(0).phase;
        }
        else {
            return InputByTouch.TouchInfo.None;
        }		
	}
    
    /// <summary>
    /// キーワード入力を受き取ります
    /// </summary>
    /// <param name="code"></param>
    /// <returns></returns>
    public static InputByTouch.TouchInfo GetKey(KeyCode code)
    {
        // GetKey is also true on the press frame, so GetKeyDown must be tested first: that frame
        // gives Begin, later held frames give Press.
        if (Input.GetKeyDown(code))
            return InputByTouch.TouchInfo.Begin;
        else if (Input.GetKey(code))
            return InputByTouch.TouchInfo.Press;
        else if (Input.GetKeyUp(code))
            return InputByTouch.TouchInfo.Ended;
        else
            return InputByTouch.TouchInfo.None;
    }
    
    /// <summary>
    /// タッチ座標を返します
    /// </summary>
    /// <returns></returns>
    public static Vector3 GetTouchPosition() {
        if (Input.touchCount > 0) {
            Touch touch = Input.GetTouch(0);
            // Only x and y are written to the shared static vector; z is never set, so it stays 0.
            TouchPosition.x = touch.position.x;
            TouchPosition.y = touch.position.y;
            return TouchPosition;
        }
        else
            return Vector3.zero;
	}

    /// <summary>
    /// タッチ位置のワールド座標を返します
    /// </summary>
    /// <param name="_camera"></param>
    /// <returns></returns>
    public static Vector3 GetTouchWorldPosition(Camera _camera)
    {
        // z is 0, which ScreenToWorldPoint takes as distance from the camera; with no touch,
        // screen point (0,0) is converted.
        return _camera.ScreenToWorldPoint( GetTouchPosition() );
    }

}
