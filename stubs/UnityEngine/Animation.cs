// Stand-in for the game engine (UnityEngine): Animator, Animation and ParticleSystem with nothing to animate;
// they keep the state they are given (parameters, the state or clip played, speed, time) and report it back.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode
	{
		Default = 0,
		Once = 1,
		Loop = 2,
		PingPong = 4,
		ClampForever = 8
	}

	public enum QueueMode
	{
		CompleteOthers = 0,
		PlayNow = 2
	}

	public sealed class AnimationEvent
	{
	}

	public sealed class AnimationClip : Object
	{
		internal readonly List<AnimationEvent> m_Events = new List<AnimationEvent>();

		public float length { get; set; }
		public WrapMode wrapMode { get; set; }

		public AnimationEvent[] events { get { return m_Events.ToArray(); } }

		public void AddEvent(AnimationEvent evt) { m_Events.Add(evt); }
	}

	public sealed class AnimationState
	{
		public AnimationClip clip { get; internal set; }
		public string name { get; set; }
		public float time { get; set; }
		public float speed { get; set; } = 1f;
		public bool enabled { get; set; }
		public WrapMode wrapMode { get; set; }
		public float length { get { return clip == null ? 0f : clip.length; } }
	}

	// Holds its clips by name; Play marks a clip playing until its length has passed (unless it loops).
	public sealed class Animation : Behaviour, IEnumerable
	{
		readonly List<AnimationState> m_States = new List<AnimationState>();
		AnimationState m_Playing;
		float m_PlayStart;

		public AnimationClip clip { get; set; }
		public WrapMode wrapMode { get; set; }

		public AnimationState this[string name]
		{
			get
			{
				foreach (AnimationState s in m_States)
					if (s.name == name) return s;
				return null;
			}
		}

		public int GetClipCount() { return m_States.Count; }

		public bool isPlaying { get { return Current() != null; } }

		AnimationState Current()
		{
			if (m_Playing == null) return null;
			WrapMode mode = m_Playing.wrapMode != WrapMode.Default ? m_Playing.wrapMode : wrapMode;
			if (mode == WrapMode.Loop || mode == WrapMode.PingPong || mode == WrapMode.ClampForever) return m_Playing;
			float speed = Mathf.Abs(m_Playing.speed);
			if (speed > 0f && (Time.time - m_PlayStart) * speed >= m_Playing.length)
			{
				m_Playing.enabled = false;
				m_Playing = null;
			}
			return m_Playing;
		}

		public bool IsPlaying(string name)
		{
			AnimationState s = Current();
			return s != null && s.name == name;
		}

		public bool Play() { return clip != null && Play(clip.name); }

		public bool Play(string animation)
		{
			AnimationState s = this[animation];
			if (s == null) return false;
			if (m_Playing != null) m_Playing.enabled = false;
			m_Playing = s;
			s.enabled = true;
			m_PlayStart = Time.time;
			return true;
		}

		public void CrossFade(string animation) { Play(animation); }
		public void CrossFade(string animation, float fadeLength) { Play(animation); }

		// The engine plays a queued copy of the state; here the state itself is played (now, or after the current one).
		public AnimationState PlayQueued(string animation, QueueMode queue)
		{
			if (queue == QueueMode.PlayNow || Current() == null) Play(animation);
			return this[animation];
		}

		public AnimationState CrossFadeQueued(string animation, float fadeLength, QueueMode queue)
		{
			return PlayQueued(animation, queue);
		}

		public void Stop()
		{
			if (m_Playing != null) m_Playing.enabled = false;
			m_Playing = null;
		}

		public void Stop(string name)
		{
			if (m_Playing != null && m_Playing.name == name) Stop();
		}

		public IEnumerator GetEnumerator() { return new List<AnimationState>(m_States).GetEnumerator(); }
	}

	public struct AnimatorStateInfo
	{
		internal int m_FullPath;
		internal int m_ShortName;
		internal float m_NormalizedTime;
		internal float m_Length;
		internal bool m_Loop;

		public int fullPathHash { get { return m_FullPath; } }
		public float normalizedTime { get { return m_NormalizedTime; } }
		public float length { get { return m_Length; } }
		public bool loop { get { return m_Loop; } }

		public bool IsName(string name)
		{
			int hash = Animator.StringToHash(name);
			return hash == m_FullPath || hash == m_ShortName;
		}
	}

	// With no controller to run, a state is entered only by Play; each lasts one second of its speed.
	public class Animator : Behaviour
	{
		readonly Dictionary<string, bool> m_Bools = new Dictionary<string, bool>();
		readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
		readonly Dictionary<string, int> m_Ints = new Dictionary<string, int>();
		// Values set by hash id (StringToHash of the name); the name getters read them too.
		readonly Dictionary<int, float> m_FloatsById = new Dictionary<int, float>();
		readonly Dictionary<int, int> m_IntsById = new Dictionary<int, int>();
		readonly Dictionary<string, bool> m_Triggers = new Dictionary<string, bool>();
		string m_State = "";
		float m_StateStart;

		public float speed { get; set; } = 1f;

		public static int StringToHash(string name)
		{
			// CRC-32 of the name, like the engine's hashes
			uint crc = 0xFFFFFFFFu;
			foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name ?? ""))
			{
				crc ^= b;
				for (int k = 0; k < 8; k++)
					crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
			}
			return (int)~crc;
		}

		public void SetTrigger(string name) { m_Triggers[name] = true; }
		public void ResetTrigger(string name) { m_Triggers[name] = false; }
		public void SetBool(string name, bool value) { m_Bools[name] = value; }

		// A trigger reads as a bool too, as in the engine.
		public bool GetBool(string name)
		{
			bool v;
			if (m_Bools.TryGetValue(name, out v)) return v;
			return m_Triggers.TryGetValue(name, out v) && v;
		}

		public void SetFloat(string name, float value) { m_Floats[name] = value; m_FloatsById.Remove(StringToHash(name)); }
		public void SetFloat(int id, float value) { m_FloatsById[id] = value; }
		public float GetFloat(string name) { float v; return m_FloatsById.TryGetValue(StringToHash(name), out v) || m_Floats.TryGetValue(name, out v) ? v : 0f; }
		public void SetInteger(string name, int value) { m_Ints[name] = value; m_IntsById.Remove(StringToHash(name)); }
		public void SetInteger(int id, int value) { m_IntsById[id] = value; }

		public void Play(string stateName) { Play(stateName, -1, 0f); }
		public void Play(string stateName, int layer) { Play(stateName, layer, 0f); }

		public void Play(string stateName, int layer, float normalizedTime)
		{
			m_State = stateName ?? "";
			m_StateStart = Time.time - normalizedTime / Mathf.Max(speed, 0.0001f);
		}

		// States are known here by name only, so a hash restarts the current state at normalizedTime.
		public void Play(int stateNameHash, int layer, float normalizedTime)
		{
			m_StateStart = Time.time - normalizedTime / Mathf.Max(speed, 0.0001f);
		}

		// Back to the entry state, with every parameter cleared.
		public void Rebind()
		{
			m_Bools.Clear();
			m_Floats.Clear();
			m_Ints.Clear();
			m_FloatsById.Clear();
			m_IntsById.Clear();
			m_Triggers.Clear();
			m_State = "";
			m_StateStart = Time.time;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			string shortName = m_State;
			int dot = shortName.LastIndexOf('.');
			if (dot >= 0) shortName = shortName.Substring(dot + 1);
			AnimatorStateInfo info;
			info.m_ShortName = StringToHash(shortName);
			info.m_FullPath = StringToHash(dot >= 0 ? m_State : "Base Layer." + m_State);
			info.m_Length = 1f;
			info.m_Loop = false;
			info.m_NormalizedTime = (Time.time - m_StateStart) * speed;
			return info;
		}

		// No transitions run, so there is never a next state.
		public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex)
		{
			return default(AnimatorStateInfo);
		}
	}

	public sealed class ParticleSystem : Component
	{
		bool m_Playing;
		bool m_Paused;

		public float duration { get; set; } = 5f;
		public bool loop { get; set; } = true;
		public float time { get; set; }

		public bool isPlaying { get { return m_Playing && !m_Paused; } }

		public void Play() { Play(true); }

		public void Play(bool withChildren)
		{
			m_Playing = true;
			m_Paused = false;
			if (withChildren) ForChildren(p => p.Play(false));
		}

		public void Pause() { Pause(true); }

		public void Pause(bool withChildren)
		{
			m_Paused = true;
			if (withChildren) ForChildren(p => p.Pause(false));
		}

		public void Stop() { Stop(true); }

		public void Stop(bool withChildren)
		{
			m_Playing = false;
			m_Paused = false;
			if (withChildren) ForChildren(p => p.Stop(false));
		}

		public void Clear() { Clear(true); }

		public void Clear(bool withChildren)
		{
			time = 0f;
			if (withChildren) ForChildren(p => p.Clear(false));
		}

		// Moves the time on by t (from the start when restart), leaving it paused.
		public void Simulate(float t, bool withChildren, bool restart)
		{
			time = restart ? t : time + t;
			m_Playing = true;
			m_Paused = true;
			if (withChildren) ForChildren(p => p.Simulate(t, false, restart));
		}

		void ForChildren(System.Action<ParticleSystem> action)
		{
			foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true))
				if (!ReferenceEquals(p, this)) action(p);
		}
	}
}
