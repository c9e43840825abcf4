/*
 * A serializable group of blur shader, strength, width, interval and iTween loop settings, with
 * inspector defaults.
 */
using UnityEngine;

[System.Serializable]
public class BlurSetting {
	public Shader rbShader;
	public float movingStrength;
	public float movingWidth;
	public float blurStrength = 2.2f;
	public float blurWidth = 1f;
	public float movingInterval = 1f;
	public iTween.LoopType looptype = iTween.LoopType.pingPong;
}
