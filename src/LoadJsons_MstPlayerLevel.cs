/// <summary>
/// プレイヤーレベルと上限値. Master table read from Json/LoadJsons_MstPlayerLevel.txt.
/// </summary>
public class LoadJsons_MstPlayerLevel : ILoadJsonUserDefault<MstPlayerLevel>
{
}
