using System.Collections.Generic;

/// <summary>
/// 図鑑登録済みのゾイド. Its index is the library id of the master rows it covers.
/// </summary>
[System.Serializable]
public class TrnMonsterLibrary : ISetting
{
	/// <summary>
	/// The registered library entries, keyed by library id.
	/// </summary>
	public static Dictionary<string, TrnMonsterLibrary> GetAll()
	{
		return ISettingGetter<TrnMonsterLibrary>.GetAll();
	}
}
