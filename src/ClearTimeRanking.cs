using UnityEngine;
using System.Xml.Serialization;

/// <summary>
/// Class Clear time ranking.
/// </summary>
[System.Serializable]
public class ClearTimeRanking {
    /// <summary>
    /// クエストに関する制限条件.ランキングのページ
    /// </summary> 
    public int rank;
    ///<summary>
    /// クエストに関する制限条件.自分のクリア時間
    /// </summary>
    public string clearTime;
    ///<summary>
    /// クエストに関する制限条件.ランキングの公開
    /// </summary>
    public bool openFlg;
}
