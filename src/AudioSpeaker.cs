/*
 * Wraps an AudioSource so the manager can position it, apply a sound setting's distance, pan,
 * pitch, spatial blend, loop, spread and volume, and then play it. Awake sets the source up as a
 * fully 3D emitter with linear falloff and no auto-play. Play overwrites most of those values from
 * the setting each time it starts.
 */
using UnityEngine;

public class AudioSpeaker : MonoBehaviour {
	/// <summary> オーディオソース</summary>
	private AudioSource mAudioSource;
	private bool mOnSoundBox;

	/// <summary> クリップ</summary>
	public AudioClip Clip{
		get{ return  mAudioSource.clip; }
		set{ mAudioSource.clip = value; }
	}
	/// <summary> オーディオ名</summary>
	public string AudioName{
		get{
			// Returns "NoClip" when there is no source or no clip, so the manager's clip-name
			// comparisons do not match an empty speaker.
			if(mAudioSource==null || mAudioSource.clip == null) return "NoClip";
			return mAudioSource.clip.name;
		}
	}
	/// <summary> 再生しているかどうか</summary>
	public bool IsPlaying{
		get{ return  mAudioSource.isPlaying; }
	}

	/// <summary> 定位</summary>
	public float StereoPan{
		get{ return mAudioSource.panStereo; }
		set{ mAudioSource.panStereo = value; }
	}
	/// <summary> 定位は2D or 3D か </summary>
	public float SpatialBlend{
		get{ return mAudioSource.spatialBlend; }
		set{ mAudioSource.spatialBlend = value; }
	}

	public float MinDistance{
		get{ return mAudioSource.minDistance; }
		set{ mAudioSource.minDistance = value; }
	}
	public float MaxDistance{
		get{ return mAudioSource.maxDistance; }
		set{ mAudioSource.maxDistance = value; }
	}

	/// <summary> 音量</summary>
	public float Volume{
		get{ return mAudioSource.volume; }
		set{ mAudioSource.volume = value; }
	}
	
	/// <summary> 拡散度　360目一にひろがる</summary>
	public float Spreads{
		get{ return mAudioSource.spread; }
		set{ mAudioSource.spread = value; }
	}
	
	/// <summary>  ループ</summary>
	public bool Loop{
		get{ return mAudioSource.loop; }
		set{ mAudioSource.loop = value; }
	}

	/// <summary> 再生する</summary>
	/// <param name='target'>Target.</param>
	/// <param name='setting'>Setting.</param>
	public void Play(GameObject target, SoundSetting setting, bool fade=false){
		if (mAudioSource == null && mAudioSource.clip == null)return;
		// Position is reset first, so a speaker reused from another target does not keep its old
		// placement before being placed on the new one.
		this.transform.ResetPosition();
		if(target!=null){
			this.transform.SetPosition(target,setting.IsFollw);
		}
		// MaxDistance comes from the setting and replaces the 20 set in Awake; MinDistance keeps
		// its current value.
		MaxDistance = setting.Distance;
		StereoPan = setting.StereoPan;
		mAudioSource.pitch = setting.Pitch;
		SpatialBlend = setting.SpatialBlend;
		Loop = setting.Loop;
		Spreads = setting.Spreads;
		// With fade true the source starts silent for the caller to raise; otherwise the volume
		// comes from the setting, before any multiplier the caller applies.
		if(fade){
			Volume = 0;
		}else{
			Volume = setting.Volume;
		}
		mAudioSource.Play();
	}
	/// <summary> 再生する</summary>
	/// <param name='position'>Position.</param>
	/// <param name='setting'>Setting.</param>
	public void Play(Vector3 position, SoundSetting setting){
		if (mAudioSource == null && mAudioSource.clip == null)return;
		// Unlike the target overload, this places the speaker at a fixed point and has no fade
		// option.
		this.transform.position = position;
		MaxDistance = setting.Distance;
		StereoPan = setting.StereoPan;
		mAudioSource.pitch = setting.Pitch;
		SpatialBlend = setting.SpatialBlend;
		Volume = setting.Volume;
		Loop = setting.Loop;
		Spreads = setting.Spreads;
		mAudioSource.Play();
	}
	/// <summary> 再生を止める </summary>
	public void Stop(){
		mAudioSource.Stop();
		// Clearing the clip makes AudioName report NoClip, so clip-name matches no longer find
		// this speaker.
		mAudioSource.clip = null;}
	/// <summary> サウンドの大きさ</summary>
	/// <param name='min'>最小</param>
	/// <param name='max'>最大</param>
	public void SetDistance(float min, float max){
		MinDistance = min;
		MaxDistance = max;
	}
	private void Awake(){
		mAudioSource = gameObject.GetComponentSafe<AudioSource>();
		mAudioSource.playOnAwake = false;
		// Linear rolloff fades the sound to silence at MaxDistance.
		mAudioSource.rolloffMode = AudioRolloffMode.Linear;
		MinDistance = 0f;
		MaxDistance = 20f;
		SpatialBlend = 1f;
		StereoPan = 0f;
		Spreads = 360f;
	}
	
	/// <summary>
	/// Lets the source be played from the component's context menu in the editor.
	/// </summary>
	[ContextMenu("Play")]
	private void TestPlay(){
		mAudioSource.Play();}
}
