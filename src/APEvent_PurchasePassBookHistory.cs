/// <summary>
/// Handles the back button on the passbook purchase history screen. It returns the purchase flow to
/// product selection and removes that view.
/// </summary>
public class APEvent_PurchasePassBookHistory : APEvent_PurchaseBase
{
	// ============================================
	//! @brief 戻るボタンユーザー操作によるイベント.
	// ============================================
	protected virtual void Event_Select_Back()
	{
		changeState( typeof( LLState_PurchaseSelectProduct ) );
		ILocationLoaderOnState state_ =
			LocationEntityBase<BackGroundFrame>.getInstance()
			.getAdditionStateInstance( typeof( LLState_PurchasePassBookHistory ) ) as ILocationLoaderOnState;

		// Removal is skipped when the background frame holds no matching addition state.
		if ( state_ != null )
		{
			LocationEntityBase<BackGroundFrame>.RemoveLocation( state_ );
		}
	}
}
