/*
 * Resets the UIScrollView on this object each time it is enabled, unless other code has asked for
 * that one reset to be skipped.
 */
using UnityEngine;

/// <summary>
/// ScrollViewを有効になったときに座標をリセットする
/// 例：キャスト画面から戻った時にスクロール座標が残ったままなど防止
/// </summary>
public class BRINENEX_StartScrollViewReset : MonoBehaviour {

    bool mIsReset = true;			//	OnEnableリセットスイッチフラグ

    public bool IsReset {
        set { this.mIsReset = value; }
    }

    void OnEnable() {
        //  外部からのスイッチフラグによって抜ける
        if(this.mIsReset != true) {
            this.mIsReset = true;
            return;
        }

        UIScrollView scrollView = this.gameObject.transform.GetComponent<UIScrollView>();
        if(scrollView != null) {
            scrollView.ResetPosition();
        }
    }	
}
