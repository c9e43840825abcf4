using UnityEngine;

/// <summary>
/// Where the game talks to: the api server, the resource and webview roots and the Photon server.
/// The fields are the setting (set on the boot object); every root points at this machine unless
/// the setting says otherwise. Init puts Api back to ApiRoot, since GetApiEndpoint may move it.
/// </summary>
public class UrlTarget : MonoBehaviour
{
	/// <summary>
	/// Name of this target; non-release saves are kept under it.
	/// </summary>
	public string CurrentName = "local";
	public string BuildSettingName = "local";
	public string ApiTargetName = "local";
	/// <summary>
	/// Release targets keep their saves under "release".
	/// </summary>
	public bool isRelease = false;

	public string ApiRoot = "http://127.0.0.1:8080/";
	/// <summary>
	/// Root of the api calls: index.php/{api name} is added to it.
	/// </summary>
	public string Api;
	/// <summary>
	/// Root of downloadable packages and pages.
	/// </summary>
	public string S3 = "http://127.0.0.1:8080/resource/";
	public string Webview = "http://127.0.0.1:8080/";
	public string webview_string = "webview.php?id=";

	public string PhotonServerAddress = "127.0.0.1";
	public int PhotonServerPortNo = 5055;
	/// <summary>
	/// 0: udp, 1: tcp.
	/// </summary>
	public int PhotonServerProtocol = 0;
	public string PhotonAppID = string.Empty;

	public string serverCode = string.Empty;
	public string CLIENT_VERSION = "1.0.0";

	public string BUNDLE_MAJOR_VERSION;
	public string BUNDLE_CACHE_KEY;

	public void Init()
	{
		Api = ApiRoot;
		Debug.Log("UrlTarget {0} : {1}", CurrentName, Api);
	}
}
