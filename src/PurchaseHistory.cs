/*
 * Adds only an empty constructor; any behavior comes from LocationDefault<PurchaseHistory>.
 */
using UnityEngine;

public class PurchaseHistory : LocationDefault<PurchaseHistory>
{
	public PurchaseHistory()
	{
	}
}
