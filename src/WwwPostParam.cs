using System;

/// <summary>
/// One posted form field, kept on the loader so the last request shows in the inspector.
/// </summary>
[Serializable]
public class WwwPostParam
{
	public string key;
	public string value;
}
