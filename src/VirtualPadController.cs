/*
 * Turns on-screen touch drags, movement keys and analog axes into a ground-plane movement vector
 * that follows the main camera's heading, and exposes it through GetNormalizePosition. Initialize
 * starts a coroutine that waits for the UI camera, the "base" sprite and the "cam:main" object,
 * and only then sets mFinishInitialize; until that point OnPress and Update do nothing. OnPress
 * records where a touch starts, and Update measures the drag from that point each frame, moves the
 * joystick sprite and sets mIsMove once the drag has lasted long enough. UpdateStickAndKeyboard
 * computes the vector from keys, or from axis values averaged over a small ring buffer. Outside
 * the battle main phase, drag state and the buffer are reset.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(BoxCollider))]
[RequireComponent(typeof(UIWidget))]
public class VirtualPadController : SystemBase<VirtualPadController>
{
	/// <summary>
	/// Holds four non-negative direction amounts; opposing pairs are subtracted later to get signed
	/// axes.
	/// </summary>
	private struct StickBuffer
	{
		public float Front;
		public float Back;
		public float Left;
		public float Right;

		public bool IsInput
		{
			get { return (Front != 0f) || (Back != 0f) || (Left != 0f) || (Right != 0f); }
		}

		public void Add( StickBuffer buffer )
		{
			Front += buffer.Front;
			Back += buffer.Back;
			Left += buffer.Left;
			Right += buffer.Right;
		}

		/// <summary>
		/// Used with STICK_BUFFER_COUNT to turn the sum of five samples into their mean.
		/// </summary>
		public void Division( int value )
		{
			Front /= value;
			Back  /= value;
			Left  /= value;
			Right /= value;
		}

		public void Clear()
		{
			Front = 0f;
			Back = 0f;
			Left = 0f;
			Right = 0f;
		}
	}

	private UISprite	mJoystickSprite;
	/// <summary>
	/// Movement result with x and z on the ground plane; the touch path keeps y at 0.
	/// </summary>
	public Vector3	mPosition;
	private int		mTouchId;
	[SerializeField]
	private bool	mIsDrag;
	private bool	mIsPress;
	[SerializeField]
	private bool	mIsMove;
	private float	mDragTime;
	[SerializeField]
	private Vector2	mDragDelta;
	[SerializeField]
	private Vector2	mTouchPosition;
	private UIWidget	mWidget;
	private Plane	mPlane;
	/// <summary>
	/// Joystick radius in screen pixels, set in InitCoroutine.
	/// </summary>
	private float	mRadius;

	// mainCamera取得用
	private Transform mTrnMainCam;

	// フリックを検知する時間[sec]
	private readonly float FLICK_TIME = 0.1f;

	[SerializeField]
	private bool			mFinishInitialize;

	private bool			_Enable = true;
	public bool IsEnable
	{
		get { return _Enable; }
		set { _Enable = value; }
	}

	// スティック檀減算を吸収するためのバッファ
	private static readonly int STICK_BUFFER_COUNT = 5;
	/// <summary>
	/// Ring of recent axis samples; it is nulled while keys are used or outside battle, and rebuilt
	/// on the next axis read.
	/// </summary>
	[SerializeField]
	private StickBuffer[] _stickBuffer;

	private StickBuffer _currentStick = new StickBuffer();

	[SerializeField]
	private int _currentStickBufferIndex;

	public bool IsMove
	{
		get{ return mIsMove; }
	}

	public bool FinishInitialize
	{
		get{ return mFinishInitialize; }
		set{ mFinishInitialize = value; }
	}

	private void ApplyMovement()
	{
		Vector2 direction = mDragDelta;
		float magnitude = direction.magnitude;
		// Example: a drag of (300, 400) with radius 100 has magnitude 500 and is clamped to (60,
		// 80).
		if (magnitude > mRadius)
		{
			direction = direction.normalized * mRadius;
		}

		// ジョイスティック画像の移動
		Vector3 z = Vector3.Scale(mTrnMainCam.forward, new Vector3(1, 0, 1)).normalized;
		Vector3 move = z * direction.y + mTrnMainCam.right * direction.x;
		mPosition.x = move.x / mRadius;
		mPosition.y = 0f;
		mPosition.z = move.z / mRadius;

		// ジョイスティック画像の位置移動
		Vector3 joystickPos = mTouchPosition + direction;
		// The sprite goes where the ray through the clamped screen point meets mPlane, and then
		// its Z is forced to 0.
		Ray ray = UICamera.currentCamera.ScreenPointToRay(joystickPos);
		float enter;
		if (mPlane.Raycast(ray, out enter))
		{
			Vector3 point = ray.GetPoint(enter);
			mJoystickSprite.transform.position = point;
			mJoystickSprite.transform.SetPositionZ(0f);
		}
	}

	private bool UpdateStickAndKeyboard()
	{
		// Returns false and leaves mPosition untouched when there is no PCInputManager.
		if (!PCInputManager.HasInstance())
		{
			return false;
		}

		StickBuffer stick = new StickBuffer();
		//キーボード操作bool値→値に変換し、純粋なスティック入力とは分けて計算する
		if (PCInputManager.Instance.GetKey(KeyConfigName.MoveF))
		{
			stick.Front = 1f;
		}
		if (PCInputManager.Instance.GetKey(KeyConfigName.MoveB))
		{
			stick.Back = 1f;
		}
		if (PCInputManager.Instance.GetKey(KeyConfigName.MoveL))
		{
			stick.Left = 1f;
		}
		if (PCInputManager.Instance.GetKey(KeyConfigName.MoveR))
		{
			stick.Right = 1f;
		}


		if (stick.IsInput)
		{
			// Dropping the buffer makes the next axis input start with a fresh, fully refilled
			// buffer.
			if (_stickBuffer != null)
			{
				_stickBuffer = null;
			}

			// ジョイスティック画像の移動
			mPosition.x = stick.Front - stick.Back;
			mPosition.z = stick.Right - stick.Left;
			mIsMove = true;

			Vector3 z = Vector3.Scale(mTrnMainCam.forward, new Vector3(1, 0, 1)).normalized;
			Vector3 move = z * mPosition.x + mTrnMainCam.right * mPosition.z;
			move = Quaternion.Euler( 0, 45, 0 ) * move;
			mPosition = move;

			return true;
		}

		//マウスorパッドデバイスからの移動値入力取得処理
		stick.Front  = Mathf.Abs(PCInputManager.Instance.GetAxis(KeyConfigName.MoveF));
		stick.Back   = Mathf.Abs(PCInputManager.Instance.GetAxis(KeyConfigName.MoveB));
		stick.Right  = Mathf.Abs(PCInputManager.Instance.GetAxis(KeyConfigName.MoveR));
		stick.Left   = Mathf.Abs(PCInputManager.Instance.GetAxis(KeyConfigName.MoveL));

		if (_stickBuffer == null)
		{
			_stickBuffer = new StickBuffer[ STICK_BUFFER_COUNT ];
			_currentStickBufferIndex = 0;
		}

		// スティック値取得
		float length2 = Mathf.Pow( stick.Front - stick.Back, 2 ) + Mathf.Pow( stick.Right - stick.Left, 2 ); 
		// Dead zone: a squared length under 0.65 is ignored, and the average is cleared so the
		// next real push refills every slot.
		if (length2 < 0.65f)
		{
			_currentStick.Clear();
			return false;
		}
		float currentLength = Mathf.Pow( _currentStick.Front - _currentStick.Back, 2 ) + Mathf.Pow( _currentStick.Right - _currentStick.Left, 2 ); 
		// When the previous average was near zero, every slot gets the new sample so motion starts
		// at full value instead of ramping up; otherwise only the oldest slot in the ring is
		// overwritten.
		if (currentLength < 0.04f)
		{
			for (int i = 0; i < STICK_BUFFER_COUNT; i++)
			{
				_stickBuffer[ i ] = stick;
			}
		}
		else
		{
			_stickBuffer[ _currentStickBufferIndex ] = stick;
			_currentStickBufferIndex++;
			if (_currentStickBufferIndex >= STICK_BUFFER_COUNT)
			{
				_currentStickBufferIndex = 0;
			}
		}

		// 平均化
		_currentStick.Clear();
		for (int i = 0; i < STICK_BUFFER_COUNT; i++)
		{
			_currentStick.Add( _stickBuffer[ i ] );
		}
		_currentStick.Division( STICK_BUFFER_COUNT );

		if (_currentStick.IsInput == false)
		{
			return false;
		}

		// ジョイスティック画像の移動
		mPosition.x = _currentStick.Front - _currentStick.Back;
		// Sideways motion is scaled to 85%.
		mPosition.z = ( _currentStick.Right - _currentStick.Left ) * 0.85f;
		mIsMove = true;

		Vector3 _z = Vector3.Scale(mTrnMainCam.forward, new Vector3(1, 0, 1)).normalized;
		Vector3 _move = _z * mPosition.x + mTrnMainCam.right * mPosition.z;
		//Buildボタン押したら、幅低減
		if (PCInputManager.Instance.GetKey( KeyConfigName.Build, true ))
		{
			// While Build is held, movement shrinks almost to zero but mIsMove stays true.
			_move *= 0.001f;
		}
		mPosition = _move;

		return true;
	}


	private void ClearPosition()
	{
		mPosition =  Vector3.zero;
		mDragDelta = Vector2.zero;
		mIsMove = false;

		// OnDisable can call this before InitCoroutine has found the sprite.
		if (mJoystickSprite == null
		||  mJoystickSprite.gameObject == null)
		{
			return;
		}
		mJoystickSprite.gameObject.SetActive( false );
	}

	private void OnPress( bool isDown )
	{
		if (!FinishInitialize)
		{
			return;
		}

		mIsPress = isDown;

		// 戦闘中ではない
		if (!BattleProcessController.IsBattleMain)
		{
			if (!isDown && mIsDrag)
			{
				mIsDrag  = false;
				mIsPress = false;
				ClearPosition();
			}
			return;
		}

		if (isDown)	// 押された
		{
			// Drag deltas are measured from this press point; mTouchId picks the same touch in
			// Update.
			mTouchId = UICamera.currentTouchID;
			mTouchPosition = UICamera.GetTouch( mTouchId ).pos;
			mJoystickSprite.gameObject.SetActive( true );
			ApplyMovement();
		}
		else
		{
			if (mIsDrag)
			{
				mIsDrag = false;
			}
			ClearPosition();
		}
	}

	void Update()
	{
		if (!FinishInitialize)
		{
			return;
		}

		if (IsEnable == false)
		{
			return;
		}

		// 戦闘中ではない
		if (!BattleProcessController.IsBattleMain)
		{
			if (mIsDrag)
			{
				mIsDrag  = false;
				mIsPress = false;
				ClearPosition();
			}

			// スティックバッファ
			if (_stickBuffer != null)
			{
				_stickBuffer = null;
				_currentStickBufferIndex = 0;
				mPosition = Vector3.zero;
			}
			return;
		}

		// Control time is recorded while pressed or moving.
		if (mIsPress || mIsMove)
		{
			BattleViolationStats.UpdateControlTime();
		}

		if (mIsPress)
		{
			UICamera.MouseOrTouch touch = UICamera.GetTouch( mTouchId );
			if (touch == null)
			{
				return;
			}

			mDragDelta = touch.pos - mTouchPosition;
			if (mDragDelta.x != 0f || mDragDelta.y != 0f)
			{
				// The first nonzero delta starts a drag and resets the delta to zero, so that
				// frame does not move the sprite.
				if (!mIsDrag)
				{
					mIsDrag = true;
					mDragTime = 0f;
					mDragDelta = Vector2.zero;
				}
			}
			ApplyMovement();
		}

		if (mIsDrag)
		{
			mDragTime += TimeController.Instance.GetBattleDeltaTime();
			// mIsMove becomes true only after the drag exceeds FLICK_TIME in battle time; it stays
			// true until ClearPosition runs.
			if (mDragTime > FLICK_TIME)
			{
				mIsMove = true;
			}
		}
	}

	void OnEnable()
	{
		// InitCoroutine reads mWidget for the radius.
		mWidget = GetComponent<UIWidget>();
	}

	void OnDisable()
	{
		mIsDrag = false;
		mIsPress = false;
		mDragTime = 0f;
		ClearPosition();
	}

	public void Initialize()
	{
		StartCoroutine( InitCoroutine() );
	}

	// 初期化処理
	private IEnumerator InitCoroutine()
	{
		WaitForEndOfFrame wait = new WaitForEndOfFrame();

		// mainCameraの取得
		// カメラ発見処理が気の長い処理

		Transform trans = null;
		// Polls at each end of frame until a UI camera exists; if it is not the main camera, it is
		// replaced with FieldInterface's MainCamera, and the loop waits until that exists.
		while (true)
		{
			if (UICamera.currentCamera != null)
			{
				if (UICamera.currentCamera != UICamera.mainCamera)
				{
					if ((FieldInterface.getInstance() != null)
					&&  (FieldInterface.getInstance().MainCamera != null))
					{
						UICamera.currentCamera = FieldInterface.getInstance().MainCamera;
					}
					else
					{
						yield return wait;
						continue;
					}
				}
				trans = UICamera.currentCamera.transform;
				break;
			}

			yield return wait;
		}

		// Half the widget height in UI units, converted to pixels: height 200, activeHeight 720
		// and screen height 1080 give 100 * 1080 / 720 = 150.
		UICamera.first.allowMultiTouch = true;

		// 半径の取得

		mRadius = mWidget.height * 0.5f * Screen.height / mWidget.root.activeHeight;

		// 平面取得
		mPlane = new Plane( (trans.rotation * Vector3.back).normalized, transform.position );

		trans = null;
		while (true)
		{
			// コンポーネントの取得
			trans = transform.Find("base");
			// Keeps waiting until the child "base" exists and has a UISprite.
			if (trans != null)
			{
				UISprite sprite = trans.GetComponent<UISprite>();
				if (sprite != null)
				{
					mJoystickSprite = sprite;
					break;
				}
			}

			yield return wait;
		}

		GameObject go = null;
		while (true)
		{
			go = GameObject.Find( "cam:main" );
			if (go != null)
			{
				mTrnMainCam = go.transform;
				break;
			}

			yield return wait;
		}

		// The sprite stays hidden until a press; setting the flag afterwards lets OnPress and
		// Update run.
		mJoystickSprite.gameObject.SetActive(false);

		mFinishInitialize = true;

		yield break;
	}

	public Vector3 GetNormalizePosition()
	{
		// Returns the last vector written by the touch, key or axis code, without rescaling it.
		return mPosition;
	}
}
