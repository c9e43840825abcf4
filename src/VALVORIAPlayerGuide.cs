/*
 * Hides the guide panel at first by setting its alpha to zero, but only when the element names a
 * resource.
 */
using UnityEngine;



using LitJson;

public class VALVORIAPlayerGuide : VALVORIADefault
{
	public override void PostAction ()
	{
		base.PostAction();

		if (!string.IsNullOrEmpty(element.resource))
		{
			UIPanel panel = newpref.GetComponent<UIPanel>();
			panel.alpha = 0f;
		}
	}
}
