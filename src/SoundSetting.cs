/*
 * Playback parameters for one sound entry, loaded as data. They cover clip, asset bundle, joint
 * and group names, plus audio values such as volume, pitch, stereo pan, spatial blend and loop.
 */
using UnityEngine;
using SmartLocalization;

[System.Serializable]
public class SoundSetting : ISetting {
	
	public SoundSetting () {
	}

	public string ClipName { get; set; }
	public string JointName { get; set; }
	public string AssetBundle { get; set; }
	public float Distance { get; set; }
	public float StereoPan { get; set; }
	public float Pitch { get; set; }
	public float SpatialBlend { get; set; }
	public float Volume { get; set; }
	public bool  Loop { get; set; }
	public bool IsFollw { get; set; }
	public float Spreads { get; set; }	
	public string GroupName { get; set; }	
}
