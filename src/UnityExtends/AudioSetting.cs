/*
 * Holds per-source audio defaults of no looping, full volume and priority 64, plus a channel enum.
 */
using UnityEngine;

namespace UnityExtends
{
	#region AudioSourceExtends
	public class AudioSetting
	{
		public enum Channel
		{
			BGM = 0,
			SE,
			JINGLE,
			VOICE
		};
		public bool loop = false;
		public float volume = 1.0f;
		public int priority = 64;

	}
	#endregion
}
