/// <summary>
/// A screen told by the purchase location when the paid point count changes.
/// </summary>
public interface IPurchaseNotification
{
	void updatePaidPoint(int paidPoint);
}
