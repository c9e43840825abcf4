/*
 * Master record naming up to three result ids for an item's evolution, counting derived
 * evolutions. evolvedIds gathers the non-empty ids in slot order into a list built once and
 * cached.
 */
using System.Collections.Generic;

/// <summary>
/// MstInventoryEvolutionのデータクラス
/// </summary>
[System.Serializable]
public class MstInventoryEvolution : ISetting
{
	/// <summary>
	/// 進化後の装備品ID
	/// </summary>
	public string evolved_inventory_id_1 { get; set; }

	/// <summary>
	/// 派生進化後の装備品ID
	/// </summary>
	public string evolved_inventory_id_2 { get; set; }

	/// <summary>
	/// 派生進化後の装備品ID
	/// </summary>
	public string evolved_inventory_id_3 { get; set; }

	List<string> evolved_inventory_ids;

	/// <summary>
	/// 派生進化を含めた、実質進化後の装備品ID
	/// </summary>
	public List<string> evolvedIds
	{
		get
		{
			// Built on first read only, so every caller shares this list and later property
			// changes are not seen.
			if (evolved_inventory_ids != null) return evolved_inventory_ids;
			evolved_inventory_ids = new List<string>();
			if (!evolved_inventory_id_1.IsNullOrEmpty())
				evolved_inventory_ids.Add(evolved_inventory_id_1);
			if (!evolved_inventory_id_2.IsNullOrEmpty())
				evolved_inventory_ids.Add(evolved_inventory_id_2);
			if (!evolved_inventory_id_3.IsNullOrEmpty())
				evolved_inventory_ids.Add(evolved_inventory_id_3);

			return evolved_inventory_ids;
		}
	}
}

public class MstInventoryEvolutionGetter : ISettingGetter<MstInventoryEvolution>
{
}
