using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The 2D sound player of the menus: BGM (with an optional intro), sound effects and voices.
/// Clips load by name from an asset bundle, by default the bundle of their kind. Counts, bundles,
/// base volumes, player volumes and the coroutine of each kind come from AudioManager_DefineSetting.
/// </summary>
public class AudioManager2 : SystemBase<AudioManager2>
{
	public enum eKind
	{
		BGMIntro,
		BGM,
		ES,
		SE,
		SELoop,
		Voice,
	}

	/// <summary>
	/// The two volumes of the settings screen. BGM covers BGMIntro, BGM and ES; SE covers SE,
	/// SELoop and Voice.
	/// </summary>
	public enum eOptionKind
	{
		BGM,
		SE,
	}

	/// <summary>
	/// One play request, handed to the kind's coroutine.
	/// </summary>
	class Request
	{
		public eKind kind;
		public string name;
		public string bundle;
		public bool loop;
		public string introName;
		public GameObject target;
	}

	AudioManager_DefineSetting define { get { return Singleton<AudioManager_DefineSetting>.GetInstance(); } }

	/// <summary>Sources of each kind; the next free one (or the oldest) plays a request.</summary>
	Dictionary<eKind, List<AudioSource>> mSources = new Dictionary<eKind, List<AudioSource>>();
	Dictionary<eKind, int> mNextSource = new Dictionary<eKind, int>();

	/// <summary>Loaded clips by bundle and name.</summary>
	Dictionary<string, AudioClip> mClipCache = new Dictionary<string, AudioClip>();

	/// <summary>Button sounds whose volume follows their kind (AddAudio).</summary>
	List<KeyValuePair<eKind, UIPlaySound>> mUISounds = new List<KeyValuePair<eKind, UIPlaySound>>();

	/// <summary>Fade factor of each kind, 1 when no fade runs.</summary>
	Dictionary<eKind, float> mFade = new Dictionary<eKind, float>();

	string mCurrentBGMName = string.Empty;

	/// <summary>Counts BGM requests, so a later request cancels a waiting or fading earlier one.</summary>
	int mBGMRequestCount = 0;

	void Awake()
	{
		foreach (eKind kind in Enum.GetValues(typeof(eKind)))
		{
			List<AudioSource> list = new List<AudioSource>();
			for (int i = 0; i < define.mAudioNumList[kind]; i++)
			{
				GameObject go = new GameObject(string.Format("{0}@{1}", kind, i));
				go.SetParent(this, false);
				AudioSource source = go.AddComponent<AudioSource>();
				source.playOnAwake = false;
				list.Add(source);
			}
			mSources[kind] = list;
			mNextSource[kind] = 0;
			mFade[kind] = 1f;
		}
	}

	void Start()
	{
		// The saved player volumes, when the settings have been read.
		if (LocationEntityBase<BackGroundFrame>.getInstance() != null && BackGroundFrame.data_other_settings != null)
		{
			SetCustomVolume(eOptionKind.BGM, BackGroundFrame.data_other_settings.bgm_volume);
			SetCustomVolume(eOptionKind.SE, BackGroundFrame.data_other_settings.se_volume);
		}
	}

	/// <summary>
	/// Turns the listener on this object on or off, adding one the first time.
	/// </summary>
	public static void SetAudioListener(bool enable)
	{
		if (Instance == null) return;
		Instance.gameObject.GetComponentSafe<AudioListener>().enabled = enable;
	}

	#region Request
	public void ReqSE(string name, string assetbundle_name = null)
	{
		Req(new Request { kind = eKind.SE, name = name, bundle = assetbundle_name });
	}

	public void ReqVoice(string name, string assetbundle_name = null, GameObject voiceTarget = null)
	{
		Req(new Request { kind = eKind.Voice, name = name, bundle = assetbundle_name, target = voiceTarget });
	}

	/// <summary>
	/// Plays a BGM in place of the current one. With bgmIntroName the intro plays first and the
	/// BGM starts when it ends.
	/// </summary>
	public void ReqBGM(string name, bool isloop = true, string bgmIntroName = null, string assetbundle_name = null)
	{
		StopSources(eKind.BGMIntro);
		StopSources(eKind.BGM);
		mFade[eKind.BGMIntro] = mFade[eKind.BGM] = 1f;
		mCurrentBGMName = name;
		mBGMRequestCount++;
		if (string.IsNullOrEmpty(bgmIntroName))
		{
			Req(new Request { kind = eKind.BGM, name = name, bundle = assetbundle_name, loop = isloop });
		}
		else
		{
			Req(new Request { kind = eKind.BGMIntro, name = bgmIntroName, bundle = assetbundle_name, loop = isloop, introName = name });
		}
	}

	/// <summary>
	/// Stops the current BGM at once and plays name. With isStartFadeIn the new BGM rises from
	/// silence over duration frames (60 is one second at 60 frames a second); finish runs once it
	/// is at full volume. onLoaded names the asset bundle of the clip (null: the BGM bundle).
	/// </summary>
	public void StopAndPlayBGM(string name, bool isStartFadeIn = true, float duration = 60f, Action finish = null, string onLoaded = null)
	{
		ReqBGM(name, true, null, onLoaded);
		if (isStartFadeIn && duration > 0f)
		{
			mFade[eKind.BGM] = 0f;
			StartCoroutine(FadeBGMInFrames(mBGMRequestCount, duration, finish));
		}
		else if (finish != null)
		{
			finish();
		}
	}

	/// <summary>
	/// The BGM last requested, or an empty string once BGM has been stopped.
	/// </summary>
	public string GetCurrentBGMName()
	{
		return mCurrentBGMName;
	}

	/// <summary>
	/// Adds sound, a button's click sound, to kind: its volume follows kind's volume from now on.
	/// </summary>
	public void AddAudio(eKind kind, UIPlaySound sound)
	{
		mUISounds.RemoveAll(c => c.Value == null || c.Value == sound);
		mUISounds.Add(new KeyValuePair<eKind, UIPlaySound>(kind, sound));
		sound.volume = GetVolume(kind);
	}

	void Req(Request request)
	{
		if (string.IsNullOrEmpty(request.name)) return;
		if (string.IsNullOrEmpty(request.bundle)) request.bundle = define.mBundleNameList[request.kind];
		StartCoroutine(define.mCoroutineNameList[request.kind], request);
	}
	#endregion

	#region Stop
	/// <summary>
	/// Fades the BGM (and its intro) out over fadeTime seconds and stops it; 0 stops it at once.
	/// </summary>
	public void StopBGM(float fadeTime)
	{
		mCurrentBGMName = string.Empty;
		mBGMRequestCount++;
		if (fadeTime <= 0f)
		{
			StopSources(eKind.BGMIntro);
			StopSources(eKind.BGM);
			return;
		}
		StartCoroutine(FadeOutBGM(mBGMRequestCount, fadeTime));
	}

	public void StopSE()
	{
		StopSources(eKind.SE);
	}

	public void StopSELoop()
	{
		StopSources(eKind.SELoop);
	}

	/// <summary>
	/// Stops every sound of every kind.
	/// </summary>
	public void StopAll()
	{
		mCurrentBGMName = string.Empty;
		mBGMRequestCount++;
		foreach (eKind kind in Enum.GetValues(typeof(eKind)))
		{
			StopSources(kind);
			mFade[kind] = 1f;
		}
	}

	void StopSources(eKind kind)
	{
		foreach (AudioSource source in mSources[kind])
		{
			source.Stop();
			source.clip = null;
		}
	}
	#endregion

	#region Volume
	/// <summary>
	/// Sets the player's volume (0 to 1) of the option's kinds; playing sounds change at once.
	/// </summary>
	public void SetCustomVolume(eOptionKind option, float volume)
	{
		foreach (eKind kind in OptionKinds(option))
		{
			define.mCustomVolumeList[kind] = volume;
		}
		ApplyVolumes();
	}

	public float GetCustomVolume(eOptionKind option)
	{
		return define.mCustomVolumeList[OptionKinds(option)[0]];
	}

	/// <summary>
	/// Moves the player's volume of the option from where it is to volume over time seconds.
	/// </summary>
	public void FadeIn(eOptionKind option, float time, float volume)
	{
		StartCoroutine(FadeCustomVolume(option, time, volume));
	}

	static eKind[] OptionKinds(eOptionKind option)
	{
		return option == eOptionKind.BGM
			? new eKind[] { eKind.BGM, eKind.BGMIntro, eKind.ES }
			: new eKind[] { eKind.SE, eKind.SELoop, eKind.Voice };
	}

	/// <summary>
	/// Base volume of the kind times the player's volume times the running fade.
	/// </summary>
	float GetVolume(eKind kind)
	{
		return define.mBaseVolumeList[kind] * define.mCustomVolumeList[kind] * mFade[kind];
	}

	void ApplyVolumes()
	{
		foreach (var pair in mSources)
		{
			float volume = GetVolume(pair.Key);
			foreach (AudioSource source in pair.Value) source.volume = volume;
		}
		mUISounds.RemoveAll(c => c.Value == null);
		foreach (var pair in mUISounds)
		{
			pair.Value.volume = GetVolume(pair.Key);
		}
	}

	IEnumerator FadeBGMInFrames(int request, float frames, Action finish)
	{
		for (float frame = 1f; frame < frames; frame++)
		{
			yield return null;
			if (request != mBGMRequestCount) yield break;
			mFade[eKind.BGM] = frame / frames;
			ApplyVolumes();
		}
		mFade[eKind.BGM] = 1f;
		ApplyVolumes();
		if (finish != null) finish();
	}

	IEnumerator FadeOutBGM(int request, float time)
	{
		float start = Time.time;
		while (Time.time - start < time)
		{
			if (request != mBGMRequestCount) yield break;
			mFade[eKind.BGMIntro] = mFade[eKind.BGM] = 1f - (Time.time - start) / time;
			ApplyVolumes();
			yield return null;
		}
		if (request != mBGMRequestCount) yield break;
		StopSources(eKind.BGMIntro);
		StopSources(eKind.BGM);
		mFade[eKind.BGMIntro] = mFade[eKind.BGM] = 1f;
		ApplyVolumes();
	}

	IEnumerator FadeCustomVolume(eOptionKind option, float time, float volume)
	{
		float from = GetCustomVolume(option);
		float start = Time.time;
		while (Time.time - start < time)
		{
			SetCustomVolume(option, Mathf.Lerp(from, volume, (Time.time - start) / time));
			yield return null;
		}
		SetCustomVolume(option, volume);
	}
	#endregion

	#region Play (started by name from AudioManager_DefineSetting.mCoroutineNameList)
	IEnumerator PlayBGMIntro(object value)
	{
		Request request = (Request)value;
		int bgmRequest = mBGMRequestCount;
		AudioSource source = null;
		yield return StartCoroutine(PlayClip(request, false, s => source = s));
		if (source == null || bgmRequest != mBGMRequestCount) yield break;

		// The BGM follows when the intro has played through.
		while (source.isPlaying && source.clip != null) yield return null;
		if (bgmRequest != mBGMRequestCount) yield break;
		Req(new Request { kind = eKind.BGM, name = request.introName, bundle = request.bundle, loop = request.loop });
	}

	IEnumerator PlayBGM(object value)
	{
		Request request = (Request)value;
		int bgmRequest = mBGMRequestCount;
		yield return StartCoroutine(PlayClip(request, request.loop, null, () => bgmRequest == mBGMRequestCount));
	}

	IEnumerator PlayES(object value)
	{
		yield return StartCoroutine(PlayClip((Request)value, true));
	}

	IEnumerator PlaySE(object value)
	{
		yield return StartCoroutine(PlayClip((Request)value, false));
	}

	IEnumerator PlaySELoop(object value)
	{
		yield return StartCoroutine(PlayClip((Request)value, true));
	}

	IEnumerator PlayVoice(object value)
	{
		yield return StartCoroutine(PlayClip((Request)value, false));
	}

	/// <summary>
	/// Loads the clip (once; later requests use the cache), then plays it on the kind's next
	/// source. isStillWanted, when given, drops the request if it turns false while loading.
	/// </summary>
	IEnumerator PlayClip(Request request, bool loop, Action<AudioSource> played = null, Func<bool> isStillWanted = null)
	{
		string key = request.bundle + "/" + request.name;
		AudioClip clip;
		if (!mClipCache.TryGetValue(key, out clip) || clip == null)
		{
			var loader = new FactoryAssetFromAssetBundle<AudioClip>();
			yield return StartCoroutine(loader.loadAsync(request.bundle, request.name, false, true, null, false));
			clip = loader.LoadAsyncResult;
			if (clip == null)
			{
				Debug.LogError("Not Find AudioClip Name:{0} @ {1}", request.name, request.bundle);
				yield break;
			}
			mClipCache[key] = clip;
		}
		if (isStillWanted != null && !isStillWanted()) yield break;

		AudioSource source = NextSource(request.kind);
		source.clip = clip;
		source.loop = loop;
		source.volume = GetVolume(request.kind);
		if (request.target != null) source.transform.position = request.target.transform.position;
		source.Play();
		if (played != null) played(source);
	}

	/// <summary>
	/// A source of the kind that is not playing, or else the next in turn.
	/// </summary>
	AudioSource NextSource(eKind kind)
	{
		List<AudioSource> list = mSources[kind];
		AudioSource free = list.FirstOrDefault(c => !c.isPlaying);
		if (free != null) return free;
		AudioSource source = list[mNextSource[kind]];
		mNextSource[kind] = (mNextSource[kind] + 1) % list.Count;
		return source;
	}
	#endregion
}
