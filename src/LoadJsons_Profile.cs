/*
 * Looks up profile records by index, logging an error and returning null for a missing index.
 */
using UnityEngine;

/// <summary>
/// Profileのjsonロード
/// </summary>
public class LoadJsons_Profile : ILoadJsonUserDefault<Profile>
{
	public override Profile Get(string index)
	{
		if (data.ContainsKey(index))
			return data[index];

		Debug.LogError("Missing Profile! index : {0}", index);
		return null;
	}
}
