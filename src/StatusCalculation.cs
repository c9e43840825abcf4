/*
 * Computes stats for units and their equipped parts from master-data tables. Level growth
 * interpolates between a base and a max value using a coefficient looked up by rare, growth type
 * and level: MstGrowthCoefTable for units, MstEquipGrowthCoefTable for parts and evaluations. Part
 * stats add a tuning bonus from EquipTuningValue, and unit totals add up to three equipped parts
 * found through EquipManager. Battle strength multiplies the unit's level evaluation by a combined
 * part evaluation. The int variants round up with Mathf.CeilToInt, while the F variants keep
 * floats.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// ステータス計算.
/// </summary>
public static class StatusCalculation {

    #region 定数
    /// <summary>
    /// ステータスの種類
    /// </summary>
    public enum StatusKind {
        HP,
        EN,
        Attack,
        AttackTelmerio,
        AttackBase,
        Defense,
        Speed,
        Search,
        BulletCount,
        EquipCost,
        ENCost,
        DashForce,
        EnergyRecovery,
        LifeTime
    }
    #endregion 定数
    /// <summary>
    /// Tuning-level divisor in CalcPartEvaluation; at exLevel 99 the tuning multiplier reaches
    /// EvaluationExMax.
    /// </summary>
    public static int ExLevelLimit {
        get {
            return 99;
        }
    }
    #region メソッド

    /// <summary>
    /// Levelに応じた値を取得する.
    /// </summary>
    /// <returns>The value f.</returns>
    /// <param name="level">Level.</param>
    /// <param name="valueBase">Value base.</param>
    /// <param name="valueMax">Value max.</param>
    /// <param name="growth_type">Growth type.</param>
    /// <param name="rare">Rare.</param>
    private static float CalcValueF(int level, float valueBase, float valueMax, int growth_type, int rare) {
        // Level 1 or below returns the base value without a table lookup.
        if (level <= 1)
            return valueBase;

        // The coefficient key joins rare, growth type and level in that order, e.g. rare 3, growth
        // type 2, level 10 gives 3_2_10.
        string id = "{0}_{1}_{2}".Replacement(rare, growth_type, level);
        MstGrowthCoefTable mstCoef = MstGrowthCoefTable.GetInstance().Get(id);
        // A missing table row falls back to the base value, so an unlisted level behaves like
        // level 1.
        if (mstCoef == null)
            return valueBase;

        // The coefficient is in ten-thousandths of the base-to-max span: base 100, max 300,
        // coefficient 5000 gives 100 + 200 * 5000 / 10000 = 200, and 10000 reaches the max.
        return valueBase + ((valueMax - valueBase) * mstCoef.value) / 10000f;
    }

    /// <summary>
    /// Levelに応じた値を取得する.
    /// </summary>
    /// <returns>The value.</returns>
    /// <param name="level">Level.</param>
    /// <param name="valueBase">Value base.</param>
    /// <param name="valueMax">Value max.</param>
    /// <param name="growth_type">Growth type.</param>
    /// <param name="rare">Rare.</param>
    private static int CalcValue(int level, int valueBase, int valueMax, int growth_type, int rare) {
        if (level <= 1)
            return valueBase;

        string id = "{0}_{1}_{2}".Replacement(rare, growth_type, level);
        MstGrowthCoefTable mstCoef = MstGrowthCoefTable.GetInstance().Get(id);
        if (mstCoef == null)
            return valueBase;

        // Rounded up: base 100, max 300, coefficient 3333 gives 166.66, returned as 167.
        return Mathf.CeilToInt(valueBase + ((valueMax - valueBase) * mstCoef.value) / 10000f);
    }

    /// <summary>
    /// Levelに応じた値を取得する.
    /// </summary>
    /// <returns>The part value f.</returns>
    /// <param name="level">Level.</param>
    /// <param name="valueBase">Value base.</param>
    /// <param name="valueMax">Value max.</param>
    /// <param name="growth_type">Growth type.</param>
    /// <param name="rare">Rare.</param>
    private static float CalcPartValueF(int level, float valueBase, float valueMax, int growth_type, int rare) {
        if (level <= 1)
            return valueBase;

        string id = "{0}_{1}_{2}".Replacement(rare, growth_type, level);
        // Same interpolation as CalcValueF, but against the equipment growth table, so parts
        // follow their own curves.
        MstEquipGrowthCoefTable mstCoef = MstEquipGrowthCoefTable.GetInstance().Get(id);
        if (mstCoef == null)
            return valueBase;

        return valueBase + ((valueMax - valueBase) * mstCoef.value) / 10000f;
    }

    /// <summary>
    /// Levelに応じた値を取得する.
    /// </summary>
    /// <returns>The part value.</returns>
    /// <param name="level">Level.</param>
    /// <param name="valueBase">Value base.</param>
    /// <param name="valueMax">Value max.</param>
    /// <param name="growth_type">Growth type.</param>
    /// <param name="rare">Rare.</param>
    private static int CalcPartValue(int level, int valueBase, int valueMax, int growth_type, int rare) {
        if (level <= 1)
            return valueBase;

        string id = "{0}_{1}_{2}".Replacement(rare, growth_type, level);
        MstEquipGrowthCoefTable mstCoef = MstEquipGrowthCoefTable.GetInstance().Get(id);
        if (mstCoef == null)
            return valueBase;

        // Rounds up the same way as CalcValue.
        return Mathf.CeilToInt(valueBase + ((valueMax - valueBase) * mstCoef.value) / 10000f);
    }

    /// <summary>
    /// 部品の評価値を取得する.
    /// </summary>
    /// <returns>The part evaluation.</returns>
    /// <param name="level">Level.</param>
    /// <param name="exLevel">Ex level.</param>
    /// <param name="status">Status.</param>
    private static float CalcPartEvaluation(int level, int exLevel, WeaponStatus status) {
        float result = 0;
        // The level part interpolates between EvaluationLevelMin and EvaluationLevelMax exactly
        // like CalcPartValueF.
        if (level <= 1)
            result = status.EvaluationLevelMin;
        else {
            string id = "{0}_{1}_{2}".Replacement(status.Rare, status.GrowthType, level);
            MstEquipGrowthCoefTable mstCoef = MstEquipGrowthCoefTable.GetInstance().Get(id);
            if (mstCoef != null)
                result = status.EvaluationLevelMin + ((status.EvaluationLevelMax - status.EvaluationLevelMin) * mstCoef.value) / 10000f;
            else
                result = status.EvaluationLevelMin;
        }

        // The level result is then scaled by a tuning multiplier: EvaluationExMin when untuned,
        // otherwise a straight line to EvaluationExMax at exLevel 99. With ExMin 1 and ExMax 2,
        // exLevel 99 gives a factor of 2. Values beyond 99 are not clamped.
        if (exLevel <= 0) {
            result *= status.EvaluationExMin;
        } else {
            result *= ((status.EvaluationExMax - status.EvaluationExMin) * exLevel) / ExLevelLimit + status.EvaluationExMin;
        }
        return result;
    }

    /// <summary>
    /// ボスの評価値を取得する.
    /// </summary>
    /// <returns>The evaluation.</returns>
    /// <param name="level">Level.</param>
    /// <param name="mstId">Mst id.</param>
    private static float CalcEvaluation(int level, string mstId) {
        MstMonster mst = null;
        mst = MstMonster.GetInstance().Get(mstId);
        // An unknown monster id gives 0, which makes any battle strength built on it 0.
        if (mst == null) {
            return 0;
        }

        if (level <= 1)
            return mst.EvaluationLevelMin;

        // The monster's evaluation curve uses the equipment growth table, not MstGrowthCoefTable.
        string id = "{0}_{1}_{2}".Replacement(mst.rare, mst.growth_type, level);
        MstEquipGrowthCoefTable mstCoef = MstEquipGrowthCoefTable.GetInstance().Get(id);
        if (mstCoef == null)
            return mst.EvaluationLevelMin;

        return mst.EvaluationLevelMin + ((mst.EvaluationLevelMax - mst.EvaluationLevelMin) * mstCoef.value) / 10000f;
    }

    /// <summary>
    /// Scores a unit's three part slots as the best part's evaluation plus the total of all found
    /// parts divided by 3. Parts 30, 60 and 90 give 90 + 180 / 3 = 150; a single part of 90 gives
    /// 90 + 30 = 120, so empty slots still count in the divisor.
    /// </summary>
    private static float CalcAllPartEvaluation(TrnMonster trn) {
        var maxVal = 0f;
        var sum = 0f;
        var everyTotal = 0f;
        var equipJoin = default(EquipJoin);

        // A slot id of 0 or less means the slot is empty; a filled slot resolves to the first
        // owned equipment whose master id matches.
        if (trn.subPartsId_1 > 0) {
            equipJoin = EquipManager.JoinOfHaving().Where(v => v.trn.mstId == trn.subPartsId_1).FirstOrDefault();

            if (equipJoin != null) {
                everyTotal = CalcPartEvaluation(equipJoin.trn.level, equipJoin.trn.tuningValue, equipJoin.mst);
                sum += everyTotal;

                if (maxVal < everyTotal) {
                    maxVal = everyTotal;
                }
            }
        }

        everyTotal = 0f;

        if (trn.subPartsId_2 > 0) {
            equipJoin = EquipManager.JoinOfHaving().Where(v => v.trn.mstId == trn.subPartsId_2).FirstOrDefault();

            if (equipJoin != null) {
                everyTotal = CalcPartEvaluation(equipJoin.trn.level, equipJoin.trn.tuningValue, equipJoin.mst);
                sum += everyTotal;

                if (maxVal < everyTotal) {
                    maxVal = everyTotal;
                }
            }
        }

        everyTotal = 0f;

        if (trn.subPartsId_3 > 0) {
            equipJoin = EquipManager.JoinOfHaving().Where(v => v.trn.mstId == trn.subPartsId_3).FirstOrDefault();

            if (equipJoin != null) {
                everyTotal = CalcPartEvaluation(equipJoin.trn.level, equipJoin.trn.tuningValue, equipJoin.mst);
                sum += everyTotal;

                if (maxVal < everyTotal) {
                    maxVal = everyTotal;
                }
            }
        }

        // Divides by 3 whatever the number of parts actually found.
        sum = sum / 3;

        return maxVal + sum;
    }


    /// <summary>
    /// Same scoring for battle member data: null entries and ids missing from WeaponStatus are
    /// skipped, and the sum is still divided by 3 even if the list holds more or fewer parts.
    /// </summary>
    private static float CalcAllPartEvaluation(List<BattleMemberPartsData> parts) {
        var maxVal = 0f;
        var sum = 0f;

        for (int i = 0; i < parts.Count(); i++) {
            var each = parts[i];
            if (each == null) continue;

            // Part master data is looked up by the equipment id converted to a string.
            var part_status = WeaponStatus.GetInstance().Get(each.equipId.ToString());
            if (part_status == null) continue;

            var eachTotal = CalcPartEvaluation(each.level, each.tuningValue, part_status);

            sum += eachTotal;

            if (maxVal < eachTotal) {
                maxVal = eachTotal;
            }
        }

        sum = sum / 3;

        return maxVal + sum;
    }
    #endregion メソッド

    /// <summary>
    /// 上昇値を取得する
    /// </summary>
    /// <param name="value">部品ステ値の基準値.</param>
    /// <param name="exLevel">チューニングち.</param>
    /// <param name="risingRate">上昇率.</param>
    /// <param name="tuningRate">チューニング値の上昇率.</param>
    /// <returns></returns>
    private static float CalcValueRisingByLevel(float value, int exLevel, float risingRate, float tuningRate) {
        //0.号機経験値のtuningValueは「補正値増加率」
        //テーブルのdataを参照
        return value * (exLevel * tuningRate / 100) * risingRate;
    }

    #region 計算メソッド

    /// <summary>
    /// ゾイド Level のステータス値を取得します.
    /// </summary>
    public static float CalcStatusF(StatusKind kind, int level, MstMonster mst) {
        // Only HP, EN, Attack, Defense, Speed and Search come from the unit master; any other kind
        // returns 0.
        switch (kind) {
        case StatusKind.HP:
            return CalcValueF(level, mst.hit_point, mst.hit_point_max, mst.growth_type, mst.rare);
        case StatusKind.EN:
            return CalcValueF(level, mst.energy, mst.energy_max, mst.growth_type, mst.rare);
        case StatusKind.Attack:
            return CalcValueF(level, mst.attack, mst.attack_max, mst.growth_type, mst.rare);
        case StatusKind.Defense:
            return CalcValueF(level, mst.defence, mst.defence_max, mst.growth_type, mst.rare);
        case StatusKind.Speed:
            return CalcValueF(level, mst.move_speed, mst.move_speed_max, mst.growth_type, mst.rare);
        case StatusKind.Search:
            return CalcValueF(level, mst.search_range, mst.search_range_max, mst.growth_type, mst.rare);
        }
        return 0;
    }

    /// <summary>
    /// ゾイド Level のステータス値を取得します.
    /// </summary>
    public static int CalcStatus(StatusKind kind, int level, MstMonster mst) {
        switch (kind) {
        case StatusKind.HP:
            return CalcValue(level, mst.hit_point, mst.hit_point_max, mst.growth_type, mst.rare);
        case StatusKind.EN:
            return CalcValue(level, mst.energy, mst.energy_max, mst.growth_type, mst.rare);
        case StatusKind.Attack:
            return CalcValue(level, mst.attack, mst.attack_max, mst.growth_type, mst.rare);
        case StatusKind.Defense:
            return CalcValue(level, mst.defence, mst.defence_max, mst.growth_type, mst.rare);
        case StatusKind.Speed:
            // Speed alone is interpolated as a float and then rounded up, instead of going through
            // the int CalcValue.
            return Mathf.CeilToInt(CalcValueF(level, mst.move_speed, mst.move_speed_max, mst.growth_type, mst.rare));
        case StatusKind.Search:
            return CalcValue(level, mst.search_range, mst.search_range_max, mst.growth_type, mst.rare);
        }
        return 0;
    }

    /// <summary>
    /// 調整された　ゾイド　ステータス値を取得します.
    /// </summary>
    public static int CalcTrnStatus(StatusKind kind, MstMonster mst, TrnMonster trn, int level) {
        // The level stat comes first; trn adds flat tuning values for HP, EN, Attack and Defense
        // only, and a null trn returns the level stat unchanged.
        var val = CalcStatus(kind, level, mst);

        if (trn == null) {
            return val;
        }

        switch (kind) {
        case StatusKind.HP:
            return val + trn.tuningHpValue;
        case StatusKind.EN:
            return val + trn.tuningEnValue;
        case StatusKind.Attack:
            return val + trn.tuningAtValue;
        case StatusKind.Defense:
            return val + trn.tuningDfValue;
        }

        return val;
    }

    /// <summary>
    /// 調整された　ゾイド　ステータス値を取得します.
    /// </summary>
    public static float CalcTrnStatusF(StatusKind kind, MstMonster mst, TrnMonster trn, int level) {
        // Float twin of CalcTrnStatus with the same four tuned kinds.
        var val = CalcStatusF(kind, level, mst);

        if (trn == null) {
            return val;
        }

        switch (kind) {
        case StatusKind.HP:
            return val + trn.tuningHpValue;
        case StatusKind.EN:
            return val + trn.tuningEnValue;
        case StatusKind.Attack:
            return val + trn.tuningAtValue;
        case StatusKind.Defense:
            return val + trn.tuningDfValue;
        }

        return val;
    }

    /// <summary>
    /// 部品レベルに応じたステータスを取得する
    /// </summary>
    /// <param name="kind"></param>
    /// <param name="level"></param>
    /// <param name="mst"></param>
    /// <param name="tuningValue">部品のチューニング値</param>
    /// <returns></returns>
    public static float CalcPartStatusF(StatusKind kind, int level, WeaponStatus mst, int tuningValue = 0) {
        // Tuning coefficients are keyed by part kind and rarity, e.g. kind 2 and rarity 4 give
        // 2_4.
        string key = "{0}_{1}".Replacement(mst.Kind, mst.Rare);
        var tuning = EquipTuningValue.GetInstance().Get(key);

        var ex = 0f;

        switch (kind) {
        case StatusKind.Attack:
            // The tuning bonus is base * (tuningValue * coef / 100) * TuningValueRate: Attack 50,
            // tuningValue 10, coef 20 and rate 0.5 give 50 * 2 * 0.5 = 50. A missing tuning row
            // gives coef 0 and no bonus.
            ex = CalcValueRisingByLevel(mst.Attack, tuningValue, mst.TuningValueRate, (tuning == null) ? 0 : tuning.AttackSoldierCoef);
            return CalcPartValueF(level, mst.Attack, mst.AttackMax, mst.GrowthType, mst.Rare) + ex;
        case StatusKind.AttackTelmerio:
            ex = CalcValueRisingByLevel(mst.AttackTelmerio, tuningValue, mst.TuningValueRate, (tuning == null) ? 0 : tuning.AttackTelmerioCoef);
            return CalcPartValueF(level, mst.AttackTelmerio, mst.AttackTelmerioMax, mst.GrowthType, mst.Rare) + ex;
        case StatusKind.AttackBase:
            ex = CalcValueRisingByLevel(mst.AttackBase, tuningValue, mst.TuningValueRate, (tuning == null) ? 0 : tuning.AttackBaseCoef);
            return CalcPartValueF(level, mst.AttackBase, mst.AttackBaseMax, mst.GrowthType, mst.Rare) + ex;
        case StatusKind.BulletCount:
            //弾は、tuningを考慮しない
            return CalcPartValueF(level, mst.BulletCount, mst.BulletCountMax, mst.GrowthType, mst.Rare);
        case StatusKind.EquipCost:
            //EquipCostは、tuningを考慮しない
            return CalcPartValueF(level, mst.EquipCost, mst.EquipCostMax, mst.GrowthType, mst.Rare) + ex;
        case StatusKind.ENCost:
            ex = CalcValueRisingByLevel(mst.Cost, tuningValue, mst.TuningValueRate, (tuning == null) ? 0 : tuning.EnergyCostCoef);
            return CalcPartValueF(level, mst.Cost, mst.CostMax, mst.GrowthType, mst.Rare) + ex;
        case StatusKind.DashForce:
            // DashForce and Search grow with level but get no tuning bonus.
            return CalcPartValueF(level, mst.DashForce, mst.DashForceMax, mst.GrowthType, mst.Rare);
        case StatusKind.HP:
            ex = CalcValueRisingByLevel(mst.HitPoint, tuningValue, mst.TuningValueRate, (tuning == null) ? 0 : tuning.HitPointCoef);
            return CalcPartValueF(level, mst.HitPoint, mst.HitPointMax, mst.GrowthType, mst.Rare) + ex;
        case StatusKind.EN:
            ex = CalcValueRisingByLevel(mst.Energy, tuningValue, mst.TuningValueRate, (tuning == null) ? 0 : tuning.EnergyCoef);
            return CalcPartValueF(level, mst.Energy, mst.EnergyMax, mst.GrowthType, mst.Rare) + ex;
        case StatusKind.Defense:
            ex = CalcValueRisingByLevel(mst.Defence, tuningValue, mst.TuningValueRate, (tuning == null) ? 0 : tuning.DefenceCoef);
            return CalcPartValueF(level, mst.Defence, mst.DefenceMax, mst.GrowthType, mst.Rare) + ex;
        case StatusKind.Speed:
            ex = CalcValueRisingByLevel(mst.MovingForce, tuningValue, mst.TuningValueRate, (tuning == null) ? 0 : tuning.SpeedCoef);
            return CalcPartValueF(level, mst.MovingForce, mst.MovingForceMax, mst.GrowthType, mst.Rare) + ex;
        case StatusKind.Search:
            return CalcPartValueF(level, mst.SearchForce, mst.SearchForceMax, mst.GrowthType, mst.Rare);
        case StatusKind.EnergyRecovery:
            ex = CalcValueRisingByLevel(mst.EnergyRecovery, tuningValue, mst.TuningValueRate, (tuning == null) ? 0 : tuning.EnergyRecoverCoef);
            return CalcPartValueF(level, mst.EnergyRecovery, mst.EnergyRecoveryMax, mst.GrowthType, mst.Rare) + ex;
        case StatusKind.LifeTime:
            ex = CalcValueRisingByLevel(mst.LifeTime, tuningValue, mst.TuningValueRate, (tuning == null) ? 0 : tuning.LifeTimeCoef);
            // LifeTime skips level growth and is the base value plus the tuning bonus.
            return mst.LifeTime + ex;
        }
        // Every StatusKind member is handled above, so this is reached only for an integer cast
        // outside the enum.
        Debug.LogError("Don't Support Calc Status Kind:{0}", kind);
        return 0;
    }

    /// <summary>
    /// 部品レベルに応じたステータスを取得する
    /// </summary>
    /// <param name="kind"></param>
    /// <param name="level"></param>
    /// <param name="mst"></param>
    /// <returns></returns>
    public static int CalcPartStatus(StatusKind kind, int level, WeaponStatus mst, int tuningValue = 0) {
        // Rounded up once, after the tuning bonus is added.
        return Mathf.CeilToInt(CalcPartStatusF(kind, level, mst, tuningValue));
    }

    /// <summary>
    /// ゾイドが装備している部品の合計値　上昇値　を取得する.
    /// 部品のステータスだけであるため、レベルはなし
    /// </summary>
    public static int CalcAllPartStatusUp(StatusKind kind, TrnMonster trn, int level) {
        var val = 0;

        var weapon = default(EquipJoin);

        // Each of the three slots adds its part's rounded-up stat; for Attack only parts with
        // AttackType 3 count, while other kinds take every equipped part.
        if (trn.subPartsId_1 > 0) {
			weapon = EquipManager.JoinOfHaving().Where(v => v.trn.mstId == trn.subPartsId_1).FirstOrDefault();
            if (weapon != null) {
                if (kind == StatusKind.Attack) {
                    if (weapon.mst.AttackType == 3) {
                        val += CalcPartStatus(kind, weapon.trn.level, weapon.mst, weapon.trn.tuningValue);
                    }
                }
                else {
                    val += CalcPartStatus(kind, weapon.trn.level, weapon.mst, weapon.trn.tuningValue);
                }
            }
        }

        if (trn.subPartsId_2 > 0) {
			weapon = EquipManager.JoinOfHaving().Where(v => v.trn.mstId == trn.subPartsId_2).FirstOrDefault();
            if (weapon != null) {
                if (kind == StatusKind.Attack) {
                    if (weapon.mst.AttackType == 3) {
                        val += CalcPartStatus(kind, weapon.trn.level, weapon.mst, weapon.trn.tuningValue);
                    }
                }
                else {
                    val += CalcPartStatus(kind, weapon.trn.level, weapon.mst, weapon.trn.tuningValue);
                }
            }
        }

        if (trn.subPartsId_3 > 0) {
			weapon = EquipManager.JoinOfHaving().Where(v => v.trn.mstId == trn.subPartsId_3).FirstOrDefault();
            if (weapon != null) {
                if (kind == StatusKind.Attack) {
                    if (weapon.mst.AttackType == 3) {
                        val += CalcPartStatus(kind, weapon.trn.level, weapon.mst, weapon.trn.tuningValue);
                    }
                }
                else {
                    val += CalcPartStatus(kind, weapon.trn.level, weapon.mst, weapon.trn.tuningValue);
                }
            }
        }

        return val;
    }

    /// <summary>
    /// ゾイドが装備している部品の合計値　上昇値　を取得する.
    /// 部品のステータスだけであるため、レベルはなし
    /// </summary>
    public static float CalcAllPartStatusUpF(StatusKind kind, TrnMonster trn, int level) {
        var val = 0f;

        var weapon = default(EquipJoin);

        // Unlike the int version, Attack here sums every equipped part regardless of AttackType,
        // and the values are not rounded per part.
        if (trn.subPartsId_1 > 0) {
			weapon = EquipManager.JoinOfHaving().Where(v => v.trn.mstId == trn.subPartsId_1).FirstOrDefault();
            if (weapon != null) {
                val += CalcPartStatusF(kind, weapon.trn.level, weapon.mst, weapon.trn.tuningValue);
            }
        }

        if (trn.subPartsId_2 > 0) {
			weapon = EquipManager.JoinOfHaving().Where(v => v.trn.mstId == trn.subPartsId_2).FirstOrDefault();
            if (weapon != null) {
                val += CalcPartStatusF(kind, weapon.trn.level, weapon.mst, weapon.trn.tuningValue);
            }
        }

        if (trn.subPartsId_3 > 0) {
			weapon = EquipManager.JoinOfHaving().Where(v => v.trn.mstId == trn.subPartsId_3).FirstOrDefault();
            if (weapon != null) {
                val += CalcPartStatusF(kind, weapon.trn.level, weapon.mst, weapon.trn.tuningValue);
            }
        }

        return val;

    }

    /// <summary>
    /// 部品込みの最終ステータス値を取得する.
    /// </summary>
    /// <returns>The finish status.</returns>
    /// <param name="kind">Kind.</param>
    /// <param name="mst">Mst.</param>
    /// <param name="trn">Trn.</param>
    /// <param name="level">Level.</param>
    public static int CalcFinishStatus(StatusKind kind, MstMonster mst, TrnMonster trn, int level) {
        // Unit level stat plus the summed part bonuses; the tuning values on trn are not added
        // here, unlike CalcTrnStatus.
        var val = CalcStatus(kind, level, mst);

        if (trn != null) {
            val += CalcAllPartStatusUp(kind, trn, trn.level);
        }

        return val;
    }

    /// <summary>
    /// 部品込みの最終ステータス値を取得する.
    /// </summary>
    /// <returns>The finish status f.</returns>
    /// <param name="kind">Kind.</param>
    /// <param name="mst">Mst.</param>
    /// <param name="trn">Trn.</param>
    /// <param name="level">Level.</param>
    public static float CalcFinishStatusF(StatusKind kind, MstMonster mst, TrnMonster trn, int level) {
        // Float twin of CalcFinishStatus, summing unrounded part bonuses.
        var val = CalcStatusF(kind, level, mst);

        if (trn != null) {
            val += CalcAllPartStatusUpF(kind, trn, trn.level);
        }

        return val;
    }

    /// <summary>
    /// 戦闘力を算出する.
    /// </summary>
    /// <returns></returns>
    public static int CalcBattleStrength(TrnMonster trn, int level) {
        //基準値
        var monsterStand = CalcEvaluation(level, trn.Mst.index);

        var weaponStand = CalcAllPartEvaluation(trn);

        // The product is rounded up: a unit evaluation of 2.5 and a part score of 150 give 375.
        return Mathf.CeilToInt(weaponStand * monsterStand);
    }


    /// <summary>
    /// Same computation from battle member data: the master id is converted to a string for the
    /// monster lookup, and the part list is scored by the list overload.
    /// </summary>
    public static int CalcBattleStrength(BattleMemberData data) {
        var monsterStand = CalcEvaluation(data.level, data.mstId.ToString());

        var weaponStand = CalcAllPartEvaluation(data.parts);

        return Mathf.CeilToInt(weaponStand * monsterStand);
    }
    #endregion 計算メソッド
}
