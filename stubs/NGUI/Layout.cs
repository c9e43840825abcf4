// A small replacement for the NGUI UI library: layout and scrolling. Grids place their children in cells,
// scroll views move their content under their panel's clip region and keep their scroll bars in step,
// springs move panels and objects over the frames of the engine loop.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lays out its children in cells of cellWidth x cellHeight, maxPerLine to a line (0: one line), in the
/// order of GetChildList. It lays them out at Start and, when repositionNow is set, in its next Update.
/// </summary>
public class UIGrid : UIWidgetContainer
{
	public delegate void OnReposition();

	public enum Arrangement
	{
		Horizontal,
		Vertical,
		CellSnap,
	}

	public enum Sorting
	{
		None,
		Alphabetic,
		Horizontal,
		Vertical,
		Custom,
	}

	public Arrangement arrangement = Arrangement.Horizontal;
	public Sorting sorting = Sorting.None;
	public int maxPerLine = 0;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool animateSmoothly = false;
	public bool hideInactive = false;
	public bool keepWithinPanel = false;
	public OnReposition onReposition;

	protected bool mReposition = false;

	/// <summary>
	/// Setting it asks for a reposition in the next Update (the grid switches itself on for it).
	/// </summary>
	public bool repositionNow
	{
		get { return mReposition; }
		set
		{
			if (!value) return;
			mReposition = true;
			enabled = true;
		}
	}

	/// <summary>
	/// The children to lay out (without the inactive ones when hideInactive), sorted by sorting.
	/// </summary>
	public List<Transform> GetChildList()
	{
		Transform t = transform;
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < t.childCount; i++)
		{
			Transform child = t.GetChild(i);
			if (!hideInactive || child.gameObject.activeSelf) list.Add(child);
		}
		if (sorting != Sorting.None && arrangement != Arrangement.CellSnap)
		{
			if (sorting == Sorting.Alphabetic) list.Sort(SortByName);
			else if (sorting == Sorting.Horizontal) list.Sort(SortHorizontal);
			else if (sorting == Sorting.Vertical) list.Sort(SortVertical);
			else Sort(list);
		}
		return list;
	}

	public static int SortByName(Transform a, Transform b) { return string.Compare(a.name, b.name); }
	public static int SortHorizontal(Transform a, Transform b) { return a.localPosition.x.CompareTo(b.localPosition.x); }
	public static int SortVertical(Transform a, Transform b) { return b.localPosition.y.CompareTo(a.localPosition.y); }

	/// <summary>
	/// The order of Sorting.Custom; subclasses give it.
	/// </summary>
	protected virtual void Sort(List<Transform> list)
	{
	}

	/// <summary>
	/// Places the children line by line from the grid's origin (rightwards and down for Horizontal,
	/// down and rightwards for Vertical; CellSnap only rounds each child to its nearest cell), then
	/// calls onReposition.
	/// </summary>
	public virtual void Reposition()
	{
		mReposition = false;
		int x = 0;
		int y = 0;
		foreach (Transform t in GetChildList())
		{
			Vector3 pos = t.localPosition;
			if (arrangement == Arrangement.CellSnap)
			{
				if (cellWidth > 0f) pos.x = Mathf.Round(pos.x / cellWidth) * cellWidth;
				if (cellHeight > 0f) pos.y = Mathf.Round(pos.y / cellHeight) * cellHeight;
			}
			else if (arrangement == Arrangement.Horizontal)
			{
				pos = new Vector3(cellWidth * x, -cellHeight * y, pos.z);
			}
			else
			{
				pos = new Vector3(cellWidth * y, -cellHeight * x, pos.z);
			}

			if (animateSmoothly) SpringPosition.Begin(t.gameObject, pos, 15f);
			else t.localPosition = pos;

			if (++x >= maxPerLine && maxPerLine > 0)
			{
				x = 0;
				++y;
			}
		}
		if (onReposition != null) onReposition();
	}

	protected virtual void Start()
	{
		bool smooth = animateSmoothly;
		animateSmoothly = false;
		Reposition();
		animateSmoothly = smooth;
		enabled = false;
	}

	protected virtual void Update()
	{
		if (mReposition) Reposition();
		enabled = false;
	}
}

/// <summary>
/// Content under a clipped panel on the same object. The content scrolls by moving this transform while
/// the panel's clipOffset moves back by as much, so the clip region stays on screen. The scroll bars
/// show and set where the view is (0 at the top or left, 1 at the bottom or right).
/// </summary>
public class UIScrollView : MonoBehaviour
{
	public enum Movement
	{
		Horizontal,
		Vertical,
		Unrestricted,
	}

	public Movement movement = Movement.Horizontal;
	public UIProgressBar horizontalScrollBar;
	public UIProgressBar verticalScrollBar;

	bool mIgnoreCallbacks;

	public UIPanel panel
	{
		get { return GetComponent<UIPanel>(); }
	}

	public bool canMoveHorizontally
	{
		get { return movement != Movement.Vertical; }
	}

	public bool canMoveVertically
	{
		get { return movement != Movement.Horizontal; }
	}

	/// <summary>
	/// The box around the content's widgets, in this object's space.
	/// </summary>
	public Bounds bounds
	{
		get { return NGUIMath.CalculateRelativeWidgetBounds(transform, transform); }
	}

	protected virtual void Start()
	{
		if (horizontalScrollBar != null) EventDelegate.Add(horizontalScrollBar.onChange, OnScrollBar);
		if (verticalScrollBar != null) EventDelegate.Add(verticalScrollBar.onChange, OnScrollBar);
	}

	void OnScrollBar()
	{
		if (!mIgnoreCallbacks) UpdatePosition();
	}

	/// <summary>
	/// Scrolls back to the start of the content (top left) and sets the scroll bars to match.
	/// </summary>
	public void ResetPosition()
	{
		SetDragAmount(0f, 0f, false);
		UpdateScrollbars(true);
	}

	/// <summary>
	/// Scrolls to where the scroll bars point.
	/// </summary>
	public void UpdatePosition()
	{
		if (mIgnoreCallbacks) return;
		float x = horizontalScrollBar != null ? horizontalScrollBar.value : 0f;
		float y = verticalScrollBar != null ? verticalScrollBar.value : 0f;
		SetDragAmount(x, y, false);
		UpdateScrollbars(true);
	}

	/// <summary>
	/// Scrolls to a fraction of the content: x from left (0) to right (1), y from top (0) to bottom (1).
	/// With updateScrollbars the content stays and only the scroll bars are set.
	/// </summary>
	public void SetDragAmount(float x, float y, bool updateScrollbars)
	{
		UIPanel p = panel;
		if (p == null) return;
		if (updateScrollbars)
		{
			UpdateScrollbars(true);
			return;
		}
		Bounds b = bounds;
		Vector4 clip = p.finalClipRegion;
		float hx = clip.z * 0.5f;
		float hy = clip.w * 0.5f;
		float cx = Mathf.LerpUnclamped(b.min.x + hx, b.max.x - hx, Mathf.Clamp01(x));
		float cy = Mathf.LerpUnclamped(b.max.y - hy, b.min.y + hy, Mathf.Clamp01(y));
		Vector3 pos = transform.localPosition;
		if (canMoveHorizontally)
		{
			pos.x += clip.x - cx;
			clip.x = cx;
		}
		if (canMoveVertically)
		{
			pos.y += clip.y - cy;
			clip.y = cy;
		}
		transform.localPosition = pos;
		p.clipOffset = new Vector2(clip.x - p.baseClipRegion.x, clip.y - p.baseClipRegion.y);
	}

	/// <summary>
	/// Sets each scroll bar's value from where the view is over the content, and a scroll bar's size
	/// from how much of the content the view shows. The bounds are measured anew each time.
	/// </summary>
	public void UpdateScrollbars(bool recalculateBounds)
	{
		UIPanel p = panel;
		if (p == null) return;
		Bounds b = bounds;
		Vector4 clip = p.finalClipRegion;
		mIgnoreCallbacks = true;
		if (horizontalScrollBar != null)
			SetBar(horizontalScrollBar, b.min.x, b.max.x, clip.x - clip.z * 0.5f, clip.z);
		if (verticalScrollBar != null)
			SetBar(verticalScrollBar, -b.max.y, -b.min.y, -(clip.y + clip.w * 0.5f), clip.w);
		mIgnoreCallbacks = false;
	}

	// Along one axis measured from the start of the content: where the view starts and how long it is.
	static void SetBar(UIProgressBar bar, float contentStart, float contentEnd, float viewStart, float viewSize)
	{
		float contentSize = contentEnd - contentStart;
		float overflow = contentSize - viewSize;
		bar.value = overflow > 0f ? (viewStart - contentStart) / overflow : 0f;
		UIScrollBar sb = bar as UIScrollBar;
		if (sb != null) sb.barSize = contentSize > 0f ? viewSize / contentSize : 1f;
	}
}

/// <summary>
/// Marks an item as part of a scroll view (the nearest one above it when none is given).
/// </summary>
public class UIDragScrollView : MonoBehaviour
{
	public UIScrollView scrollView;

	protected virtual void Start()
	{
		if (scrollView == null) scrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
	}
}

/// <summary>
/// Passes the drags its object receives to a draggable camera.
/// </summary>
public class UIDragCamera : MonoBehaviour
{
	public UIDraggableCamera draggableCamera;

	protected virtual void OnDrag(Vector2 delta)
	{
		if (enabled && draggableCamera != null) draggableCamera.Drag(delta);
	}
}

/// <summary>
/// A camera moved by drags over the content under rootForBounds.
/// </summary>
public class UIDraggableCamera : MonoBehaviour
{
	public Transform rootForBounds;
	public Vector2 scale = new Vector2(1f, 1f);
	public Vector2 currentMomentum = Vector2.zero;

	/// <summary>
	/// Moves the camera against the drag, so the content follows the finger.
	/// </summary>
	public void Drag(Vector2 delta)
	{
		currentMomentum = delta;
		Vector3 pos = transform.localPosition;
		pos.x -= delta.x * scale.x;
		pos.y -= delta.y * scale.y;
		transform.localPosition = pos;
	}
}

/// <summary>
/// Springs its scroll view so that a chosen child comes to the centre of the view.
/// </summary>
public class UICenterOnChild : MonoBehaviour
{
	public float springStrength = 8f;
	public SpringPanel.OnFinished onFinished;

	public void CenterOn(Transform target)
	{
		if (target == null) return;
		UIScrollView sv = NGUITools.FindInParents<UIScrollView>(gameObject);
		UIPanel panel = sv != null ? sv.panel : NGUITools.FindInParents<UIPanel>(gameObject);
		if (panel == null) return;
		Transform pt = panel.transform;
		Vector4 clip = panel.finalClipRegion;
		Vector3 local = pt.InverseTransformPoint(target.position);
		Vector3 offset = new Vector3(local.x - clip.x, local.y - clip.y, 0f);
		if (sv != null)
		{
			if (!sv.canMoveHorizontally) offset.x = 0f;
			if (!sv.canMoveVertically) offset.y = 0f;
		}
		SpringPanel.Begin(panel.gameObject, pt.localPosition - offset, springStrength).onFinished = onFinished;
	}
}

/// <summary>
/// Was the camera's viewport fitted to two corners; nothing is drawn, so it only holds its place.
/// </summary>
public class UIViewport : MonoBehaviour
{
}

/// <summary>
/// Places its object at one side of the container widget, or else of the camera's view, moved by
/// relativeOffset (a fraction of that area) and pixelOffset. With runOnlyOnce it then switches itself off.
/// </summary>
public class UIAnchor : MonoBehaviour
{
	public enum Side
	{
		BottomLeft,
		Left,
		TopLeft,
		Top,
		TopRight,
		Right,
		BottomRight,
		Bottom,
		Center,
	}

	public Camera uiCamera;
	public GameObject container;
	public Side side = Side.Center;
	public bool runOnlyOnce = true;
	public Vector2 relativeOffset = Vector2.zero;
	public Vector2 pixelOffset = Vector2.zero;

	protected virtual void Update()
	{
		Vector2 f = new Vector2(0.5f, 0.5f);
		if (side == Side.BottomLeft || side == Side.Left || side == Side.TopLeft) f.x = 0f;
		else if (side == Side.BottomRight || side == Side.Right || side == Side.TopRight) f.x = 1f;
		if (side == Side.BottomLeft || side == Side.Bottom || side == Side.BottomRight) f.y = 0f;
		else if (side == Side.TopLeft || side == Side.Top || side == Side.TopRight) f.y = 1f;
		f += relativeOffset;

		UIWidget w = container != null ? container.GetComponent<UIWidget>() : null;
		Vector3 world;
		if (w != null)
		{
			Vector2 po = w.pivotOffset;
			Vector3 local = new Vector3((f.x - po.x) * w.width + pixelOffset.x, (f.y - po.y) * w.height + pixelOffset.y, 0f);
			world = w.transform.TransformPoint(local);
		}
		else if (uiCamera != null)
		{
			Rect r = uiCamera.pixelRect;
			float z = uiCamera.WorldToScreenPoint(transform.position).z;
			world = uiCamera.ScreenToWorldPoint(new Vector3(r.x + r.width * f.x + pixelOffset.x, r.y + r.height * f.y + pixelOffset.y, z));
		}
		else return;

		transform.position = new Vector3(world.x, world.y, transform.position.z);
		if (runOnlyOnce) enabled = false;
	}
}

/// <summary>
/// Holds the localisation key of its label's text (no localisation table comes with the program).
/// </summary>
public class UILocalize : MonoBehaviour
{
	public string key;
}

/// <summary>
/// Moves a panel to target by a spring, keeping its clip region where it was on screen, and calls
/// onFinished when it arrives.
/// </summary>
public class SpringPanel : MonoBehaviour
{
	public delegate void OnFinished();

	public static SpringPanel current;

	public Vector3 target = Vector3.zero;
	public float strength = 10f;
	public OnFinished onFinished;

	protected virtual void Update()
	{
		Vector3 before = transform.localPosition;
		Vector3 after = NGUIMath.SpringLerp(before, target, strength, Time.unscaledDeltaTime);
		bool done = (after - target).sqrMagnitude < 0.01f;
		if (done) after = target;
		transform.localPosition = after;

		UIPanel panel = GetComponent<UIPanel>();
		if (panel != null)
		{
			Vector2 co = panel.clipOffset;
			co.x -= after.x - before.x;
			co.y -= after.y - before.y;
			panel.clipOffset = co;
		}

		if (done)
		{
			enabled = false;
			current = this;
			if (onFinished != null) onFinished();
			current = null;
		}
	}

	public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPanel sp = go.GetComponent<SpringPanel>();
		if (sp == null) sp = go.AddComponent<SpringPanel>();
		sp.target = pos;
		sp.strength = strength;
		sp.onFinished = null;
		sp.enabled = true;
		return sp;
	}
}

/// <summary>
/// Moves its object to target by a spring and calls onFinished when it arrives.
/// </summary>
public class SpringPosition : MonoBehaviour
{
	public delegate void OnFinished();

	public static SpringPosition current;

	public Vector3 target = Vector3.zero;
	public float strength = 10f;
	public bool worldSpace = false;
	public OnFinished onFinished;

	protected virtual void Update()
	{
		Vector3 before = worldSpace ? transform.position : transform.localPosition;
		Vector3 after = NGUIMath.SpringLerp(before, target, strength, Time.unscaledDeltaTime);
		bool done = (after - target).sqrMagnitude < 0.01f;
		if (done) after = target;
		if (worldSpace) transform.position = after;
		else transform.localPosition = after;

		if (done)
		{
			enabled = false;
			current = this;
			if (onFinished != null) onFinished();
			current = null;
		}
	}

	public static SpringPosition Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPosition sp = go.GetComponent<SpringPosition>();
		if (sp == null) sp = go.AddComponent<SpringPosition>();
		sp.target = pos;
		sp.strength = strength;
		sp.onFinished = null;
		sp.enabled = true;
		return sp;
	}
}
