using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The lobby location. Its tabs and sub-screens are states of LLState_Lobby; this component holds
/// what they share while the lobby is open: the state change bookkeeping, the progress check
/// counters, the selected unit and the mission page.
/// </summary>
public class Lobby : LocationDefault<Lobby>
{
	// State changes (LLState_Lobby.isChangeStateNow and APEvent_Lobby_ChildBase).
	public string changestate;
	public int changeStateFrame;
	public Type toChangeStateType;
	public Type toChangeStateMainType;
	public Type fromChangeStateMainType;

	// LLState_Lobby.isProgressFinishAll: all shown screens must report finished on more than
	// progressfinish_count_max checked frames in a row.
	public int progressfinishall_checkframe;
	public int progressfinishall_checkresult = 9999;
	public int progressfinish_count;
	public int progressfinish_count_max = 3;

	/// <summary>
	/// Inventory id of the unit picked on the battle, lab and co-op screens; 0 when none.
	/// </summary>
	public int SelectUseInventoryId;

	// Mission list page, and the state a mission link came from (back returns there).
	public MissionDetail.MissionType missiontype;
	public bool MissionTypeFree;
	public Type MissionLinkFrom;

	public bool IsAssetBundleCheckingOrNearTimeChecked;

	/// <summary>
	/// Whether a story sequence opened from a banner is saved as seen on its first showing.
	/// </summary>
	public bool VSequenceIsfirsttimesave = true;

	/// <summary>
	/// True once the lobby and every shown screen have finished loading.
	/// </summary>
	public bool isLobbyLoadEnd
	{
		get { return isProgressFinish && LLState_Lobby.isProgressFinishAll(); }
	}

	/// <summary>
	/// Opens the screen that LLState_Lobby was built with (awakestate) once the lobby has loaded,
	/// as a screen is opened from inside the lobby; the lobby's mask waits for
	/// awakestate_addaction_finished.
	/// </summary>
	void Update()
	{
		var lobby = state as LLState_Lobby;
		if (LLState_Lobby.awakestate != null && lobby != null && isLobbyLoadEnd)
		{
			var awake = LLState_Lobby.awakestate;
			LLState_Lobby.awakestate = null;
			APEvent_Lobby_ChildBase.changeState(awake, true);
			lobby.awakestate_addaction_finished = true;
		}
	}

	private List<AudioSource> stoppedSounds = new List<AudioSource>();

	/// <summary>
	/// Stops the sounds the lobby's own objects are playing, while a story sequence plays over
	/// the battle screens; StartPlayBattleSettingSound plays them again.
	/// </summary>
	public void StopPlayBattleSettingSound()
	{
		foreach (var source in GetComponentsInChildren<AudioSource>(true))
		{
			if (source.isPlaying)
			{
				source.Stop();
				stoppedSounds.Add(source);
			}
		}
	}

	public void StartPlayBattleSettingSound()
	{
		foreach (var source in stoppedSounds)
		{
			if (source != null)
			{
				source.Play();
			}
		}
		stoppedSounds.Clear();
	}

	/// <summary>
	/// Shows or hides the "select" mark of a unit, part or skin icon. deep searches the whole
	/// icon for it instead of its direct children.
	/// </summary>
	public static void SetIconSelect(GameObject icon, bool selected = true, bool deep = false)
	{
		if (icon == null)
		{
			return;
		}
		GameObject mark = null;
		if (deep)
		{
			mark = icon.FindDeep("select", true);
		}
		else
		{
			Transform child = icon.transform.Find("select");
			if (child != null)
			{
				mark = child.gameObject;
			}
		}
		if (mark != null)
		{
			mark.SetActive(selected);
		}
	}

	public static string GetChrRollText(ChrDefine.ChrRoll chrRoll)
	{
		return UtilityGame.GetChrRollText(chrRoll);
	}
}
