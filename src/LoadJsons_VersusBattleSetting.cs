using System;
using System.Linq;

/// <summary>
/// 対戦設定. Master table read from Json/LoadJsons_VersusBattleSetting.txt; OnFinish gets its
/// first row once it is loaded.
/// </summary>
public class LoadJsons_VersusBattleSetting : ILoadJsonUserDefault<VersusBattleSetting>
{
	public Action<VersusBattleSetting> OnFinish;

	public override void OnLoad()
	{
		if (OnFinish != null)
		{
			OnFinish(data.Count > 0 ? data.First().Value : null);
		}
		base.OnLoad();
	}
}
