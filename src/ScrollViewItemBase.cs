using UnityEngine;

/// <summary>
/// Base of the rows of the scroll lists (shop, items, missions): writes labels found by name and
/// binds a child button to a method of the row.
/// </summary>
public class ScrollViewItemBase : UIControllBase
{
	/// <summary>
	/// Writes value into the label named name; a missing label is skipped.
	/// </summary>
	protected void setLabel(string name, object value)
	{
		UILabel label = getWidget<UILabel>(name);
		if (label != null)
		{
			label.text = value == null ? string.Empty : value.ToString();
		}
	}

	/// <summary>
	/// Binds the click of the object named name (this row itself when it has that name) to the
	/// row's method named methodName.
	/// </summary>
	protected void setEventTrigger(string name, string methodName)
	{
		Transform[] all = GetComponentsInChildren<Transform>(true);
		Transform button = System.Array.Find(all, obj => obj.name == name);
		if (button != null)
		{
			AddEventTrigger(button.gameObject, this, methodName, "onClick");
		}
	}
}
