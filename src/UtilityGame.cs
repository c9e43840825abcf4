/*
 * Static game-rule helpers: level-based stat growth from master tables, equipment and unit
 * level-up costs, sprite and effect name lookups, skill unlock checks, rounding, a lottery and
 * battle damage. The stat methods share CalcPoint and CalcPointF, which read a per-level growth
 * coefficient from MstGrowCoef by reflection. GetDamageAddRate is the damage entry point. Base
 * targets outside co-op and tutorial battles go to the two private base formulas. Every other
 * target uses a per-type formula that adds the role rate from GetRollDamageRate to an attacker
 * bonus. IsDeath compares that damage with the target's hit points.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UtilityGame
{
	/// <summary>
	/// Marked Serializable so Unity can serialize it. It holds one skill entry's order, genre and
	/// id.
	/// </summary>
	[Serializable]
	public class POSSESSION_SKILL
	{
		public int		order;		//能力順.
		public string	genre;		//能力の種類.
		public string	id;			//判定用ID.
	}

	// 育成タイプ
	public static readonly Dictionary<int,string> GrowType = new Dictionary<int,string>() {
		{1,	"fast"},
		{2,	"normal"},
		{3,	"slow"},
	};

	//!< リミットブレイク回数ごとのレベル上昇値
	public static readonly int BreakUpNum	= 5;

	public static readonly float	SameElemBonus = 1.2f;	//!< 同一属性時のボーナス.

	public static readonly int		ChrThreshold  = 50;

	#region 計算用
	/// <summary>
	/// 基地へのダメージ計算
	/// </summary>
	private static int GetDamageAddRateOfBase(CharacterCore attacker, CharacterCore target, WeaponBase weapon)
	{
		// Used for a Base build type outside co-op and tutorial battles; unlike the Telmerio and
		// Soldier formulas, target defense is not subtracted.
		CharacterRollSetting rolldamage = attacker.CharacterRollSetting;

		// 立場補正
		float postureRate = GetRollDamageRate(rolldamage, target);
		// キャラ補正(基地なので基本値)
		float charaRate = weapon.Status.GetCharaDamageRate(target);
		// 受けダメージ量(基地なので無し)
		float tolerance = target.Status.GetDamageTolerance(weapon.Status);

		// ダメージ = 【武器】攻撃力 ×【キャラ】レベル補正後の攻撃力 ×【計算】立場補正 ×【定数】ダメージ補正 × 【定数】キャラ補正（固定） ×【計算】ダメージ量

		float damage = (weapon.AttackBase + attacker.Attack)
								 * (postureRate + attacker.BaseDamage)
								 * weapon.Status.subE 
								 * charaRate 
								 * tolerance;
		// The formula's product is scaled by BaseController's damage rate for the target's own
		// team. MathDelta is added before flooring, as in every damage formula in this class.
		return Mathf.FloorToInt(damage * SystemBase<BaseController>.Instance.GetBaseDamageRate(target.OwnTeam) + BattleDefine.MathDelta);
	}

	/// <summary>
	/// Computes the same product as GetDamageAddRateOfBase and is used for the Master build type.
	/// It is scaled by battle time instead of the team damage rate.
	/// </summary>
	private static int GetDamageAddRateOfBaseMaster(CharacterCore attacker, CharacterCore target, WeaponBase weapon)
	{
		CharacterRollSetting rolldamage = attacker.CharacterRollSetting;

		// 立場補正
		float postureRate = GetRollDamageRate(rolldamage, target);
		// キャラ補正(基地なので基本値)
		float charaRate = weapon.Status.GetCharaDamageRate(target);
		// 受けダメージ量(基地なので無し)
		float tolerance = target.Status.GetDamageTolerance(weapon.Status);

		// ダメージ = 【武器】攻撃力 ×【キャラ】レベル補正後の攻撃力 ×【計算】立場補正 ×【定数】ダメージ補正 × 【定数】キャラ補正（固定） ×【計算】ダメージ量

		float damage = (weapon.AttackBase + attacker.Attack)
								 * (postureRate + attacker.BaseDamage)
								 * weapon.Status.subE 
								 * charaRate 
								 * tolerance;
								 
		// Mathf.Lerp clamps t to 0..1, so timeRate equals GameTime / TimeLimit /
		// RatioOfTimeMaxDamage capped at 1. For example, GameTime 30, TimeLimit 120 and ratio 0.5
		// give 0.25 / 0.5 = 0.5, which is half damage. From GameTime 60 onward the damage is full.
		float timeRate = Mathf.Lerp(0,1,SingletonByMonoBehaviour<TimeController>.Instance.GameTime/SingletonByMonoBehaviour<TimeController>.Instance.TimeLimit/SingletonByMonoBehaviour<BattleConfig>.Instance.VSBattleSetting.RatioOfTimeMaxDamage);
		return Mathf.FloorToInt(damage * timeRate + BattleDefine.MathDelta);
	}
	#endregion

	#region Chr

	/// <summary>
	/// 最大レベルを算出します
	/// </summary>
	public static int CalcMaxLv(int level_max, int limit_break_count)
	{
		// For example, level_max 40 with 2 limit breaks gives 40 + 5 * 2 = 50.
		return level_max + BreakUpNum * limit_break_count;
	}

	/// <summary>
	/// 最大HPを算出します
	/// </summary>
	public static int CalcHp(int now_lv, int level_max, int min_hp, int max_hp1, int rare, int grow_type)
	{
		// HP, attack, defense and EN all go through the int CalcPoint. Only CalcSpd uses the float
		// variant CalcPointF.
		return CalcPoint(now_lv, level_max, min_hp, max_hp1, rare, grow_type);
	}

	/// <summary>
	/// 攻撃力を算出します
	/// </summary>
	public static int CalcAtk(int now_lv, int level_max, int min_atk, int max_atk1, int rare, int grow_type)
	{
		return CalcPoint(now_lv, level_max, min_atk, max_atk1, rare, grow_type);
	}

	/// <summary>
	/// 防御力を算出します
	/// </summary>
	public static int CalcDef(int now_lv, int level_max, int min_def, int max_def, int rare, int grow_type)
	{
		return CalcPoint(now_lv, level_max, min_def, max_def, rare, grow_type);
	}

	/// <summary>
	/// 機動を算出します
	/// </summary>
	public static float CalcSpd(int now_lv, int level_max, float min_spd, float max_spd1, int rare, int grow_type)
	{
		return CalcPointF(now_lv, level_max, min_spd, max_spd1, rare, grow_type);
	}

	/// <summary>
	/// 最大ENを算出します
	/// </summary>
	public static int CalcEN(int now_lv, int level_max, int min_en, int max_en1, int rare, int grow_type)
	{
		return CalcPoint(now_lv, level_max, min_en, max_en1, rare, grow_type);
	}

	/// <summary>
	/// 数値計算してポイント数を算出します
	/// </summary>
	private static int CalcPoint(int now_lv, int max_lv, int min_point, int max_point1, int rare, int grow_type)
	{
		// 初期値を返す
		if(1 >= now_lv) return min_point;

		//育成テーブル取得
		MstGrowCoef grow = ISettingGetter<LitJson.JsonData, MstGrowCoef>.table(now_lv.ToString());
		// A missing row for this level yields 0 rather than min_point, so a gap in the master
		// table shows up as a zero stat.
		if(null == grow) {
			Debug.LogWarning("CalcPoint: MstGrowCoef is null"); 
			return 0;
		}

		//育成テーブルより值を取得する
		string targetName = string.Format("{0}_{1}", GrowType[grow_type], rare);
		// The coefficient column is picked by name, built from the GrowType text and the rarity.
		// For example, grow_type 2 with rare 30 reads the property normal_30. A grow_type other
		// than 1, 2 or 3 makes the GrowType lookup throw KeyNotFoundException.
		var target = MyRefretion.GetProperty<MstGrowCoef>(grow, targetName);
		object resultObj = target.GetValue(grow, null);
		// Only an int-typed property is accepted. Any other type logs a warning and yields 0.
		if( typeof(int) != resultObj.GetType() )
		{ Debug.LogWarning("CalcPoint: {0} is not int", targetName); return 0; }

		int resultInt = (int)resultObj;
		// The coefficient is in ten-thousandths of the min-to-max span. For example, min 100, max
		// 300 and coefficient 5000 give 100 + 200 * 5000 / 10000 = 200, and the int cast truncates
		// toward zero.
		int point = (int)(min_point + (((float)max_point1 - (float)min_point) * resultInt) / 10000f);
		return point;
	}

	/// <summary>
	/// 数値計算してポイント数を算出します
	/// </summary>
	private static float CalcPointF(int now_lv, int max_lv, float min_point, float max_point1, int rare, int grow_type)
	{
		// 初期値を返す
		if(1 >= now_lv) return min_point;

		//育成テーブル取得
		MstGrowCoef grow = ISettingGetter<LitJson.JsonData, MstGrowCoef>.table(now_lv.ToString());
		if(null == grow) {
			Debug.LogWarning("CalcPoint: MstGrowCoef is null"); 
			return 0f;
		}

		//育成テーブルより值を取得する
		string targetName = string.Format("{0}_{1}", GrowType[grow_type], rare);
		var target = MyRefretion.GetProperty<MstGrowCoef>(grow, targetName);
		object resultObj = target.GetValue(grow, null);
		if( typeof(int) != resultObj.GetType() )
		{ Debug.LogWarning("CalcPoint: {0} is not int", targetName); return 0f; }

		int resultInt = (int)resultObj;
		// Uses the same interpolation without truncation. For example, min 1.5, max 3.5 and
		// coefficient 2500 give 1.5 + 2.0 * 0.25 = 2.0.
		float point = min_point + ((max_point1 - min_point) * resultInt) / 10000f;
		return point;
	}
	#endregion

	#region Parts
	/// <summary>
	/// 装備品の売却値を算出します
	/// </summary>
	/// <param name="parts">装備品</param>
	public static int CalcSalePartsValue(EquipJoin parts)
	{
		if(null == parts) return 0;

		// 売却ゼニー取得
		MstEquipSaleValue mst = ILoadJsonUserDefault<MstEquipSaleValue>.GetInstance().Get(parts.mst.Rare.ToString());
		int val = null == mst ? 0 : (int)mst.sale_rare_point;

		if(null != mst) {
			// The sale value grows linearly with level and tuning. For example, sale_rare_point
			// 100, rate_lv 10 at level 5, and rate_tuning 20 with tuningValue 2 give 100 + 50 + 40
			// = 190. No row for the rarity yields 0.
			val = mst.sale_rare_point + (mst.rate_lv * parts.trn.level) + (mst.rate_tuning * parts.trn.tuningValue);
		}

		return val;
	}



	/// <summary>
	/// 装備品のレベルを指定数アップさせるための必要な経験値を算出します
	/// </summary>
	/// <param name="lvup">指定数アップさせるためのレベル</param>
	public static int CalcNeedResourceForPartsLevelUp(EquipJoin equip, int lvup)
	{
		int val = 0;

		// パーツが無い時
		if(null == equip) return val;

		// 経験値アイテムの与える経験値はパーツのレアリティにより決まる。
		// 必要な経験値は、現在の経験値と上昇先の経験値の差分で算出する

		// レベルが同じだったり低かったらだめ
		if(lvup <= equip.trn.level) return val;

		string key;

		// 現在の経験値を取得
		key = string.Format("{0}_{1}", equip.mst.Rare, equip.trn.level);
		// lvup is the target level, not a count. Keys join rarity and level with an underscore, so
		// rarity 3 at level 5 raised to 8 reads rows 3_5 and 3_8 and returns their exp difference.
		MstEquipBuildUp fromExpData = ILoadJsonUserDefault<MstEquipBuildUp>.GetInstance().Get(key);

		// 増えた後の経験値を取得
		key = string.Format("{0}_{1}", equip.mst.Rare, lvup);
		MstEquipBuildUp toExpData = ILoadJsonUserDefault<MstEquipBuildUp>.GetInstance().Get(key);

		// If either row is missing the result stays 0. That is the same value returned for a null
		// equip or a target level not above the current one.
		if(null != fromExpData && null != toExpData) val = toExpData.exp - fromExpData.exp;

		return val;
	}

	/// <summary>
	/// 強化合成で上げられるようにするための必要な素材の個数を算出します
	/// </summary>
	/// <param name="equip">対象のパーツ</param>
	public static int CalcNeedResourceForPartsExLevelUp(EquipJoin equip)
	{
		int  val = 0;

		// パーツが無い時
		if(null == equip) return val;

		string key;

		key = equip.mst.Rare.ToString();

		// The material count depends only on the part's rarity. The part's level is not read.
		MstEquipExLevelUp exLevelUp = ILoadJsonUserDefault<MstEquipExLevelUp>.GetInstance().Get(key);
		if(null == exLevelUp) return val;

		val = exLevelUp.itemNum;

		return val;
	}
	#endregion

	#region Telmerio
	/// <summary>
	/// ゾイドのレベルを指定数アップさせるための必要な経験値を算出します
	/// </summary>
	/// <param name="lvup">指定数アップさせるためのレベル</param>
	public static int CalcNeedResourceForTelmerioLevelUp(MonsterJoin zoid, int lvup)
	{
		int val = 0;

		// ゾイドの経験値がない時（保管庫にゾイドがないとき）
		if(null == zoid) return val;

		// 経験値アイテムの与える経験値はゾイドのレアリティにより決まる。
		// 必要な経験値は、現在の経験値と上昇先の経験値の差分で算出する

		// レベルが同じだったり低かったらだめ
		if(lvup <= zoid.trn.level) return val;

		string key;

		// 現在の経験つぼを取得
		key = string.Format("{0}_{1}", zoid.mst.rare, zoid.trn.level);
		// Uses the same exp-difference scheme as the parts version, keyed by zoid.mst.rare and
		// level in MstBuildUp. For example, rare 20 from level 10 to 15 reads rows 20_10 and
		// 20_15.
		MstBuildUp fromExpData = ILoadJsonUserDefault<MstBuildUp>.GetInstance().Get(key);

		// 増えた後のつぼを取得
		key = string.Format("{0}_{1}", zoid.mst.rare, lvup);
		MstBuildUp toExpData = ILoadJsonUserDefault<MstBuildUp>.GetInstance().Get(key);

		if(null != fromExpData && null != toExpData) val = toExpData.exp - fromExpData.exp;

		return val;
	}
	#endregion

	#region Asset関連
	/// <summary>
	/// A null or empty name falls back to MenuIcon. Any other name is returned unchanged.
	/// </summary>
	public static string GetIconAsset(string target_asset="")
	{
		if(string.IsNullOrEmpty(target_asset)){
			return "MenuIcon";
		}else{
			return string.Format("{0}", target_asset);
		}
	}

	public static string GetCommonIconAsset()
	{
		return "CommonIcon";
	}

	public static string GetChrIconAtlas(string spriteName, int rare)
	{
		int asset = rare;

		// Rarities step by 5. Values 0-25 use TELMERIO_CharIcon_00, 30-45 use CharIcon01, and 50-55
		// use CharIcon00. Any other value falls back to the first atlas.
		switch(asset)
		{
			case 0:
			case 10:
			case 15:
			case 20:
			case 25:
				return "TELMERIO_CharIcon_00";
			case 30:
			case 35:
			case 40:
			case 45:
				return "CharIcon01";
			case 50:
			case 55:
				return "CharIcon00";
			default:
				return "TELMERIO_CharIcon_00";
		}
	}

	/// <summary>
	/// textureを返してくれないので一時的に対応。
	/// </summary>
	/// <returns>The degree icon atlas.</returns>
	/// <param name="id">Identifier.</param>
	public static string GetDegreeIconAtlas(string id)
	{
		return string.Format("Degree_01");
	}

	public static string GetChrIconAtlas(int id)
	{
		return "TELMERIO_CharIcon_00";
	}

	public static string GetChrIconAtlas()
	{
		return "TELMERIO_CharIcon_00";
	}

	public static string GetPilotIconAtlas(int id)
	{
		return "Skill_CharIcon_00";
	}

	public static string GetItemIconAtlas(int id = 0)
	{
		return string.Format("TELMERIO_ItemIcon");
	}

	public static string GetCardBigEffectAsset()
	{
		return "Effect_Default";
	}

	/// <summary>
	/// レア度 + 使用ゾイドのタイプを指定して、
	/// [レア度 + ゾイドのタイプ]オーラエフェクトの名前を取得します。
	/// </summary>
	/// <returns>The card big effect.</returns>
	/// <param name="rare">Rare.</param>
	/// <param name="UnitType">Unit type.</param>
	public static string GetCardBigEffectName(int rare, int UnitType)
	{
		// The tens digit of rare selects the star tier and UnitType selects the column, so rare 25
		// with SHORT gives eff_ui_0001_01. A tier outside 1–5, or a UnitType not listed, falls
		// through to string.Empty.
		int asset = rare / 10;

		switch(asset)
		{
			case 1://レア度が★1(switchの中身が 数字1に等しいなら)
				switch(UnitType)
				{
					case (int)BattleDefine.UNIT_TYPE.MIDDLE:		//UNIT_TYPEはBattleDefineにあったUNIT_TYPE
						return "eff_ui_0000_00";
					case (int)BattleDefine.UNIT_TYPE.SHORT:
						return "eff_ui_0000_01";
					case (int)BattleDefine.UNIT_TYPE.LONG:
						return "eff_ui_0000_02";
					case (int)BattleDefine.UNIT_TYPE.CURE:
						return "eff_ui_0000_03";
					case (int)BattleDefine.UNIT_TYPE.DEFENCE:
						return "eff_ui_0000_04";
				}
				break;
			case 2://レア度が★2
				switch(UnitType)
				{
					case (int)BattleDefine.UNIT_TYPE.MIDDLE:
						return "eff_ui_0001_00";
					case (int)BattleDefine.UNIT_TYPE.SHORT:
						return "eff_ui_0001_01";
					case (int)BattleDefine.UNIT_TYPE.LONG:
						return "eff_ui_0001_02";
					case (int)BattleDefine.UNIT_TYPE.CURE:
						return "eff_ui_0001_03";
					case (int)BattleDefine.UNIT_TYPE.DEFENCE:
						return "eff_ui_0001_04";
				}
				break;
			case 3://レア度が★3
				switch(UnitType)
				{
					case (int)BattleDefine.UNIT_TYPE.MIDDLE:
						return "eff_ui_0002_00";
					case (int)BattleDefine.UNIT_TYPE.SHORT:
						return "eff_ui_0002_01";
					case (int)BattleDefine.UNIT_TYPE.LONG:
						return "eff_ui_0002_02";
					case (int)BattleDefine.UNIT_TYPE.CURE:
						return "eff_ui_0002_03";
					case (int)BattleDefine.UNIT_TYPE.DEFENCE:
						return "eff_ui_0002_04";
				}
				break;
			case 4://レア度が★4
				switch(UnitType)
				{
					case (int)BattleDefine.UNIT_TYPE.MIDDLE:
						return "eff_ui_0003_00";
					case (int)BattleDefine.UNIT_TYPE.SHORT:
						return "eff_ui_0003_01";
					case (int)BattleDefine.UNIT_TYPE.LONG:
						return "eff_ui_0003_02";
					case (int)BattleDefine.UNIT_TYPE.CURE:
						return "eff_ui_0003_03";
					case (int)BattleDefine.UNIT_TYPE.DEFENCE:
						return "eff_ui_0003_04";
				}
				break;
			case 5://レア度が★5
				switch(UnitType)
				{
					case (int)BattleDefine.UNIT_TYPE.MIDDLE:
						return "eff_ui_0004_00";
					case (int)BattleDefine.UNIT_TYPE.SHORT:
						return "eff_ui_0004_01";
					case (int)BattleDefine.UNIT_TYPE.LONG:
						return "eff_ui_0004_02";
					case (int)BattleDefine.UNIT_TYPE.CURE:
						return "eff_ui_0004_03";
					case (int)BattleDefine.UNIT_TYPE.DEFENCE:
						return "eff_ui_0004_04";
				}
				break;
		}

		return string.Empty;
	}
	
	/// <summary>
	/// レア度 + キャラタイプを指定して、
	/// [レア度 + キャラタイプ]オーラエフェクトの名前を取得します。
	/// </summary>
	public static string GetCardBigAuraEffectName(int rare)
	{
		// Only the ones digit matters. Rarities such as 15, 25 or 55 return the aura effect, and
		// any other value returns string.Empty.
		int asset = rare % 10;

		switch(asset)
		{
			case 5:
				return "eff_ui_0010_00";
		}

		return string.Empty;
	}
	
	/// <summary>
	/// 装備品タイプ、タイプを指定して、装備品タイプアイコンスプライトの名前を取得します。
	/// 
	/// [装備品タイプ](equipType)
	/// 装着可能な装備品タイプは、他の装備品タイプを装着できるかどうかを表している。
	/// これはビットフラグとして扱うことができる。
	/// 0 : 装着なし    (bit == 0) : 0000
	/// 1 : 左装着      (bit == 1) : 1000
	/// 2 : 下装着      (bit == 2) : 0100
	/// 3 : 左下装着    (3 == 1 || 3 == 2) : 1100
	/// 4 : 右装着      (bit == 4) : 0010
	/// 5 : 左右装着    (5 == 1 || 5 == 4) : 1010
	/// 6 : 右下装着    (6 == 4 || 6 == 2) : 0110
	/// 7 : 左右下装着  (7 == 1 || 7 == 4 || 7 == 2): 1110
	/// 8 : 上装着      (bit == 8) : 0001
	/// 9 : 左上装着    (9 == 1 || 9 == 8) : 1001
	/// 10: 上下装着    (10 == 8 || 10 == 2) : 0101
	/// 
	/// [タイプ](type)
	/// 装備品タイプとは異なる。`type == 3`とかいうことはない。
	/// 0 : アイテムタイプ(アイコン上で青くなる)
	/// 1 : スキルタイプ(アイコン上で赤くなる)
	/// 4 : サブパーツタイプ(アイコン上で白くなる)
	/// 
	/// </summary>
	/// <returns>装備品タイプアイコンのSpriteName.</returns>
	/// <param name="equipType">装着可能な装備品タイプの値</param>
	/// <param name="type">タイプの値</param>
	public static string GetEquipTypeSpriteName(int equipType, int type=0)
	{
		// 装備品タイプのSpriteNameは
		// set_icon_***_[タイプの値(2桁)]で指定できるのでそれを返す

		switch(equipType)
		{
			// type is zero-padded to two digits, so equipType 1 with type 4 gives
			// set_icon_left_04. Values listed in the summary that have no case here (3, 6, 7, 9)
			// fall to the nothing sprite at the end.
			case 0:  return "set_icon_nothing_" + type.ToString("00");	// 装着なし
			case 1:  return "set_icon_left_" + type.ToString("00");	// 左装着
			case 2:  return "set_icon_down_" + type.ToString("00");	// 下装着
			case 4:  return "set_icon_right_" + type.ToString("00");  // 右装着
			case 5:  return "set_icon_left_and_right_" + type.ToString("00");  // 左右
			case 8:  return "set_icon_up_" + type.ToString("00");  // 上装着
			case 10: return "set_icon_up_and_down_" + type.ToString("00");  // 上下
		}
		return "set_icon_nothing_" + type.ToString("00");	// 装着なし
	}

	/// <summary>
	/// レア度を指定して、装備品レア度アイコンスプライトの名前を取得します。
	/// </summary>
	/// <returns>装備品レア度アイコンのSpriteName.</returns>
	/// <param name="rare">装備品のレア度</param>
	public static string GetEquipRareSpriteName(int rare)
	{
		// あらかじめ、装備品レア度のSpriteNameは
		// レア度の値(n, r, sr, urの4つ)で指定できるのでそれを返す

		switch(rare)
		{
			// Any rarity outside 1–4 falls back to the N sprite.
			case 1:  return "parts_rarity_N";
			case 2:  return "parts_rarity_R";
			case 3:  return "parts_rarity_SR";
			case 4:  return "parts_rarity_UR";
		}
		return "parts_rarity_N";
	}
	#endregion
	#region 協力者編成スロット関連
	public static int GetCooperationSlotNum(int rare)
	{
		int val = 0;
		var mst = MstDefinesGetter.GetCommon();
		// Returns 0 when the common defines are unavailable or have no slot count for this rarity.
		if(mst != null && mst.cooperation_slot.ContainsKey(rare))
		{
			val = mst.cooperation_slot[rare];
		}
		return val;
	}
	#endregion

	#region 効果音関係
	/// <summary>
	/// ボタンにデフォルトの効果音を追加する
	/// </summary>
	/// <param name="obj">音を鳴らしたいオブジェクトGameObject</param>
	public static void AddDefaultSE(GameObject obj)
	{
		var cueName = LoaderSetting.sound_asset_preload;
		// Nothing is attached unless the preload sound table is present. An existing UIPlaySound
		// is reused, so repeated calls do not add a second component.
		if(null != AssetBundleDLFromXML.instance.table(cueName)){
			var playSound = obj.GetComponent<UIPlaySound>();
			if(null == playSound) playSound = obj.AddComponent<UIPlaySound>();

			playSound.audioClip = (new FactoryAssetFromAssetBundle<AudioClip>()).load(cueName, LoaderSetting.sound_asset_se_defaultclip);

			// The component is registered as an SE only after its clip has been assigned.
			SystemBase<AudioManager2>.Instance.AddAudio(AudioManager2.eKind.SE, playSound);
		}
	}
	#endregion

	#region 進化体系確認とゾイドの値上昇率の反映
	/// <summary>
	/// レアリティが進化後かどうかを判定
	/// </summary>
	public static bool IsAfterEvolution(int rare)
	{
		bool isAfter = false;
		// A nonzero ones digit marks an evolved rarity, so 25 is evolved and 20 is not.
		if(rare % 10 > 0) isAfter = true;
		
		return isAfter;
	}
	
	/// <summary>
	/// 役割をテキストに変換して返してくれます
	/// </summary>
	public static string GetChrRollText(ChrDefine.ChrRoll chrRoll)
	{
		// The localized text is one comma-separated list indexed by the enum's integer value, so
		// its order must match ChrDefine.ChrRoll. Trim removes spaces around the commas.
		string[] labels = Messages.get(LocationEntityBase<Lobby>.getInstance().transform, "ChrDefine.ChrRoll").Split(',');
		return labels[(int)chrRoll].Trim();
	}
	#endregion

	#region スキル関係
	/// <summary>
	/// スキルを使用できるかどうか
	/// </summary> 
	public static bool IsPossibleSkill(int index, int level, int level_max, int rare)
	{
		bool isPossible = false;
		// Slot 1 is always open. Slot 2 needs evolution or half max level, and slot 3 needs
		// evolution. Slot 4 needs evolution and half max level, and slot 5 needs evolution and max
		// level. Any other index is closed.
		switch(index)
		{
			case 1: isPossible = true; break;
			case 2: isPossible = IsAfterEvolution(rare) 
					|| IsOverHarfofMaxLevel(level, level_max); break;
			case 3: isPossible = IsAfterEvolution(rare); break;
			case 4: isPossible = IsAfterEvolution(rare) 
					&& IsOverHarfofMaxLevel(level, level_max); break;
			case 5: isPossible = IsAfterEvolution(rare) 
					&& level >= level_max; break;
		}
		return isPossible;
	}

	/// <summary>
	/// 現在のレベルが最大レベルの半分を超えているか
	/// </summary>
	private static bool IsOverHarfofMaxLevel(int level, int level_max)
	{
		// Integer halving rounds down, so level_max 45 gives a threshold of 22 and level 22
		// already passes.
		return level >= (level_max / 2);
	}
	#endregion
	/// <summary>
	/// ゾイドのレベルごとのパラメータ増減計算式。（ステータス詳細画面用。商品詳細はまた別計算グラフなる。）
	/// </summary>
	/// <returns>出力したい数値を返してくれるよ</returns>
	/// <param name="level">Level.</param>
	/// <param name="parameter">Parameter.</param>
	/// <param name="limit_value">Limit value.</param>
	public static int GetIntParameterByLevel(int level, int parameter, int limit_value)
	{
		if(level <= 1) return parameter;
		// The int product is divided by 9, so the full limit_value is added at level 10. For
		// example, parameter 100 and limit 50 at level 10 give 100 + 50 * 9 / 9 = 150, plus
		// _damage_ceil_under_limit, then floored.
		return Mathf.FloorToInt(parameter + ((limit_value * (level - 1)) / 9.0f) + BattleDefine._damage_ceil_under_limit);
	}
	
	/// <summary>
	/// ゾイドのレベルごとのパラメータ増減計算式（小数点第二位以下切り捨て）
	/// </summary>
	/// <returns>出力したい数値を返してくれるよ</returns>
	/// <param name="level">Level.</param>
	/// <param name="parameter">Parameter.</param>
	/// <param name="limit_value">Limit value.</param>
	public static float GetFloatParameterByLevel(int level, float parameter, float limit_value)
	{
		if(level <= 1) return parameter;
		// Uses the same growth as the int version, truncated to one decimal. For example, 2.0 with
		// limit 1.0 at level 2 gives 2.111, which becomes 2.1.
		return (float)ToRoundDown(parameter + ((limit_value * (level - 1)) / 9.0f), 1);
	}

	//小数点の計算のメソッド
	public static double ToRoundDown(double dValue, int iDigits)
	{
		double dCoef = System.Math.Pow(10, iDigits);
		// Rounds toward zero at iDigits decimals. With 1 digit, 3.4567 becomes 3.4, and -3.45
		// becomes -3.4 because negatives use Ceiling.
		return dValue > 0 ? System.Math.Floor(dValue * dCoef) / dCoef : System.Math.Ceiling(dValue * dCoef) / dCoef;
	}

	//抽選計算のメソッド
	public static bool LotteryResults(int lottery_rate)
	{
		// With int arguments, Random.Range excludes the upper bound, so random is 1 to 99. A
		// lottery_rate of 30 wins on 30 of those 99 values. A rate of 0 or less never wins, and 99
		// or more always wins.
		var random = UnityEngine.Random.Range(1, 100);

		if(lottery_rate >= random)
			return true;

		return false;
	}
	
	#region シングルターゲット
	//シングルターゲットの時のタイプアイコン等の計算
	public static void SetTypeIcon(GameObject go, int attribute)
	{
		if(null == go) return;
		
		UISprite sprite = go.GetComponent<UISprite>();
		// attribute is used directly as the index or key into the common defines'
		// icon_type_sprite_gauge.
		if(null != sprite)	sprite.spriteName = MstDefinesGetter.GetCommon().icon_type_sprite_gauge[attribute];
	}
	#endregion

	//ダメージ系計算

	/// <summary>
	/// ダメージ計算
	/// </summary>
	/// <returns>被ダメージ</returns>
	/// <param name="attacker">Attacker.</param>
	/// <param name="target">Target.</param>
	/// <param name="weapon">Weapon.</param>
	public static int GetDamageAddRate(CharacterCore attacker, CharacterCore target, WeaponBase weapon)
	{
		// 防衛の場合は、M帳のレートに依存した計算を行う。
		if(target.CharType == CharacterCore.CharacterType.Base)
		{
			// With no BattleSystemManager instance, a Base target takes 0 damage.
			if(!SingletonByMonoBehaviour<BattleSystemManager>.HasInstance())
			{return 0;}
			// In co-op or tutorial battles, and for build types other than Base and Master, a Base
			// target skips both private formulas and reaches the Base case of the switch below.
			if(!SingletonByMonoBehaviour<BattleSystemManager>.Instance.IsCoopBattle && !SingletonByMonoBehaviour<BattleSystemManager>.Instance.IsTutorialBattle)
			{
						
				if(((BaseCommon)target).BuildType == BaseController.eBuildType.Base)
					return GetDamageAddRateOfBase(attacker, target, weapon);
	    	
				if(((BaseCommon)target).BuildType == BaseController.eBuildType.Master)
					return GetDamageAddRateOfBaseMaster(attacker, target, weapon);
			}
		}

		// 新ダメージ計算はこちら
		// キャラ補正
		float charaRate = weapon.Status.GetCharaDamageRate(target);
		// 受けダメージ量
		float tolerance = target.Status.GetDamageTolerance(weapon.Status);

		CharacterRollSetting rolldamage = attacker.CharacterRollSetting;

		// 立場補正
		float postureRate = GetRollDamageRate(rolldamage, target);

		// 対象別計算
		switch(target.CharType)
		{
			// Defense is scaled by subD before it is subtracted, and the attacker's TelmerioDamage
			// is added to the role rate. For example, AttackTelmerio 50, Attack 100, Defense 40
			// and subD 0.5 give 130 before the multipliers.
			case CharacterCore.CharacterType.Telmerio:
			case CharacterCore.CharacterType.General:
				// ダメージを算出
				return Mathf.FloorToInt((weapon.AttackTelmerio + attacker.Attack - target.Defense * weapon.Status.subD) 
										 * (postureRate + attacker.TelmerioDamage) 
										 * weapon.Status.subC 
										 * charaRate
										 * tolerance
										 + BattleDefine.MathDelta);	// 切り捨て

			// Soldier and Turret use AttackUnit with the subA/subB pair. A Turret's role rate is 0
			// because GetRollDamageRate has no Turret case.
			case CharacterCore.CharacterType.Soldier:
			case CharacterCore.CharacterType.Turret:
				// ダメージを算出
				return Mathf.FloorToInt((weapon.AttackUnit + attacker.Attack - target.Defense * weapon.Status.subB) 
										 * (postureRate + attacker.SoldierDamage) 
										 * weapon.Status.subA 
										 * charaRate 
										 * tolerance
										 + BattleDefine.MathDelta);	// 切り捨て
			// Target defense is not subtracted for Base, the same as in the private base formulas.
			case CharacterCore.CharacterType.Base:
				// ダメージを算出
				return Mathf.FloorToInt((weapon.AttackBase + attacker.Attack)
										 * (postureRate + attacker.BaseDamage)
										 * weapon.Status.subE 
										 * charaRate 
										 * tolerance
										 + BattleDefine.MathDelta);	// 切り捨て
		}

		// Character types without a case here deal 0 damage.
		return 0;
	}

	/// <summary>
	/// 死亡ダメージ判定
	/// </summary>
	/// <returns><c>true</c>致死ダメージでの攻撃 <c>false</c> 致死ダメージでない攻撃</returns>
	/// <param name="attacker">Attacker.</param>
	/// <param name="target">Target.</param>
	/// <param name="weapon">Weapon.</param>
	public static bool IsDeath(CharacterCore attacker, CharacterCore target, WeaponBase weapon)
	{
		// 引数チェック
		if(null == attacker) throw new System.ArgumentNullException("attacker is null");
		if(null == target) throw new System.ArgumentNullException("target is null");
		if(null == weapon) throw new System.ArgumentNullException("weapon is null");

		// ダメージ計算
		if(target.HitPoint - UtilityGame.GetDamageAddRate(attacker, target, weapon) <= 0)
		{
			// 死亡ダメージ
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// ダメージから必殺ゲージ
	/// </summary>
	/// <returns>The of rise full burst due to damage.</returns>
	/// <param name="point">Point.</param>
	public static int CalcOfRiseFullBurstDueToDamage (ref int accumulation, int point)
	{
		// Whole multiples of CHARAGE_FB_BASE_DAMAGE_VALUE convert directly, and the remainder
		// carries over between calls in accumulation. For example, with a base of 100, point 250
		// gives quotient 2 and remainder 50. An accumulation of 70 then becomes 120, drops to 20,
		// and quotient becomes 3.
		int quotient = point / BattleDefine.CHARAGE_FB_BASE_DAMAGE_VALUE;
		int positive = point - (BattleDefine.CHARAGE_FB_BASE_DAMAGE_VALUE * quotient);
		accumulation += positive;

		// If accumulation starts below the base, it stays below twice the base, so a call adds at
		// most one extra unit.
		if(accumulation >= BattleDefine.CHARAGE_FB_BASE_DAMAGE_VALUE) {
			accumulation = accumulation - BattleDefine.CHARAGE_FB_BASE_DAMAGE_VALUE;
			accumulation = Mathf.Max(0, accumulation);
			quotient = quotient + 1;
		}
		
		return quotient * BattleDefine.CHARGE_FB_DAMAGE_BASE;
	}

	// 立場ダメージ計算
	/// <summary>
	/// ダメージ対象が誰に寄って、ダメージ率が変わるかを計算できます。
	/// </summary>
	/// <returns>The posture damage rate.</returns>
	/// <param name="rollDamageSetting">Roll damage setting.</param>
	/// <param name="target">Target.</param>
	public static float GetRollDamageRate(CharacterRollSetting rollDamageSetting, CharacterCore target)
	{
		// 立場対象が登録されていない場合は0で乗算
		if(null == rollDamageSetting)
		{ return 0; }

		// ターゲットの種別、且つ、立場によって対象を取得
		switch(target.CharType)
		{
			// ゾイド
			case CharacterCore.CharacterType.Telmerio:
				// ファイター
				if(ChrDefine.ChrRoll.Fighter == ((PlayerCore)target).Roll.Roll)
				{ return rollDamageSetting.fighterDamageRate; }
				// デストロイヤー
				else if(ChrDefine.ChrRoll.Destroyer == ((PlayerCore)target).Roll.Roll)
				{ return rollDamageSetting.destroyerDamageRate; }
				// コマンダー
				else if(ChrDefine.ChrRoll.Commander == ((PlayerCore)target).Roll.Roll)
				{ return rollDamageSetting.commanderDamageRate; }
				// サポーター
				else if(ChrDefine.ChrRoll.Supporters == ((PlayerCore)target).Roll.Roll)
				{ return rollDamageSetting.supportersDamageRate; }
				// Reached when a Telmerio target has none of the four roles. The checks above cast
				// the target to PlayerCore, so a Telmerio target of another class throws.
				return 0;

			// ジェネラル
			case CharacterCore.CharacterType.General:
				// General, Soldier and Base each read one fixed rate. Turret and any other type
				// reach the final return 0.
				return rollDamageSetting.generalDamageRate;

			// ソルジャー
			case CharacterCore.CharacterType.Soldier:
				return rollDamageSetting.soldierDamageRate;

			// 基地
			case CharacterCore.CharacterType.Base:
				return rollDamageSetting.baseDamageRate;
		}

		// 該当する攻撃対象がないため、0
		return 0;
	}

}
