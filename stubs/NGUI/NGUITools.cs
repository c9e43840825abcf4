// A small replacement for the NGUI UI library: NGUITools (active states, layers, cameras, sounds),
// NGUIMath (widget bounds, pivots, springs) and BetterList<T>.
using UnityEngine;

public static class NGUITools
{
	static AudioListener mListener;

	/// <summary>
	/// Turns the object off, or on. When it is turned on and none of its children is on, its children
	/// are turned on the same way, so a hierarchy that was switched off as a whole comes back whole.
	/// </summary>
	public static void SetActive(GameObject go, bool state)
	{
		if (go == null) return;
		if (state) Activate(go.transform);
		else SetActiveSelf(go, false);
	}

	static void Activate(Transform t)
	{
		SetActiveSelf(t.gameObject, true);
		for (int i = 0; i < t.childCount; i++)
			if (t.GetChild(i).gameObject.activeSelf) return;
		for (int i = 0; i < t.childCount; i++)
			Activate(t.GetChild(i));
	}

	public static void SetActiveSelf(GameObject go, bool state)
	{
		if (go.activeSelf != state) go.SetActive(state);
	}

	public static bool GetActive(GameObject go)
	{
		return go != null && go.activeInHierarchy;
	}

	public static bool GetActive(Behaviour mb)
	{
		return mb != null && mb.enabled && mb.gameObject.activeInHierarchy;
	}

	/// <summary>
	/// Puts the object and everything below it on the layer.
	/// </summary>
	public static void SetLayer(GameObject go, int layer)
	{
		go.layer = layer;
		Transform t = go.transform;
		for (int i = 0; i < t.childCount; i++)
			SetLayer(t.GetChild(i).gameObject, layer);
	}

	/// <summary>
	/// The component on the object itself or on the nearest parent that has one.
	/// </summary>
	public static T FindInParents<T>(GameObject go) where T : Component
	{
		if (go == null) return null;
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			T comp = t.GetComponent<T>();
			if (comp != null) return comp;
		}
		return null;
	}

	/// <summary>
	/// A camera whose culling mask includes the layer: the UI cameras first, then any other.
	/// </summary>
	public static Camera FindCameraForLayer(int layer)
	{
		int mask = 1 << layer;
		foreach (UICamera uc in UICamera.list)
		{
			Camera cam = uc.cachedCamera;
			if (cam != null && (cam.cullingMask & mask) != 0) return cam;
		}
		foreach (Camera cam in Object.FindObjectsOfType<Camera>())
			if ((cam.cullingMask & mask) != 0) return cam;
		return null;
	}

	/// <summary>
	/// Plays the clip once on an AudioSource beside the scene's audio listener (one is put on the main
	/// camera when there is none). Returns the source, or null when nothing could play.
	/// </summary>
	public static AudioSource PlaySound(AudioClip clip, float volume = 1f, float pitch = 1f)
	{
		if (clip == null || volume <= 0.01f) return null;
		if (mListener == null || !GetActive(mListener))
		{
			mListener = Object.FindObjectOfType<AudioListener>();
			if (mListener == null)
			{
				Camera cam = Camera.main;
				if (cam == null) cam = Object.FindObjectOfType<Camera>();
				if (cam != null) mListener = cam.gameObject.AddComponent<AudioListener>();
			}
		}
		if (mListener == null || !GetActive(mListener)) return null;
		AudioSource source = mListener.GetComponent<AudioSource>();
		if (source == null) source = mListener.gameObject.AddComponent<AudioSource>();
		source.clip = clip;
		source.volume = volume;
		source.pitch = pitch;
		source.Play();
		return source;
	}
}

public static class NGUIMath
{
	/// <summary>
	/// Where a pivot lies in its rectangle: (0,0) bottom left, (1,1) top right.
	/// </summary>
	public static Vector2 GetPivotOffset(UIWidget.Pivot pv)
	{
		Vector2 v = new Vector2(0.5f, 0.5f);
		if (pv == UIWidget.Pivot.TopLeft || pv == UIWidget.Pivot.Left || pv == UIWidget.Pivot.BottomLeft) v.x = 0f;
		else if (pv == UIWidget.Pivot.TopRight || pv == UIWidget.Pivot.Right || pv == UIWidget.Pivot.BottomRight) v.x = 1f;
		if (pv == UIWidget.Pivot.BottomLeft || pv == UIWidget.Pivot.Bottom || pv == UIWidget.Pivot.BottomRight) v.y = 0f;
		else if (pv == UIWidget.Pivot.TopLeft || pv == UIWidget.Pivot.Top || pv == UIWidget.Pivot.TopRight) v.y = 1f;
		return v;
	}

	/// <summary>
	/// The world-space box around the enabled widgets under trans (an empty box at trans when none).
	/// </summary>
	public static Bounds CalculateAbsoluteWidgetBounds(Transform trans)
	{
		if (trans == null) return new Bounds(Vector3.zero, Vector3.zero);
		return WidgetBounds(trans, null, trans.position);
	}

	public static Bounds CalculateRelativeWidgetBounds(Transform trans)
	{
		return CalculateRelativeWidgetBounds(trans, trans);
	}

	/// <summary>
	/// The box around the enabled widgets under content, in the local space of relativeTo (an empty
	/// box at its origin when none).
	/// </summary>
	public static Bounds CalculateRelativeWidgetBounds(Transform relativeTo, Transform content)
	{
		if (relativeTo == null || content == null) return new Bounds(Vector3.zero, Vector3.zero);
		return WidgetBounds(content, relativeTo, Vector3.zero);
	}

	static Bounds WidgetBounds(Transform content, Transform relativeTo, Vector3 empty)
	{
		bool found = false;
		Bounds b = new Bounds(empty, Vector3.zero);
		foreach (UIWidget w in content.GetComponentsInChildren<UIWidget>())
		{
			if (!w.enabled) continue;
			foreach (Vector3 corner in w.worldCorners)
			{
				Vector3 p = relativeTo != null ? relativeTo.InverseTransformPoint(corner) : corner;
				if (!found)
				{
					b = new Bounds(p, Vector3.zero);
					found = true;
				}
				else b.Encapsulate(p);
			}
		}
		return b;
	}

	/// <summary>
	/// Moves from toward to by a spring of the given strength over deltaTime.
	/// </summary>
	public static Vector3 SpringLerp(Vector3 from, Vector3 to, float strength, float deltaTime)
	{
		return Vector3.Lerp(from, to, 1f - Mathf.Exp(-strength * deltaTime));
	}
}

/// <summary>
/// A growing list over an array: buffer holds the items, size counts them.
/// </summary>
public class BetterList<T>
{
	public delegate int CompareFunc(T left, T right);

	public T[] buffer;
	public int size = 0;

	public T this[int i]
	{
		get { return buffer[i]; }
		set { buffer[i] = value; }
	}

	public void Add(T item)
	{
		if (buffer == null) buffer = new T[32];
		else if (size == buffer.Length) System.Array.Resize(ref buffer, size << 1);
		buffer[size++] = item;
	}

	public bool Remove(T item)
	{
		for (int i = 0; i < size; i++)
		{
			if (Equals(buffer[i], item))
			{
				size--;
				System.Array.Copy(buffer, i + 1, buffer, i, size - i);
				buffer[size] = default(T);
				return true;
			}
		}
		return false;
	}

	public void Clear()
	{
		size = 0;
	}

	public T[] ToArray()
	{
		T[] array = new T[size];
		if (size > 0) System.Array.Copy(buffer, array, size);
		return array;
	}

	/// <summary>
	/// Sorts in place; items that compare equal keep their order.
	/// </summary>
	public void Sort(CompareFunc comparer)
	{
		for (int i = 1; i < size; i++)
		{
			T item = buffer[i];
			int j = i - 1;
			while (j >= 0 && comparer(buffer[j], item) > 0)
			{
				buffer[j + 1] = buffer[j];
				j--;
			}
			buffer[j + 1] = item;
		}
	}
}
