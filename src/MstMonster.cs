/*
 * Monster master record that adds battle stats, type, skills and tolerances to the character
 * record. Static helpers derive names from a model id. The character name is its first four
 * characters. The asset bundle name depends on whether the id contains the gimmick marker and on
 * the loader's character file-switch setting. ReflectionTolerance adds a weapon's tolerance id to
 * a comma-separated tolerance string. GetInstance and GetAll reach the shared loader that holds
 * every monster record.
 */
using System;
using System.Collections.Generic;

//機体マスター
[System.Serializable]
public class MstMonster : MstCharacter
{
	/// <summary>
	/// The type field stores these values as ints, which the IsType properties compare against.
	/// </summary>
	public enum chara_type		//_typeのenum
	{
		normal,				//標準機体
		strength,			//強化機体
		limitbreak,			//限界突破機体
		skillstrength,		//スキル強化
	}

	//メインロール
	public ChrDefine.ChrRoll main_roll;

	//メインロール枠数
	public int main_roll_lv;

	//機体が使用する固定セリフ
	public string message ;
	
	//コスト
	public int cost ;

	//レベル上限値
	public int level_max ;

	//機体種類1
	public int type ;

	//機体種類2
	public int growth_type ;

	//最大攻撃力
	public int attack_max ;



	//HP上限値
	public int hit_point_max;

	//移動速度
	public float move_speed;
	public float move_speed_max;

	public int en_recovery_rate;

	//回避率
	public float avoidance;

	//索敵範囲
	public int search_range;
	public int search_range_z;
	public int search_range_max;

	//ダウン耐性
	public int down_resistance;

	//使用可スキル
	public string skill_id;

	// ライブラリのID
	public int library_id = 0;

	// 機体のID
	public int chara_id;

	//更新日付
	public string update_date;

	//登録日付
	public string create_date;

	public int energy_max;
	public float telmerio_rate;
	public float base_rate;
	public float soldier_rate;
	public int defence_max;
	public float dash_speed;
	public int construction_value;
	public float collision_size;
	public int matching_weight;

	/// <summary>
	/// モデル名からキャラクター名を取得
	/// </summary>
	/// <returns>The character name.</returns>
	/// <param name="modelname">Model name.</param>
	public static string getCharacterNameUtility(string modelname)
	{
		if(string.IsNullOrEmpty(modelname))
		{
			return null;
		}
		// A name shorter than four characters makes Substring throw; "abcd01" gives "abcd".
		return modelname.Substring(0, 4);
	}
	
	public string getCharacterNameHead(int lenght = 3)
	{
		// Unlike the static helper, this has no null or empty check, and the length defaults to 3.
		return model_id.Substring(0, lenght);
	}
	
	public static string getAssetBundleNameUtility(string modelname)
	{
		string assetbundlename;
		// Gimmick models all share one bundle. In Resource mode the bundle pattern is formatted
		// with the full model name, and in Character mode with its four-character head. Any other
		// mode uses the pattern unformatted.
		if(modelname.Contains(BattleDefine._gimmick_name_head))
		{
			assetbundlename = LoaderSetting.instance.setting_AssetBundleFilename.gimmick_asset;
		}
		else
		{
			if(LoaderSetting.instance.setting_AssetBundleLoad.FILE_SWITCH_AT_CHARA == Setting_AssetBundleLoad.FILE_SWITCH.Resource)
			{
				assetbundlename = string.Format(LoaderSetting.instance.setting_AssetBundleFilename.character_asset, modelname);
			}
			else if(LoaderSetting.instance.setting_AssetBundleLoad.FILE_SWITCH_AT_CHARA == Setting_AssetBundleLoad.FILE_SWITCH.Character)
			{
				assetbundlename = string.Format(LoaderSetting.instance.setting_AssetBundleFilename.character_asset, getCharacterNameUtility(modelname));
			}
			else
			{
				assetbundlename = LoaderSetting.instance.setting_AssetBundleFilename.character_asset;
			}
		}
		return assetbundlename;
	}
	
	public int max_limitbreak_count
	{
		get
		{
			// The same value for every monster, read from a shared constant.
			return Define._rebirth_num;
		}
	}
	
	public float EvaluationLevelMin
	{
		get;set;
	}
	
	public float EvaluationLevelMax
	{
		get;set;
	}
	
	public string series_mark_name
	{
		get
		{
			return LoadJsons_CharaInfo.GetMarkSprite(this.chara_id);
		}
	}

	/// <summary>
	/// タイプが標準型
	/// </summary>
	public bool IsTypeNormal { get { return type == (int)chara_type.normal; } }
	/// <summary>
	/// タイプが強化型
	/// </summary>
	public bool IsTypeStrength { get { return type == (int)chara_type.strength; } }
	/// <summary>
	/// タイプが限界突破型
	/// </summary>
	public bool IsTypeLimitBreak { get { return type == (int)chara_type.limitbreak; } }
	/// <summary>
	/// タイプがスキル強化型
	/// </summary>
	public bool IsTypeSkillStrength { get { return type == (int)chara_type.skillstrength; } }
	
	public void ReflectionTolerance(WeaponStatus _status)
	{
		// A weapon with no tolerance id leaves tolerance unchanged.
		if(_status.ToleranceId.IsNullOrEmpty())
			return;

		// The comma goes in only when something is already present. Tolerance "1" plus weapon id
		// "5" gives "1,5", while an empty tolerance simply becomes "5".
		if(!tolerance.IsNullOrEmpty())
		{
			tolerance += ",";
		}
		tolerance += _status.ToleranceId;
	}

	//耐性情報
	public string tolerance;

	//スキル情報
	public List<SkillInfo> skills;

	public static ILoadJsonUserDefault<MstMonster> GetInstance() { return ILoadJsonUserDefault<MstMonster>.GetInstance(); }
	public static Dictionary<string, MstMonster> GetAll() { return GetInstance().GetAll(); }
}

//jsonファイル取得クラス
public class MstMonsterGetter : ISettingGetter<MstMonster>
{
}
