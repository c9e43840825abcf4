/// <summary>
/// Guided weapon paid from the owner's energy through UseCost on each bullet. Exec fires at once
/// for Base-type owners. Otherwise it either binds CreateCallback to the weapon motion or, with no
/// motion, runs the lock-on firing step once directly.
/// </summary>
public class EnergyGuidedWeapon : GuidedWeapon
{
	override public void Exec(CharacterCore _target = null)
	{
		if( !CanExecute() )
		{
			return;
		}

		// One firing step. It counts down the lock-on delay in battle time, and when the delay
		// expires it resets it and fires one bullet. The bullet goes at _target when nothing is
		// locked, otherwise at the next locked target.
		System.Action<CharacterCore> chr_lock_on_weapon = (chr) => 
		{
			_LockonDelayTime -= SingletonByMonoBehaviour<TimeController>.Instance.GetBattleDeltaTime();
			
			if( _LockonDelayTime <= 0.0f )
			{
				//初期化.
				_LockonDelayTime = _LockonDelay;
				//リストが空.
				int lock_on_num = _LockOnList.Count;
				if( lock_on_num <= 0 )
				{
					CreateBullet(_target);

					//発射SE.
					this.PlayFireSE();

					return;
				}

				CreateBullet(_LockOnList[_LockonIndex]);

				//発射SE.
				this.PlayFireSE();
				
				// With three locks, indices 0, 1 and 2 fire in turn. After the third shot 3 <= 3
				// holds and all locks are released. Running out of energy releases them early.
				_LockonIndex++;
				//リスト最後.
				if( lock_on_num <= _LockonIndex ||
					!CanExecute() )
				{
					//LockOn中リストを空にする.
					LockonTarget_ReleaseAll();
				}
			}
		};



		// Base-type owners skip animation and lock-on entirely.
		if( Owner.CharType == CharacterCore.CharacterType.Base )
		{
			CreateBullet(_target);
			return;
		}
		else if( Owner.CharType != CharacterCore.CharacterType.Telmerio )
		{
			// Non-Telmerio owners remember the target in UnitTarget.
			UnitTarget	= _target;
		}

		_LockonIndex = 0;
		
		//武器アニメー再生.
		this.PlayWeaponAnime();

		if (Status.MotionName != 0)
		{
			Owner.Motion.SetAction(Status.MotionName, CreateCallback);
			
			//モーション再生.
			this.PlayMotion();
		}
		else
		{
			// Called once here, so one Exec without a motion decrements the delay once and fires
			// at most one bullet.
			chr_lock_on_weapon(Owner);
		}

		//弾がない.
		if( MagazineCount < 0 )
		{
			// A negative magazine count marks the attack as failed and stops the fire sound.
			IsFailure = true;
			
			//発射SE.
			this.StopFireSE();
			return;
		}
	}

	/// <summary>
	/// Passes when Energy minus EnergyCost is zero or more, or always when energy is infinite.
	/// </summary>
	override public bool	CanExecute()
	{
		if (EnergyInfinite)
			return true;

		int energy = Owner.Energy - EnergyCost;

		if (energy < 0) {
			return false;
		}

		return true;
	}

	protected override void SubBulletCnt()
	{
		UseCost();
	}
}
