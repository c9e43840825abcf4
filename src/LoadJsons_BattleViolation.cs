/*
 * Loads the rule-violation definition under the API name BattleViolation and passes the first
 * loaded entry to a callback the caller sets.
 */
using System;
using System.Linq;

/// <summary>
/// 対戦ルール違反に関する定義を読み込む
/// </summary>
public class LoadJsons_BattleViolation : ILoadJsonUserDefault<BattleViolationData>
{
	/// <summary>読み込み完了時呼び出されるコールバック</summary>
	private System.Action<BattleViolationData> _LoadedCallback;
	public System.Action<BattleViolationData> OnLoaded
	{
		get
		{
			// An unset callback reads as a no-op, so OnLoad can invoke it without a null check.
			return _LoadedCallback ?? (_ => {});
		}
		set
		{
			_LoadedCallback = value;
		}
	}

	public override string getMyApiName()
	{
		return "BattleViolation";
	}

	public override void OnLoad()
	{
		base.OnLoad();
		OnLoaded( data.FirstOrDefault().Value );
	}
}

public class BattleViolationData : ISetting
{
	/// <summary>
	/// 停留違反時間
	/// </summary>
	public int StangingViolationTime = 99999999;
}
