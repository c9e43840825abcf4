/// <summary>
/// サブパイロットマスター. Master table read from Json/LoadJsons_MstSubPilot.txt.
/// </summary>
public class LoadJsons_MstSubPilot : ILoadJsonUserDefault<MstSubPilot>
{
}
