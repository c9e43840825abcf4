/*
 * Scene lighting and fog values loaded as data and applied to Unity's global RenderSettings.
 * Execute copies every field, converting doubles to float, colors through ParseColor and the fog
 * mode through Enum.Parse. It returns this object for chaining.
 */
using UnityEngine;

[System.Serializable]
public class SceneRenderSettings : ISetting {
	public string ambientLight;
	public float ambientIntensity = 0.5f;
	public double flareFadeSpeed;
	public double flareStrength;
	public bool fog;
	public string fogColor;
	public double fogDensity;
	public double fogEndDistance;

	public string fogMode;
	public double fogStartDistance;
	public double haloStrength;

	public FogMode getFogMode {
		get {
			// fogMode must match a FogMode name exactly, such as "Linear" or "ExponentialSquared".
			// Null or unknown text throws.
			return (FogMode)System.Enum.Parse(typeof(FogMode), fogMode);
		}
	}
	
	public Color getAmbientLight {
		get {
			return ILoadJsonsUserConverter.ParseColor (ambientLight);
		}
	}

	public Color getFogColor {
		get {
			return ILoadJsonsUserConverter.ParseColor (fogColor);
		}
	}
	
	public SceneRenderSettings Execute () {
		RenderSettings.ambientIntensity = ambientIntensity;
		RenderSettings.ambientLight = getAmbientLight;
		RenderSettings.flareFadeSpeed = (float)flareFadeSpeed;
		RenderSettings.flareStrength = (float)flareStrength;
		RenderSettings.fog = fog;
		RenderSettings.fogColor = getFogColor;
		RenderSettings.fogDensity = (float)fogDensity;
		RenderSettings.fogEndDistance = (float)fogEndDistance;
		RenderSettings.fogMode = getFogMode;
		RenderSettings.fogStartDistance = (float)fogStartDistance;
		RenderSettings.haloStrength = (float)haloStrength;
		return this;
	}

	public enum keys
	{
		none,
		normal,
		battle,
		gacha,
	}
}
