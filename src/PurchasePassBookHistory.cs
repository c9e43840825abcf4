/*
 * Adds only an empty constructor; any behavior comes from
 * LocationDefault<PurchasePassBookHistory>.
 */
using UnityEngine;

public class PurchasePassBookHistory : LocationDefault<PurchasePassBookHistory>
{
	public PurchasePassBookHistory()
	{
	}
}
