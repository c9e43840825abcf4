using LitJson;
using UnityEngine;

// ミッション報酬受け取り
public class JsonData_ReceiptMissionReward : JsonData
{
}
