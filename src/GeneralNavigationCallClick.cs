/*
 * Passes a click on this object to the GeneralNavigation on its parent; nothing happens when there
 * is no parent or the parent has no such component.
 */
using UnityEngine;

public class GeneralNavigationCallClick : MonoBehaviour
{
	private void OnClick()
	{
		GameObject obj = this.gameObject.GetParent();
		if (obj != null)
		{
			GeneralNavigation gen = obj.GetComponent<GeneralNavigation>();
			if (gen)
			{
				gen.OnClick_Call();
			}
		}
	}
}
