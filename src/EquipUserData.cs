/// <summary>
/// 所持部品. One owned part: its ids, level, exp and tuning. The status values are worked out
/// from the part's master row (WeaponStatus) at this level and tuning.
/// </summary>
[System.Serializable]
public class EquipUserData : ISetting
{
	public int id { get; set; }					// 所持部品のID
	public int mstId { get; set; }				// マスターID
	public int equipId { get; set; }
	public int level { get; set; }
	public int LevelMax { get; set; }
	public int exp { get; set; }
	public int tuningValue { get; set; }		// EXレベル
	public bool locked { get; set; }
	public MyDateTime createDate { get; set; }

	/// <summary>
	/// The master row is fetched again on every read, keyed by mstId as text, so it follows
	/// whichever master table is loaded at that time.
	/// </summary>
	WeaponStatus Mst
	{
		get { return ILoadJsonUserDefault<WeaponStatus>.GetInstance().Get(mstId.ToString()); }
	}

	/// <summary>
	/// Every status property comes through here, passing the kind, this part's level, its master
	/// row and its tuning points to StatusCalculation.CalcPartStatus. Nothing is cached, so each
	/// read works the value out anew.
	/// </summary>
	int Status(StatusCalculation.StatusKind kind)
	{
		return StatusCalculation.CalcPartStatus(kind, level, Mst, tuningValue);
	}

	/// <summary>
	/// Each property only picks the kind, so a change of level or tuningValue shows at the next
	/// read.
	/// </summary>
	public int Attack { get { return Status(StatusCalculation.StatusKind.Attack); } }
	public int BulletCount { get { return Status(StatusCalculation.StatusKind.BulletCount); } }
	public int EquipCost { get { return Status(StatusCalculation.StatusKind.EquipCost); } }
	public int ENCost { get { return Status(StatusCalculation.StatusKind.ENCost); } }
	public int DashForce { get { return Status(StatusCalculation.StatusKind.DashForce); } }
	public int EnergyRecovery { get { return Status(StatusCalculation.StatusKind.EnergyRecovery); } }
	public int LifeTime { get { return Status(StatusCalculation.StatusKind.LifeTime); } }
	public int HitPoint { get { return Status(StatusCalculation.StatusKind.HP); } }
	public int Energy { get { return Status(StatusCalculation.StatusKind.EN); } }
	public int MovingForce { get { return Status(StatusCalculation.StatusKind.Speed); } }
	public int SearchForce { get { return Status(StatusCalculation.StatusKind.Search); } }

	// 強化部品がゾイドに加える値
	public int HitPointReinf { get { return Status(StatusCalculation.StatusKind.HP); } }
	/// <summary>
	/// Uses the same kind as Energy, so the two always give the same number; likewise AttackReinf
	/// with Attack.
	/// </summary>
	public int EnergyReinf { get { return Status(StatusCalculation.StatusKind.EN); } }
	public int AttackReinf { get { return Status(StatusCalculation.StatusKind.Attack); } }
	/// <summary>
	/// The only property here that asks for the Defense kind.
	/// </summary>
	public int DefenceReinf { get { return Status(StatusCalculation.StatusKind.Defense); } }
}
