/*
 * Serializable entry describing one asset bundle, which can be checked against another entry for a
 * version change or a filename match.
 */
using UnityEngine;
using System;
[System.Serializable]
public class AssetBundleListSetting : ISavedata
{
	public bool saved;
	public string index;
	public string BUNDLE_MAJOR_VERSION;
	public string BUNDLE_CACHE_KEY;

	public string filename;
	public string category;
	public LoaderSetting.pathType type;

	public AssetBundleListSetting()
	{

	}

	/// <summary>
	/// Returns true only when this entry's major version is non-empty, the categories match and the
	/// versions differ, so "ui" at "1" against "ui" at "2" gives true.
	/// </summary>
	public bool isUpdateble(AssetBundleListSetting s)
	{
		bool BUNDLE_MAJOR_VERSION_Null = string.IsNullOrEmpty(BUNDLE_MAJOR_VERSION);
		bool categoryQuals = s.category == category;
		bool versionEquals = s.BUNDLE_MAJOR_VERSION == BUNDLE_MAJOR_VERSION;


		if (!BUNDLE_MAJOR_VERSION_Null)
		if (categoryQuals && !versionEquals)		
		{
			return true;
		}

		return false;
	}

	public bool isMatch(AssetBundleListSetting s)
	{
		return s.filename == filename;
	}
}
