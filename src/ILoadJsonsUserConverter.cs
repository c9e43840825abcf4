using UnityEngine;
using System;
using System.Globalization;

/// <summary>
/// Turns the text values of json tables and configures into engine values. Numbers use "." as
/// decimal point; vectors and colours are comma separated, optionally in brackets.
/// </summary>
public static class ILoadJsonsUserConverter
{
	static float[] parseFloats(string s)
	{
		if (string.IsNullOrEmpty(s))
		{
			return new float[0];
		}
		var parts = s.Trim().TrimStart('(').TrimEnd(')').Split(',');
		var values = new float[parts.Length];
		for (int i = 0; i < parts.Length; i++)
		{
			values[i] = float.Parse(parts[i].Trim(), CultureInfo.InvariantCulture);
		}
		return values;
	}

	/// <summary>
	/// Json numbers arrive as double.
	/// </summary>
	public static float ParseFloat(double d)
	{
		return (float)d;
	}

	/// <summary>
	/// "x,y,z"; missing parts are 0, so "1,2" gives (1, 2, 0).
	/// </summary>
	public static Vector3 ParseVector3(string s)
	{
		var v = parseFloats(s);
		return new Vector3(v.Length > 0 ? v[0] : 0f, v.Length > 1 ? v[1] : 0f, v.Length > 2 ? v[2] : 0f);
	}

	/// <summary>
	/// "#RRGGBB" or "#RRGGBBAA", or "r,g,b" / "r,g,b,a" from 0 to 1; alpha defaults to 1.
	/// </summary>
	public static Color ParseColor(string s)
	{
		if (!string.IsNullOrEmpty(s) && s.Trim().StartsWith("#"))
		{
			var hex = s.Trim().Substring(1);
			Func<int, float> part = i => hex.Length >= i + 2 ? int.Parse(hex.Substring(i, 2), NumberStyles.HexNumber) / 255f : 1f;
			return new Color(part(0), part(2), part(4), part(6));
		}
		var v = parseFloats(s);
		return new Color(v.Length > 0 ? v[0] : 0f, v.Length > 1 ? v[1] : 0f, v.Length > 2 ? v[2] : 0f, v.Length > 3 ? v[3] : 1f);
	}

	/// <summary>
	/// An easing by its name, e.g. "easeOutQuad"; empty text gives linear.
	/// </summary>
	public static iTween.EaseType ParseTweeneri(string s)
	{
		return string.IsNullOrEmpty(s) ? iTween.EaseType.linear : (iTween.EaseType)Enum.Parse(typeof(iTween.EaseType), s.Trim());
	}
}
