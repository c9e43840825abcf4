using LitJson;
using UnityEngine;

// プレゼントボックスから受け取り
public class JsonData_ReceiptPresent : JsonData
{
}
