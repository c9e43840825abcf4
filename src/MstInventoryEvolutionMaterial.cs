/*
 * Master record for one evolution recipe: the source and result item ids, up to five material id
 * and count pairs, and a price. EvolutionMaterials turns the filled pairs into an array once and
 * caches it.
 */
using System.Collections.Generic;

/// <summary>
/// MstInventoryEvolutionMaterialのデータクラス
/// </summary>
[System.Serializable]
public class MstInventoryEvolutionMaterial : ISetting
{
	/// <summary>
	/// 進化前の装備品ID
	/// </summary>
	public string org_inventory_id { get; set; }

	/// <summary>
	/// 進化後の装備品ID
	/// </summary>
	public string evolved_inventory_id { get; set; }

	/// <summary>
	/// 進化素材の装備ID 1つ目
	/// </summary>
	public string evolution_material_id_1 { get; set; }

	/// <summary>
	/// 進化素材の装備数 1つ目
	/// </summary>
	public int evolution_material_count_1 { get; set; }

	/// <summary>
	/// 進化素材の装備ID 2つ目
	/// </summary>
	public string evolution_material_id_2 { get; set; }

	/// <summary>
	/// 進化素材の装備数 2つ目
	/// </summary>
	public int evolution_material_count_2 { get; set; }

	/// <summary>
	/// 進化素材の装備ID 3つ目
	/// </summary>
	public string evolution_material_id_3 { get; set; }

	/// <summary>
	/// 進化素材の装備数 3つ目
	/// </summary>
	public int evolution_material_count_3 { get; set; }

	/// <summary>
	/// 進化素材の装備ID 4つ目
	/// </summary>
	public string evolution_material_id_4 { get; set; }

	/// <summary>
	/// 進化素材の装備数 4つ目
	/// </summary>
	public int evolution_material_count_4 { get; set; }

	/// <summary>
	/// 進化素材の装備ID 5つ目
	/// </summary>
	public string evolution_material_id_5 { get; set; }

	/// <summary>
	/// 進化素材の装備数 5つ目
	/// </summary>
	public int evolution_material_count_5 { get; set; }

	/// <summary>
	/// 進化の価格
	/// </summary>
	public int price { get; set; }
	
	/// <summary>
	/// One required material: an item id paired with how many of it are needed.
	/// </summary>
	public class EvolutionMaterial
	{
		public string index;
		public int RequiredNumber;
		
		public EvolutionMaterial(string index, int count)
		{
			this.index = index;
			this.RequiredNumber = count;
		}
	}

	EvolutionMaterial[] materials;
	public EvolutionMaterial[] EvolutionMaterials
	{
		get
		{
			// After the first build the cached array is returned, so later property changes are
			// not reflected.
			if (materials != null)	return materials;
			List<EvolutionMaterial> materialList = new List<EvolutionMaterial>();
			// Slots whose id is null, empty or "0" are skipped and the rest keep their order. With
			// ids "A", "0", "", "B", "C" the array holds A, B and C, with the counts from slots 1,
			// 4 and 5. Counts are not checked, so a count of 0 still produces an entry.
			if (!evolution_material_id_1.IsNullOrEmpty() && evolution_material_id_1 != "0")
				materialList.Add(new EvolutionMaterial(evolution_material_id_1, evolution_material_count_1));
			if (!evolution_material_id_2.IsNullOrEmpty() && evolution_material_id_2 != "0")
				materialList.Add(new EvolutionMaterial(evolution_material_id_2, evolution_material_count_2));
			if (!evolution_material_id_3.IsNullOrEmpty() && evolution_material_id_3 != "0")
				materialList.Add(new EvolutionMaterial(evolution_material_id_3, evolution_material_count_3));
			if (!evolution_material_id_4.IsNullOrEmpty() && evolution_material_id_4 != "0")
				materialList.Add(new EvolutionMaterial(evolution_material_id_4, evolution_material_count_4));
			if (!evolution_material_id_5.IsNullOrEmpty() && evolution_material_id_5 != "0")
				materialList.Add(new EvolutionMaterial(evolution_material_id_5, evolution_material_count_5));

			materials = materialList.ToArray();

			return materials;
		}
	}

}

public class MstInventoryEvolutionMaterialGetter : ISettingGetter<MstInventoryEvolutionMaterial>
{
}
