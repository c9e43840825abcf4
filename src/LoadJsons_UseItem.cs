/*
 * Energy recovery setting with free and paid points, stamina, recovery stamina and raw item JSON.
 */
using UnityEngine;
using LitJson;

public class JsonData_RecoveryEnergy : JsonData{}

[System.Serializable]
public class RecoveryEnergy : ISetting{
	public int freePoint { set; get;}
	public int paidPoint { set; get;}
	public int stamina { set; get;}
	public int recoveryStamina { set; get;}
	public JsonData itemData { set; get;}
}
