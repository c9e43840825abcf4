using UnityEngine;

/// <summary>
/// Fits a UIRoot to the screen height while keeping its design width on screen: on a screen
/// narrower than the design aspect the root's height grows until the design width fits. The design
/// size is the root's manual width and height when this is added.
/// </summary>
[RequireComponent(typeof(UIRoot))]
public class NGUIUtil_ScalableUIRoot : MonoBehaviour
{
	UIRoot _root;
	int _designWidth;
	int _designHeight;

	void Awake()
	{
		_root = GetComponent<UIRoot>();
		_designWidth = _root.manualWidth;
		_designHeight = _root.manualHeight;
		UpdateHeight();
	}

	void Update()
	{
		UpdateHeight();
	}

	void UpdateHeight()
	{
		int height = Mathf.Max(_designHeight, Mathf.RoundToInt(_designWidth * (float)Screen.height / Mathf.Max(1, Screen.width)));
		_root.manualHeight = height;
		_root.minimumHeight = height;
		_root.maximumHeight = height;
	}
}
