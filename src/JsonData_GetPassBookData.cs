using LitJson;
using UnityEngine;

#region データクラス

/// <summary>
/// Jsonデータの<see cref="GetPassBookData"/>クラスです
/// </summary>
public class JsonData_GetPassBookData : JsonData { }

#endregion
