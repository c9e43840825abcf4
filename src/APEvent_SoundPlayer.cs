/*
 * Runs a sound test screen: it loads the BGM, SE and voice asset bundles, keeps each bundle's
 * audio clips in a static list per category, and plays a clip by name through AudioManager2. Each
 * instance sits under a parent whose name (BGM, SE or VOICE) picks the category for Next and Prev,
 * and whose children supply the label, the asset bundle name and an optional BGM intro name.
 * Initialize must run first; it resets the cursors and lists and starts the three bundle loads
 * once asset bundle download is ready. Play requests for a category are refused until that
 * category has loaded.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

class APEvent_SoundPlayer : AttachPrefabEvent_Base
{
	enum category
	{
		bgm,
		se,
		voice,
	}

	/// <summary>
	/// State that Event_Select_PrevScene moves to; Initialize sets it to the boot frame.
	/// </summary>
	public static ILocationLoaderOnState prevScene { get; set; }

	UILabel ClipName
	{
		get
		{
			return transform.parent.GetComponentInChildren<UILabel>();
		}
	}

	APEvent_SoundPlayer APEvent
	{
		get
		{
			// The first APEvent_SoundPlayer found under the same parent, which may be this one.
			return transform.parent.GetComponentInChildren<APEvent_SoundPlayer>();
		}
	}

	string AssetBundleName
	{
		get
		{
			return transform.parent.Find("AssetBundle").GetComponentInChildren<UIInput>().value.Trim();
		}
	}

	string BGMIntroName
	{
		get
		{
			var name = transform.parent.Find("BGMIntro").GetComponentInChildren<UIInput>().value.Trim();
			// An empty or blank input becomes null, which ReqBGM receives as no intro.
			return string.IsNullOrEmpty(name) ? null : name;
		}
	}

	static Dictionary<category, List<AudioClip>> assets = new Dictionary<category, List<AudioClip>>();

	/// <summary>
	/// Categories whose bundle has finished loading; the play events check it before playing.
	/// </summary>
	static List<category> isLoaded = new List<category>();

	/// <summary>
	/// Cursor into each category's clip list; -1 means nothing selected, so the first Next moves to
	/// index 0.
	/// </summary>
	static int current_bgm;
	static int current_se;
	static int current_voice;

	void Initialize()
	{
		current_bgm = -1;
		current_se = -1;
		current_voice = -1;
		isLoaded.Clear();
		assets.Clear();

		prevScene = new LLState_BootFrame(true);

		System.Action callback = () => {
			StartCoroutine(getClipFromAssetBundle(category.bgm, LoaderSetting.sound_asset_bgm));
			StartCoroutine(getClipFromAssetBundle(category.se, LoaderSetting.sound_asset_se));
			StartCoroutine(getClipFromAssetBundle(category.voice, LoaderSetting.sound_asset_voice));
		};

		IAssetBundleDL<AssetBundleLoading>.Ready(() => {
			callback();
			Debug.Log(".finish");
		},null);
	}

	IEnumerator getClipFromAssetBundle(category categ, string bundle_name)
	{
		// Starts the download, then polls each frame until the bundle's table is available.
		AssetBundleDLFromXML.LoadFromKeys(new string[]{ bundle_name }, () => {});

		var loop = new TryLoop().setMethod(() => {
			return AssetBundleDLFromXML.instance.table(bundle_name) == null;
		});

		while(loop.Next()){
			yield return true;
		}
		Debug.Log("loaded @{0}", bundle_name);

		isLoaded.Add(categ);

		// Only assets whose exact type is AudioClip are kept, and the list replaces any earlier
		// one for the category.
		assets[categ] = AssetBundleDLFromXML.instance.table(bundle_name).LoadAllAssets()
			.Where(c => c.GetType() == typeof(AudioClip))
			.Select(c => c as AudioClip)
			.ToList();
		yield break;
	}

	void Event_Select_PrevScene()
	{
		BackGroundFrame.next_state = prevScene;
	}

	void Event_Load_FromInput_BGM(string namestring = null)
	{
		Debug.Log("read asset @{0}", namestring);
		if (!isLoaded.Contains(category.bgm)){
			Debug.LogWarning("not ready asset");
			return;
		}

		ClipName.text = namestring;

		Debug.Log("ClipName.text:{0}/BGMIntroName:{1}, null?{2}", ClipName.text, BGMIntroName, BGMIntroName == null);

		SystemBase<AudioManager2>.Instance.ReqBGM (ClipName.text, isloop : true, bgmIntroName : BGMIntroName, assetbundle_name : AssetBundleName);
	}

	void Event_Load_FromInput_SE(string namestring = null)
	{
		Debug.Log("read asset @{0}", namestring);
		if (!isLoaded.Contains(category.se)){
			Debug.LogWarning("not ready asset");
			return;
		}

		ClipName.text = namestring;

		SystemBase<AudioManager2>.Instance.ReqSE (ClipName.text, assetbundle_name : AssetBundleName);
	}

	void Event_Load_FromInput_VOICE(string namestring = null)
	{
		Debug.Log("read asset @{0}", namestring);
		if (!isLoaded.Contains(category.voice)){
			Debug.LogWarning("not ready asset");
			return;
		}

		ClipName.text = namestring;
		
		SystemBase<AudioManager2>.Instance.ReqVoice (ClipName.text, assetbundle_name : AssetBundleName, voiceTarget : null);
	}


	void Event_Load_FromInput_LoadAssetbundle()
	{
		// Loads the bundle named by the label text into the voice category.
		StartCoroutine(getClipFromAssetBundle(category.voice, ClipName.text));
	}


	void Event_Next()
	{
		var parent = transform.parent.name;

		List<AudioClip> works;

		switch(parent)
		{
			case "BGM":
				works = assets[category.bgm];
				// The cursor moves even when the new value is out of range and the call returns:
				// at the last of 5 clips, Next makes it 5 and plays nothing, and Prev brings it
				// back to 4.
				current_bgm++;
				if(!InnerRange(current_bgm, works.Count)) return;

				APEvent.Event_Load_FromInput_BGM(works[current_bgm].name);
				break;

			case "SE":
				works = assets[category.se];
				current_se++;
				if(!InnerRange(current_se, works.Count)) return;

				APEvent.Event_Load_FromInput_SE(works[current_se].name);

				break;

			case "VOICE":
				works = assets[category.voice];
				current_voice++;
				if(!InnerRange(current_voice, works.Count)) return;
				
				APEvent.Event_Load_FromInput_VOICE(works[current_voice].name);
				break;
		}
	}

	void Event_Prev()
	{
		var parent = transform.parent.name;

		List<AudioClip> works;
		
		switch(parent)
		{
			case "BGM":
				works = assets[category.bgm];
				current_bgm--;
				if(!InnerRange(current_bgm, works.Count)) return;

				APEvent.Event_Load_FromInput_BGM(works[current_bgm].name);
				break;

			case "SE":
				works = assets[category.se];
				current_se--;
				if(!InnerRange(current_se, works.Count)) return;

				APEvent.Event_Load_FromInput_SE(works[current_se].name);
				break;

			case "VOICE":
				works = assets[category.voice];
				current_voice--;
				if(!InnerRange(current_voice, works.Count)) return;
				
				APEvent.Event_Load_FromInput_VOICE(works[current_voice].name);
				break;
		}
	}

	/// <summary>
	/// True when current is a valid index into a list of count items.
	/// </summary>
	bool InnerRange(int current, int count) {
		Debug.Log("event: {0}, {1}", current, current >= 0 && count > current);
		return current >= 0 && count > current;
	}
}
