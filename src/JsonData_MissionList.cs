using UnityEngine;
using LitJson;

//	ミッション一覧
public class JsonData_MissionList : JsonData
{
}
