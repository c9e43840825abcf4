using UnityEngine;

/// <summary>
/// MstInventorySaleValueのjsonロード
/// </summary>
public class LoadJsons_MstInventorySaleValue : ILoadJsonUserDefault<MstInventorySaleValue>
{
}
