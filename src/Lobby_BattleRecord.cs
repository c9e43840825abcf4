using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Battle record screen: the battle logs saved at login and after each battle
/// (SaveGameList of BattleLog), newest first, a BattleRecordListItem each.
/// </summary>
public class Lobby_BattleRecord : Lobby_Basic<Lobby_BattleRecord>, IPanelVertexLimitet
{
	GameObject itemOrigin;
	UIPanel listPanel;
	UIGrid listGrid;
	List<BattleRecordListItem> items = new List<BattleRecordListItem>();

	void OnEnable()
	{
		StartCoroutine(ShowRecords());
	}

	/// <summary>
	/// Lists the logs each time the screen is shown, once its prefab's row template (item_00) and
	/// the scroll view with its grid are loaded; the template stays hidden.
	/// </summary>
	IEnumerator ShowRecords()
	{
		while (itemOrigin == null)
		{
			Transform found = gameObject.GetComponentFromTarget<Transform>("item_00");
			if (found == null)
			{
				yield return null;
				continue;
			}
			itemOrigin = found.gameObject;
			itemOrigin.SetActive(false);
			Transform scroll = gameObject.GetComponentFromTarget<Transform>("scroll_view");
			listPanel = scroll.GetComponentInChildren<UIPanel>();
			listGrid = scroll.GetComponentInChildren<UIGrid>();
		}

		items.ForEach(item => DestroyImmediate(item.panelVertex.gameObject));
		items.Clear();
		List<BattleLog> logs = SaveGameList<BattleLog, BattleLogSaveJsonData>.read().list;
		for (int i = 0; i < logs.Count; i++)
		{
			PanelVertexLimitet row = PanelVertexLimitet.Create(this, itemOrigin, listGrid.gameObject, i);
			row.item.SetActive(true);
			BattleRecordListItem item = row.item.AddComponent<BattleRecordListItem>();
			item.panelVertex = row;
			item.SetBattleRecordData(new BattleRecordOne(logs[logs.Count - 1 - i]));
			items.Add(item);
		}
		listGrid.Reposition();
	}

	public UIPanel GetUiPanel()
	{
		return listPanel;
	}
}
