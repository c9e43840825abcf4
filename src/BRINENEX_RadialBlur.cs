using UnityEngine;

/// <summary>
/// Radial blur of a camera. The blur drives setting.rbShader through its own material: strength
/// and width sway by movingStrength and movingWidth over movingInterval seconds, looping or
/// ping-ponging as setting.looptype says.
/// </summary>
public class BRINENEX_RadialBlur : MonoBehaviour
{
	public BlurSetting setting;

	Material _Material;
	float _Time;

	void Update()
	{
		if (setting == null || setting.rbShader == null)
		{
			return;
		}
		if (_Material == null)
		{
			_Material = new Material(setting.rbShader);
		}

		_Time += Time.deltaTime;
		float rate = setting.movingInterval > 0 ? _Time / setting.movingInterval : 0f;
		float wave;
		switch (setting.looptype)
		{
		case iTween.LoopType.pingPong:
			// Up over one interval and down over the next.
			wave = Mathf.Repeat(rate, 2f);
			wave = wave > 1f ? 2f - wave : wave;
			break;
		case iTween.LoopType.loop:
			wave = Mathf.Repeat(rate, 1f);
			break;
		default:
			wave = Mathf.Clamp01(rate);
			break;
		}
		_Material.SetFloat("_BlurStrength", setting.blurStrength + setting.movingStrength * wave);
		_Material.SetFloat("_BlurWidth", setting.blurWidth + setting.movingWidth * wave);
	}

	void OnDestroy()
	{
		if (_Material != null)
		{
			Destroy(_Material);
		}
	}
}
