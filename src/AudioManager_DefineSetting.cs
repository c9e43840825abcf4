/*
 * Holds the audio tables that other code reads through the Singleton base, each keyed by
 * AudioManager2.eKind: how many players each kind gets, which asset bundle it loads from, the
 * coroutine name that plays it, a base volume and a custom volume. The five per-kind dictionaries
 * each list the same six kinds. A kind added to eKind therefore needs an entry in each, because
 * reading a missing key through a Dictionary indexer throws KeyNotFoundException. All fields are
 * public and the dictionaries are mutable, so any caller can change values at runtime.
 */
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// 音周りの制御
/// </summary>
public class AudioManager_DefineSetting : Singleton<AudioManager_DefineSetting>
{
	public readonly string assetBundleCmn = "UI_Preload";

	/// <summary>
	/// Every value starts as string.Empty, so the four keys are the only data set here. A duplicate
	/// key in this initializer would throw ArgumentException when the instance is created.
	/// </summary>
	public Dictionary<string, string> mCmnSoundList = new Dictionary<string, string>()
	{
		{"se_v_titlecall_01",string.Empty},		//タイトル音声
		{"bgm_Title_into",string.Empty},		//タイトルBGM
		{"M01_title",string.Empty},				//ホームBGM
		{"M05_matching",string.Empty},			//バトルBGM
	};

	/// <summary>
	/// One each for BGMIntro and BGM, two for ES, eight for SE, and four each for SELoop and Voice,
	/// twenty in all.
	/// </summary>
	public Dictionary<AudioManager2.eKind, int> mAudioNumList = new Dictionary<AudioManager2.eKind, int>()
	{
		{AudioManager2.eKind.BGMIntro,1},
		{AudioManager2.eKind.BGM,1},
		{AudioManager2.eKind.ES,2},
		{AudioManager2.eKind.SE,8},
		{AudioManager2.eKind.SELoop,4},
		{AudioManager2.eKind.Voice,4},
	};

	/// <summary>
	/// アセットバンドル名一覧
	/// </summary>
	public Dictionary<AudioManager2.eKind, string> mBundleNameList = new Dictionary<AudioManager2.eKind, string>()
	{
		{AudioManager2.eKind.BGMIntro,LoaderSetting.sound_asset_bgm},
		{AudioManager2.eKind.BGM,LoaderSetting.sound_asset_bgm},
		{AudioManager2.eKind.ES,LoaderSetting.sound_asset_bgm},
		{AudioManager2.eKind.SE,LoaderSetting.sound_asset_se},
		{AudioManager2.eKind.SELoop,LoaderSetting.sound_asset_se},
		{AudioManager2.eKind.Voice,LoaderSetting.sound_asset_voice},
	};

	/// <summary>
	/// コルーチン名一覧
	/// </summary>
	public Dictionary<AudioManager2.eKind, string> mCoroutineNameList = new Dictionary<AudioManager2.eKind, string>()
	{
		{AudioManager2.eKind.BGMIntro,"PlayBGMIntro"},
		{AudioManager2.eKind.BGM,"PlayBGM"},
		{AudioManager2.eKind.ES,"PlayES"},
		{AudioManager2.eKind.SE,"PlaySE"},
		{AudioManager2.eKind.SELoop,"PlaySELoop"},
		{AudioManager2.eKind.Voice,"PlayVoice"},
	};

	/// <summary>
	/// 音量初期値
	/// </summary>
	public Dictionary<AudioManager2.eKind, float> mBaseVolumeList = new Dictionary<AudioManager2.eKind, float>()
	{
		{AudioManager2.eKind.BGMIntro,0.6f},
		{AudioManager2.eKind.BGM,0.6f},
		{AudioManager2.eKind.ES,0.6f},
		{AudioManager2.eKind.SE,0.45f},
		{AudioManager2.eKind.SELoop,0.45f},
		{AudioManager2.eKind.Voice,0.6f},
	};

	/// <summary>
	/// 音量カスタム値（ボリューム再調整用）
	/// </summary>
	public Dictionary<AudioManager2.eKind, float> mCustomVolumeList = new Dictionary<AudioManager2.eKind, float>()
	{
		{AudioManager2.eKind.BGMIntro,1.0f},
		{AudioManager2.eKind.BGM,1.0f},
		{AudioManager2.eKind.ES,1.0f},
		{AudioManager2.eKind.SE,1.0f},
		{AudioManager2.eKind.SELoop,1.0f},
		{AudioManager2.eKind.Voice,1.0f},
	};
}
