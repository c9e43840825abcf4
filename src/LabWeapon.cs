using UnityEngine;

/// <summary>
/// 研究所の部品画面(強化・売却). It hosts the shared parts detail and parts catalog in its own
/// "detail_window" and "catalog_window" frames.
/// </summary>
public class LabWeapon : MonoBehaviour
{
	/// <summary>
	/// Moves the detail and the catalog under this screen's frames; a missing frame leaves that part
	/// where it is.
	/// </summary>
	public void Setup(LabPartsDetail detail, LabPartsCatalog catalog)
	{
		var detail_window = gameObject.FindGameObject("detail_window");
		if (detail_window)
		{
			detail.SetParent(detail_window, false);
			detail.transform.ResetLocalPosition();
		}

		var catalog_window = gameObject.FindGameObject("catalog_window");
		if (catalog_window)
		{
			catalog.SetParent(catalog_window, false);
			catalog.transform.ResetLocalPosition();
		}
	}
}
