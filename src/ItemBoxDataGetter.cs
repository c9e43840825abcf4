using System.Collections.Generic;
using System.Linq;

public class ItemBoxDataGetter : ISettingGetter<ItemBoxData>
{
	/// <summary>
	/// The item box as a list in table order; empty while no item box is loaded.
	/// </summary>
	public static List<ItemBoxData> GetList()
	{
		var data = GetAll();
		return data == null ? new List<ItemBoxData>() : data.Values.ToList();
	}
}
