using System.Xml;

/// <summary>
/// Reads of configure elements; a missing element or attribute gives null.
/// </summary>
public static class MyXmls
{
	public static string XmlAttributeValue(XmlElement xe, string key)
	{
		if (xe == null || !xe.HasAttribute(key))
		{
			return null;
		}
		return xe.GetAttribute(key);
	}

	/// <summary>
	/// The attribute of xe's child element at index (0 is the first child element).
	/// </summary>
	public static string XmlAttributeValue(XmlElement xe, string key, int index)
	{
		if (xe == null)
		{
			return null;
		}
		int i = 0;
		foreach (XmlNode n in xe.ChildNodes)
		{
			var child = n as XmlElement;
			if (child == null)
			{
				continue;
			}
			if (i++ == index)
			{
				return XmlAttributeValue(child, key);
			}
		}
		return null;
	}

	/// <summary>
	/// The first child element of xe with that name.
	/// </summary>
	public static XmlElement XmlElement(XmlElement xe, string name)
	{
		if (xe == null)
		{
			return null;
		}
		foreach (XmlNode n in xe.ChildNodes)
		{
			if (n is XmlElement && n.Name == name)
			{
				return (XmlElement)n;
			}
		}
		return null;
	}
}
