using System.Collections.Generic;

public class CameraAspectSettingGetter : ISettingGetter<CameraAspectSetting>
{
	/// <summary>
	/// Returns null when no data is loaded or when the ratio has no setting.
	/// </summary>
	public static CameraAspectSetting GetCameraAspectSetting(string _aspect)
	{
		Dictionary<string, CameraAspectSetting> data = GetAll();
		if (data != null && data.ContainsKey(_aspect))
		{
			return data[_aspect];
		}
		return null;
	}
}
