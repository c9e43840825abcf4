/*
 * Feeds the stored result list to the generic list controller and drops Point, Gold and Ex
 * entries, since the detail popup shows those totals in their own labels instead of as rows.
 * GetDatas returns whatever was set, which may still be null.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class LotteryResultListView : SimpleListViewController<LotteryResultItem,LotteryResultData>
{
	private List<LotteryResultData> _Results;
	public List<LotteryResultData> ResultDatas {get{return _Results;}set{_Results = value;}}

	protected override IEnumerable<LotteryResultData> GetDatas()
	{
		return _Results;
	}

	protected override IEnumerable<LotteryResultData> FilterDatas(IEnumerable<LotteryResultData> datas)
	{
		return datas.Where((LotteryResultData data) =>
		{
            if (data.Type == LotteryResultData.ResultItemType.Point)
            {
                return false;
            }
            if (data.Type == LotteryResultData.ResultItemType.Gold)
            {
                return false;
            }
			if(data.Type == LotteryResultData.ResultItemType.Ex)
			{
				return false;
			}
			return true;
		});

	}
}
