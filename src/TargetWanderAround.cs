/*
 * Orbits its object around a target from touch input. One finger dragging rotates it, horizontally
 * about world up or vertically about the camera's right axis, within angle limits. Two fingers
 * pinching change the distance within min and max limits. After a set idle time it circles the
 * target on its own and clears UIHideFlag, and any touch sets that flag again. After each move it
 * casts a ray from the target toward the camera and pulls the camera in front of the first hit.
 * _IsRunning is set in OnEnable and cleared by InitData, and Update does nothing while it is
 * false.
 */
using UnityEngine;
using System.Linq;

public class TargetWanderAround : MonoBehaviour
{
	public float RotateSpeed
	{
		get
		{
			return _RotateSpeed;
		}
		set
		{
			_RotateSpeed = value;
		}
	}

	public float ZoomSpeed
	{
		get
		{
			return _ZoomSpeed;
		}
		set
		{
			_ZoomSpeed = value;
		}
	}
	/// <summary>
	/// Distance limits live in _ZoomRestriction, with x the minimum and y the maximum.
	/// </summary>
	public float DistanceMax
	{
		get
		{
			return _ZoomRestriction.y;
		}
		set
		{
			_ZoomRestriction.y = value;
		}
	}

	public float DistanceMin
	{
		get
		{
			return _ZoomRestriction.x;
		}
		set
		{
			_ZoomRestriction.x = value;
		}
	}

	/// <summary>
	/// Angle limits in degrees, checked in DragRotate against the angle between the target's up and
	/// the vector from camera to target.
	/// </summary>
	public float RotateYMax
	{
		get
		{
			return _RotateRestriction.y;
		}
		set
		{
			_RotateRestriction.y = value;
		}
	}

	public float RotateYMin
	{
		get
		{
			return _RotateRestriction.x;
		}
		set
		{
			_RotateRestriction.x = value;
		}
	}

	public Transform Target
	{
		get
		{
			return _Target;
		}

		set
		{
			_Target = value;

			if (_Target == null)
			{
				return;
			}

			if (_Target)
			{
				// _Distance is re-measured from the current positions; PinchZoom and RaycastMove
				// both work from it.
				_Distance = (_Target.transform.position - _Transform.position).magnitude;
			}
		}
	}

	public bool UIHideFlag
	{
		get
		{
			return _HideFlg;
		}
	}

	const float PinchDistanceValue = 1.0f;

	private void DragRotate(Vector3 position)
	{
		Vector3 tmpVecter = position - _PreTouchPosition;
		// Tiny moves are skipped without updating _PreTouchPosition, so small motions build up
		// until they count.
		if (tmpVecter.magnitude < 0.00001f)
		{
			return;
		}
		Vector3 viewVecter = _Target.transform.position - _Transform.position;
		Vector3 upDirection = _Target.TransformDirection(Vector3.up);
		// 90 when the camera is level with the target, and larger as the camera rises above it.
		float viewAngle = Vector3.Angle(upDirection, viewVecter);

		float waveX = (tmpVecter.x < 0.0f) ? -tmpVecter.x : tmpVecter.x;
		float waveY = (tmpVecter.y < 0.0f) ? -tmpVecter.y : tmpVecter.y;
		// The dominant axis picks the orbit. For example, a delta of (3, -8) gives a vertical
		// orbit and ignores the x part.
		if (waveY > waveX)
		{
			//回転限界の値を超えている場合は終了
			if ((tmpVecter.y < 0.0f && viewAngle > RotateYMax) ||
			    (tmpVecter.y > 0.0f && viewAngle < RotateYMin))
			{
				return;
			}
			// At most 20 pixels count per frame. With speed 5 at 60 fps, that is 20 × 5 × 0.0167,
			// about 1.7 degrees.
			tmpVecter.y = Mathf.Clamp(tmpVecter.y, -20.0f, 20.0f);
			_Transform.RotateAround(_Target.position, _Transform.right, -tmpVecter.y * _RotateSpeed * Time.deltaTime);
		}
		else
		{
			_Transform.RotateAround(_Target.position, Vector3.up, tmpVecter.x * _RotateSpeed * Time.deltaTime);
		}

		RaycastMove();

		_PreTouchPosition = position;
	}

	private void PinchZoom(float distance)
	{
		Vector3 viewVector = _Transform.position - _Target.transform.position;
		// A positive value moves the camera away. Update passes -0.1 when the fingers spread, so
		// spreading zooms in.
		float zoomLevel = ZoomSpeed * distance;

		//限界値エリアだった場合はズームしない
		if ((_Distance >= _ZoomRestriction.y && zoomLevel > 0.0f) ||
		    (_Distance <= _ZoomRestriction.x && zoomLevel < 0.0f))
		{
			return;
		}

		// Clamps to the limits. For example, with min 2.5 and _Distance 2.55, a step of -0.1 would
		// give 2.45, so it becomes 2.5.
		if ((_Distance + zoomLevel) < _ZoomRestriction.x)
		{
			_Distance = _ZoomRestriction.x;
		}
		else if ((_Distance + zoomLevel) > _ZoomRestriction.y)
		{
			_Distance = _ZoomRestriction.y;
		}
		else
		{
			_Distance = _Distance + zoomLevel;
		}

		viewVector = viewVector.normalized;
		_Transform.position = _Target.transform.position + viewVector * _Distance;

		RaycastMove();
	}

	private void RaycastMove()
	{
		// The ray only checks the layer mask given and reaches _Distance. On a hit the camera is
		// moved to the hit distance along the same direction, while _Distance keeps the
		// unshortened value.
		Ray ray = new Ray(_Target.position, _Transform.position - _Target.position);
		RaycastHit hit;
		if (Physics.Raycast(ray, out hit, _Distance, 0x400000))
		{
			Vector3 direcNorm;
			float distance;

			Vector3 viewVector = _Transform.position - _Target.transform.position;
			direcNorm = viewVector.normalized;
			distance = (_Target.position - hit.point).magnitude;

			_Transform.position = _Target.position + direcNorm * distance;
		}
	}


	[RangeAttribute(0.1f, 25.0f)]
	[SerializeField]
	private float	_RotateSpeed = 5.0f;

	[RangeAttribute(0.1f, 25.0f)]
	[SerializeField]
	private float	_ZoomSpeed = 1.0f;

	[SerializeField]
	private Transform	_Target;

	private Transform	_Transform;

	[SerializeField]
	private Vector2		_ZoomRestriction = new Vector2( 3.0f , 5.0f);

	[SerializeField]
	private Vector2		_RotateRestriction = new Vector2(90 , 120);

	private Vector2[] PrevTouch = new Vector2[2];

	/// <summary>
	/// -1 means no finger is being tracked yet.
	/// </summary>
	private int[] TouchID = new int[2] { -1, -1 };

	private Vector3     _PreTouchPosition;

	private float NoOperationTime = 0.0f;

	[RangeAttribute(0.1f, 10.0f)]
	[SerializeField]
	private float		_Move_Auto_Wait_Time = 5.0f;

	[RangeAttribute(1f, 50.0f)]
	[SerializeField]
	private float		_Move_Auto_Speed			= 5.0f;

	[SerializeField]
	private float		_Distance;

	private bool		_HideFlg;

	private int PrevTouchCount;

	[SerializeField]
	private bool		_IsRunning;

	private void Awake()
	{
		_Transform = this.transform;

		_HideFlg = true;
	}

	private void OnEnable()
	{
		if ( _IsRunning )
		{
			return;
		}
		_Transform.position = Vector3.zero;
		// The later localPosition assignment decides the result: the camera sits at its parent's
		// origin.
		_Transform.localPosition = Vector3.zero;
		_PreTouchPosition = Input.mousePosition;
		_IsRunning = true;
	}

	private void Update()
	{
		int count = 0;
		if (Target == null)
		{
			return;
		}

		if (!_IsRunning)
		{
			return;
		}

		// Input is ignored while the footer controller reports a change still in progress.
		if (!SystemBase<LobbyFooterController>.Instance.IsChenged)
		{
			return;
		}

		count = Input.touches.Count(t => t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled);
		if (count == 1)
		{
			Touch t = Input.touches.First();
			// A new or changed gesture only re-anchors, so the first frame of a touch causes no
			// jump.
			if (PrevTouchCount != count || t.phase == TouchPhase.Began || TouchID[0] != t.fingerId)
			{
				_PreTouchPosition = t.position;
                PrevTouch[0] = t.position;
                TouchID[0] = t.fingerId;
			}
			else if (TouchID[0] == t.fingerId)
			{
				DragRotate(t.position);
				PrevTouch[0] = t.position;
			}
		}
		else if (count == 2)
		{
			Touch t1 = Input.GetTouch(0);
			Touch t2 = Input.GetTouch(1);

			if (PrevTouchCount != count || t1.phase == TouchPhase.Began || TouchID[0] != t1.fingerId || 
			    t2.phase == TouchPhase.Began || TouchID[1] != t2.fingerId)
			{
				PrevTouch[0] = t1.position;
				PrevTouch[1] = t2.position;
				TouchID[0] = t1.fingerId;
				TouchID[1] = t2.fingerId;
			}
			else if (TouchID[0] == t1.fingerId && TouchID[1] == t2.fingerId)
			{
				float oldDistance = (PrevTouch[0] - PrevTouch[1]).magnitude;
				float distance = (t1.position - t2.position).magnitude;
				float range = distance - oldDistance;
				range = (range < 0.0f) ? -range : range;
				// Spread changes under one pixel are ignored without updating PrevTouch, so slow
				// pinches build up.
				if (range < PinchDistanceValue)
				{
					return;
				}

				if (distance > oldDistance)
				{
					PinchZoom(-0.1f);
				}
				else
				{
					PinchZoom(0.1f);
				}

				PrevTouch[0] = t1.position;
				PrevTouch[1] = t2.position;
			}
		}

		PrevTouchCount = count;

		// Any active touch resets the idle timer and asks for the UI to be shown.
		if (count > 0)
		{
			NoOperationTime = 0.0f;
			_HideFlg = true;
		}
		else
		{
			NoOperationTime = NoOperationTime + Time.deltaTime;
		}


		// With the defaults, after 5 s without touches it circles at 5 degrees per second about
		// world up.
		var _AutoMove = (NoOperationTime >= _Move_Auto_Wait_Time);
		if (_AutoMove)
		{
			_Transform.RotateAround(_Target.position, Vector3.up, _Move_Auto_Speed * Time.deltaTime);
			RaycastMove();
			_HideFlg = false;
		}
	}

	public void InitData()
	{
		// Only runs after OnEnable has started the component, and it also resets the target's
		// local pose.
		if (!_IsRunning)
		{
			return;
		}

		_Transform.localPosition = Vector3.zero;
		_Transform.localRotation = Quaternion.identity;
		_Target.transform.localPosition = Vector3.zero;
		_Target.transform.localRotation = Quaternion.identity;
		_PreTouchPosition = Input.mousePosition;
		_IsRunning = false;
	}
}
