/// <summary>
/// A loader of one package: besides the stream state it reports how far the package was
/// decrypted and whether it came from the local cache.
/// </summary>
public abstract class ILoadAssetBundleUser : ILoadStreamUser
{
	public bool isDecryption;
	public bool isDecryptionFinish;
	public bool isCacheLoaded;
}
