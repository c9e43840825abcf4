/// <summary>
/// Loads one package from the resource server ({S3}{version}/{platform}/{name}.unity3d).
/// </summary>
public class LoadAssetBundles_WWWContaints : LoadAssetBundles_Containts
{
	public override LoaderSetting.pathType getStreamType()
	{
		return LoaderSetting.pathType.AssetBundleFromWWW;
	}
}
