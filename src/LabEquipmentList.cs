/*
 * Runs the enter and exit sequence of the lab equipment screen as a step machine that Update
 * advances. Setup places the detail and catalog windows under this object, wires the catalog
 * buttons and sets the step to Enable. Entering registers a back-button action and an OnBackHome
 * handler and locks home transitions. Back or OnBackHome sets Disable, which hides the equipment
 * parts and resets the camera. Once the footer and the 3D background both report their change
 * done, FinishProcess unlocks, unsubscribes, and either returns home or re-enters the lab state.
 * OnDisable undoes the lock and subscription if the object is disabled partway through.
 */
using UnityEngine;

public class LabEquipmentList : MonoBehaviour
{
    /// <summary>
    /// None until Setup runs; Finished once the exit has completed.
    /// </summary>
    [SerializeField]
    private ProcessStep _Step = ProcessStep.None;
    /// <summary>
    /// Chooses in FinishProcess between returning home and re-entering the lab state.
    /// </summary>
    [SerializeField]
    private bool _IsBackHome = false;

    private enum ProcessStep
    {
        None,
        Enable,
        EnableWait,
        Disable,
        DisableWait,
        Finished,
    }

    [SerializeField]
    private LabPartsCatalog _PartsCatalog;
    [SerializeField]
    private LabTelmerioCatalog _TelmerioCatalog;
    [SerializeField]
    private LabTelmerioSkinCatalog _TelmerioSkinCatalog;
    [SerializeField]
    private UIButton _TelmerioButton;
    [SerializeField]
    private UIButton _TelmerioColorButton;
    /// <summary>
    /// Setup sets this during the home tutorial while guide 05 is not cleared; it makes both
    /// catalog handlers ignore clicks.
    /// </summary>
    [SerializeField]
    private bool _TransitionLock = false;

    private bool _CCPFlag = false;
    private string _CCPCode;

    private void EnableProcess()
    {
        // BackButtonSystemの設定
        APEvent_Lobby_ChildBase.SetBackButtonAction( delegate(){ _Step = ProcessStep.Disable; }, false );

        // ロビーコントローラの遷移ロック設定
        SystemBase<LobbyFooterController>.Instance.IsHomeTransitionLock = true;
        // This subscription is removed again in FinishProcess or OnDisable.
        SystemBase<LobbyFooterController>.Instance.OnBackHome += OnBackHome;
        SystemBase<LobbyFooterController>.Instance.ChangeParametor( "LAB_IN" );

        if( _PartsCatalog )
        {
            _PartsCatalog.SetActive( false );
        }

        // Cleared so a previous visit's go-home choice does not carry over.
        _IsBackHome = false;
    }
    /// <summary>
    /// EnableWait never changes the step itself, so the screen stays there until back or home sets
    /// Disable.
    /// </summary>
    private bool IsEnebleProcessComplet()
    {
        return SystemBase<LobbyFooterController>.Instance.IsChenged;
    }
    private void DisableProcess()
    {
        // The mask uses the same key that FinishProcess passes when it turns the mask off.
        ScreenMaskController.setActive( true, "DisableProcess" );

        SystemBase<LobbyFooterController>.Instance.ChangeParametor( "LAB_OUT" );

        SingletonByMonoBehaviour<LabEquipParts>.Instance.HideEquipParts();

        SingletonByMonoBehaviour<LobbyBackGround3D>.Instance.MoveCamera( null );
    }
    private bool IsDisableProcessComplet()
    {
        // The exit waits until both the footer and the 3D background report their change finished.
        return SystemBase<LobbyFooterController>.Instance.IsChenged && SingletonByMonoBehaviour<LobbyBackGround3D>.Instance.IsChenged;
    }
    private void FinishProcess()
    {
        // ロビーコントローラの遷移ロックを解除
        SystemBase<LobbyFooterController>.Instance.IsHomeTransitionLock = false;
        SystemBase<LobbyFooterController>.Instance.OnBackHome -= OnBackHome;
        ParameterUserProfile.instance.ChangeParametor( "IN" );
        SystemBase<LobbyFooterController>.Instance.ChangeParametor( "IN" );

        SingletonByMonoBehaviour<LabEquipParts>.Instance.Hidden();
        ScreenMaskController.setActive( false, "DisableProcess" );

        if( _IsBackHome )
        {
            // The home BGM restarts only if a different track is playing.
            if (SystemBase<AudioManager2>.Instance.GetCurrentBGMName() != "M02_home")
            {
                SystemBase<AudioManager2>.Instance.StopAndPlayBGM("M02_home");
            }

            APEvent_Lobby_ChildBase.NextRootState( typeof( LLState_Lobby_Home ) );
        }
        else
        {
            APEvent_Lobby_ChildBase.changeState( typeof(LLState_Lobby_Lab), true );
        }
    }

    /// <summary>
    /// Called by the footer controller; the exit then returns to home instead of reloading the lab.
    /// </summary>
    private void OnBackHome()
    {
        _IsBackHome = true;
        _Step = ProcessStep.Disable;
    }

    private void OnTelmerioCatalog()
    {
        // Ignored while the tutorial transition lock is set.
        if( _TransitionLock ) return;
        SingletonByMonoBehaviour<LabEquipParts>.Instance.ShowTelmerioCatalog(false);
    }

    private void OnTelmerioSkinCatalog()
    {
        if( _TransitionLock ) return;
        SingletonByMonoBehaviour<LabEquipParts>.Instance.ShowTelmerioSkinCatalog(false);
    }

    private void Update()
    {
        switch( _Step )
        {
        // The step advances before the work runs, so each process runs only once per transition.
        case ProcessStep.Enable:
            _Step = ProcessStep.EnableWait;
            EnableProcess();
            break;
        case ProcessStep.EnableWait:
            if( IsEnebleProcessComplet() )
            {
                // ここに処理不要
            }
            break;
        case ProcessStep.Disable:
            _Step = ProcessStep.DisableWait;
            DisableProcess();
            break;
        case ProcessStep.DisableWait:
            if( IsDisableProcessComplet() )
            {
                _Step = ProcessStep.Finished;
            }
            break;
        case ProcessStep.Finished:
            FinishProcess();
            break;
        }
    }

    private void OnDisable()
    {
        // Nothing needs undoing before Enable has started or after a normal finish.
        if (_Step == ProcessStep.Finished || _Step == ProcessStep.None)
        {
            return;
        }
        
        if ( SingletonByMonoBehaviour<LobbyBackGround3D>.HasInstance() )
        {
            SingletonByMonoBehaviour<LobbyBackGround3D>.Instance.MoveCamera( null );
        }
        // Stops here when no footer controller instance is available.
        if ( SystemBase<LobbyFooterController>.Instance == null )
        {
            return;
        }

        // コントローラの遷移ロックを解除
        SystemBase<LobbyFooterController>.Instance.IsHomeTransitionLock = false;
        SystemBase<LobbyFooterController>.Instance.OnBackHome -= OnBackHome;
        SystemBase<LobbyFooterController>.Instance.ChangeParametor( "LAB_OUT" );
    }

    public void Setup( LabPartsDetail detail, LabPartsCatalog catalog, LabTelmerioCatalog telmerioCatalog, LabTelmerioSkinCatalog skinCatalog )
    {
        var detail_window = gameObject.FindGameObject( "detail_window" );
        // Each window is optional; if detail_window is missing, detail stays where it is.
        if( detail_window )
        {
            detail.SetParent( detail_window, false );
            detail.transform.ResetLocalPosition();
        }

        var catalog_window = gameObject.FindGameObject( "catalog_window" );
        if( catalog_window )
        {
            _PartsCatalog = catalog;
            _PartsCatalog.SetParent( catalog_window, false );
            _PartsCatalog.transform.ResetLocalPosition();

            _TelmerioCatalog = telmerioCatalog;
            _TelmerioCatalog.SetParent( catalog_window, false );
            _TelmerioCatalog.transform.ResetLocalPosition();

            _TelmerioSkinCatalog = skinCatalog;
            _TelmerioSkinCatalog.SetParent( catalog_window, false );
            _TelmerioSkinCatalog.transform.ResetLocalPosition();

            // All three catalogs start hidden until one is opened.
            _PartsCatalog.SetActive( false );
            _TelmerioCatalog.SetActive( false );
            _TelmerioSkinCatalog.SetActive( false );
        }

        _TelmerioButton = gameObject.GetComponentFromTarget<UIButton>( "btn_zoid_catalog" );
        _TelmerioColorButton = gameObject.GetComponentFromTarget<UIButton>( "btn_zoid_color" );
        // In the tutorial both buttons are hidden and no click handlers are registered.
        if (APEvent_PlayerGuide.IsHomeTutorial())
        {
            _TelmerioButton.SetActive(false);
            _TelmerioColorButton.SetActive(false);
        }
        else
        {
            EventDelegate.Add( _TelmerioButton.onClick, OnTelmerioCatalog );
            EventDelegate.Add( _TelmerioColorButton.onClick, OnTelmerioSkinCatalog );
        }

        // Update begins the enter sequence on its next frame.
        _Step = ProcessStep.Enable;

        if (APEvent_PlayerGuide.IsHomeTutorial() && _CCPFlag == false)
        {
            _CCPCode = ".PGuide_Home_tutorial_05";
            if (!APEvent_PlayerGuide.isClear(_CCPCode))
            {
                _TransitionLock = true;
            }
        }
    }
}
