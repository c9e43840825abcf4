using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Joins the part master with the owned parts and the library. Each call builds a new list from
/// the loaded tables.
/// </summary>
public static class EquipManager
{
	/// <summary>
	/// 所持部品の一覧. Owned parts in the order of the owned table; a part whose master row is
	/// missing is left out.
	/// </summary>
	public static IEnumerable<EquipJoin> JoinOfHaving()
	{
		List<EquipJoin> ret = new List<EquipJoin>();
		foreach (var trn in ILoadJsonUserDefault<EquipUserData>.GetInstance().GetAll().Values)
		{
			WeaponStatus mst = ILoadJsonUserDefault<WeaponStatus>.GetInstance().Get(trn.mstId.ToString());
			if (mst == null)
			{
				continue;
			}
			ret.Add(new EquipJoin { mst = mst, trn = trn });
		}
		return ret;
	}

	/// <summary>
	/// 図鑑用の一覧. Every part of the master, with its library record when it has one.
	/// </summary>
	public static IEnumerable<EquipJoin> JoinOfLibrary()
	{
		var library = ISettingGetter<JsonData_EquipLibrary, EquipLibrary>.GetAll();
		return ILoadJsonUserDefault<WeaponStatus>.GetInstance().GetAll().Values.Select(mst => new EquipJoin {
			mst = mst,
			lib = (library != null && library.ContainsKey(mst.index)) ? library[mst.index] : null,
		}).ToList();
	}

	/// <summary>
	/// 所持部品数
	/// </summary>
	public static int EquipUserDataCount()
	{
		return ILoadJsonUserDefault<EquipUserData>.GetInstance().GetAll().Count;
	}
}
