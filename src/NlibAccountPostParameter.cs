/*
 * Reads device identifiers from Android through Unity's Java wrappers and builds request parameter
 * dictionaries. LoginParameter combines the stored account's id and password, a push id and a root
 * check result with a backup id. With a SIM serial, the backup id is that serial plus the
 * subscriber id. Without one, it is the IMEI, or the build serial when IMEI is empty, then a dot,
 * then the Android ID. isWiFiNotFound and isNullBackId judge reachability and identifier
 * completeness from the same lookups. JoinParameter appends the dictionary from IXDARIOParameter,
 * which is empty.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// KTIDアカウントとの通知を定義
/// 通信後にアカウントがあるかもしれない状態から始まる
/// </summary>
[System.Serializable]
public class NlibAccountPostParameter
{
	/// <summary>
	/// Filled on the first getMacAddress call and reused afterwards; the other lookups fetch the
	/// activity again on each call.
	/// </summary>
	AndroidJavaObject mWiFiManager;

	/// <summary> ログ用パラメータ </summary>
	public List<string> androidcheck()
	{
		// Collects the five identifiers as labelled strings for logging only; nothing here is
		// posted.
		var table = new List<string>();
		table.Add(string.Format("androidcheck | getAndroidId() {0}\n\n\n", getAndroidId()));
		table.Add(string.Format("androidcheck | getICCID(): {0}\n\n\n", getICCID()));
		table.Add(string.Format("androidcheck | getIMSI(): {0}\n\n\n", getIMSI()));
		table.Add(string.Format("androidcheck | getMacAddress(): {0}\n\n\n", getMacAddress()));
		table.Add(string.Format("androidcheck | getIMEI(): {0}\n\n\n", getIMEI()));
		return table;
	}

	/// <summary> Wi-Fiにつながっていない </summary>
	public bool isWiFiNotFound()
	{
		// A readable SIM serial counts as connected without checking Wi-Fi. Otherwise the result
		// depends only on the MAC address, so no SIM and an empty MAC gives true.
		if (string.IsNullOrEmpty(getICCID()) == false) { return false; }

		//別のがシム以外で通信ができればいい
		string mac = getMacAddress();
		Debug.Log("getMacAddress : {0}", new object[] { mac });
		return string.IsNullOrEmpty(mac);
	}

	/// <summary>
	/// Android固有の組み合わせ無効か
	/// </summary>
	public bool isNullBackId()
	{
		// With a SIM, only the subscriber id must be present; without one, both the MAC address
		// and the Android ID must be.
		bool isError = false;
		//SIMがあった場合
		if (string.IsNullOrEmpty(getICCID()) == false)
		{
			isError = string.IsNullOrEmpty(getIMSI());
		}
		else
		{
			isError = string.IsNullOrEmpty(getMacAddress()) || string.IsNullOrEmpty(getAndroidId());
		}
		return isError;
	}

	/// <summary> 元の要素に追加 </summary>
	public Dictionary<string, object> JoinParameter(Dictionary<string, object> r)
	{
		// ToDictionary throws on a repeated key, so the extra parameters must not reuse any key
		// already in r.
		return r.Concat(IXDARIOParameter()).ToDictionary(c => c.Key, c => c.Value);
	}
	/// <summary> 通信に送るパラメーター </summary>
	public Dictionary<string, object> LoginParameter()
	{
		var param = new Dictionary<string, object>();

		// Account.Param must be non-null here. For example, with no SIM and an empty IMEI the
		// backup id is the build serial, a dot and the Android ID. With a SIM it is the SIM serial
		// and subscriber id joined with no separator.
		param = new Dictionary<string, object>
		{
			{ "gameuser_id",	Account.Param.gameuser_id	},
			{ "password",		Account.Param.password		},
			{ "locale_iso639",	"jpn"						}, //ゲームの言語設定ファイル
			{ "push_id",		PluginInterface.GetPushIDString() }, //プッシュ用のID
			{ "backup_id",		string.IsNullOrEmpty(getICCID()) ? ((string.IsNullOrEmpty(getIMEI()) ? getBuildSerial() : getIMEI()) + "." + getAndroidId()) : (getICCID() + getIMSI()) }, //SIMのあるなしで変わる
			{ "push_id_type",	"android"					}, //must検索用
			{ "is_remodeling",	IsRootMachine()				}, //Rootチェック
		};

		// The extra parameters are merged last, so a key clash with the fields above throws.
		param = JoinParameter(param);
		return param;
	}

	/// <summary> 通信に送るパラメーター </summary>
	Dictionary<string, object> IXDARIOParameter()
	{
		// Returns a new empty dictionary, so JoinParameter adds no keys.
		var param = new Dictionary<string, object>();
		return param;
	}



	//プライベート関数--------------------
	/// <summary> Androidからの本機固有情報 [KTID参考：75行]</summary>
	string getMacAddress()
	{
		var info = string.Empty;

		if (mWiFiManager == null)
		{
			// The activity wrapper is disposed by using as soon as the Wi-Fi service handle has
			// been taken.
			using (AndroidJavaObject objActivity = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity"))
			{
				mWiFiManager = objActivity.Call<AndroidJavaObject>("getSystemService", "wifi");
			}
		}

		// Connection info is fetched anew on each call, even though the manager itself is cached.
		info = mWiFiManager.Call<AndroidJavaObject>("getConnectionInfo").Call<string>("getMacAddress");

		return info;
	}

	/// <summary> Androidからの本機固有情報 [KTID参考：161行] </summary>
	string getAndroidId()
	{
		AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject objActivity = cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		AndroidJavaObject objResolver = objActivity.Call<AndroidJavaObject>("getContentResolver");
		AndroidJavaClass cls_Secure = new AndroidJavaClass("android.provider.Settings$Secure");
		// Reads the android_id entry through Settings.Secure.getString with the activity's content
		// resolver.
		return cls_Secure.CallStatic<string>("getString", objResolver, "android_id");
	}

	/// <summary> Androidからの本機固有情報 [KTID参考：177行] [Wi-Fi未接続でダウン]</summary>
	string getIMEI()
	{
		AndroidJavaObject objTelephonyManager = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity").Call<AndroidJavaObject>("getSystemService", "phone");
		return objTelephonyManager.Call<string>("getDeviceId");
	}

	/// <summary>(API Level 1以上) 端末のシリアルNo.を返却する。 [KTID参考：183行]</summary>
	string getBuildSerial()
	{
		// getDeviceId()の戻り値が端末により異なる問題等を回避するため利用を推奨
		AndroidJavaClass c = new AndroidJavaClass("android.os.Build");
		// Reads the static Build.SERIAL field, which LoginParameter uses when the IMEI is empty.
		return c.GetStatic<string>("SERIAL");
	}
	/// <summary>SIMがあるならStringが帰ってくる，SIMがないならNullが返ってくる</summary>
	string getICCID()
	{
		AndroidJavaObject objTelephonyManager = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity").Call<AndroidJavaObject>("getSystemService", "phone");
		// An empty or null value means no SIM to every caller here, which then takes the MAC
		// address and Android ID branch.
		return objTelephonyManager.Call<string>("getSimSerialNumber");
	}
	string getIMSI()
	{
		//サブスクライバーID
		AndroidJavaObject objTelephonyManager = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity").Call<AndroidJavaObject>("getSystemService", "phone");
		return objTelephonyManager.Call<string>("getSubscriberId");
	}
    bool IsRootMachine()
    {
        bool isRoot = false;
		isRoot = IsInstallSuperuser();
		// The su execution test runs only when the package check found nothing.
		if (!isRoot) { isRoot = IsExecSuCmd(); }
        return isRoot;
    }
    bool IsInstallSuperuser()
    {
		Debug.Log("RootMachineCheck @ IsInstallSuperuser : start ***************************************");
        try
        {
            var cls_UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            var objActivity = cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
			Debug.Log("RootMachineCheck @ IsInstallSuperuser : next ***************************************");
            var objPackageManager = objActivity.Call<AndroidJavaObject>("getPackageManager");
			Debug.Log("RootMachineCheck @ IsInstallSuperuser : final ***************************************");
            // getApplicationInfo throws when the package is absent, so reaching the return means
            // it is installed. Any exception along the way, including a failed lookup of the
            // activity, yields false.
            objPackageManager.Call<AndroidJavaObject>("getApplicationInfo", "com.noshufou.android.su", 0);
            // Superuserが入っていたらここに来る
            return true;
        }
        catch (System.Exception)
        {
            // Superuserが入っていなかったらここに来る
            Debug.Log("RootMachineCheck @ Not install Superuser ++++++++++++++++++++++++++++++++++++++");
        }
        return false;
    }
    bool IsExecSuCmd()
    {
		Debug.Log("RootMachineCheck @ IsExecSuCmd : start ***************************************");
        try
        {
            var utility = new AndroidJavaObject("jp.co.evnodor.myutility.Utility");
			Debug.Log("RootMachineCheck @ IsExecSuCmd : next ***************************************");
            var objRuntime = utility.Call<AndroidJavaObject>("GetRunTime");
			Debug.Log("RootMachineCheck @ IsExecSuCmd : final ***************************************");
            // Success means the helper class returned a runtime and exec of su did not throw. Any
            // exception, including a missing helper class, yields false.
            objRuntime.Call<AndroidJavaObject>("exec", "su");
            // su コマンドが実行できたらここに来る
            return true;
        }
        catch (System.Exception)
        {
            // su コマンドが実行できなかったらここに来る
            Debug.Log("RootMachineCheck @ Not exec su cmd ++++++++++++++++++++++++++++++++++++++");
        }
        return false;
    }
}
