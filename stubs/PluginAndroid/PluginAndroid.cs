// Stand-in for the native Android plugin (PluginAndroid): the app's files folder.
using UnityEngine;

public static class PluginAndroid
{
	/// <summary>
	/// The app's private files folder, which here is the engine's persistent data folder.
	/// </summary>
	public static string GetFilesDirPath()
	{
		return Application.persistentDataPath;
	}
}
