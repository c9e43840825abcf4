/// <summary>
/// A download address the server signed for a package root.
/// </summary>
[System.Serializable]
public class GetResourceDownloadSignedUrl : ISetting
{
	public string signedUrl;
}
