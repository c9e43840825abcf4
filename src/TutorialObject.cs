/// <summary>
/// 仮チュートリアル
/// </summary>
public class TutorialObject : UnityEngine.MonoBehaviour {
    /// <summary>
    /// Callback run on click; while it is null, clicks do nothing.
    /// </summary>
    private System.Action _Action = null;

    public void SetAction(System.Action _ac) {
        this._Action = _ac;
    }

    void OnClick() {
        // Clicks are ignored when no tutorial manager exists or its CoroutineCheck is nonzero.
        if (!TutorialSystemManager.HasInstance() || TutorialSystemManager.Instance.CoroutineCheck != 0)
            return;

        if (this._Action != null) {//仮のドラッグ用
            this._Action();
        }
    }
}
