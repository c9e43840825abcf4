/// <summary>
/// The evolution material master as the lab screens read it.
/// </summary>
public class LoadJsons_GetMstEvolutionMaterial : LoadJsons_MstEvolutionMaterial
{
	public static ILoadJsonUserDefault<MstEvolutionMaterial> Instance
	{
		get { return GetInstance(); }
	}
}
