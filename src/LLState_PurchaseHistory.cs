/// <summary>
/// Purchase child state for PurchaseHistory, adding only an empty parameterless constructor.
/// </summary>
public class LLState_PurchaseHistory : LLState_PurchaseChild<PurchaseHistory>
{
	public LLState_PurchaseHistory() { }
}
