/// <summary>
/// Helpers for purchase-screen prefab events. They reach the Purchase location's current state and
/// either step it back or switch it to a given state type.
/// </summary>
public class APEvent_PurchaseBase : AttachPrefabEvent_Base
{
	// ============================================
	//! @brief 1つ前の呼ばれた状態に戻る.
	// ============================================
	protected void backState()
	{
		LLState_Purchase state_data = LocationEntityBase<Purchase>.getInstance().state as LLState_Purchase;
		// Both helpers do nothing when the state is null or not an LLState_Purchase.
		if ( state_data != null )
		{
			state_data.Back();
		}
	}


	// ============================================
	//! @brief 購入状態にて指定した状態へ移る.
	// ============================================
	protected void changeState(System.Type next_state)
	{
		LLState_Purchase state_data = LocationEntityBase<Purchase>.getInstance().state as LLState_Purchase;
		if ( state_data != null)
		{
			state_data.changeState(next_state);
		}
	}
}
