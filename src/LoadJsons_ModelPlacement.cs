/*
 * Maps model names to placement offsets for each entry. Offsets are stored as Vector3 values and
 * read or written through "x,y,z" strings.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class LoadJsons_ModelPlacement : ILoadJsonUserDefault<ModelPlacement>
{
}

public class ModelPlacement : ISetting
{
	Dictionary<string, ModelPlacmentData> _PlacmentList;
	
	/// <summary>
	/// Returns false for a null or empty map before it looks up the key.
	/// </summary>
	public bool Contains (string modelName)
	{
		if (_PlacmentList == null || _PlacmentList.Count == 0)
		{
			return false;
		}

		return _PlacmentList.ContainsKey(modelName);
	}

	/// <summary>
	/// Does no check of its own, so a missing name throws KeyNotFoundException; call Contains
	/// first.
	/// </summary>
	public ModelPlacmentData Get(string modelName)
	{
		return _PlacmentList[modelName];
	}

	public Dictionary<string, ModelPlacmentData> datalist { get { return _PlacmentList; } set { _PlacmentList = value; } }
}

[System.Serializable]
public class ModelPlacmentData
{
	public Vector3 OffsetPosition { get; set; }
	public Vector3 OffsetScale { get; set; }

  	/// <summary>
  	/// The getter formats the values as "x,y,z"; the setter hands the string to
  	/// MyRefretion.convertVector3.
  	/// </summary>
  	public string offset_anchor { get { return StringExtension.Replacement("{0},{1},{2}", OffsetPosition.x, OffsetPosition.y, OffsetPosition.z); } set { OffsetPosition = MyRefretion.convertVector3(value); } }
  	public string offset_scale { get { return StringExtension.Replacement("{0},{1},{2}", OffsetScale.x, OffsetScale.y, OffsetScale.z); } set { OffsetScale = MyRefretion.convertVector3(value); } }
}
