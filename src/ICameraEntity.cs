using UnityEngine;

/// <summary>
/// カメラの実体. A camera that CameraController drives: it registers itself under its object name
/// when it starts, takes a target and a CameraSetting on Activate, lets the subclass apply the
/// setting (executeStyle) and then keeps its anchors following the targets every frame while it is
/// shown.
/// </summary>
public abstract class ICameraEntity : MonoBehaviour
{
	public Camera camera;						// 描画するカメラ
	protected CameraSetting setting;			// 反映中のカメラ設定
	protected bool viewing;						// 表示中か

	protected GameObject rootObject;			// 追従する対象(キャラクター)
	protected GameObject focusObject;			// 注視する対象

	// 位置制御用のアンカー. The subclass creates them in Initialize.
	protected GameObject c_camera_symbol;
	protected GameObject c_root_rotate;
	protected GameObject c_root;
	protected GameObject c_rootanchor;
	protected GameObject c_target;
	protected GameObject c_anchor;

	/// <summary>
	/// Runs after every Awake, so the CameraController is there to register with.
	/// </summary>
	protected virtual void Start()
	{
		Initialize();
	}

	/// <summary>
	/// Registers this camera with the controller. Subclasses build their anchors first.
	/// </summary>
	protected virtual ICameraEntity Initialize()
	{
		CameraController.Add(this);
		return this;
	}

	protected virtual void OnDestroy()
	{
		CameraController.Remove(this);
		if (c_camera_symbol != null) Destroy(c_camera_symbol);
		if (c_root_rotate != null) Destroy(c_root_rotate);
		if (c_root != null) Destroy(c_root);
	}

	/// <summary>
	/// Takes the holder's target to follow and focus to look at, applies the setting and shows the
	/// camera.
	/// </summary>
	public virtual void Activate(CameraEntity_TargetHolder t, CameraSetting s)
	{
		setting = s;
		rootObject = t.target;
		focusObject = t.focus;
		executeStyle();
		setCameraActive(true);
	}

	/// <summary>
	/// 追従する対象を差し替える
	/// </summary>
	public virtual ICameraEntity setCameraTarget(GameObject t)
	{
		rootObject = t;
		return this;
	}

	/// <summary>
	/// カメラの表示・非表示
	/// </summary>
	public virtual ICameraEntity setCameraActive(bool b)
	{
		viewing = b;
		camera.enabled = b;
		return this;
	}

	/// <summary>
	/// Subclasses stop their running moves here.
	/// </summary>
	public virtual void Reset()
	{
	}

	/// <summary>
	/// 設定をカメラに反映する
	/// </summary>
	protected abstract void executeStyle();

	/// <summary>
	/// 毎フレームのアンカー更新
	/// </summary>
	protected abstract void attachTransformUpdate();

	/// <summary>
	/// 毎フレームのカメラ位置更新. Runs only once a setting has been applied.
	/// </summary>
	protected abstract void attachTransformLateUpdate();

	protected virtual void Update()
	{
		if (!viewing)
		{
			return;
		}
		attachTransformUpdate();
	}

	protected virtual void LateUpdate()
	{
		if (!viewing || setting == null)
		{
			return;
		}
		attachTransformLateUpdate();
	}
}
