using UnityEngine;

/// <summary>
/// One slot of a ListViewController grid: its index in the list, the size of an item frame and the
/// panel of the grid. baseVisible shows or hides the whole slot.
/// </summary>
public class ItemObjBase : MonoBehaviour
{
	public int IndexNo;
	public Vector3 widgetScale;
	public UIPanel uiGridPanel;

	public bool baseVisible
	{
		get { return gameObject.activeSelf; }
		set { gameObject.SetActive(value); }
	}
}
