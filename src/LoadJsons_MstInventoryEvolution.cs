using UnityEngine;

/// <summary>
/// MstInventoryEvolutionのjsonロード
/// </summary>
public class LoadJsons_MstInventoryEvolution : ILoadJsonUserDefault<MstInventoryEvolution>
{
}
