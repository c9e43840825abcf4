using System.Linq;
using UnityEngine;

/// <summary>
/// Paged view of the home banners: the banners sit side by side one page wide, and the view moves
/// to the next page every autoScrollInterval seconds, back to the first after the last. A banner
/// tap pauses the automatic move for pauseTime seconds.
/// </summary>
public class BRINENEX_WrapView : MonoBehaviour
{
	public float autoScrollInterval = 5f;
	public float pauseTime = 10f;

	int _Page;
	float _Wait;

	public int childrenCount
	{
		get { return transform.childCount; }
	}

	/// <summary>
	/// The width of a page: the clip width of the view's panel.
	/// </summary>
	float pageWidth
	{
		get
		{
			UIPanel panel = GetComponent<UIPanel>();
			return panel == null ? 0f : panel.baseClipRegion.z;
		}
	}

	/// <summary>
	/// Lays the banners out one page apart, in the order of their names.
	/// </summary>
	public void SortAlphabetically()
	{
		var children = transform.Cast<Transform>().OrderBy(c => c.name, System.StringComparer.Ordinal).ToList();
		for (int i = 0; i < children.Count; i++)
		{
			children[i].localPosition = new Vector3(pageWidth * i, children[i].localPosition.y, children[i].localPosition.z);
		}
		_Page = 0;
	}

	public void NextPage()
	{
		if (childrenCount == 0)
		{
			return;
		}
		_Page = (_Page + 1) % childrenCount;
		SpringPanel.Begin(gameObject, new Vector3(-pageWidth * _Page, transform.localPosition.y, transform.localPosition.z), 8f);
		_Wait = autoScrollInterval;
	}

	public void PuseAutoScroll()
	{
		_Wait = pauseTime;
	}

	void Update()
	{
		if (childrenCount <= 1)
		{
			return;
		}
		_Wait -= Time.deltaTime;
		if (_Wait <= 0f)
		{
			NextPage();
		}
	}
}
