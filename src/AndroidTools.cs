/*
 * Copies text to the Android system clipboard through Unity's Java bridge. The static constructor
 * caches the current activity only on Android, and SetClipBoard returns early elsewhere, so the
 * null fields are never used off-device.
 */
using UnityEngine;

public class AndroidTools
{
	static AndroidJavaClass unityPlayer;
	static AndroidJavaClass customActivity;
	static AndroidJavaObject currentActivity;

	static AndroidTools ()
	{
		if(Application.platform != RuntimePlatform.Android)
			return;
		unityPlayer = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
		currentActivity = unityPlayer.GetStatic<AndroidJavaObject> ("currentActivity");
	}

	/// <summary>
	/// テキストをクリップボードにコピーする。
	/// </summary>
	/// <param name="stringText">String text.</param>
	public static void SetClipBoard(string stringText)
	{
		if(Application.platform != RuntimePlatform.Android)
			return;

		// The clipboard calls are posted to the activity's UI thread, and stringText is read when
		// that runnable runs.
		currentActivity.Call("runOnUiThread", new AndroidJavaRunnable(() =>
		{
			var clipboard		= currentActivity.Call<AndroidJavaObject>("getSystemService", (new string[]{"clipboard"}));
			var clip			= new AndroidJavaClass("android.content.ClipData");
			var clipDataObject	= clip.CallStatic<AndroidJavaObject>("newPlainText", (new string[]{"simple text", stringText}));

			clipboard.Call("setPrimaryClip", (new object[]{clipDataObject}));
		}));
	}
}
