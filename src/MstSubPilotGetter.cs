using System.Collections.Generic;

public class MstSubPilotGetter : ISettingGetter<MstSubPilot>
{
	/// <summary>
	/// Returns null for an empty id, when no data is loaded or when the id is unknown.
	/// </summary>
	public static MstSubPilot GetSubPilotInfo(string _mstid)
	{
		if (string.IsNullOrEmpty(_mstid))
		{
			return null;
		}

		Dictionary<string, MstSubPilot> data = GetAll();
		if (data != null && data.ContainsKey(_mstid))
		{
			return data[_mstid];
		}
		return null;
	}
}
