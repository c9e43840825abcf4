/// <summary>
/// Debug screen that lists the asset bundles; back returns to the title.
/// </summary>
public class AssetBundleViewer : LocationDefault<AssetBundleViewer>
{
}
