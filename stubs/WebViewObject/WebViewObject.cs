// Stand-in for the in-app web view plugin (WebViewObject): no web view here, so the page is kept
// and logged, not shown.
using System;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
	Action<string> _Callback;

	public string Url { get; private set; }

	/// <summary>
	/// The callback receives the messages that the page sends to the app.
	/// </summary>
	public void Init(Action<string> callback)
	{
		_Callback = callback;
	}

	public void LoadURL(string url)
	{
		Url = url;
		Debug.Log("WebViewObject page (not shown here): " + url);
	}

	public void SetMargins(int left, int top, int right, int bottom) { }

	public void SetVisibility(bool visibility) { }

	/// <summary>
	/// Polled while the page loads; no page loads here.
	/// </summary>
	public void Progress(string url) { }

	/// <summary>
	/// A message from the page to the app, handed to the Init callback.
	/// </summary>
	public void CallFromJS(string message)
	{
		if (_Callback != null) _Callback(message);
	}
}
