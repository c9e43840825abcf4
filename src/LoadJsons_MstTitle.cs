/// <summary>
/// パイロット称号マスター. Master table read from Json/LoadJsons_MstTitle.txt.
/// </summary>
public class LoadJsons_MstTitle : ILoadJsonUserDefault<MstTitle>
{
}
