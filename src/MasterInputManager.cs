using UnityEngine;

/// <summary>
/// アプリケーション内で特異なタスク処理を管理するマネージャークラス
/// </summary>
public class MasterInputManager : SystemBase<MasterInputManager>
{
    public bool canceled = false;
    /// <summary>
    /// Only a fresh Escape press with no mouse button held and no touch gets past these checks.
    /// Each later check returns while a long press, dialog, guide, load, web view or mask is
    /// active, or when canceled is set. A press that gets past them all goes to the current state.
    /// </summary>
    private void Update()
    {
        if (Input.GetMouseButton(0))
        {
            return;
        }

        if (Input.touchCount > 0)
        {
            return;
        }

        if (!Input.anyKeyDown)
        {
            return;
        }

        if (!Input.GetKeyDown(KeyCode.Escape))
        {
            return;
        }

        if (UILongPressEvent.beforehand != null)
        {
            return;
        }

        if (DialogController.IsActiveDialog)
        {
            return;
        }

        if (APEvent_PlayerGuide.IsPlayerGuideExec())
        {
            return;
        }
        
		if( LoadBase.isLoading() ){
			return;
		}
		
		if (LocationEntityBase<WebPageBanner>.getInstance())
		{
			//webview実行中はやらない
			return;
		}

		if ( ScreenMaskController.getInstance().gameObject.activeInHierarchy )
		{
			//マスク中はやらない
			return;
		}

		if ( SystemBase<MasterInputManager>.Instance.canceled )
		{
			//許可されなかった場合はやらない
			return;
		}

		LocationEntityBase<BackGroundFrame>.getInstance().state.OnBackButton();
    }
}
