using UnityEngine;
using LitJson;

// 実績設定
public class JsonData_SetUserAcieveState : JsonData
{
}
