/// <summary>
/// 進化素材マスター. img is the sprite in the item atlas.
/// </summary>
[System.Serializable]
public class MstEvolutionMaterial : ISetting
{
	public string name;
	public string img;
}
