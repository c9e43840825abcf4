/*
 * Gives lazily cached access to the battle definition, and declares its settings type with
 * defaults for victory points, enemy info display seconds and the large unit spawn delay.
 */
using System.Linq;

/// <summary>
/// 対戦条件の定義ファイルを読み込む
/// </summary>
public class LoadJsons_BattleDefineData : ILoadJsonUserDefault<BattleDefineData>
{
	static BattleDefineData _Data;
	public static BattleDefineData Data
	{
		get
		{
			// A null result is never cached, so every later access asks the loader again until it
			// yields data.
			if(_Data != null) return _Data;
			return _Data = ILoadJsonUserDefault<BattleDefineData>.GetInstance()
				.GetAll().FirstOrDefault().Value;
		}
	}
}

public class BattleDefineData : ISetting
{
	/// <summary>陣地に駐留させた時に入る得点(プレイヤー搭乗中)</summary>
	public int VictoryPointPlayerZoid = 100;

	/// <summary>陣地に駐留させた時に入る得点(野良の小型ゾイド)</summary>
	public int VictoryPointSmallZoid = 3;

	/// <summary>エレベーターに配備した時に入る得点</summary>
	public int VictoryPointBaseMaster = 500;

	/// <summary>敵の情報が表示されている残り秒数</summary>
	public float ActiveTimeOfPlayerInfo = 3;

	/// <summary>大型ゾイドの出現までの秒数</summary>
	public float LargeTelmerioBirthTime = 20;
}
