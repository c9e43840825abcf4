/// <summary>
/// Purchase child state for PurchaseLaw, adding only an empty parameterless constructor.
/// </summary>
public class LLState_PurchaseLaw : LLState_PurchaseChild<PurchaseLaw>
{
	public LLState_PurchaseLaw() { }
}
