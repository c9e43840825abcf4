using UnityEngine;

/// <summary>
/// Base of a page of the purchase screen (product list, law, history...). LLState_Purchase adds the
/// page as an additive state and removes it again when it moves to another page.
/// </summary>
public abstract class LLState_PurchaseChild<T> : LLState_Base<T> where T : LocationEntityBase<T>
{
}
