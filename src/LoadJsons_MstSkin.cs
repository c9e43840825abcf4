/// <summary>
/// パイロットスキン（服装）マスター. Master table read from Json/LoadJsons_MstSkin.txt.
/// </summary>
public class LoadJsons_MstSkin : ILoadJsonUserDefault<MstSkin>
{
}
