/*
 * List returns a one-element array holding only the LoadJsons_PurchaseSetting type.
 */
using UnityEngine;

public class LSUser_Purchase<T> : ILoadStreamUserCollection<T>
{
	public LSUser_Purchase()
		: base()
	{
	}

	public override System.Type[] List()
	{
		return new System.Type[1] { typeof(LoadJsons_PurchaseSetting) };
	}
}
