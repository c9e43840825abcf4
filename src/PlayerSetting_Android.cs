using UnityEngine;

/// <summary>
/// Player settings applied once at boot, before the boot frame loads (BackGroundFrame).
/// </summary>
public class PlayerSetting_Android
{
	/// <summary>
	/// Sets the frame rate from LoaderSetting; LoadPrefabs budgets its work per frame from it.
	/// </summary>
	public void execute()
	{
		Application.targetFrameRate = LoaderSetting.instance.targetFrameRate;
	}
}
