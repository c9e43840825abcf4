using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Xml;

/// <summary>
/// Uris of objects (their path from the location root, e.g. "Lobby/Menu/:LoadPrefabs") and the
/// configure lookups by uri. A configure content is any element whose "index" attribute is its
/// key; a key that starts with "/" is an XPath of its own ("/*" is the configure's root).
/// </summary>
public class LoadUri
{
	static readonly string INDEX_ATTRIBUTE = "index";

	public static string getSelectNodeString(object index)
	{
		var key = index == null ? string.Empty : index.ToString();
		if (key.StartsWith("/"))
		{
			return key;
		}
		return string.Format("//*[@{0}='{1}']", INDEX_ATTRIBUTE, key);
	}

	/// <summary>
	/// A loader's content is keyed by the uri of the object it fills (its parent).
	/// </summary>
	public static string getSelectNodeString(Transform tf)
	{
		return getSelectNodeString(getUriName(tf.parent));
	}

	/// <summary>
	/// Falls back to a content keyed "*/" + the parent's name, which fits that name anywhere.
	/// </summary>
	public static string getSelectNodeStringWildcard(Transform tf)
	{
		return getSelectNodeString("*/" + (tf.parent == null ? string.Empty : tf.parent.name));
	}

	public static string getUriName(Transform tf)
	{
		if (tf == null)
		{
			return string.Empty;
		}
		var names = new List<string>();
		for (var t = tf; t != null; t = t.parent)
		{
			names.Insert(0, t.name);
		}
		return string.Join("/", names.ToArray());
	}

	public static Transform getRootTransform(Transform tf)
	{
		return tf.root;
	}

	/// <summary>
	/// Name of the location the object is in, which is also the name of its configure.
	/// </summary>
	public static string getUriParent(Transform tf)
	{
		return getRootTransform(tf).name;
	}

	/// <summary>
	/// The nearest location at or above the object, or null.
	/// </summary>
	public static ILocationEntity getLocation(GameObject go)
	{
		for (var t = go == null ? null : go.transform; t != null; t = t.parent)
		{
			var location = t.GetComponent<ILocationEntity>();
			if (location != null)
			{
				return location;
			}
		}
		return null;
	}

	/// <summary>
	/// The object count levels above tf (0 is tf itself).
	/// </summary>
	public static Transform getParent(int count, Transform tf)
	{
		var t = tf;
		for (int i = 0; i < count && t.parent != null; i++)
		{
			t = t.parent;
		}
		return t;
	}

	/// <summary>
	/// Component T of the first object named name under go, or null.
	/// </summary>
	public static T getChild<T>(GameObject go, string name, bool includeInactive = false) where T : Component
	{
		foreach (var t in go.GetComponentsInChildren<Transform>(includeInactive))
		{
			if (t.name == name)
			{
				return t.GetComponent<T>();
			}
		}
		return null;
	}

	/// <summary>
	/// The event handler type of the location: APEvent_ + its name, else the base every handler
	/// derives from (abstract, so a location with no handler of its own gets none added).
	/// </summary>
	public static Type getTypeAPEvent(Transform tf)
	{
		return Type.GetType(string.Format(LoaderSetting.VALVORIAAttachEventName, getUriParent(tf))) ?? typeof(AttachPrefabEvent_Base);
	}

	/// <summary>
	/// The "item" children of a content's "elements" child, each attribute set on the property
	/// of the same name; an item's first child element is its childcontent.
	/// </summary>
	public static UriElements convertElements(XmlElement controller)
	{
		var elements = new UriElements();
		var setting = MyXmls.XmlElement(controller, LoaderSetting.XmlKeys.elements.ToString());
		if (setting == null)
		{
			return elements;
		}
		foreach (XmlNode node in setting.ChildNodes)
		{
			var item = node as XmlElement;
			if (item == null || item.Name != LoaderSetting.XmlKeys.item.ToString())
			{
				continue;
			}
			var element = new UriElement();
			foreach (XmlAttribute a in item.Attributes)
			{
				setValue(element, a.Name, a.Value);
			}
			foreach (XmlNode child in item.ChildNodes)
			{
				if (child is XmlElement)
				{
					element.childcontent = (XmlElement)child;
					break;
				}
			}
			elements.values.Add(element);
		}
		return elements;
	}

	static void setValue(UriElement element, string name, string value)
	{
		var p = typeof(UriElement).GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
		if (p == null || !p.CanWrite)
		{
			Debug.LogWarning("unknown element attribute {0}", name);
			return;
		}
		var t = p.PropertyType;
		object v;
		if (t == typeof(string)) v = value;
		else if (t == typeof(Vector3)) v = ILoadJsonsUserConverter.ParseVector3(value);
		else if (t.IsEnum) v = Enum.Parse(t, value);
		else v = Convert.ChangeType(value, t, CultureInfo.InvariantCulture);
		p.SetValue(element, v, null);
	}
}
