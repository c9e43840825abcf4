/*
 * Static configuration shared by all callers: one AudioSetting per audio channel, with only BGM
 * set to loop, plus a sequence message interval.
 */
using UnityEngine;
using UnityExtends;
using System.Collections.Generic;

public class MyConfigure {
	/// <summary>
	/// A dictionary key, so each channel has one entry; the indexer throws KeyNotFoundException for
	/// an unlisted channel.
	/// </summary>
	public static Dictionary<AudioSetting.Channel, AudioSetting> Audios = new Dictionary<AudioSetting.Channel, AudioSetting>() {
		{AudioSetting.Channel.BGM, new AudioSetting(){ loop = true } }
		,{AudioSetting.Channel.SE,new AudioSetting()}
		,{AudioSetting.Channel.JINGLE,new AudioSetting()}
		,{AudioSetting.Channel.VOICE,new AudioSetting()}
	};
	public static float interval_seqence_message_time = 0.02f;
}
