using UnityEngine;

/// <summary>
/// Base of the shop prefab factories; adds the label setter they share.
/// </summary>
public class VALVORIAShopBase : VALVORIADefault
{
	/// <summary>
	/// Sets the text of the UILabel on the child widgetName of root; a missing child or label is
	/// left alone.
	/// </summary>
	protected void setLabel(Transform root, string widgetName, string value)
	{
		if (null == root)
			return;

		var target = root.Find(widgetName);
		if (null == target)
			return;

		var label = target.GetComponent<UILabel>();
		if (label != null)
		{
			label.text = value;
		}
	}
}
