/// <summary>
/// Sustained dash that pays an entry cost, adds a speed enchant of Status.DashForce and then
/// charges DurationCost once per second while Chr_DashStart is set. The Chr_DashStart flag is the
/// shared state. Exec sets it, Update and CanExecute read it, and Terminate clears it after
/// removing the enchant and sending a MoveStop sync. Running short of energy sets IsFailure.
/// </summary>
public class DashWeapon : WeaponBase
{
	//ダッシュパーティクル
	ParticleController _DashEffect = null;
	//１秒バッファ
	private IntervalController _DurationCostInterval = new IntervalController(1f);

	/// <summary>
	/// Before the dash it checks the entry cost, during the dash the per-second cost. Zero energy
	/// left still passes.
	/// </summary>
	public override bool CanExecute()
	{
		if (EnergyInfinite)
			return true;

		int energy = 0;

		if (!Owner.CheckChrFlag(CharacterCore.Flag.Chr_DashStart))
			energy = Owner.Energy - EnergyCost;
		else
			energy = Owner.Energy - Status.DurationCost;
		
		if (energy < 0) {
			return false;
		}
		
		return true;
	}
	
	//----------------------------------------------------------------------------------------------------
	//	指定した敵に射撃等の攻撃をする.
	/**
	 * Exec.
	 * 
	 * @parad CharacterCore 対象キャラクター.
	*/
	//----------------------------------------------------------------------------------------------------
	public override void Exec(CharacterCore _target = null)
	{
		if (!Owner.CheckChrFlag(CharacterCore.Flag.Chr_DashStart))
		{
			if (!UseCost()) {
				IsFailure = true;
				return;
			}
			
			Owner.SetChrFlag(CharacterCore.Flag.Chr_DashStart);

			Owner.ClrChrFlag(CharacterCore.Flag.Chr_NoSharedAttackMotion);

			// The "DashWeapon" key must match the RemoveEnchant call in Terminate, or the speed
			// bonus would stay.
			Owner.Status.AddEnchant("DashWeapon", EnchantDefine.StatusKind.Speed, Status.DashForce);

			_DurationCostInterval.CountDownReset();

			//ダッシュパーティクル.

			_DashEffect = ParticleManager.View(this.Owner.gameObject, "EHC_{0}".Replacement(Status.EffectName));
			
			return;
		}
	}
	
	/**
	 * 終了.
	 */
	public override void Terminate()
	{
		base.Terminate();
		
		// Tells network peers the character has stopped moving.
		Owner.SendPhotonSyncData(PhotonSyncObject.SyncDataType.MoveStop);

		Owner.Status.RemoveEnchant("DashWeapon");

		Owner.SetChrFlag(CharacterCore.Flag.Chr_NoSharedAttackMotion);
		Owner.ClrChrFlag(CharacterCore.Flag.Chr_DashStart);

		if (_DashEffect == null)
			return;

		_DashEffect.Stop(null);
	}
	
	public void Update()
	{
		//Chr_DashStartじゃなければ何もしない
		if (!Owner.CheckChrFlag(CharacterCore.Flag.Chr_DashStart))
			return;

		//1秒毎に燃料消費
		if (_DurationCostInterval.CountDownTime(true))
		{
			// The check runs after the charge, so it asks whether the next second can still be
			// paid from what remains.
			UseDurationCost();

			//燃料切れ
			if (!CanExecute())
			{
				IsFailure = true;
			}
		}
	}

	public override void LevelUp()
	{
		// Level-up refills the owner's energy before the base handling runs.
		Owner.Energy = Owner.MaxEnergy;
		base.LevelUp();
	}

}
