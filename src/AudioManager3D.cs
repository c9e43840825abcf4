/*
 * Singleton that plays sound effects, BGM and intro-then-main BGM from sound settings looked up by
 * name, loading clips from asset bundles on demand. A dictionary caches clips by clip name, and a
 * key holding null marks a load in flight; playback coroutines poll until LoadAudioClip fills it.
 * Sound effects go to a rotating pool of eight speakers, while two BGM speakers swap roles to
 * cross-fade. Awake must run before any request, since it creates the cache, the pool, the BGM
 * speakers and the settings loader, and applies saved volume multipliers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class AudioManager3D : SingletonByMonoBehaviour<AudioManager3D> {
	public enum AudioKind {
		BGM,
		SE,
		SELoop,
		Voice
	}

	/// <summary>オーディオリスナー </summary>
	public GameObject Listener {
		set{
			// Unity expects one active AudioListener, so the original one is removed once and its
			// object kept in mOldLiseter.
			if (mOldLiseter == null) {
				mOldLiseter = FindObjectOfType<AudioListener>().gameObject;
				mOldLiseter.RemoveComponent<AudioListener>();
			}
			// Removes the listener added by the previous assignment, so only the new object
			// carries one.
			if (mListener!=null) mListener.RemoveSelf();
			mListener = value.AddComponent<AudioListener>();
		}
	}
	/// <summary>サウンドBox </summary>
	public GameObject SoundBox {
		get{
			// Created on first access and parented to the manager; Awake reaches it first when it
			// parents the BGM and SE speakers.
			if (mSoundBox == null){
				mSoundBox = new GameObject("SoundBox");
				mSoundBox.SetParent(this, false);

			}
			return mSoundBox;
		}
	}
	private GameObject mSoundBox;
	
	/// <summary> サウンドセッティング</summary>
	[SerializeField] private LoadJsons_SoundSetting mSoundSetting;
	
	[SerializeField] private AudioListener mListener;
	private GameObject mOldLiseter;
	/// <summary> Resourceからロードしたオーディオクリップを保持</summary>
	private Dictionary<string, AudioClip> mAudioClipCache;
	/// <summary> 最大再生可能数</summary>
	private readonly int mMaxPlay = 8;
	/// <summary> 再生管理リスト</summary>
	private AudioList mAudioList;
	/// <summary> BGMを再生するスピーカー</summary>
	private AudioSpeaker mBGMSpeaker;
	/// <summary> BGMを再生するスピーカー</summary>
	private AudioSpeaker mTmpBGMSpeaker;
	
	/// <summary>事前に読み込むグループ </summary>
    [SerializeField]
    private List<string> _PreparationGroup;



    //個別調整
    [SerializeField]
    private static float _BGMCustomVolume = 1.0f;
    /// <summary>
    /// Both multipliers are static, so they are shared by every instance; Awake replaces them with
    /// the saved bgm and se volumes when saved settings exist.
    /// </summary>
    [SerializeField]
    private static float _SECustomVolume = 1.0f;
    /// <summary>
    /// Multiplier applied to the BGM volume each time a BGM starts; changing it does not alter a
    /// speaker already playing.
    /// </summary>
    public static float BGMCustomVolume
    {
        get { return AudioManager3D._BGMCustomVolume; }
        set { AudioManager3D._BGMCustomVolume = value; }
    }

    /// <summary>
    /// Multiplier applied by the speaker pool right after each sound effect starts.
    /// </summary>
    public static float SECustomVolume
    {
        get { return AudioManager3D._SECustomVolume; }
        set { AudioManager3D._SECustomVolume = value; }
    }

    /// <summary>  音を出す</summary>
	/// <param name='name'></param>
    public void ReqSE(GameObject speaker,string name){
		// The literal string "null" is treated like an empty name and plays nothing.
		if(name.IsNullOrEmpty() || name.Equals("null"))return;

		SoundSetting setting = ILoadJsonUserDefault<SoundSetting>.GetInstance().Get(name);
		if (setting == null) {
			Debug.LogError("Not Find Audio Name:{0}".Replacement(name));return;
		}
		GameObject s = speaker != null ? speaker : this.gameObject;
		// The joint lookup happens only when the object's own name equals the setting's JointName;
		// otherwise the sound is placed on the object itself.
		if (!setting.JointName.IsNullOrEmpty() && s.name == setting.JointName) {
			s =  ModelJointCashier.GetJoint(s,setting.JointName);
		}
		// Overlap is allowed, so a second request for a clip already playing restarts that pooled
		// speaker rather than adding another.
		StartCoroutine(PlaySE(s, ILoadJsonUserDefault<SoundSetting>.GetInstance().Get(name),false));
	}
    
	/// <summary> かぶらず音を出す </summary>
	/// <param name='name'>Name.</param>
    public void ReqSENotOverlap(GameObject speaker,string name){
		if(name.IsNullOrEmpty() || name.Equals("null"))return;

		SoundSetting setting = ILoadJsonUserDefault<SoundSetting>.GetInstance().Get(name);
		if(setting==null){
			Debug.LogError("Not Find Audio Name:{0}".Replacement(name));return;
		}
		GameObject s = speaker != null ? speaker : this.gameObject;
		if(!setting.JointName.IsNullOrEmpty() && s.name==setting.JointName){
			s =  ModelJointCashier.GetJoint(s,setting.JointName);
		}
		StartCoroutine(PlaySE(s,ILoadJsonUserDefault<SoundSetting>.GetInstance().Get(name),true));
	}

	/// <summary>  音を止める </summary>
	/// <param name='name'>Name.</param>
	public void StopSE(string name){
		SoundSetting setting = ILoadJsonUserDefault<SoundSetting>.GetInstance().Get(name);
		if(setting==null){
			Debug.LogError("Not Find Audio Name:{0}".Replacement(name));return;
		}
		// Stops by the setting's clip name, so every pooled speaker holding that clip stops,
		// whichever setting name started it.
		mAudioList.Stop(setting.ClipName);
	}
	
	/// <summary> BGMを再生する</summary>
	/// <param name='name'>Name.</param>
    public void ReqBGM(string name){
		SoundSetting setting = ILoadJsonUserDefault<SoundSetting>.GetInstance().Get(name);
		if(setting==null){
			Debug.LogError("Not Find Audio Name:{0}".Replacement(name));return;
		}
		// Requesting the BGM already on the BGM speaker does nothing, because PlayBGM returns at
		// once.
		StartCoroutine(PlayBGM(ILoadJsonUserDefault<SoundSetting>.GetInstance().Get(name)));
	}

	/// <summary> BGMを停止 </summary>
    public void StopBGM(){
		if( mBGMSpeaker == null ) return;
		// AudioSpeaker.Stop also clears the clip, so IsPlaySameBGM returns false afterwards and
		// the same BGM can be requested again.
		mBGMSpeaker.Stop();
	}
	
	/// <summary> 今のBGMを止めて次のBGMを再生 </summary>
	/// <param name='playBGM'>Name.</param>
	public void PlayAfterStopBGM( string playBGM, float fadeTime ){
		SoundSetting setting = ILoadJsonUserDefault<SoundSetting>.GetInstance().Get(playBGM);
		if(setting==null){
			Debug.LogError("Not Find Audio Name:{0}".Replacement(playBGM));return;
		}
		// The coroutine counts fadeTime in frames, and 0 switches at once.
		StartCoroutine(PlayAfterStopBGMCoroutine(setting,fadeTime));
	}
	
	/// <summary>イントロ付きのBGMを再生 </summary>
	/// <param name='_name_bgm'>Name.</param>
	public void ReqBGMIntro(string _name_bgm, string _name_intro ) {
		SoundSetting setting = ILoadJsonUserDefault<SoundSetting>.GetInstance().Get(_name_intro);
		if ( setting == null ) {
			Debug.LogError( "Not Find Audio Name:{0}".Replacement( _name_intro ) );return;
		}
		// Only the intro setting is checked here; the main BGM name is looked up later by ReqBGM,
		// once the intro has played through.
		StartCoroutine( PlayBGMIntroCoroutine(null, setting, _name_bgm ) );
    }

	/// <summary>  リソースのロードをあらかじめしておく </summary>
	public void Preparation(){
		StartCoroutine( PreparationCoroutine() );
	}

	/// <summary>今ロードしてるデータベースのリソースのみ事前読み込みする</summary>
	public void Preparation(string name){
		// Returns with a warning while the settings JSON is still loading; unlike Preparation(),
		// this overload does not wait.
		if(ILoadJsonUserDefault<SoundSetting>.GetInstance() != null && !ILoadJsonUserDefault<SoundSetting>.GetInstance().isLoaded()){
			Debug.LogWarning("Not Finish Load LoadJsons_SoundSetting");return;}

		SoundSetting setting = ILoadJsonUserDefault<SoundSetting>.GetInstance().Get(name);
		if (setting == null) {return;}

		// The null entry marks the clip as loading, so other requests wait on it instead of
		// starting a second load.
		if (!mAudioClipCache.ContainsKey(setting.ClipName)) {
			mAudioClipCache.Add(setting.ClipName, null);
			StartCoroutine( LoadAudioClip(setting) );
		}
	}

	/// <summary>今ロードしてるデータベースのリソースのみ、アンロード</summary>
	public void UnLoadSound(string name){
		if(ILoadJsonUserDefault<SoundSetting>.GetInstance() != null && !ILoadJsonUserDefault<SoundSetting>.GetInstance().isLoaded()){
			Debug.LogWarning("Not Finish Load LoadJsons_SoundSetting");return;}

		SoundSetting setting = ILoadJsonUserDefault<SoundSetting>.GetInstance().Get(name);
		if (setting == null) {return;}
		if (!mAudioClipCache.ContainsKey(setting.ClipName)) {return;}

        // リソース削除
        AudioClip clip = mAudioClipCache[setting.ClipName];
        mAudioClipCache.Remove(setting.ClipName);
        // The entry is removed before the unload, so the next request for this clip loads it from
        // the bundle again.
        Resources.UnloadAsset(clip);
	}

	/// <summary>事前に読み込むグループを追加 </summary>
	/// <param name='groupName'>Group name.</param>
	public void AddPreparationGroup(string groupName){
		if(_PreparationGroup.Contains(groupName))return;
		// Only affects later runs of Preparation(); adding a group after a run does not load its
		// clips by itself.
		_PreparationGroup.Add(groupName);
	}

	/// <summary> ロードが完了しているかどうか</summary>
	public bool IsLoaded{
		get{ 
			// Before any LoadAudioClip has run, nothing is in flight, so loading counts as done.
			if (!_IsAyncLoad)return true;

			var enumerator = mAudioClipCache.GetEnumerator();
			while (enumerator.MoveNext()){
				// A null value is the placeholder for a clip still loading.
				if (enumerator.Current.Value == null){return false;}
			}
			return true;
		}
	}

	private bool _IsAyncLoad;
	
	/// <summary> 同じBGMか </summary>
	/// <param name="_name">オーディオ名</param>
	public bool IsPlaySameBGM( string _name){
		SoundSetting setting = ILoadJsonUserDefault<SoundSetting>.GetInstance().Get(_name);
		if(setting==null){
			Debug.LogError("Not Find Audio Name:{0}".Replacement(_name));return false;
		}
		// Compares clip names, so two setting names sharing one clip count as the same BGM.
		if(mBGMSpeaker != null && mBGMSpeaker.AudioName == setting.ClipName ){
			return true;
		}
		return false;
		
	}
	
	/// <summary> スピーカーを生成 </summary>
	/// <param name='index'>Index.</param>
	private void CreateSESpeaker(int index){
		// Pooled speakers are named SESpeaker@0 to SESpeaker@7 and placed under SoundBox.
		GameObject go = new GameObject(string.Format("SESpeaker@{0}", index));
		AudioSpeaker speaker = go.AddComponent<AudioSpeaker>();
		speaker.SetParent(SoundBox, false);
		mAudioList.SetSpeaker(speaker);
	}

	/// <summary> BGMを再生するコルーチン </summary>
	/// <param name='setting'>Setting.</param>
	private IEnumerator PlayBGM( SoundSetting setting ){
		// いま流れているBGMと同じなら流し直さない
		if( mBGMSpeaker != null && mBGMSpeaker.AudioName == setting.ClipName )yield break;

		Debug.Log("PlayBGM:{0}", setting.ClipName );

		// 今の
		if( mAudioClipCache.ContainsKey( setting.ClipName ) ){
			while( mAudioClipCache[setting.ClipName] == null )yield return 0;
			mBGMSpeaker.Clip = mAudioClipCache[setting.ClipName];
			mBGMSpeaker.Play(null, setting);
			// Play sets the volume from the setting, so the BGM multiplier is applied on top
			// afterwards.
			mBGMSpeaker.Volume *= _BGMCustomVolume;
			yield break;
		}
		mAudioClipCache.Add( setting.ClipName, null );
		StartCoroutine( LoadAudioClip(setting) );
		while( mAudioClipCache[setting.ClipName] == null )yield return true;
		var clip = mAudioClipCache[setting.ClipName];
		// The clip object can arrive before its audio data, so playback waits until loadState
		// reports Loaded, checking at the end of each frame.
		while (true) {
			if(clip.loadState == AudioDataLoadState.Loaded){
				mBGMSpeaker.Clip = mAudioClipCache[setting.ClipName];
				mBGMSpeaker.Play(null, setting);
				mBGMSpeaker.Volume *= _BGMCustomVolume;
				yield break;
			}
			yield return new WaitForEndOfFrame();
		}
		
	}
	
	/// <summary>  オーディオを再生するコルーチン</summary>
	private IEnumerator PlaySE( GameObject target, SoundSetting setting,bool overlap=false){
		// Distanceを超えてたら流さない 
		if (target != null && mListener != null && setting.SpatialBlend == 1.0f) {
            // Culling applies only to fully 3D settings: with Distance 20, a target 25 units from
            // the listener plays nothing, while one 15 units away plays.
            float dic = Vector3.Distance(target.transform.position, mListener.transform.position);
			//	ゲームオブジェクトの守備範囲よりも遠ければ音は流さない
            if (setting.Distance < dic ) {
				yield break;
			}
		}

		if(mAudioClipCache.ContainsKey(setting.ClipName)){
			while(mAudioClipCache[setting.ClipName]==null){
				yield return 0;
			}
			if(overlap){
				// IsPlayingAudio matches by clip name, so the request is dropped while any pooled
				// speaker is playing this clip.
				if(mAudioList.IsPlayingAudio(mAudioClipCache[setting.ClipName], target, setting))
					yield break;
			}
			mAudioList.Play(mAudioClipCache[setting.ClipName], target, setting);
			yield break;
		}

		mAudioClipCache.Add(setting.ClipName,null);
		// The first request for a clip starts the load itself, then waits on the entry like any
		// later request.
		StartCoroutine( LoadAudioClip(setting) );
		while( mAudioClipCache[setting.ClipName] == null ){
			yield return true;}
		
		var clip = mAudioClipCache[setting.ClipName];
		while (true) 
		{
			if(clip.loadState == AudioDataLoadState.Loaded){
				mAudioList.Play(clip, target, setting);
				yield break;}
			yield return new WaitForEndOfFrame();
		}
		
	}
	/// <summary>　イントロ付きのBGMを再生 </summary>
	/// <param name='target'>Target.</param>
	/// <param name='setting'>Setting.</param>
	/// <param name='_name_bgm'>Name.</param>
	private IEnumerator PlayBGMIntroCoroutine(GameObject target, SoundSetting setting,string _name_bgm){
		if( !mAudioClipCache.ContainsKey( setting.ClipName ) ){
			mAudioClipCache.Add( setting.ClipName, null );
			StartCoroutine( LoadAudioClip( setting ) );}
		
		while( mAudioClipCache[setting.ClipName] == null )yield return 0;
		var clip = mAudioClipCache[setting.ClipName];
		float delay = 0.0f;
		var wait = new WaitForEndOfFrame();
		while (true) {
			if(clip.loadState == AudioDataLoadState.Loaded){
				// The intro's length in seconds becomes the wait before switching to the main BGM.
				delay = clip.length;
				// The intro plays through the sound-effect pool, not the BGM speakers, so it takes
				// a pool slot and uses the SE multiplier.
				mAudioList.Play(clip, target, setting);
				break;
			}else{yield return wait;}
		}
		// ディレイ
		var time = 0.0f;
		while (true) {
			// Time.deltaTime is summed once per frame until it passes the intro length; a 4.5 s
			// clip at about 60 fps switches after roughly 271 frames.
			if(time>delay){
				break;
			}
			time += Time.deltaTime;
			yield return wait;
		}
		// Removing the entry drops the intro from the cache without unloading it, so a later intro
		// request loads it again.
		mAudioClipCache.Remove( setting.ClipName );
		mAudioList.Stop(setting.ClipName);
		ReqBGM(_name_bgm);
		yield break;
	}
	
	/// <summary> 今のBGMを止めて次のBGMを再生 </summary>
	/// <param name='setting'>Setting.</param>
	/// <param name='fadetime'>Fadetime.</param>
	private IEnumerator PlayAfterStopBGMCoroutine( SoundSetting setting, float fadetime = 0.0f ){
		// Skips when the target BGM is already playing, or while the spare speaker still holds a
		// clip, which stays true until a previous cross-fade finishes and clears it.
		if( ( mBGMSpeaker != null && mBGMSpeaker.AudioName == setting.ClipName ) || ( mTmpBGMSpeaker != null && mTmpBGMSpeaker.Clip != null ) )yield break;
		var tmp = mTmpBGMSpeaker;
		mTmpBGMSpeaker = mBGMSpeaker;
		// Swaps roles: the speaker now playing becomes the one fading out, and the spare becomes
		// the BGM speaker.
		mBGMSpeaker = tmp;
		float oldVol = setting.Volume;
		// The shared setting's volume is zeroed so the new BGM starts silent; it is restored once
		// PlayBGM has started it.
		setting.Volume = 0;
		yield return PlayBGM(setting);
		setting.Volume = oldVol;
		float timer = 0;
		// Per-frame steps: with fadetime 30, an old volume of 0.6 drops by 0.02 each frame, and a
		// setting volume of 0.9 with multiplier 1 rises by 0.03.
		float fadeOut = mTmpBGMSpeaker.Volume / fadetime;
		float fadeIn = setting.Volume * _BGMCustomVolume / fadetime;
		if(fadetime==0.0f){
			mBGMSpeaker.Volume = setting.Volume * _BGMCustomVolume;
			mTmpBGMSpeaker.Stop();
		}else{
			while(fadetime > timer){
				mTmpBGMSpeaker.Volume -= fadeOut;
				mBGMSpeaker.Volume += fadeIn;
				// timer counts frames, not seconds.
				timer++;
				yield return 0;
			}
			mTmpBGMSpeaker.Stop();
			// The final volume is set exactly, removing any rounding left by the stepwise fade.
			mBGMSpeaker.Volume = setting.Volume * _BGMCustomVolume;
		}
		// Leaves the spare speaker without a clip, which the check at the top requires before the
		// next cross-fade.
		mTmpBGMSpeaker.Clip = null;
	}

	/// <summary> AudioClipをロードし、キャッシュする</summary>
	/// <returns>The audio clip.</returns>
	/// <param name='setting'>Setting.</param>
	private IEnumerator LoadAudioClip(SoundSetting setting){
		// Audioファイル読み込み
		_IsAyncLoad = true;

		// The flag set above stays on for the rest of the run, so IsLoaded inspects the cache from
		// now on. The bundle load runs as a coroutine on another object and is polled each frame
		// through isLoaded.
		var loader = new FactoryAssetFromAssetBundle<AudioClip>();
		LocationEntityBase<BackGroundFrame>.getInstance().StartCoroutine( loader.loadAsync( setting.AssetBundle, setting.ClipName, false, true, null, false ));
		while( !loader.isLoaded ){
			yield return true;
		}
		AudioClip audioClip = loader.LoadAsyncResult;
		// On failure the placeholder is removed, so IsLoaded no longer waits on it and a later
		// request tries the load again.
		if( audioClip == null ){
			Debug.LogError("Not Find AudioClip Name:{0}".Replacement(setting.ClipName));
			mAudioClipCache.Remove( setting.ClipName );
			yield break;
		}
		// Filling the entry releases every coroutine polling for this clip.
		mAudioClipCache[setting.ClipName] = audioClip;
	}
	
	/// <summary> 事前にリソースをロードしておくコルーチン</summary>
	/// <returns>The coroutine.</returns>
	private IEnumerator PreparationCoroutine(){
		while( ILoadJsonUserDefault<SoundSetting>.GetInstance() != null && !ILoadJsonUserDefault<SoundSetting>.GetInstance().isLoaded() )yield return 0;
		
		// Loads every setting whose group is in the preparation list, skipping clips that are
		// already cached or in flight.
		foreach( var setting in ILoadJsonUserDefault<SoundSetting>.GetInstance().GetAll() ){
			if(!_PreparationGroup.Contains(setting.Value.GroupName))continue;
			if (!mAudioClipCache.ContainsKey(setting.Value.ClipName)) {
				mAudioClipCache.Add(setting.Value.ClipName, null);
				StartCoroutine( LoadAudioClip(setting.Value) );
			}
		}
	}

	protected override void Awake(){
		base.Awake ();
		// Adds the settings loader component; the loading flag raised under the handle below stays
		// up until the loader's OnFinish fires.
		mSoundSetting = gameObject.AddComponent<LoadJsons_SoundSetting>();
		mAudioClipCache = new Dictionary<string, AudioClip>();
		mAudioList = new AudioList();
		
		_PreparationGroup = new List<string>();
		_PreparationGroup.Add("Common");
		
		// ロード待ち管理フラグを立たせる。
		string hundle = "AudioManager3D.Awake";
		LoadBase.isLoading(true,hundle);
		// ロードが終わったらフラグを折る。
		mSoundSetting.OnFinish = delegate{
			LoadBase.isLoading(false,hundle);
		};
		
		// Two BGM speakers let PlayAfterStopBGM fade one out while the other fades in.
		mBGMSpeaker = new GameObject("BGMSpeaker1").AddComponent<AudioSpeaker>();
		mBGMSpeaker.SetParent(SoundBox, false);
		
		mTmpBGMSpeaker = new GameObject("BGMSpeaker2").AddComponent<AudioSpeaker>();
		mTmpBGMSpeaker.SetParent(SoundBox, false);
		
		// mMaxPlay fixes the pool at eight speakers; more simultaneous effects reuse them in
		// rotation.
		for (int i = 0; i < mMaxPlay; i++) {
			CreateSESpeaker(i);
		}

        // Saved volume multipliers replace the defaults of 1 when saved settings exist.
        SaveGame sv = LocationDefault<BackGroundFrame>.getSaveInstance();
        Savedata_OtherSettings os = sv.Read<Savedata_OtherSettings>();
        if (os != null)
        {
            AudioManager3D._BGMCustomVolume = os.bgm_volume;
            AudioManager3D._SECustomVolume = os.se_volume;
        }
	}

	protected void OnDestroy(){
		// Does nothing when Listener was never assigned or when the object that held the original
		// listener is inactive.
		if(mOldLiseter == null)return;
		if(!mOldLiseter.activeInHierarchy)return;

        mOldLiseter.GetComponentSafe<AudioListener>();
	}
}
