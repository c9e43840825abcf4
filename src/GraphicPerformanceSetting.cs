/*
 * Serializable tuning for the automatic graphics check: frames to sample, the frame-rate floor,
 * the slow-frame count meaning low spec, and the quality each outcome picks.
 */
using System;

[System.Serializable]
public class GraphicPerformanceSetting
{
	public LoaderSetting_Method.Platforms patform;
	public int checkframe = 120;
	public float fps_border = 30.0f;
	public int fps_under_count = 2;

	public Setting setting_normal = new Setting();
	public Setting setting_lowspec = new Setting();

	[Serializable]		
	public class Setting
	{
		public APEvent_Lobby_OtherSettings.GraphicQuality graphic = APEvent_Lobby_OtherSettings.GraphicQuality.Middle;
	}
}
