using UnityEngine;

/// <summary>
/// Loads one package from StreamingAssets (AssetBundle/{name}.unity3d) into its ABundleHundler.
/// </summary>
public class LoadAssetBundles_Containts : ILoadAssetBundleUser
{
	/// <summary>
	/// Whether the cache was looked at before this load.
	/// </summary>
	public bool IsCacheChecked;
	/// <summary>
	/// The load reads a cached or built-in copy instead of the origin.
	/// </summary>
	public bool isCacheLoader;

	public override LoaderSetting.pathType getStreamType()
	{
		return LoaderSetting.pathType.AssetBundleFromLocal;
	}

	public void Load(ABundleHundler hundle)
	{
		assetbundle = hundle;
		Load();
	}

	public override void Load()
	{
		this.Load<AssetBundle, LoadAssetBundle>(LoaderSetting_Method.getApiPath(assetbundle.name, getStreamType()));
	}

	/// <summary>
	/// An unencrypted package arrives here; an encrypted one is set on the hundler while it is
	/// decrypted.
	/// </summary>
	public override void setParams<T>(T val)
	{
		var bundle = val as AssetBundle;
		if (bundle != null)
		{
			assetbundle.assetbundle = bundle;
		}
		base.setParams(val);
	}
}
