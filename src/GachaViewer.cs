using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Debug gacha viewer. APEvent_GachaViewer draws the chosen gacha again and again; each result
/// is logged here as the cards it brought, and when a run ends the cards beyond CardCount are
/// sold again.
/// </summary>
public class GachaViewer : LocationDefault<GachaViewer>
{
	public bool InitFlag;

	public int GachaID;
	public string GachaName;

	/// <summary>
	/// Hash of the user data list when the last result came; a list with another hash is the
	/// reloaded one.
	/// </summary>
	public int HashCode;

	public int LoopCount;

	/// <summary>
	/// Number of cards kept: the ones held when the viewer started.
	/// </summary>
	public int CardCount;

	private bool tryFlag;
	private bool logFlag;
	private bool pressed;
	private int drawCount;
	private List<int> knownInventoryIds = new List<int>();
	private List<string> logLines = new List<string>();

	/// <summary>
	/// Setting of the chosen gacha, or null while the settings are not loaded.
	/// </summary>
	public GachaSettingData current
	{
		get
		{
			var settings = ILoadJsonUserNlib<JsonData_Gachasetting, GachaSettingData>.GetInstance();
			if (settings == null)
			{
				return null;
			}
			return settings.GetAll().Values.FirstOrDefault(c => c.gachaId == GachaID);
		}
	}

	/// <summary>
	/// Cards held; none while no monster master is loaded (the viewer opened from the title).
	/// </summary>
	public List<MonsterJoin> havecard
	{
		get { return MstMonsterGetter.GetAll() == null ? new List<MonsterJoin>() : MonsterManager.JoinOfHaving().ToList(); }
	}

	public int maxinventry
	{
		get { return ParameterUserProfile.OwnerProfile != null ? ParameterUserProfile.OwnerProfile.maxInventory : 0; }
	}

	/// <summary>
	/// Name of the object under the pointer.
	/// </summary>
	public string ObjectFlag
	{
		get
		{
			var touch = UICamera.currentTouch;
			return touch != null && touch.current != null ? touch.current.name : null;
		}
	}

	/// <summary>
	/// Set when the pointer is released; SetScorllFlag clears it.
	/// </summary>
	public bool ScrollFlag { get; private set; }

	public string GetDialogText
	{
		get { return logLines.Count == 0 ? null : string.Join("\n", logLines.ToArray()); }
	}

	public void Init()
	{
		InitFlag = true;
		CardCount = havecard.Count;
		Init_LoopCount();
		Init_CharaData();
	}

	public void Init_LoopCount()
	{
		LoopCount = 0;
		drawCount = 0;
	}

	/// <summary>
	/// Takes the cards held now as known, so only the cards of later draws are logged.
	/// </summary>
	public void Init_CharaData()
	{
		knownInventoryIds = havecard.Select(c => c.trn.userInventoryId).ToList();
		logLines.Clear();
	}

	public bool Get_TryFlag()
	{
		return tryFlag;
	}

	public void Change_TryFlag()
	{
		tryFlag = !tryFlag;
	}

	public bool Get_LogFlag()
	{
		return logFlag;
	}

	public void Change_LogFlag()
	{
		logFlag = !logFlag;
	}

	public void SetScorllFlag()
	{
		ScrollFlag = false;
	}

	/// <summary>
	/// Logs the cards that came with the last draw, then calls back to show the log.
	/// </summary>
	public void LogDataManagement(Action callback)
	{
		drawCount++;
		foreach (var card in havecard.Where(c => !knownInventoryIds.Contains(c.trn.userInventoryId)))
		{
			knownInventoryIds.Add(card.trn.userInventoryId);
			logLines.Add(string.Format("{0}: {1}", drawCount, card.mst.disp_name));
		}
		if (callback != null)
		{
			callback();
		}
	}

	public void DebugGC()
	{
		GC.Collect();
		Resources.UnloadUnusedAssets();
	}

	void Update()
	{
		if (Input.GetMouseButton(0))
		{
			pressed = true;
		}
		else if (pressed)
		{
			pressed = false;
			ScrollFlag = true;
		}
	}
}
