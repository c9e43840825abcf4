/// <summary>
/// Purchase child state for PurchasePassBookHistory, adding only an empty parameterless
/// constructor.
/// </summary>
public class LLState_PurchasePassBookHistory : LLState_PurchaseChild<PurchasePassBookHistory>
{
	public LLState_PurchasePassBookHistory() { }
}
