// A small replacement for the NGUI UI library: the widgets (rects, labels, sprites, textures), panels,
// the UI root and atlases. Nothing is drawn; every widget holds what it is given and reports it back.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of widgets and panels: an alpha, the root above it and the anchors of its four sides.
/// </summary>
public abstract class UIRect : MonoBehaviour
{
	public class AnchorPoint
	{
		public Transform target;
		public float relative;
		public int absolute;

		public AnchorPoint() { }
		public AnchorPoint(float relative) { this.relative = relative; }
	}

	public AnchorPoint leftAnchor = new AnchorPoint(0f);
	public AnchorPoint rightAnchor = new AnchorPoint(1f);
	public AnchorPoint bottomAnchor = new AnchorPoint(0f);
	public AnchorPoint topAnchor = new AnchorPoint(1f);

	public abstract float alpha { get; set; }

	/// <summary>
	/// The nearest rect above this one.
	/// </summary>
	public UIRect parent
	{
		get
		{
			Transform t = transform.parent;
			return t != null ? NGUITools.FindInParents<UIRect>(t.gameObject) : null;
		}
	}

	/// <summary>
	/// The UIRoot on this object or the nearest one above it.
	/// </summary>
	public UIRoot root
	{
		get { return NGUITools.FindInParents<UIRoot>(gameObject); }
	}
}

/// <summary>
/// A rectangle of width x height around its transform, placed by its pivot, with a colour and a depth.
/// </summary>
public class UIWidget : UIRect
{
	public enum Pivot
	{
		TopLeft,
		Top,
		TopRight,
		Left,
		Center,
		Right,
		BottomLeft,
		Bottom,
		BottomRight,
	}

	public Color color = new Color(1f, 1f, 1f, 1f);
	public int depth;
	public Pivot pivot = Pivot.Center;
	public int width = 100;
	public int height = 100;
	Material mMaterial;

	public override float alpha
	{
		get { return color.a; }
		set { color.a = value; }
	}

	public virtual Material material
	{
		get { return mMaterial; }
		set { mMaterial = value; }
	}

	/// <summary>
	/// Where the transform sits inside the rectangle: (0,0) bottom left, (1,1) top right.
	/// </summary>
	public Vector2 pivotOffset
	{
		get { return NGUIMath.GetPivotOffset(pivot); }
	}

	/// <summary>
	/// The four corners in world space: bottom left, top left, top right, bottom right.
	/// </summary>
	public Vector3[] worldCorners
	{
		get
		{
			Vector2 offset = pivotOffset;
			float x0 = -offset.x * width;
			float y0 = -offset.y * height;
			float x1 = x0 + width;
			float y1 = y0 + height;
			Transform t = transform;
			return new Vector3[]
			{
				t.TransformPoint(x0, y0, 0f),
				t.TransformPoint(x0, y1, 0f),
				t.TransformPoint(x1, y1, 0f),
				t.TransformPoint(x1, y0, 0f),
			};
		}
	}

	public void SetDimensions(int w, int h)
	{
		width = w;
		height = h;
	}

	/// <summary>
	/// Sizes the widget and moves it so that its rectangle starts at (x, y) in its parent's space.
	/// </summary>
	public void SetRect(float x, float y, float width, float height)
	{
		Vector2 offset = pivotOffset;
		this.width = Mathf.RoundToInt(width);
		this.height = Mathf.RoundToInt(height);
		Transform t = transform;
		t.localPosition = new Vector3(x + offset.x * width, y + offset.y * height, t.localPosition.z);
	}
}

/// <summary>
/// A text widget. The text is held as given (null becomes empty).
/// </summary>
public class UILabel : UIWidget
{
	string mText = "";

	public int fontSize = 16;
	public NGUIText.Alignment alignment = NGUIText.Alignment.Automatic;
	public bool supportEncoding = true;
	public int maxLineCount;
	public Object ambigiousFont;

	public string text
	{
		get { return mText; }
		set { mText = value ?? ""; }
	}

	/// <summary>
	/// The printed size in pixels, counted as one font size per character and per line.
	/// </summary>
	public Vector2 relativeSize
	{
		get
		{
			string[] lines = mText.Split('\n');
			int longest = 0;
			foreach (string line in lines)
				if (line.Length > longest) longest = line.Length;
			return new Vector2(longest * fontSize, lines.Length * fontSize);
		}
	}
}

/// <summary>
/// A sprite from an atlas, named by spriteName, filled by fillAmount (0..1).
/// </summary>
public class UISprite : UIWidget
{
	float mFillAmount = 1f;

	public UIAtlas atlas;
	public string spriteName;

	public float fillAmount
	{
		get { return mFillAmount; }
		set { mFillAmount = Mathf.Clamp01(value); }
	}

	/// <summary>
	/// The atlas' material; a sprite without an atlas reports the material it was given.
	/// </summary>
	public override Material material
	{
		get { return atlas != null ? atlas.spriteMaterial : base.material; }
	}
}

/// <summary>
/// A widget that shows a texture through its material.
/// </summary>
public class UITexture : UIWidget
{
}

/// <summary>
/// A group of widgets with its own alpha, depth and clipping. Enabled panels are in list.
/// </summary>
public class UIPanel : UIRect
{
	public static List<UIPanel> list = new List<UIPanel>();

	float mAlpha = 1f;

	public int depth;
	public bool widgetsAreStatic;
	public UIDrawCall.Clipping clipping = UIDrawCall.Clipping.None;
	/// <summary>
	/// Centre x, y and size z, w of the clipped area, before clipOffset.
	/// </summary>
	public Vector4 baseClipRegion;
	public Vector2 clipOffset;

	public override float alpha
	{
		get { return mAlpha; }
		set { mAlpha = Mathf.Clamp01(value); }
	}

	/// <summary>
	/// The clipped area moved by clipOffset; an unclipped panel covers the screen.
	/// </summary>
	public Vector4 finalClipRegion
	{
		get
		{
			if (clipping != UIDrawCall.Clipping.None)
				return new Vector4(baseClipRegion.x + clipOffset.x, baseClipRegion.y + clipOffset.y, baseClipRegion.z, baseClipRegion.w);
			UIRoot rt = root;
			float adjust = rt != null ? rt.pixelSizeAdjustment : 1f;
			return new Vector4(clipOffset.x, clipOffset.y, Screen.width * adjust, Screen.height * adjust);
		}
	}

	public float width { get { return finalClipRegion.z; } }
	public float height { get { return finalClipRegion.w; } }

	// Nothing is drawn, so there are no draw calls to rebuild.
	public void Refresh() { }
	public void SetDirty() { }

	protected virtual void OnEnable()
	{
		list.Add(this);
	}

	protected virtual void OnDisable()
	{
		list.Remove(this);
	}
}

/// <summary>
/// The top of a UI hierarchy: how the UI is scaled to the screen.
/// </summary>
public class UIRoot : MonoBehaviour
{
	public enum Scaling
	{
		Flexible,
		Constrained,
		ConstrainedOnMobiles,
	}

	public Scaling scalingStyle = Scaling.Flexible;
	public int manualWidth = 1280;
	public int manualHeight = 720;
	public int minimumHeight = 320;
	public int maximumHeight = 1536;
	public bool fitWidth;
	public bool fitHeight = true;

	/// <summary>
	/// The height of the screen in UI pixels. Flexible follows the screen within the minimum and
	/// maximum; Constrained fits the manual size (ConstrainedOnMobiles only on a phone, which this is not).
	/// </summary>
	public int activeHeight
	{
		get
		{
			int screenHeight = Mathf.Max(2, Screen.height);
			if (scalingStyle != Scaling.Constrained)
				return Mathf.Clamp(screenHeight, minimumHeight, maximumHeight);
			float screenAspect = Screen.width / (float)screenHeight;
			float manualAspect = manualWidth / (float)manualHeight;
			if (fitWidth && (!fitHeight || screenAspect < manualAspect))
				return Mathf.RoundToInt(manualWidth / screenAspect);
			return manualHeight;
		}
	}

	/// <summary>
	/// UI pixels per screen pixel.
	/// </summary>
	public float pixelSizeAdjustment
	{
		get { return activeHeight / (float)Mathf.Max(2, Screen.height); }
	}
}

/// <summary>
/// A sprite sheet: its sprites share spriteMaterial.
/// </summary>
public class UIAtlas : MonoBehaviour
{
	public Material spriteMaterial;
}

/// <summary>
/// Draw calls are not made; only the clipping kinds a panel can have are kept.
/// </summary>
public class UIDrawCall
{
	public enum Clipping
	{
		None,
		TextureMask,
		SoftClip,
		ConstrainButDontClip,
	}
}

/// <summary>
/// Base of the interactive controls (buttons, toggles, sliders, grids...).
/// </summary>
public class UIWidgetContainer : MonoBehaviour
{
}

public static class NGUIText
{
	public enum Alignment
	{
		Automatic,
		Left,
		Center,
		Right,
		Justified,
	}
}
