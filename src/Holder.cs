using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps on a button the values its click handler reads (the url for OpenURL or Webview).
/// </summary>
public class Holder : MonoBehaviour
{
	public enum Keys
	{
		OpenURL,
		Webview
	}

	public Dictionary<Keys, object> entries;
}
