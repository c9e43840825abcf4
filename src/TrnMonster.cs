using System.Collections.Generic;
using LitJson;

/// <summary>
/// 所持ゾイド. One owned zoid: its ids, level, exp, tuning and the three parts it carries. The
/// status values are worked out from its master row (MstMonster) at this level with its tuning;
/// the parts are added by the battle separately.
/// </summary>
[System.Serializable]
public class TrnMonster : ISetting
{
	public int id { get; set; }						// 所持ゾイドのID
	public int mstId { get; set; }					// マスターID
	public int inventoryId { get; set; }			// マスターID(インベントリ)
	public int userInventoryId { get; set; }		// ユーザーのインベントリID
	public int level { get; set; }
	public int LevelMax { get; set; }
	public int exp { get; set; }
	public int limitbreakCount { get; set; }		// 限界突破回数
	public string possessionSkillsLevel { get; set; }	// スキルレベル
	public int cooperationId1 { get; set; }			// 連携ID
	public int cooperationId2 { get; set; }
	public int skinId { get; set; }					// スキンID
	public int subPartsId_1 { get; set; }			// 装備部品(所持部品のマスターID)
	public int subPartsId_2 { get; set; }
	public int subPartsId_3 { get; set; }
	public int tuningHpValue { get; set; }			// 調整値
	public int tuningEnValue { get; set; }
	public int tuningAtValue { get; set; }
	public int tuningDfValue { get; set; }
	public MyDateTime createDate { get; set; }
	public MyDateTime updateDate { get; set; }

	public TrnMonster()
	{
	}

	/// <summary>
	/// A zoid as another player's data carries it (for example a friend's leader).
	/// </summary>
	public TrnMonster(JsonData v)
	{
		id = (int)v["id"];
		mstId = (int)v["mstId"];
		inventoryId = (int)v["inventoryId"];
		level = (int)v["level"];
		skinId = (int)v["skinId"];
		subPartsId_1 = (int)v["subPartsId_1"];
		subPartsId_2 = (int)v["subPartsId_2"];
		subPartsId_3 = (int)v["subPartsId_3"];
	}

	/// <summary>
	/// The owned zoids, keyed by their index.
	/// </summary>
	public static Dictionary<string, TrnMonster> GetAll()
	{
		return ISettingGetter<TrnMonster>.GetAll();
	}

	/// <summary>
	/// マスター
	/// </summary>
	public MstMonster Mst
	{
		get { return MonsterManager.getMonster(mstId.ToString()); }
	}

	int Status(StatusCalculation.StatusKind kind)
	{
		return StatusCalculation.CalcTrnStatus(kind, Mst, this, level);
	}

	public string name { get { return Mst.name; } }
	public float close_attack_range { get { return Mst.close_attack_range; } }
	public int HitPoint { get { return Status(StatusCalculation.StatusKind.HP); } }
	public int Energy { get { return Status(StatusCalculation.StatusKind.EN); } }
	public int Attack { get { return Status(StatusCalculation.StatusKind.Attack); } }
	public int Defence { get { return Status(StatusCalculation.StatusKind.Defense); } }
	public int MoveSpeed { get { return Status(StatusCalculation.StatusKind.Speed); } }
	public int SearchRange { get { return Status(StatusCalculation.StatusKind.Search); } }
}
