/*
 * Adds only an empty constructor; any behavior comes from LocationDefault<PurchaseLaw>.
 */
using UnityEngine;

public class PurchaseLaw : LocationDefault<PurchaseLaw>
{
	public PurchaseLaw()
	{
	}
}
