/*
 * Character master record that adds combat stats and display fields to the saleable-price base.
 * Several derived values come from model_id. The asset bundle name is computed through
 * MstMonster's utility and cached in _bundle, the character name is the first four characters, and
 * resource and image return model_id itself. The CryptInt properties are left out of XML
 * serialization.
 */
using System.Xml.Serialization;

[System.Serializable]
public class MstCharacter : ISalebleItem
{
	[UnityEngine.SerializeField]
	string _bundle;

	//キャラ名
	public string name;
	
	//レアリティ
	public int rare;

	//アイコンファイル名
	public string icon_name;
	
	//InventoryID
	public string inventoryId;

	//攻撃力
	public int attack;

	//防御力
	public int defence;

	//HP上限値
	public int hit_point;

	//EnergyMax
	public int energy;

	//单次回复效率
	public int cure_effect_rate_one;

	//持续恢复效率
	public int cure_effect_rate_repeat;

	public int attack_skill_add_percentage;

	public int attack_skill_add_value;

	//名前表示文言
	public string disp_name;

	//ゾイドの機種名
	public string type_name;

	//キャラクター詳細のポップアップメッセージのID
	public string profile_id;

	public bool is_explosion_death;

	//メイン装備ID
	public string main_equip_id;

	public float avoid_force;
	public float close_attack_range;

	/// <summary>
	/// アセットバンドル名
	/// _bundleはインスペクターから修正できないので、モデルIDから自動的に取得するのが主目的
	/// </summary>
	public string assetbundle { get { return bundle; } }
	public string bundle
	{
		get
		{
			// A null or empty _bundle is filled on first read. Once set it is returned unchanged,
			// even if model_id changes later.
			if (string.IsNullOrEmpty(_bundle))
			{
				_bundle = MstMonster.getAssetBundleNameUtility(model_id);
			}
			return _bundle;
		}
	}

	public string charactername
	{
		get
		{
			// Not cached: model_id "ab12xy" gives "ab12", and an empty model_id gives null.
			return MstMonster.getCharacterNameUtility(model_id);
		}
	}

	public string resource { get { return model_id; } }
	public string image { get { return model_id; } }

	/// <summary>
	/// Returns the base index rather than the inventoryId field.
	/// </summary>
	public string inventory_id { get { return index; } }
	public string battle_icon_atlas{get{return "Chat";}}

	public string model_id = string.Empty;
	public int gauge_up_point = 1;

	/// <summary>
	/// キャラごと・台詞ごと（フレーズごと）のボイスを持っているか
	/// </summary>
	public bool use_voice = true;

	[XmlIgnore]
	public MyUtility.CryptInt mCryptAttack { get; set; }

	[XmlIgnore]
	public MyUtility.CryptInt mCryptDefence { get; set; }
	
	[XmlIgnore]
	public MyUtility.CryptInt mCryptStrongAttackDamgeRate { get; set; }
	
	[XmlIgnore]
	public MyUtility.CryptInt mCryptWeakAttackDamgeRate { get; set; }
	
	[XmlIgnore]
	public MyUtility.CryptInt mCryptStrongReceiveDamgeRate { get; set; }
	
	[XmlIgnore]
	public MyUtility.CryptInt mCryptWeakReceiveDamgeRate { get; set; }

}
