using System.Linq;

/// <summary>
/// The evolution materials the player owns. Filled from the all-user-data reply
/// (LoadJsons_GetAllUserDataList), so it never loads on its own.
/// </summary>
public class LoadJsons_GetEvolutionMaterialUserData : ILoadJsonUserDefault<EvolutionMaterialUserData>
{
	public static LoadJsons_GetEvolutionMaterialUserData Instance
	{
		get { return GetInstance() as LoadJsons_GetEvolutionMaterialUserData; }
	}

	public override bool isLoadable()
	{
		return false;
	}

	/// <summary>
	/// Whether at least one of the material (by master id) is owned.
	/// </summary>
	public bool ContainsMaterial(string mstId)
	{
		return data.Values.Any(c => c.mstId.ToString() == mstId && c.num > 0);
	}
}
