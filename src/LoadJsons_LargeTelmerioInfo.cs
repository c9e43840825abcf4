using UnityEngine;
using System.Linq;
using LitJson;

public class LoadJsons_LargeTelmerioInfo : ILoadJsonUserDefault<LargeTelmerioInfo>
{
	/// <summary>
	/// Returns null for an unknown index instead of throwing.
	/// </summary>
	public override LargeTelmerioInfo Get (string index)
	{
		if (this.data.ContainsKey(index))
		{
			return this.data[index];
		}
		return null;
	}
}

/// <summary>
/// 大型用のデータ
/// </summary>
public class LargeTelmerioInfo : ISetting
{
	/// <summary>
	/// 使用されるルールのID
	/// </summary>
	public string ruleId;
	/// <summary>
	/// 大型用ゾイドのID
	/// </summary>
	public string largeTelmerioId;
	/// <summary>
	/// 行進し始める時間
	/// </summary>
	public string largeTelmerioBornTiming;
	/// <summary>
	/// 行進ルートのID
	/// </summary>
	public string marchRouteId;
	/// <summary>
	/// どのチームに使われるか（1 = 統合軍, 2 = 帝国軍
	/// </summary>
	public string team;
}

public class LargeTelmerioInfoGetter : ISettingGetter<LargeTelmerioInfo>
{
	/// <summary>
	/// ルールIDから大型用データを取得する
	/// </summary>
	/// <returns>The large telmerio info.</returns>
	/// <param name="ruleId">ルールのID</param>
	public static LargeTelmerioInfo[] GetLargeTelmerioInfo(string ruleId)
	{
		var temp = ISettingGetter<JsonData, LargeTelmerioInfo>.GetAll().Select(c => c.Value).ToList();

		return temp.Where(c => c.ruleId == ruleId).ToArray();
	}
}
