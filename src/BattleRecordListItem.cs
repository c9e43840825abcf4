using UnityEngine;

/// <summary>
/// One row of the battle record list. It keeps the record it shows; panelVertex is the pooled row
/// it lives in.
/// </summary>
public class BattleRecordListItem : UIControllBase
{
	public PanelVertexLimitet panelVertex;

	BattleRecordOne _Data;

	public void SetBattleRecordData(BattleRecordOne data)
	{
		_Data = data;
	}
}
