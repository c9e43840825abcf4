// Stand-in for the game engine (UnityEngine): audio with no sound device; sources and clips hold their state.
namespace UnityEngine
{
	public enum AudioDataLoadState
	{
		Unloaded = 0,
		Loading = 1,
		Loaded = 2,
		Failed = 3
	}

	public enum AudioRolloffMode
	{
		Logarithmic = 0,
		Linear = 1,
		Custom = 2
	}

	public sealed class AudioClip : Object
	{
		public float length { get; set; }
		public AudioDataLoadState loadState { get; set; } = AudioDataLoadState.Loaded;
	}

	public sealed class AudioListener : Behaviour
	{
	}

	// Playing is a state flag: a clip that does not loop stops once its length has passed.
	public sealed class AudioSource : Behaviour
	{
		float m_StartTime;
		bool m_Playing;

		public AudioClip clip { get; set; }
		public bool playOnAwake { get; set; } = true;
		public bool loop { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public float panStereo { get; set; }
		public float spatialBlend { get; set; }
		public float spread { get; set; }
		public float minDistance { get; set; } = 1f;
		public float maxDistance { get; set; } = 500f;
		public int priority { get; set; } = 128;
		public AudioRolloffMode rolloffMode { get; set; }

		public bool isPlaying
		{
			get
			{
				if (!m_Playing || clip == null) return false;
				if (!loop && Time.time - m_StartTime >= clip.length / Mathf.Max(Mathf.Abs(pitch), 0.0001f))
					m_Playing = false;
				return m_Playing;
			}
		}

		public void Play()
		{
			m_Playing = true;
			m_StartTime = Time.time;
		}

		public void Stop()
		{
			m_Playing = false;
		}
	}
}
