using System.Linq;

public class SubPilotUserDataGetter : ISettingGetter<SubPilotUserData>
{
	/// <summary>
	/// Joins the master row and the user's record of one sub pilot. A join is always returned;
	/// Mst or User is null when that table has no row for the id.
	/// </summary>
	public static SubPilotJoin GetJoinData(int mstId)
	{
		var join = new SubPilotJoin();
		join.Mst = ISettingGetter<MstSubPilot>.table(mstId.ToString());
		var all = GetAll();
		if (all != null)
		{
			join.User = all.Values.FirstOrDefault(c => c.mstId == mstId);
		}
		return join;
	}
}
