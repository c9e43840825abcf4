/*
 * Cycles a LOD level counter and a LOD bias, and applies the bias to Unity's global
 * QualitySettings.
 */
using System;
using UnityEngine;

[Serializable]
public class ModelLodSetting
{
	public int level = 0;
	
	public float lodBias   = 0.94f;
	public float lodBiasInterval = 0.02f;
	public float minlodBias = 0.8f;
	public float maxlodBias = 1.2f;

	public int maxLevel = 2;

	public ModelLodSetting()
	{
	}

	public int incrementLevel()
	{
		// Counts from 0 to maxLevel, then wraps to 0.
		level ++;
		if(level > maxLevel){
			level = 0;
		}
		return level;
	}

	public float incrementLodBias()
	{
		lodBias -= lodBiasInterval;
		
		if(lodBias < minlodBias){
			lodBias = maxlodBias;
		}

		setLODBias();

		return lodBias;
	}

	public void setLODBias()
	{
		QualitySettings.lodBias = lodBias;
	}
}
