/*
 * Adds only an empty constructor; any behavior comes from LocationDefault<PurchaseConfirmAge>.
 */
using UnityEngine;

public class PurchaseConfirmAge : LocationDefault<PurchaseConfirmAge>
{
	public PurchaseConfirmAge()
	{
	}
}
