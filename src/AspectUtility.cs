using UnityEngine;

/// <summary>
/// Keeps a camera at the design aspect (LoaderSetting's manual width and height): on a wider
/// screen the view is pillarboxed, on a taller one letterboxed, centred either way.
/// </summary>
[RequireComponent(typeof(Camera))]
public class AspectUtility : MonoBehaviour
{
	Camera _camera;
	int _lastWidth;
	int _lastHeight;

	/// <summary>
	/// The screen's shape as a rect one wide: a 1920x1080 screen gives (0, 0, 1, 0.5625).
	/// </summary>
	public static Rect calcScreenAspect(float width, float height)
	{
		return new Rect(0f, 0f, 1f, height / width);
	}

	void Awake()
	{
		_camera = GetComponent<Camera>();
		SetCameraRect();
	}

	void Update()
	{
		// The rect is worked out again only when the screen size changes.
		if (_lastWidth != Screen.width || _lastHeight != Screen.height)
		{
			SetCameraRect();
		}
	}

	void SetCameraRect()
	{
		_lastWidth = Screen.width;
		_lastHeight = Screen.height;

		float wanted = (float)LoaderSetting.instance.screen_manualWidth / LoaderSetting.instance.screen_manualHeight;
		float current = (float)Screen.width / Mathf.Max(1, Screen.height);
		if (current > wanted)
		{
			float width = wanted / current;
			_camera.rect = new Rect((1f - width) * 0.5f, 0f, width, 1f);
		}
		else
		{
			float height = current / wanted;
			_camera.rect = new Rect(0f, (1f - height) * 0.5f, 1f, height);
		}
	}
}
