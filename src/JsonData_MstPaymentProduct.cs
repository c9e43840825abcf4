using LitJson;
using UnityEngine;

/// <summary>
/// Jsonデータの<see cref="MstPaymentProductData"/>クラスです
/// </summary>
public class JsonData_MstPaymentProduct : JsonData { }
