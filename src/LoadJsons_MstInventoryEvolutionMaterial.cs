using UnityEngine;

/// <summary>
/// MstInventoryEvolutionMaterialのjsonロード
/// </summary>
public class LoadJsons_MstInventoryEvolutionMaterial : ILoadJsonUserDefault<MstInventoryEvolutionMaterial>
{
}
