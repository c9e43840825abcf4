using System;

/// <summary>
/// Tells the editing tool how it shows a field of an element: whether it lists and edits it, and
/// under which label.
/// </summary>
[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
public class ToolDataAttribute : Attribute
{
	public bool visible;
	public bool editable;
	public string label;

	public ToolDataAttribute(bool _visible, bool _editable, string _label)
	{
		visible = _visible;
		editable = _editable;
		label = _label;
	}
}
