/// <summary>
/// Purchase child state for PurchaseConfirmAge, adding only an empty parameterless constructor.
/// </summary>
public class LLState_PurchaseConfirmAge : LLState_PurchaseChild<PurchaseConfirmAge>
{
	public LLState_PurchaseConfirmAge() { }
}
