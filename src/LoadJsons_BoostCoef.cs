using System;

/// <summary>
/// ブースト機能の性能を変化させる値の定義
/// </summary>
public class LoadJsons_BoostCoef : ILoadJsonUserDefault<BoostCoefData>
{
	public override string getMyApiName()
	{
		return "BoostCoef";
	}
}

/// <summary>
/// 武器を強化させる値の定義
/// </summary>
[System.Serializable]
public class BoostCoefData  : ISetting
{
	/// <summary>
	/// どの武器の効果かを示す武器ID
	/// </summary>
	public string _WeaponId;
	/// <summary>
	/// どのパラメータを変化させるか
	/// </summary>
	private BoostStatusTarget _BoostTarget;
	
	public string WeaponId
	{
		get{ return _WeaponId; }
	}
	public BoostStatusTarget BoostTarget
	{
		get{ return _BoostTarget; }
	}
	
	/// <summary>
	/// Write-only. The text value is turned into BoostStatusTarget through MyRefretion.parseEnum
	/// and read back through BoostTarget.
	/// </summary>
	public string _boostTarget
	{
		set
		{
			_BoostTarget = MyRefretion.parseEnum<BoostStatusTarget>(value);
		}
	}
	
	/// <summary>
	/// 強化される効果
	/// </summary>
	public enum BoostStatusTarget
	{
		Cost			= 0,	//コストが減る
		FiringRange		= 1,	//射撃範囲が伸びる		//ミサイルバリアの範囲を変化させるのに使う
		LifeTime		= 2,	//弾の生存時間が伸びる
		Attack			= 3,	//攻撃力が上がる
		Speed			= 4,	//弾速が上がる
		ReloadTime		= 5,	//リロードタイムが短縮される
		KnockDown		= 6,	//ダウンさせやすくする //衝撃の強さ
	};
	
	/// <summary>
	/// BoostCoef1のバフ効果を掛ける倍率
	/// 6段階で1回目の発動時使用
	/// </summary>
	public float _BoostCoef2;
	/// <summary>
	/// BoostCoef1のバフ効果を掛ける倍率
	/// 6段階で2回目以降の発動時使用
	/// </summary>
	public float _BoostCoef3;
	
	/// <summary>
	/// Both coefficients multiply the BoostCoef1 effect. BoostCoef2 is used on the first activation
	/// of the six stages, BoostCoef3 on later ones.
	/// </summary>
	public float BoostCoef2
	{
		get{ return _BoostCoef2; }
	}
	public float BoostCoef3
	{
		get{ return _BoostCoef3; }
	}
};
