/*
 * Keeps a fixed pool of 3D speakers for sound effects and hands them out in rotation. Play first
 * reuses a speaker whose current clip has the same name, which restarts it. Otherwise it takes the
 * next speaker in turn and cuts off whatever that speaker was playing. SetSpeaker must fill the
 * pool before GetSpeaker, Play, Stop or IsPlayingAudio run, and the owning manager does this in
 * its Awake.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class AudioManager3D {

    private class AudioList
    {
        /// <summary> スピーカーリスト</summary>
        private List<AudioSpeaker> mSpeakerList;

        /// <summary> 次に再生するスピーカー</summary>
        private int mCurrentSpeaker;

        /// <summary> 再生するスピーカー</summary>
        /// <returns>３Dスピーカー</returns>
        public AudioSpeaker GetSpeaker()
        {
            var speaker = mSpeakerList[mCurrentSpeaker];
            // Wraps the index back to zero after the last speaker: with 8 speakers, a call at
            // index 7 returns speaker 7 and sets the index to 0.
            mCurrentSpeaker = mCurrentSpeaker + 1 < mSpeakerList.Count ?  mCurrentSpeaker + 1 : 0;
            return speaker;
        }

        /// <summary> スピーカーをリストのセットする</summary>
        public void SetSpeaker(AudioSpeaker speaker)
        {
            if (this.mSpeakerList == null)
            {
                this.mSpeakerList = new List<AudioSpeaker>();
            }
            this.mSpeakerList.Add(speaker);
        }

        /// <summary> 音を再生する</summary>
        /// <param name='clip'>クリップ</param>
        /// <param name='target'>ターゲット</param>
        /// <param name='setting'>サウンドセッティング</param>
        public void Play(AudioClip clip, GameObject target, SoundSetting setting)
        {
            foreach (AudioSpeaker speaker in mSpeakerList)
            {
                if (speaker.AudioName == clip.name)
                {
                    speaker.Play(target, setting);
                    // Play sets the volume from the setting, so the shared SE multiplier is
                    // applied afterwards: a setting volume of 0.8 with a multiplier of 0.5 ends at
                    // 0.4.
                    speaker.Volume *= AudioManager3D._SECustomVolume;
                    return;
                }
            }
            AudioSpeaker sp = GetSpeaker();
            sp.Clip = clip;
            sp.Play(target, setting);
            sp.Volume *= AudioManager3D._SECustomVolume;
        }

        /// <summary>  音を止める </summary>
        /// <param name='name'>Name.</param>
        public void Stop(string name)
        {
            foreach (AudioSpeaker speaker in mSpeakerList)
            {
                if (speaker.AudioName == name)
                {
                    speaker.Stop();
                    // Every speaker holding that clip name is stopped, not just the first one
                    // found.
                    speaker.Clip = null;
                }
            }
        }

        /// <summary> 再生されているかどうか</summary>
        public bool IsPlayingAudio(AudioClip clip, GameObject target, SoundSetting setting)
        {
            foreach (AudioSpeaker speaker in mSpeakerList)
            {
                // Matches on clip name alone; target and setting do not affect the result.
                if (speaker.AudioName == clip.name && speaker.IsPlaying)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
