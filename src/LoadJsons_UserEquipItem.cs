/*
 * Inventory extension setting with free and paid points and maxInventry.
 */
using LitJson;

public class JsonData_ExtendInventory : JsonData{}

[System.Serializable]
public class ExtendInventory : ISetting{
	public int freePoint { get; set; }
	public int paidPoint { get; set; }
	public int maxInventry { get; set; }
}
