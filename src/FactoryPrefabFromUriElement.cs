using UnityEngine;
using System.Collections;

/// <summary>
/// Makes the object of one element for LoadPrefabs: finds it (find), loads and instantiates its
/// resource from its package (assetbundle) or from Resources (basedir + resource), or makes an
/// empty object. Placing it under its parent is the decorator's part. At most LOAD_LIMIT
/// elements load at once; a loader starts only while isReady.
/// </summary>
public class FactoryPrefabFromUriElement
{
	static readonly int LOAD_LIMIT = 4;
	static int loading = 0;

	public static bool isReady { get { return loading < LOAD_LIMIT; } }

	/// <summary>
	/// Forgets loads that were cut off, e.g. by a return to the title.
	/// </summary>
	public static void ClearLoadLimiter()
	{
		loading = 0;
	}

	public FactoryPrefabResult result = new FactoryPrefabResult();

	public IEnumerator LoadFromUriElement(UriElement element, LoadPrefabs loader)
	{
		loading++;
		GameObject go = null;
		string bundle = string.IsNullOrEmpty(element.assetbundle) ? loader.assetbundle : element.assetbundle;

		if (LoadPrefabs.isAssetBundlePreload(element))
		{
			if (!string.IsNullOrEmpty(bundle))
			{
				var factory = new FactoryPrefabFromAssetBundle();
				var load = factory.loadAsync(bundle, string.Empty, false, !element.HiddenAssetBundleProgress);
				while (load.MoveNext()) yield return true;
				while (!factory.isLoaded) yield return true;
			}
		}
		else if (!string.IsNullOrEmpty(element.find))
		{
			go = GameObject.Find(element.find);
		}
		else if (LoadPrefabs.isInstiate(element))
		{
			if (string.IsNullOrEmpty(element.resource))
			{
				go = new GameObject(string.IsNullOrEmpty(element.name) ? ":element" : element.name);
			}
			else if (!string.IsNullOrEmpty(bundle))
			{
				var factory = new FactoryPrefabFromAssetBundle();
				var load = factory.loadAsync(bundle, element.resource, true, !element.HiddenAssetBundleProgress);
				while (load.MoveNext()) yield return true;
				while (!factory.isLoaded) yield return true;
				go = factory.LoadAsyncResult;
			}
			else
			{
				go = FactoryPrefab.Create(loader.basedirectory + element.resource);
			}
		}

		result.gameObject = go;
		result.loaded = true;
		loading = Mathf.Max(0, loading - 1);
	}
}
