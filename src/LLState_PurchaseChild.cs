using UnityEngine;

/// <summary>
/// Base of a page of the purchase screen (product list, law, history...). LLState_Purchase adds the
/// page as an additive state and removes it again when it moves to another page.
/// </summary>
public abstract class LLState_PurchaseChild<T> : LLState_Base<T> where T : LocationEntityBase<T>
{
	/// <summary>
	/// Back on a page is handled by LLState_Purchase, which returns to the page shown before. The
	/// lobby sends the back button while it walks the additive states, so this runs on the next
	/// queue run.
	/// </summary>
	public override void OnBackButton()
	{
		QueboxCollection.createQueboxAndAddQue("LLState_PurchaseChild.OnBackButton." + GetHashCode(), () => true, () => {
			LLState_Purchase purchase = LocationEntityBase<BackGroundFrame>.getInstance().getAdditionStateInstance<LLState_Purchase>();
			if (purchase != null)
			{
				purchase.Back();
			}
		});
	}
}
