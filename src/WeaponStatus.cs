using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// 武器(パーツ)マスター. One row of the weapon table, keyed by the equipment id. The *Max values are
/// the same stats at the top level; StatusCalculation grows a part between the two.
/// </summary>
[Serializable]
public class WeaponStatus : ISetting
{
	/// <summary>
	/// 攻撃対象の属性. The button colour sprite takes the number ("game_weapon_color_02").
	/// </summary>
	public enum WeaponAttribute
	{
		Free = 0,	// フリー
		Telmerio,	// ゾイド
		Soldier,	// ソルジャー
		Base,		// ベース
		Raid,		// レイド
	}

	public string Name;							// 名前
	public string IconName;						// アイコン名
	public int AtlasNumber;						// アイコンのアトラス番号
	public string AppropriateText;				// 適正説明
	public int Rare;							// レアリティ
	public int GrowthType;						// 成長タイプ
	public WeaponKind Kind;						// 武器種別
	public DispType DispType;					// 詳細画面での表示種別
	public WeaponAttribute Attribute;			// 攻撃対象の属性
	public int AttackType;						// 攻撃タイプ(2:最大HPの割合で回復, 3:キャラの攻撃力に加算)
	public int EquipType;						// 装備箇所(ビット)
	public string CharaIds;						// 装備できるキャラID(カンマ区切り, 0は全キャラ)

	public string ModelId;						// モデル名
	public string AsseBundle;					// モデルのアセットバンドル
	public string MountPosition;				// マウント箇所のjoint名
	public string Muzzle;						// 発射口のjoint名(カンマ区切り)
	public string EffectName;					// エフェクト名(カンマ区切りで発射口毎)
	public string FireSE;						// 発射音
	public string HitSE;						// 着弾音
	public string AnimeName;					// 武器アニメーションのパラメータ名
	public string _MotionName;					// 使用モーション名(MotionTagの名前)
	public string EnchantName;					// エンチャントID
	public string ProperId;						// 武器適正ID(カンマ区切り)
	public string ToleranceId;					// 耐性ID
	public string ToleranceId2;					// 耐性ID(武器使用中)
	public string SubWeaponId;					// サブ武器ID
	public string Ballistic;					// 弾道設定ID
	public string HitTrigger;					// HitTrigger設定ID

	public int Attack;							// 攻撃力(兵士)
	public int AttackMax;
	public int AttackTelmerio;					// 攻撃力(ゾイド)
	public int AttackTelmerioMax;
	public int AttackBase;						// 攻撃力(駐屯基地)
	public int AttackBaseMax;
	public int Defence;							// 防御力
	public int DefenceMax;
	public int HitPoint;						// HP
	public int HitPointMax;
	public int Energy;							// エネルギー
	public int EnergyMax;
	public int EnergyRecovery;					// エネルギー回復力
	public int EnergyRecoveryMax;
	public int Cost;							// 消費エネルギー
	public int CostMax;
	public int EquipCost;						// 装備コスト
	public int EquipCostMax;
	public int BulletCount;						// 装填弾数
	public int BulletCountMax;
	public int MagazineCount;					// 弾倉の弾数
	public int DurationCost;					// 継続コスト
	public int FiringCount;						// 一度に撃つ弾数
	public int LockonAdding;					// 同時ロックオン数
	public int KnockDown;						// ダウン値
	public float MovingForce;					// 移動推力
	public float MovingForceMax;
	public float SearchForce;					// 索敵推力
	public float SearchForceMax;
	public float DashForce;						// ダッシュ推力
	public float DashForceMax;
	public float DodgeValue;					// 回避補正
	public float LifeTime;						// 弾の生存時間
	public float Speed;							// 弾速
	public float FiringRange;					// 射程
	public float CoolTime;						// 再使用までの時間
	public float ReloadTime;					// リロード時間
	public float RecoilTime;					// 反動時間
	public float ShotDelay;						// 誘導弾の発射間隔
	public bool CanPress;						// 押し続けて撃てるか
	public float TuningValueRate;				// 調整値の上昇率
	public float EvaluationLevelMin;			// 評価値(レベル最小)
	public float EvaluationLevelMax;			// 評価値(レベル最大)
	public float EvaluationExMin;				// 評価倍率(EXレベル最小)
	public float EvaluationExMax;				// 評価倍率(EXレベル最大)
	public float subA;							// 移動速度補正値
	public float subB;							// 弾発射の間隔時間
	public float subC;							// 命中率(拡散率)
	public float subD;							// 再生補正値
	public float subE;							// ダッシュ補正値

	public Vector3 Collider;					// 当たり判定(x:半径, y:長さ, z:カプセルの軸)
	public Vector3 Center;						// 当たり判定の中心
	public Vector3 OffsetAnchor;				// 弾道のぶれ幅(x, y)

	/// <summary>
	/// チーム毎のキャラ補正. Set from the battle config for the match; null outside a match.
	/// </summary>
	public List<PartSpecialDamage> CharaRate;

	public WeaponStatus()
	{
	}

	/// <summary>
	/// Copies every field of src, so a match can overwrite the copy and leave the master row as it
	/// is. Lists are shared with src.
	/// </summary>
	public WeaponStatus(WeaponStatus src)
	{
		foreach (FieldInfo field in typeof(WeaponStatus).GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
		{
			field.SetValue(this, field.GetValue(src));
		}
	}

	/// <summary>
	/// The weapon table.
	/// </summary>
	public static ILoadJsonUserDefault<WeaponStatus> GetInstance()
	{
		return ILoadJsonUserDefault<WeaponStatus>.GetInstance();
	}

	/// <summary>
	/// 使用モーション. NONE when the row names no motion.
	/// </summary>
	public MotionTag MotionName
	{
		get { return string.IsNullOrEmpty(_MotionName) ? MotionTag.NONE : MyRefretion.parseEnum<MotionTag>(_MotionName); }
	}

	/// <summary>
	/// 武器種別の番号. Tolerances name the weapon kind they cut by this number.
	/// </summary>
	public int KindID
	{
		get { return (int)Kind; }
	}

	/// <summary>
	/// 武器強化の倍率. Level 0 is the weapon as it is; level 1 takes BoostCoef2 and later levels
	/// BoostCoef3 of the boost row for this weapon and target. No row means no change.
	/// </summary>
	public float GetBoostCoef(int level, BoostCoefData.BoostStatusTarget target)
	{
		if (level <= 0 || ILoadJsonUserDefault<BoostCoefData>.GetInstance() == null)
		{
			return 1f;
		}

		foreach (BoostCoefData data in ILoadJsonUserDefault<BoostCoefData>.GetInstance().GetAll().Values)
		{
			if (data.WeaponId == index && data.BoostTarget == target)
			{
				return (level == 1) ? data.BoostCoef2 : data.BoostCoef3;
			}
		}
		return 1f;
	}

	/// <summary>
	/// 次のレベルへの強化に必要なメダル数. Medals are not spent, so each level asks for more: 500
	/// for level 1, 1000 for level 2.
	/// </summary>
	public int GetBoostRequiredPt(int level)
	{
		return (int)(BattleDefine.WEAPON_LV_NEED_MEDAL * (level + 1));
	}

	/// <summary>
	/// キャラ補正. The rate set for the target's team and character, or 1 when none is set.
	/// </summary>
	public float GetCharaDamageRate(CharacterCore target)
	{
		if (CharaRate == null || target == null)
		{
			return 1f;
		}

		foreach (PartSpecialDamage rate in CharaRate)
		{
			if (rate.target == (int)target.OwnTeam && rate.id == target.CharaId)
			{
				return rate.param;
			}
		}
		return 1f;
	}
}
