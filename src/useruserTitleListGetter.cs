using System.Collections.Generic;
using System.Linq;

public class useruserTitleListGetter : ISettingGetter<userTitleList>
{
	/// <summary>
	/// The owned titles as a list in table order; empty while none are loaded.
	/// </summary>
	public static List<userTitleList> GetList()
	{
		var data = GetAll();
		return data == null ? new List<userTitleList>() : data.Values.ToList();
	}
}
