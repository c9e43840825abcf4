using UnityEngine;

/// <summary>
/// One row of a list panel (IPanelVertexLimitet): a holder object under the grid with a copy of
/// the row template as item. Rows turned off through systemWidgetEnabled draw nothing and take no
/// place in the grid, which keeps the panel's vertex count to the rows in use.
/// </summary>
public class PanelVertexLimitet : MonoBehaviour
{
	/// <summary>The row's content, a copy of the template.</summary>
	public GameObject item;

	/// <summary>
	/// Shows or hides the whole row (the holder's active state).
	/// </summary>
	public bool systemWidgetEnabled
	{
		get { return gameObject.activeSelf; }
		set { gameObject.SetActive(value); }
	}

	/// <summary>
	/// Makes row index of owner's list under parent with a copy of origin. The holder is named by
	/// the index, zero padded ("0012"), so a grid sorted by name keeps the list order.
	/// </summary>
	public static PanelVertexLimitet Create(IPanelVertexLimitet owner, GameObject origin, GameObject parent, int index)
	{
		GameObject holder = new GameObject(string.Format("{0:0000}", index));
		holder.SetParent(parent, false);
		holder.layer = parent.layer;

		PanelVertexLimitet row = holder.AddComponent<PanelVertexLimitet>();
		row.item = FactoryPrefab.Create(origin, holder);
		return row;
	}
}
