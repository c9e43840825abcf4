/*
 * Runs the lobby's 3D background. An Animator on this object plays camera transitions chosen by
 * trigger names, and a child "Camera_root" is moved to mount nodes. A child camera stays hidden
 * until loading finishes. ChangeLocation and SetTriggerCameraAnim record the current animator
 * state, fire a trigger, clear _IsChenged and start ChangeLocationCoruotine. That coroutine waits
 * until a new state has played through, then sets _IsChenged again and lifts the screen mask. View
 * mode puts a TargetWanderAround on the background camera, aimed at the shown character, and
 * Update copies its UI hide flag to the footer.
 */
using UnityEngine;
using System.Collections.Generic;

public class LobbyBackGround3D : SingletonByMonoBehaviour<LobbyBackGround3D>
{
	/// <summary>
	/// True when no transition started by ChangeLocation or SetTriggerCameraAnim is still playing;
	/// ChangeLocation refuses to start while it is false.
	/// </summary>
	public bool IsChenged
	{
		get
		{
			return _IsChenged;
		}
	}
	public Animator Animator
	{
		get
		{
			return _Animator;
		}
	}


	public bool ViewMode
	{
		get
		{
			return _IsViewMode;
		}
		set
		{
			// Only a true-to-false change moves the camera root back to the world origin; setting
			// true, or the same value again, leaves it where it is.
			if (_IsViewMode == true && value == false)
			{
				this.SetCameraRootPos(Vector3.zero);
			}
			_IsViewMode = value;
		}
	}


	protected override void Awake()
	{
		base.Awake();

		_IsChenged = true;

		this._Animator = this.gameObject.GetComponent<Animator>();

		this._CameraRoot = gameObject.FindGameObject("Camera_root");
		// Kept so ChangeLocation can put the root back at its starting local position before each
		// location animation.
		this._CameraRootPosOrg = this._CameraRoot.transform.localPosition;

		_BackGroundCamera = this.gameObject.GetComponentInChildren<Camera>();
		//一瞬図が表示されてしまう為、Cameraオブジェクトは非表示にしておく
		_BackGroundCamera.gameObject.SetActive(false);

		this._ChildrenCache = new Dictionary<string, GameObject>();

		// The first lambda is the readiness condition (no loading running and the three location
		// entities finished); the second shows the camera and fits it to the screen.
		QueboxCollection.createQueboxAndAddQue( "LobbyBackGround3D Wait Loading" , () =>
		{
			return ( ! LoadBase.isLoading() &&
			        LocationEntityBase<Lobby_Home>.getInstance().isProgressFinish &&
			        LocationEntityBase<Lobby>.getInstance().isProgressFinish &&
			        LocationEntityBase<BackGroundFrame>.getInstance().isProgressFinish );
		} , () =>
		{
		    //Cameraオブジェクトを表示する
		    _BackGroundCamera.gameObject.SetActive(true);

			CameraAspect aspectScript = _BackGroundCamera.GetComponentSafe<CameraAspect>();
			aspectScript.AdaptationLobbyCamPositon();
		});
	}

	private void Update()
	{
		// There is nothing to copy until SetViewModeTarget has found a TargetWanderAround, or
		// while no footer controller exists.
		if (_WanderAround == null || SystemBase<LobbyFooterController>.Instance == null)
		{
			return;
		}

		// The footer is only updated when the flag flips, so ObjectView is not called every frame.
		if (_WanderAround.UIHideFlag != _ViewModeUIHideFlag)
		{
			SystemBase<LobbyFooterController>.Instance.ObjectView(_WanderAround.UIHideFlag);
			_ViewModeUIHideFlag = _WanderAround.UIHideFlag;
		}
	}

	System.Collections.IEnumerator ChangeLocationCoruotine()
	{
		// Skipping one frame gives the Animator an update in which to act on the trigger before
		// the state is first read.
		yield return null;

		bool changed = false;

		while (true)
		{
			this._CurrentState = _Animator.GetCurrentAnimatorStateInfo(0);

			// The loop ends only after the layer-0 state hash has differed from the one recorded
			// before the trigger and that state's normalizedTime reaches 1. If the trigger never
			// changes the state, it keeps waiting and _IsChenged stays false.
			if (changed && (this._CurrentState.normalizedTime >= 1f))
				break;

			if (this._CurrentState.fullPathHash != this._PreviousState.fullPathHash)
				changed = true;

			yield return null;
		}

		this._IsChenged = true;

		ScreenMaskController.setActive( false , _MaskKey );
	}

	/// <summary>
	/// 注視対象となるキャラクターをセットします。
	/// </summary>
	System.Collections.IEnumerator SetViewModeTarget()
	{
		// charactorが生成され、全ての初期化処理が終わるまで待つ
		while (SingletonByMonoBehaviour<LobbyCharacterManager>.Instance.ShowChar == null)
		{
			yield return 0;
		}

		// Also waits for the view location entity to exist and finish, so the camera is set up
		// only after the view screen is ready.
		while (LocationEntityBase<Lobby_View>.getInstance() == null ||
		       LocationEntityBase<Lobby_View>.getInstance().isProgressFinish == false)
		{
			yield return 0;
		}


		// Sets the orbit limits: distance 2.5 to 3.25, and a vertical angle of 90 to 120 degrees
		// between the target's up and the line of sight.
		_WanderAround = _BackGroundCamera.GetComponentSafe<TargetWanderAround>(wa =>
		{
			wa.DistanceMax = 3.25f;
			wa.DistanceMin = 2.5f;
			wa.ZoomSpeed = 1.0f;
			wa.RotateSpeed = 5f;
			wa.RotateYMax = 120;
			wa.RotateYMin = 90;
		});

		_WanderAround.enabled = true;

		// Starts at true, the same value TargetWanderAround begins with, so Update touches the
		// footer only once auto-orbiting hides the UI.
		_ViewModeUIHideFlag = true;

		_CameraRootPosOrgBak = _BackGroundCamera.transform.localPosition;

		if (_WanderAround) {
			// Assigning Target also makes the component measure its current distance to the
			// character.
			this._WanderAround.Target = SingletonByMonoBehaviour<LobbyCharacterManager>.Instance.ShowChar.transform;
		}

		CameraAspect aspect = this._BackGroundCamera.GetComponentSafe<CameraAspect> ();
		aspect.AdaptationLobbyCamPositon ();
	}

	/// <summary>
	/// ビューモードに遷移する処理。
	/// </summary>
	public void SetViewMode()
	{
		this.StartCoroutine( SetViewModeTarget() );
		// Set at once, while the coroutine may still be waiting, and set on the field so the
		// setter's camera-root reset is skipped.
		_IsViewMode = true;
	}

	/// <summary>
	/// ビューモードの終了処理。
	/// </summary>
	public void DelViewMode()
	{
		_WanderAround = _BackGroundCamera.gameObject.GetComponent<TargetWanderAround>();
		// If view mode never created the component, the method returns here and _IsViewMode stays
		// as it was.
		if (_WanderAround == null)
		{
			return;
		}

		// InitData resets the camera and target poses and clears its running flag, so the next
		// OnEnable starts from the origin again.
		_WanderAround.InitData();
		_WanderAround.enabled = false;

		CameraAspect aspect = this._BackGroundCamera.GetComponentSafe<CameraAspect>();
		aspect.AdaptationLobbyCamPositon();

		_IsViewMode = false;
	}

	/// <summary>
	/// Records the location without animating, so a later ChangeLocation to the same kind does
	/// nothing.
	/// </summary>
	public void UpdateLocationKind ( LocationKind kind )
	{
		if ( _CurrentLocation == kind )
			return;

		this._CurrentLocation = kind;
	}

	public void ChangeLocation( LocationKind kind )
	{
		if ( _CurrentLocation == kind ) return;
		// A request made during a running transition is dropped, not queued.
		if ( this.IsChenged == false ) return;

		ScreenMaskController.setActive( true , _MaskKey );

		this._PreviousState = this._Animator.GetCurrentAnimatorStateInfo(0);

	    // The trigger name is the enum member's name, so the Animator needs a trigger for each
	    // LocationKind used.
	    this._Animator.SetTrigger(kind.ToString());

		this._CameraRoot.transform.localPosition = _CameraRootPosOrg;

		this._IsChenged = false;

		this.StartCoroutine( this.ChangeLocationCoruotine() );

		this._CurrentLocation = kind;
	}

	public GameObject GetChildren( string name , bool includeInvactive = false )
	{
		// Found objects are cached by name, so includeInvactive only matters on the first lookup
		// of a name. A miss is not cached and returns this background's own object.
		if ( this._ChildrenCache.ContainsKey( name ) )
			return this._ChildrenCache[ name ];

		GameObject obj = gameObject.FindDeepest(name , 10 , includeInvactive );

		if (obj == null)
		{
			Debug.LogError(StringExtension.Replacement("Not Find {0} On {1}", new object[] { name, this.gameObject.name }));
			return gameObject;
		}

		this._ChildrenCache.Add( name , obj );

		return obj;
	}

	public void SetCameraRootPos( Vector3 pos)
	{
		if (this._CameraRoot)
		{
			// Sets the world position, while Awake stored and ChangeLocation restores the local
			// position.
			this._CameraRoot.transform.position = pos;
		}
	}

	public void SetTriggerCameraAnim ( string trigger )
	{
		// Unlike ChangeLocation, this ignores IsChenged and shows no mask, so it can fire during a
		// running transition and start a second coroutine.
		this._PreviousState = this._Animator.GetCurrentAnimatorStateInfo(0);
		this._Animator.SetTrigger(trigger);
		this._IsChenged = false;
		this.StartCoroutine( this.ChangeLocationCoruotine() );
	}

	/// <summary>
	/// 背景となるルートオブジェクトの表示非表示に合わせてLobbyCharacterManagerオブジェクトの表示非表示を制御します。
	/// </summary>
	internal void ObjectView(bool v)
	{
		if (v)
		{
			SingletonByMonoBehaviour<LobbyCharacterManager>.Instance.ShowCharacter();
		}
		else
		{
			SingletonByMonoBehaviour<LobbyCharacterManager>.Instance.HideCharacter();
		}
		SystemBase<LobbyFooterController>.Instance.ObjectView( v );
		this.gameObject.SetActive(v);
	}

	/// <summary>
	/// Cameraの動きを制御します。
	/// </summary>
	public void MoveCamera( GameObject mountNode )
	{
		if (mountNode != null )
		{
			// Repeating the same node does nothing, so the animation is triggered once per change
			// of node.
			if (_LastMoveNodeName == null || mountNode.name != _LastMoveNodeName)
			{
				Debug.Log("Move Camera:" + mountNode.name);
				this.SetCameraRootPos(mountNode.transform.position);
				SetTriggerCameraAnim(mountNode.name);
				_LastMoveNodeName = mountNode.name;
			}
		}
		else if (mountNode == null && _LastMoveNodeName != null)
		{
			this.SetCameraRootPos(Vector3.zero);
			SetTriggerCameraAnim("WP_N00");
			_LastMoveNodeName = null;
		}
	}

	public void PlayContainerGetAnimation(string _triggerName)
	{
		if (_Animator == null)
		{
			return;
		}
		_Animator.SetTrigger(_triggerName);
	}

	const string _MaskKey = "ChangeLocation";

	[SerializeField] private Animator				_Animator;
	[SerializeField] private AnimatorStateInfo		_CurrentState;
	[SerializeField] private AnimatorStateInfo		_PreviousState;
	[SerializeField] private LocationKind			_CurrentLocation;
	[SerializeField] private bool					_IsChenged;
	Dictionary< string , GameObject > _ChildrenCache;
	[SerializeField] private Camera					_BackGroundCamera;

	private GameObject  _CameraRoot;
	private Vector3     _CameraRootPosOrg;
	private Vector3     _CameraRootPosOrgBak;
	private string _LastMoveNodeName = null;
	private bool _IsViewMode;
	private TargetWanderAround _WanderAround;
	private bool _ViewModeUIHideFlag;
}
