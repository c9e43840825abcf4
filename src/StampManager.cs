using System.Collections.Generic;

/// <summary>
/// Joins the stamp master with the stamps the user owns.
/// </summary>
public class StampManager : SingletonByMonoBehaviour<StampManager>
{
	/// <summary>
	/// 所持スタンプの一覧, in the order of the owned table. A stamp whose master row is missing is
	/// left out.
	/// </summary>
	public IEnumerable<StampJoin> JoinOfHaving()
	{
		List<StampJoin> ret = new List<StampJoin>();
		foreach (var trn in ILoadJsonUserDefault<TrnStamp>.GetInstance().GetAll().Values)
		{
			MstStamp mst = ILoadJsonUserDefault<MstStamp>.GetInstance().Get(trn.mstId.ToString());
			if (mst == null)
			{
				continue;
			}
			ret.Add(new StampJoin { mst = mst, trn = trn });
		}
		return ret;
	}
}
