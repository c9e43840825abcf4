// Stand-in for the engine's standard assets (UnityStandardAssets.ImageEffects): camera effects with no GPU,
// behaviours that hold their settings.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	public class VignetteAndChromaticAberration : MonoBehaviour
	{
		public float intensity = 0.036f;
		public float paleness;
	}

	public class NoiseAndGrain : MonoBehaviour
	{
	}
}
