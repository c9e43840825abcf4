/*
 * Holds two settings save records and toggle and slider lookups keyed by string. Its only logic
 * chooses which component name is loaded.
 */
using System.Collections.Generic;
using UnityEngine;
public class Lobby_OtherSettings : Lobby_Basic<Lobby_OtherSettings>
{
	public Savedata_OtherSettings settings;
	public Savedata_OtherSettings settings_old;
	public SaveGame savesetting;
	public BRINENEX_Animator_Controll animator;
	public GameObject battleWindow;
	public Dictionary<string,UIToggle> m_toggle_list = new Dictionary<string, UIToggle>();
	public Dictionary<string,UISlider> m_slider_list = new Dictionary<string, UISlider>();
	public List<APEvent_Lobby_OtherSettings> APEvents = new List<APEvent_Lobby_OtherSettings>();
	/// <summary>
	/// When the background frame's settings state exists and has OnBattle set, the base name gets a
	/// suffix, so name X becomes X_OnBattle. With no state, the base name is used.
	/// </summary>
	public override string AutoComponentName ()
	{
		var state = LocationEntityBase<BackGroundFrame>.getInstance().getAdditionStateInstance<LLState_Lobby_OtherSettings>();
		if(state != null && state.OnBattle)
		{
			return string.Format("{0}_OnBattle", base.AutoComponentName());
		}
		return base.AutoComponentName ();
	}
}
