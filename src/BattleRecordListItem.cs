using UnityEngine;

/// <summary>
/// One row of the battle record list. It keeps the record it shows; panelVertex is the pooled row
/// it lives in. The row shows the date, the won or lost mark, the bases broken and the league
/// points of its record.
/// </summary>
public class BattleRecordListItem : UIControllBase
{
	public PanelVertexLimitet panelVertex;

	BattleRecordOne _Data;

	public void SetBattleRecordData(BattleRecordOne data)
	{
		_Data = data;
		gameObject.FindComponent<UILabel>("date").text = _Data.battleDate.datetime.ToString("yyyy/MM/dd HH:mm");
		gameObject.FindGameObject("result/win").SetActive(_Data.result == 1);
		gameObject.FindGameObject("result/lose").SetActive(_Data.result == 2);
		gameObject.FindComponent<UILabel>("base").text = _Data.breakBaseCount.ToString();
		gameObject.FindComponent<UILabel>("point").text = _Data.leaguePoint.ToString();
	}
}
