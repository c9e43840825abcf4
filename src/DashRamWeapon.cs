/// <summary>
/// Dash-ram attack that pays its energy cost once at start, attaches a bullet to the owner and runs
/// for Status.LifeTime of battle time before ending itself. _IsExecute blocks re-entry and decides
/// whether Update counts down the dash timer or the reload and reuse cooldowns. While dashing,
/// freeze, dodge or pause flags on the owner set IsFailure. Terminate restores the owner's flags
/// and starts the reload.
/// </summary>
public class DashRamWeapon : WeaponBulletBase
{
	//DashRamパーティクル
	ParticleController	_DashRamEffect = null;
	//ダッシュ時間
	float				_DashTime = 0f;
	/// <summary>
	/// True from a paid Exec until Terminate.
	/// </summary>
	bool				_IsExecute = false;

	BulletBase _Bullet = null;

	/// <summary>
	/// Refuses while running. Outside a dash it checks EnergyCost, inside one DurationCost. For
	/// example, Energy 30 with a cost of 50 gives -20 and fails, while leaving exactly 0 passes.
	/// </summary>
	public override bool CanExecute()
	{
		if (_IsExecute)
			return false;

		if (EnergyInfinite)
			return true;

		int energy = 0;

		if (!Owner.CheckChrFlag(CharacterCore.Flag.Chr_DashRam))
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
		// A second Exec while Chr_DashRam is set does nothing.
		if (!Owner.CheckChrFlag(CharacterCore.Flag.Chr_DashRam))
		{
			if (!UseCost()) {
				IsFailure = true;
				return;
			}
			_IsExecute = true;
			Owner.SetChrFlag(CharacterCore.Flag.Chr_DashRam);

			Owner.SetChrFlag(CharacterCore.Flag.Chr_NoneInput);
			Owner.ClrChrFlag(CharacterCore.Flag.Chr_NoSharedAttackMotion);

			//発射SE.
			this.PlayFireSE();

			//武器アニメー再生.
			this.PlayWeaponAnime();

			//モーション再生.
			this.PlayMotion();

			// Parenting the bullet to the owner makes it travel with the dash.
			_Bullet = CreateBullet(_target);
			_Bullet.transform.SetParent(this.Owner.gameObject.transform);
			_DashTime = Status.LifeTime;
			//DashRamパーティクル.
			_DashRamEffect = ParticleManager.View(this.Owner.gameObject, "EHC_{0}".Replacement(Status.EffectName));

			return;
		}
	}
	
	/**
	 * 終了.
	 */
	public override void Terminate()
	{
		// base.Terminate always runs. The rest runs only once per execution, guarded by
		// _IsExecute.
		base.Terminate();
		
		if (!_IsExecute)
			return;

		//発射SE.
		this.StopFireSE();

		//武器アニメー停止.
		this.StopWeaponAnime();
		
		//モーション停止.
		this.StopMotion();

		_IsExecute = false;

		Owner.SetChrFlag(CharacterCore.Flag.Chr_NoSharedAttackMotion);
		Owner.ClrChrFlag(CharacterCore.Flag.Chr_NoneInput);
		Owner.ClrChrFlag(CharacterCore.Flag.Chr_DashRam);
		// Reload begins only now, since Update counts cooldowns down only while not executing.
		ReloadTime = Status.ReloadTime;

		if (_DashRamEffect == null)
			return;

		_DashRamEffect.Stop(null);

	}
	
	//----------------------------------------------------------------------------------------------------
	//	更新不要.
	//----------------------------------------------------------------------------------------------------
	protected override void SubBulletCnt()
	{
		// Left empty, so creating the bullet deducts nothing here. The dash is paid by UseCost in
		// Exec.
		return;
	}
	
	protected override void Update()
	{
		//スキル発動中に時間を止められる系のスキルをまとめて停止
		//今発動しているスキル中に追加のスキルを抑止
		//被ダメ時の処理にすり替わり時にダウンを回避
		if (_IsExecute && Owner.CheckChrFlag(
			 CharacterCore.Flag.Chr_NewFrozen |
			 CharacterCore.Flag.Chr_Dodge |
			 CharacterCore.Flag.Chr_AttackPause |
			 CharacterCore.Flag.Chr_SheakPause
			))
		{
			// Set on every frame that one of these flags stays raised during the dash.
			IsFailure = true;
			return;
		}

		if (!_IsExecute)
		{
			if (ReloadTime > 0.0f)
			{
				// Cooldowns tick in battle time and clamp at zero.
				ReloadTime -= SingletonByMonoBehaviour<TimeController>.Instance.GetBattleDeltaTime();
				if (ReloadTime <= 0.0f)
				{
					ReloadTime = 0.0f;
				}
			}

			if (ReuseTime > 0.0f)
			{
				ReuseTime -= SingletonByMonoBehaviour<TimeController>.Instance.GetBattleDeltaTime();
				if (ReuseTime <= 0.0f)
				{
					ReuseTime = 0.0f;
				}
			}
			return;
		}


		// For example, a LifeTime of 2.0 with 0.5 of battle time per frame ends the dash on the
		// fourth frame, calling Terminate before the timer is zeroed.
		if (_DashTime > 0.0f )
		{
			_DashTime -= SingletonByMonoBehaviour<TimeController>.Instance.GetBattleDeltaTime();

			if (_DashTime <= 0.0f)
			{
				Terminate();
				_DashTime = 0.0f;
			}
		}
	}

	public override void LevelUp()
	{
		// Level-up refills energy and clears both cooldowns before the base handling runs.
		Owner.Energy = Owner.MaxEnergy;
		this.ReloadTime		= 0.0f;
		this.ReuseTime		= 0.0f;

		base.LevelUp();
	}
		
}
