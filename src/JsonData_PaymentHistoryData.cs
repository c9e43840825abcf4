using System;
using LitJson;
using UnityEngine;
/// <summary>
/// Jsonデータの<see cref="PaymentHistoryData"/>クラスです
/// </summary>
public class JsonData_PaymentHistoryData : JsonData { }
/// <summary>
/// 購入履歴の情報を保持するクラスです
/// </summary>
[Serializable]
public class PaymentHistoryData : ISetting
{
    /// <summary>オーダーID</summary>
    public string orderId { get; set; }

    /// <summary>ユーザーID</summary>
    public string gameuserId { get; set; }

    /// <summary>プロバイダID</summary>
    public int providerId { get; set; }

    /// <summary>プロダクトID</summary>
    public string productId { get; set; }

    /// <summary>年齢タイプ</summary>
    public int ageType { get; set; }

    /// <summary>価格</summary>
    public int price { get; set; }

    /// <summary>アイテム量</summary>
    public int itemQuantity { get; set; }

    /// <summary>商品名</summary>
    public string name { get; set; }

    /// <summary>画像名</summary>
    public string imageName { get; set; }

    /// <summary>登録日</summary>
    public MyDateTime createDate { get; set; }
}
