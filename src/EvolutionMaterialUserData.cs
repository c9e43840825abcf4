/// <summary>
/// 所持進化素材. The material's master id and how many the user has.
/// </summary>
[System.Serializable]
public class EvolutionMaterialUserData : ISetting
{
	public int mstId { get; set; }
	public int num { get; set; }
}
