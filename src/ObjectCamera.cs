/*
 * Gives static, lazily cached access to the cameras that render the Layer3D, UI Back and UINGUI
 * layers. NGUI finds each camera on its first read, or on the first read after the cache is
 * cleared.
 */
using UnityEngine;

/// <summary>
/// Objectクラスのコンポーネントとして設置
/// 各カメラを取得する為の情報
/// </summary>
public class ObjectCamera : MonoBehaviour
{
	private static Camera _Fieldbox;
	private static Camera _TouchCharacter;
	private static Camera _NGUICamera;

	public static Camera Fieldbox
	{
		get
		{
			if (_Fieldbox == null) _Fieldbox = NGUITools.FindCameraForLayer(LayerMask.NameToLayer("Layer3D"));
			return _Fieldbox;
		}
	}
	public static Camera TouchCharacter
	{
		get
		{
			if (_TouchCharacter == null) _TouchCharacter = NGUITools.FindCameraForLayer(LayerMask.NameToLayer("UI Back"));
			return _TouchCharacter;
		}
	}
	public static Camera NGUICamera
	{
		get
		{
			if (_NGUICamera == null) _NGUICamera = NGUITools.FindCameraForLayer(LayerMask.NameToLayer("UINGUI"));
			return _NGUICamera;
		}
	}

	/// <summary>
	/// Destroying any instance clears all three shared caches, so the next read searches again.
	/// </summary>
	void OnDestroy()
	{
		_Fieldbox = null;
		_TouchCharacter = null;
		_NGUICamera = null;
	}
}
