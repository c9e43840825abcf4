using System;
using System.Collections.Generic;

/// <summary>
/// The player's settings screen values and the account details shown in inquiries, saved by
/// BackGroundFrame's SaveGame. A new instance holds the defaults.
/// </summary>
[Serializable]
public class Savedata_OtherSettings : ISavedata
{
	public string UserID = string.Empty;
	public string NickName = string.Empty;

	public PaymentControll.SelectAge age = PaymentControll.SelectAge.none;
	public DateTime birthday;

	public bool on_bgm = true;
	public bool on_se = true;
	public bool on_voice = true;
	public float bgm_volume = 1f;
	public float se_volume = 1f;
	public float voice_volume = 1f;

	public bool on_push = true;
	public bool on_local_push = true;
	public bool on_push_lp = true;
	public bool on_push_event = true;
	public bool on_push_info = true;
	public bool on_frindmatch = true;

	public bool on_camera = true;
	/// <summary>
	/// 0.0 or 1.0, the two camera modes of the settings screen.
	/// </summary>
	public float fix_camera = 0.0f;
	public bool is_disp_name = true;

	/// <summary>
	/// APEvent_Lobby_OtherSettings.GraphicQuality values, outside and in battle.
	/// </summary>
	public int graphic_quality = (int)APEvent_Lobby_OtherSettings.GraphicQuality.Middle;
	public int graphic_quality_b = (int)APEvent_Lobby_OtherSettings.GraphicQuality.Middle;
	/// <summary>
	/// Set once the automatic quality check has run.
	/// </summary>
	public bool quality_checked = false;
	/// <summary>
	/// Particle detail: 0 shows everything.
	/// </summary>
	public int effect_quality = 0;

	/// <summary>
	/// Equipment ids already seen, so their New mark is gone.
	/// </summary>
	public List<int> equip_list = new List<int>();

	public Savedata_OtherSettings Clone()
	{
		var c = (Savedata_OtherSettings)MemberwiseClone();
		c.equip_list = new List<int>(equip_list);
		return c;
	}
}
