/*
 * Fires a series of bullets during a shooting motion, aiming them at the locked-on targets in turn
 * or firing without a target when none are locked. SetUp registers a frame callback on the
 * weapon's motion and a shared one on both turn motions; both use ShotDelay to space shots and
 * stop after FiringCount shots or when YetCanExecute fails. _ShotCount, _LockonIndex and
 * _LockonDelayTime are shared by these callbacks and are reset in Exec before the motion starts.
 * Owners of type Base, and weapons whose motion is NONE, skip the callbacks and fire a single
 * bullet directly from Exec.
 */
using System;
using UnityEngine;

public class MultiShootingWeapon : ShootingWeapon
{
	protected int _ShotCount;

	protected string _WeaponID;

	public override void SetUp(CharacterCore _owner, WeaponStatus _data)
	{
		base.SetUp(_owner, _data);
		if (base.Owner.CharType == CharacterCore.CharacterType.Base || Status.MotionName == MotionTag.NONE)
		{
			return;
		}
		// The weapon index is stored so the turn callback, which is shared by both turn motions,
		// can tell whether this weapon is the one in use.
		_WeaponID = _data.index;
		CreateCallback = new ActionByCallback<CharacterCore>(base.Owner.AttackSetting.ShotFrame[_data.MotionName.ToString()], 999999f);
		CreateCallback.Callback = delegate(ActionBase<CharacterCore> action, CharacterCore chr)
		{
			// Magazine and reload are checked only before the first shot; later shots are checked
			// by YetCanExecute after each bullet.
			if (_ShotCount == 0 && !CanExecute())
			{
				return false;
			}
			_LockonDelayTime -= SingletonByMonoBehaviour<TimeController>.Instance.GetBattleDeltaTime();
			if (_LockonDelayTime <= 0f)
			{
				// Adding ShotDelay instead of resetting keeps the overshoot: with delay 0.1, a
				// timer at -0.02 becomes 0.08.
				_LockonDelayTime += Status.ShotDelay;
				int count = _LockOnList.Count;
				if (count <= 0)
				{
					// A ShotDelay of 0 fires the whole burst of FiringCount bullets in this single
					// frame and then ends the callback.
					if (Status.ShotDelay == 0f)
					{
						for (int j = 0; j < Status.FiringCount; j++)
						{
							CreateBullet();
							if (!YetCanExecute())
							{
								break;
							}
							_ShotCount++;
						}
						PlayFireSE();
						return false;
					}
					CreateBullet();
					PlayFireSE();
					_ShotCount++;
					if (_ShotCount >= Status.FiringCount || !YetCanExecute())
					{
						return false;
					}
				}
				else if (count <= _LockonIndex)
				{
					if (count <= 0)
					{
						LockonTarget_ReleaseAll();
						CreateBullet();
					}
					else
					{
						_LockonIndex = 0;
						CreateBullet(_LockOnList[_LockonIndex]);
						_LockonIndex++;
					}
					PlayFireSE();
					_ShotCount++;
					if (_ShotCount >= Status.FiringCount || !YetCanExecute())
					{
						return false;
					}
				}
				else
				{
					// Targets are used round-robin: with 2 locks and FiringCount 5, shots go to
					// targets 0, 1, 0, 1, 0, and every lock is released after the last shot.
					CreateBullet(_LockOnList[_LockonIndex]);
					PlayFireSE();
					_ShotCount++;
					_LockonIndex++;
					if (count <= _LockonIndex)
					{
						_LockonIndex = 0;
					}
					if (_ShotCount >= Status.FiringCount || !YetCanExecute())
					{
						LockonTarget_ReleaseAll();
						return false;
					}
				}
			}
			return true;
		};
		CreateCallbackTurn = new ActionByCallback<CharacterCore>(base.Owner.AttackSetting.TurnShotFrame[_data.MotionName.ToString()], 999999f);
		CreateCallbackTurn.Callback = delegate(ActionBase<CharacterCore> action, CharacterCore chr)
		{
			if (chr == null || chr.CurrentWeapon == null)
			{
				return false;
			}
			// Works only while the owner's current weapon has this weapon's index, because the
			// same callback is shared by both turn motions.
			if (chr.CurrentWeapon.Status.index != _WeaponID)
			{
				return false;
			}
			if (_ShotCount == 0 && !CanExecute())
			{
				return false;
			}
			_LockonDelayTime -= SingletonByMonoBehaviour<TimeController>.Instance.GetBattleDeltaTime();
			// Several shots can fire in one frame only through the last branch; each other branch
			// returns after a single shot.
			while (_LockonDelayTime <= 0f)
			{
				_LockonDelayTime += Status.ShotDelay;
				int count = _LockOnList.Count;
				if (Status.ShotDelay == 0f)
				{
					for (int j = 0; j < Status.FiringCount; j++)
					{
						if (count <= 0)
						{
							CreateBullet();
						}
						else
						{
							CreateBullet(_LockOnList[_LockonIndex]);
							_LockonIndex++;
							if (_LockonIndex >= count)
							{
								_LockonIndex = 0;
							}
						}
						_ShotCount++;
						if (!YetCanExecute())
						{
							break;
						}
					}
					PlayFireSE();
					LockonTarget_ReleaseAll();
					// Ending a burst from a turn also calls PostExecute, because the turn motion
					// does not trigger this weapon's end callback.
					chr.CurrentWeapon.PostExecute();
					return false;
				}
				if (count <= 0)
				{
					CreateBullet();
					PlayFireSE();
					_ShotCount++;
					if (_ShotCount >= Status.FiringCount || !YetCanExecute())
					{
						LockonTarget_ReleaseAll();
						chr.CurrentWeapon.PostExecute();
						return false;
					}
					return true;
				}
				else if (count <= _LockonIndex)
				{
					if (count <= 0)
					{
						LockonTarget_ReleaseAll();
						CreateBullet();
					}
					else
					{
						_LockonIndex = 0;
						CreateBullet(_LockOnList[_LockonIndex]);
					}
					PlayFireSE();
					_ShotCount++;
					_LockonIndex++;
					if (_ShotCount >= Status.FiringCount || !YetCanExecute())
					{
						LockonTarget_ReleaseAll();
						chr.CurrentWeapon.PostExecute();
						return false;
					}
					return true;
				}
				else
				{
					CreateBullet(_LockOnList[_LockonIndex]);
					PlayFireSE();
					_ShotCount++;
					_LockonIndex++;
					if (count <= _LockonIndex)
					{
						_LockonIndex = 0;
					}
					if (_ShotCount >= Status.FiringCount || !YetCanExecute())
					{
						LockonTarget_ReleaseAll();
						chr.CurrentWeapon.PostExecute();
						return false;
					}
				}
			}
			return true;
		};
		base.Owner.Motion.SetAction(MotionTag.TURN_L, CreateCallbackTurn);
		base.Owner.Motion.SetAction(MotionTag.TURN_R, CreateCallbackTurn);
		_owner.Motion.AddEndActionCallback(Status.MotionName, delegate(CharacterCore chr)
		{
			if (!(chr == null) && !(chr.CurrentWeapon == null))
			{
				chr.CurrentWeapon.PostExecute();
			}
		});
		CreateCallback.DestroyedAfterCall = true;
		CreateCallbackTurn.DestroyedAfterCall = false;
	}

	public override bool CanExecute()
	{
		if (ReloadTime > 0f)
		{
			return false;
		}
		if (MagazineCount <= 0)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Checked after each shot to decide whether the burst may continue; by default it applies the
	/// same reload and magazine rule as CanExecute.
	/// </summary>
	protected virtual bool YetCanExecute()
	{
		return CanExecute();
	}

	public override void Exec(CharacterCore _target = null)
	{
		if (!CanExecute())
		{
			// A failed start marks the weapon as failed and stops any weapon animation and firing
			// sound that are running.
			IsFailure = true;
			StopWeaponAnime();
			StopFireSE();
			return;
		}
		Action<CharacterCore> callback = delegate(CharacterCore chr)
		{
			_LockonDelayTime -= SingletonByMonoBehaviour<TimeController>.Instance.GetBattleDeltaTime();
			if (_LockonDelayTime <= 0f)
			{
				_LockonDelayTime = Status.ShotDelay;
				int count = _LockOnList.Count;
				if (count <= 0)
				{
					CreateBullet(_target);
					PlayFireSE();
				}
				else
				{
					CreateBullet(_LockOnList[_LockonIndex]);
					PlayFireSE();
					_LockonIndex++;
					if (count <= _LockonIndex || !CanExecute())
					{
						LockonTarget_ReleaseAll();
					}
				}
			}
		};
		// Owners of type Base, or a weapon with no motion, fire one bullet at once and finish
		// immediately.
		if (base.Owner.CharType == CharacterCore.CharacterType.Base || Status.MotionName == MotionTag.NONE)
		{
			PlayFireSE();
			CreateBullet(_target);
			PostExecute();
			return;
		}
		if (base.Owner.CharType != CharacterCore.CharacterType.Telmerio)
		{
			UnitTarget = _target;
		}
		_LockonIndex = 0;
		_ShotCount = 0;
		Action action = delegate
		{
			PlayWeaponAnime();
			if (Status.MotionName != MotionTag.NONE)
			{
				base.Owner.Motion.SetAction(Status.MotionName, CreateCallback);
				PlayMotion();
			}
			else
			{
				callback(base.Owner);
			}
			// A negative magazine count after starting also marks the attempt as failed.
			if (MagazineCount < 0)
			{
				IsFailure = true;
				StopFireSE();
			}
		};
		if (_LockOnList.Count >= 1)
		{
			// A running player firing SHOT_01 or SHOT_02 only turns toward the first lock, and the
			// shots are then fired by the turn callback; otherwise the owner faces the first
			// target and fires in place.
			if (((PlayerCore)base.Owner).Mover.IsRunning && (Status.MotionName == MotionTag.SHOT_01 || Status.MotionName == MotionTag.SHOT_02))
			{
				((PlayerCore)base.Owner).Mover.IsTurn = true;
				base.Owner.LookPosition = _LockOnList[0].transform.position;
			}
			else
			{
				base.Owner.transform.LookAt(_LockOnList[0].transform);
				action();
			}
		}
		else
		{
			action();
		}
	}

	public override void Terminate()
	{
		base.Terminate();
		StopWeaponAnime();
		if (Status.CanPress)
		{
			StopFireSE();
		}
		LockonTarget_ReleaseAll();
	}

	protected override void Update()
	{
		if (BattleSystemManager.IsPause)
		{
			return;
		}
		UpdateWeaponGuide();
		if (Status == null)
		{
			return;
		}
		if (Coroutine != null)
		{
			Coroutine.MoveNext();
		}
		// While flag 2097670u is set, all locks are dropped and the timers are not advanced this
		// frame.
		if (IsLockon)
		{
			if (base.Owner.CheckChrFlag(2097670u))
			{
				LockonTarget_ReleaseAll();
				return;
			}
			int i = 0;
			// i advances only when an entry is kept, so the entry that moves into slot i after a
			// removal is checked on the next pass.
			while (i < _LockOnList.Count)
			{
				if (_LockOnList[i] == null)
				{
					_LockOnList.RemoveAt(i);
				}
				else if (_LockOnList[i].CheckChrFlag(2097158u))
				{
					LockonTarget_ReleaseAt(_LockOnList[i]);
				}
				else
				{
					i++;
				}
			}
		}
		if (ReloadTime > 0f)
		{
			ReloadTime -= SingletonByMonoBehaviour<TimeController>.Instance.GetBattleDeltaTime();
			if (ReloadTime <= 0f)
			{
				Reload();
			}
		}
		if (ReuseTime > 0f)
		{
			ReuseTime -= SingletonByMonoBehaviour<TimeController>.Instance.GetBattleDeltaTime();
			if (ReuseTime <= 0f)
			{
				ReuseTime = 0f;
			}
		}
	}
}
