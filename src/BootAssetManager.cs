using System;

/// <summary>
/// Location that loads the boot packages in the background: first the preload list, then the
/// asset list, with no download gauge. The lists are read when Execute runs.
/// </summary>
public class BootAssetManager : LocationDefault<BootAssetManager>
{
	public Func<string[]> preloadlist;
	public Func<string[]> assetlist;
	public Action OnAssetEntried;
	public Action OnPreFinished;
	public Action OnFinished;

	public override string AutoComponentName()
	{
		return null;
	}

	public override void setMessageTable()
	{
	}

	public void Execute()
	{
		if (OnAssetEntried != null) OnAssetEntried();
		AssetBundleDLFromXML.LoadFromKeys(preloadlist(), () => {
			if (OnPreFinished != null) OnPreFinished();
			AssetBundleDLFromXML.LoadFromKeys(assetlist(), () => {
				if (OnFinished != null) OnFinished();
			}, false);
		}, false);
	}
}
