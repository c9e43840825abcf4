/// <summary>
/// 覇王アタッチメントマスター. Master table read from Json/LoadJsons_MstInventoryAttachment.txt.
/// </summary>
public class LoadJsons_MstInventoryAttachment : ILoadJsonUserDefault<MstInventoryAttachment>
{
}
