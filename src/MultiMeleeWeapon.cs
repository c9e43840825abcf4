/*
 * Runs a three-hit melee combo that first dashes the owner forward, then lands three hits, each
 * with its own weapon status. SetUp builds the three statuses from the SubWeaponId chain and
 * registers two callbacks on the owner's motion: a per-frame dash step and an end-of-motion
 * cleanup. Exec picks the dash length, either from the lock-on target's distance or from the fixed
 * move length, and then plays the motion. When the dash finishes, ExecuteAttack times the three
 * hits and moves _CurrentWeaponStatusIndex through 0, 1, 2. While the guide is active, Update
 * steps a lock-on search that keeps _AttackTarget set to the nearest hostile in range.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MultiMeleeWeapon : WeaponBase
{
	/// <summary>
	/// Cleared at the start of each Exec and ExecSync; nothing else in this class reads or adds to
	/// it.
	/// </summary>
	public List<uint> _AttackedList = new List<uint>();

	private Vector3 mMoveVec;

	private bool _StartGuide;

	private ParticleController _MeleeGuide;

	/// <summary>
	/// Distance already covered in the current dash; Exec and ExecSync reset it to 0, and the dash
	/// callback adds to it until it reaches _MoveLenge.
	/// </summary>
	private float _NowMoveLenge;

	private float _MoveLenge;

	private float _MoveEndFrame;

	/// <summary>
	/// Slot 0 is the equipped status, slot 1 its sub weapon, slot 2 the sub weapon's sub weapon;
	/// Status returns the slot chosen by _CurrentWeaponStatusIndex.
	/// </summary>
	private WeaponStatus[] _Status = new WeaponStatus[3];

	private bool _IsMoveSuccess;

	private bool _IsSearchAttackTarget;

	private CharacterCore _AttackTarget;

	private ParticleController _LockOnParticle;

	/// <summary>
	/// Driven by hand with MoveNext from Update rather than by StartCoroutine, so it advances
	/// exactly one step per Update and stops as soon as the field is set to null.
	/// </summary>
	private IEnumerator _Coroutine;

	private int _CurrentWeaponStatusIndex;

	public override WeaponStatus Status
	{
		get
		{
			return _Status[_CurrentWeaponStatusIndex];
		}
	}

	public int CurrentWeaponStatusIndex
	{
		get
		{
			return _CurrentWeaponStatusIndex;
		}
		set
		{
			_CurrentWeaponStatusIndex = value;
			// Any out-of-range value wraps to 0, so incrementing past the third hit (index 3)
			// returns to the first status.
			if (_CurrentWeaponStatusIndex < 0 || _CurrentWeaponStatusIndex >= _Status.Length)
			{
				_CurrentWeaponStatusIndex = 0;
			}
		}
	}

	private void AttackHitProcess()
	{
		// Hits only when this weapon is the owner's current weapon, the owner has flag 128u, and
		// CheckCharacterOnJudgeRange accepts FiringRange; all targets in TargetObjList are then
		// hit.
		if (!(base.Owner.CurrentWeapon == null) && !(base.Owner.CurrentWeapon != this) && base.Owner.CheckChrFlag(128u) && base.Owner.CheckCharacterOnJudgeRange(FiringRange))
		{
			MultiMeleeWeapon multiMeleeWeapon = base.Owner.CurrentWeapon as MultiMeleeWeapon;
			foreach (CharacterCore targetObj in base.Owner.TargetObjList)
			{
				PlayHitParticle(targetObj.gameObject);
				// A boost medal is awarded before damage is applied when HitPoint minus the
				// GetDamageAddRate value would be 0 or less.
				if (targetObj.HitPoint - UtilityGame.GetDamageAddRate(base.Owner, targetObj, multiMeleeWeapon) <= 0)
				{
					SingletonByMonoBehaviour<BattleScoreManager>.Instance.AddBoostMedal(base.Owner, targetObj);
				}
				// The knockback direction points from the target toward the owner, flattened to
				// the horizontal plane and normalized.
				Vector3 direction = base.Owner.transform.position - targetObj.transform.position;
				direction.y = 0f;
				direction = direction.normalized;
				// The knockdown value is the current status's KnockDown times its boost
				// coefficient for the weapon level, truncated to int; e.g. 10 × 1.25 = 12.
				targetObj.OnDamage(base.Owner, multiMeleeWeapon, direction, (int)((float)multiMeleeWeapon.Status.KnockDown * multiMeleeWeapon.Status.GetBoostCoef(multiMeleeWeapon.Level, BoostCoefData.BoostStatusTarget.KnockDown)));
			}
		}
	}

	private void LockTargetSearch()
	{
		// Searches only if there is an owner, the owner lacks flag 1074353670u, and no target is
		// locked yet, so an existing lock is never replaced here.
		if (!(base.Owner == null) && !base.Owner.CheckChrFlag(1074353670u) && !(_AttackTarget != null))
		{
			Debug.LogError("Search Start");
			CharacterCore nearestTarget = null;
			float value = base.Owner.AttackSetting.MelleMoveLength[Status._MotionName];
			FindRangeInTargetController.Position = base.Owner.transform.position;
			// The search radius is the melee move length scaled by SearchRadTelmerio as a percentage.
			// Example: 10 * 150 * 0.01 = 15.
			FindRangeInTargetController.Range = value * (float)base.Owner.SearchRadTelmerio * 0.01f;
			// The predicate returns true for candidates to skip: null characters, those with flag
			// 2097158u or 134217728u, and those with 262144u unless the owner has it too.
			if (FindRangeInTargetController.FindNearestTargetInRange(ref nearestTarget, SingletonByMonoBehaviour<ObjectPlayer>.Instance.GetPlayerList(base.Owner.HostileTeam), (CharacterCore c) => c == null || c.CheckChrFlag(2097158u) || c.CheckChrFlag(134217728u) || (c.CheckChrFlag(262144u) && !base.Owner.CheckChrFlag(262144u))))
			{
				SetLockonTarget(nearestTarget);
				// Only the player that controls this owner broadcasts the new target, or any
				// player when offline.
				if (!PhotonController.IsOnline || base.Owner.IsNetCommunicateSelfPlayer())
				{
					base.Owner.SendPhotonSyncData(PhotonSyncObject.SyncDataType.SetTarget, Index, nearestTarget.CharType, nearestTarget.UniqueID);
				}
			}
		}
	}

	protected IEnumerator SearchLockOnCoroutine()
	{
		float waittime = 0f;
		while (true)
		{
			// Battle delta time is accumulated, and a search runs only once the total exceeds
			// BattleDefine.LOCKON_SPEED, after which it restarts from 0.
			waittime += SingletonByMonoBehaviour<TimeController>.Instance.GetBattleDeltaTime();
			if (waittime > BattleDefine.LOCKON_SPEED)
			{
				waittime = 0f;
				LockTargetSearch();
			}
			yield return 0;
		}
	}

	private IEnumerator ExecuteAttack()
	{
		// The three hits land 0.47 s, 0.73 s and 1.47 s after the dash ends; the waits are the
		// gaps between them: 0.47, 0.26 and 0.74 s.
		float firstAttack = 0.47f;
		float secondAttack = 0.73f - firstAttack;
		float thirdAttack = 1.47f - secondAttack - firstAttack;
		base.Owner.Motion.StopMotion(Status.MotionName);
		yield return new WaitForSeconds(firstAttack);
		// Before each hit, the combo is abandoned if the owner's motion has changed or the owner
		// is flagged 524806u or being pulled; later hits are then skipped too.
		if (!(base.Owner.Motion.PlayMotionTag != Status.MotionName) && !(base.Owner.CheckChrFlag(524806u) | (base.Owner as PlayerCore).IsPull))
		{
			AttackHitProcess();
			// Advancing the index after each hit makes the next hit use the next status in the
			// SubWeaponId chain.
			CurrentWeaponStatusIndex++;
			yield return new WaitForSeconds(secondAttack);
			if (!(base.Owner.Motion.PlayMotionTag != Status.MotionName) && !(base.Owner.CheckChrFlag(524806u) | (base.Owner as PlayerCore).IsPull))
			{
				AttackHitProcess();
				CurrentWeaponStatusIndex++;
				yield return new WaitForSeconds(thirdAttack);
				if (!(base.Owner.Motion.PlayMotionTag != Status.MotionName) && !(base.Owner.CheckChrFlag(524806u) | (base.Owner as PlayerCore).IsPull))
				{
					AttackHitProcess();
					CurrentWeaponStatusIndex = 0;
				}
			}
		}
	}

	protected override void SetActiveWeaponGuide(bool active)
	{
		_StartGuide = active;
		if (_StartGuide)
		{
			// The guide particle and lock-on search are created only for the player controlling
			// this owner.
			if (base.Owner.IsNetCommunicateSelfPlayer())
			{
				float value = base.Owner.AttackSetting.MelleMoveLength[Status._MotionName];
				_MeleeGuide = ParticleManager.View(base.gameObject, "EHC_MeleeGuide");
				// The guide is stretched along z to the fixed melee move length for the current
				// motion.
				_MeleeGuide.OffsetScale = new Vector3(0f, 0f, value);
				if (!PhotonController.IsOnline || base.Owner.IsNetCommunicateSelfPlayer())
				{
					_Coroutine = SearchLockOnCoroutine();
				}
			}
		}
		else
		{
			if (_MeleeGuide != null)
			{
				_MeleeGuide.Stop();
			}
			// Dropping the enumerator stops the lock-on search, because Update only advances a
			// non-null _Coroutine.
			_Coroutine = null;
		}
	}

	private void Update()
	{
		if (!SingletonByMonoBehaviour<BattleSystemManager>.HasInstance() || !SingletonByMonoBehaviour<TimeController>.HasInstance())
		{
			return;
		}
		if (ReloadTime > 0f)
		{
			ReloadTime -= SingletonByMonoBehaviour<TimeController>.Instance.GetBattleDeltaTime();
			if (ReloadTime <= 0f)
			{
				// Reload runs once, on the frame the countdown crosses 0.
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
		if (_AttackTarget != null)
		{
			// While the owner has flag 2097670u the lock is dropped and the rest of Update is
			// skipped for this frame, including the search step.
			if (base.Owner.CheckChrFlag(2097670u))
			{
				ReleaseLockonTarget();
				return;
			}
			// A target that gains flag 2097158u is released, but Update continues.
			if (_AttackTarget.CheckChrFlag(2097158u))
			{
				ReleaseLockonTarget();
			}
		}
		if (_Coroutine != null)
		{
			_Coroutine.MoveNext();
		}
		// The per-frame hit check below runs only while the owner is playing this weapon's motion.
		if (base.Owner.Motion.PlayMotionTag != Status.MotionName)
		{
			return;
		}
		if (_IsSearchAttackTarget)
		{
			AttackHitProcess();
		}
	}

	public override bool CanExecute()
	{
		// Non-player owners can always attack; for players, energy must cover the cost exactly or
		// better, e.g. 10 energy and cost 10 is allowed.
		if (!base.Owner.IsPlayer)
		{
			return true;
		}
		if (EnergyInfinite)
		{
			return true;
		}
		int num = base.Owner.Energy - EnergyCost;
		if (num < 0)
		{
			return false;
		}
		return true;
	}

	public override void SetUp(CharacterCore _owner, WeaponStatus _data)
	{
		base.SetUp(_owner, _data);
		_Status[0] = _data;
		// A missing SubWeaponId reuses the previous status, and a failed lookup falls back to
		// _data, so all three slots are always non-null.
		_Status[1] = (StringExtension.IsNullOrEmpty(_data.SubWeaponId) ? _data : ILoadJsonUserDefault<WeaponStatus>.GetInstance().Get(_data.SubWeaponId));
		if (_Status[1] == null)
		{
			_Status[1] = _data;
		}
		_Status[2] = (StringExtension.IsNullOrEmpty(_Status[1].SubWeaponId) ? _Status[1] : ILoadJsonUserDefault<WeaponStatus>.GetInstance().Get(_Status[1].SubWeaponId));
		if (_Status[2] == null)
		{
			_Status[2] = _data;
		}
		// The default dash length and end frame come from the owner's per-motion attack settings,
		// keyed by the first status's motion name.
		_MoveLenge = _owner.AttackSetting.MelleMoveLength[_data._MotionName];
		_MoveEndFrame = _owner.AttackSetting.MeleeMoveEndFrame[_data._MotionName];
		_IsMoveSuccess = false;
		// The dash step starts at the motion's MeleeMoveStartFrame; meleeObj lets the callbacks
		// check that the character's current weapon is this instance.
		ActionByCallback<CharacterCore> actionByCallback = new ActionByCallback<CharacterCore>(_owner.AttackSetting.MeleeMoveStartFrame[_data._MotionName], 99999f);
		MultiMeleeWeapon meleeObj = this;
		actionByCallback.Callback = delegate(ActionBase<CharacterCore> action, CharacterCore chr)
		{
			_IsMoveSuccess = false;
			if (chr == null || chr.CurrentWeapon == null)
			{
				return true;
			}
			if (chr.CurrentWeapon.GetInstanceID() != meleeObj.GetInstanceID())
			{
				return true;
			}
			PlayerCore playerCore = (PlayerCore)chr;
			// num is the distance still to cover; if it is already 0 or less, for example because
			// Exec set _MoveLenge to 0 at close range, the combo starts without moving.
			float num = _MoveLenge - _NowMoveLenge;
			if (num <= 0f)
			{
				playerCore.Mover.LandingToGround(Define._layer_Field);
				_IsMoveSuccess = true;
				StartCoroutine(ExecuteAttack());
				return false;
			}
			if (playerCore.CheckChrFlag(524806u) | playerCore.IsPull)
			{
				return false;
			}
			// The remaining distance is spread evenly over the frames left until _MoveEndFrame,
			// with at least 1 frame; e.g. 6 units left at frame 27 of 30 gives steps of 2.
			float num2 = _MoveEndFrame - action.Controller.FrameTime;
			if (num2 <= 1f)
			{
				num2 = 1f;
			}
			float num3 = num / num2;
			if (num3 <= 0f)
			{
				num3 = 0.1f;
			}
			mMoveVec = chr.transform.forward * num3;
			// The last step is clamped to the remaining distance, so the dash never goes past
			// _MoveLenge.
			if (_NowMoveLenge + num3 > _MoveLenge)
			{
				mMoveVec = chr.transform.forward * num;
				_NowMoveLenge = _MoveLenge;
				playerCore.Mover.MoveCheckLinecast(num, Define._layer_Field);
				playerCore.Mover.LandingToGround(Define._layer_Field);
				_IsMoveSuccess = true;
				StartCoroutine(ExecuteAttack());
				return false;
			}
			_NowMoveLenge += num3;
			// When MoveCheckLinecast returns false the dash ends early where it is, and the combo
			// starts from there.
			bool flag = playerCore.Mover.MoveCheckLinecast(num3, Define._layer_Field);
			if (!flag)
			{
				playerCore.Mover.LandingToGround(Define._layer_Field);
				StartCoroutine(ExecuteAttack());
				_IsMoveSuccess = true;
			}
			return flag;
		};
		// At the end of the motion, flag 16512u (set in Exec) is cleared and the owner is
		// grounded; if the dash had finished but distance is left, the rest is moved at once.
		_owner.Motion.AddEndActionCallback(Status.MotionName, delegate(CharacterCore chr)
		{
			if (!(chr == null) && !(chr.CurrentWeapon == null) && !(chr.CurrentWeapon.GetInstanceID() != meleeObj.GetInstanceID()))
			{
				chr.ClrChrFlag(16512u);
				chr.CurrentWeapon.PostExecute();
				PlayerCore playerCore = (PlayerCore)chr;
				playerCore.Mover.LandingToGround(Define._layer_Field);
				if (_IsMoveSuccess)
				{
					_IsMoveSuccess = false;
					if (!(playerCore.CheckChrFlag(524806u) | playerCore.IsPull) && !(_MoveLenge <= _NowMoveLenge))
					{
						playerCore.Mover.MoveCheckLinecast(_MoveLenge - _NowMoveLenge, Define._layer_Field);
					}
				}
			}
		});
		_owner.Motion.SetAction(Status.MotionName, actionByCallback);
	}

	public override void Exec(CharacterCore _target = null)
	{
		if (UseCost() && !base.Owner.CheckChrFlag(128u))
		{
			base.Owner.SetChrFlag(16512u);
			// With a locked target the dash stops 1.5 short of it, capped at the move length: with
			// a cap of 10, distances 12, 5 and 1 give 10, 3.5 and 0.
			if (_AttackTarget != null)
			{
				float value = base.Owner.AttackSetting.MelleMoveLength[Status._MotionName];
				_MoveLenge = Vector3.Distance(_AttackTarget.transform.position, base.Owner.transform.position);
				if (_MoveLenge > value)
				{
					_MoveLenge = value;
				}
				else if (_MoveLenge > 1.5f)
				{
					_MoveLenge -= 1.5f;
				}
				else
				{
					_MoveLenge = 0f;
				}
				base.Owner.transform.LookAt(_AttackTarget.transform);
			}
			else
			{
				_MoveLenge = base.Owner.AttackSetting.MelleMoveLength[Status._MotionName];
			}
			// The lock is released only after its position has been used, and the lock particle is
			// stopped immediately instead of fading.
			ReleaseLockonTarget();
			_AttackedList.Clear();
			_Coroutine = null;
			_NowMoveLenge = 0f;
			_CurrentWeaponStatusIndex = 0;
			if (_LockOnParticle != null)
			{
				_LockOnParticle.StopImmediate();
				_LockOnParticle = null;
			}
			PlayFireSE();
			PlayMotion();
		}
	}

	public override void ExecSync(string data = null)
	{
		// Replays the combo for a remote copy: it consumes the cost and restarts the dash without
		// the flag or lock-on handling that Exec does.
		if (UseCost())
		{
			_AttackedList.Clear();
			_NowMoveLenge = 0f;
			PlayMotion();
		}
	}

	public override void LevelUp()
	{
		if (EnergyCost > 0)
		{
			// Energy-using weapons refill the owner's energy before the base level-up runs.
			base.Owner.Energy = base.Owner.MaxEnergy;
		}
		base.LevelUp();
	}

	public override void Terminate()
	{
		base.Terminate();
		// Clears the in-attack flag that Exec set, in case the weapon is removed before the
		// motion's end callback runs.
		if (base.Owner.CheckChrFlag(16512u))
		{
			base.Owner.ClrChrFlag(16512u);
		}
		ReleaseLockonTarget();
	}

	public void SetLockonTarget(CharacterCore target)
	{
		if (!(target == null))
		{
			_AttackTarget = target;
			// The lock-on sound and marker are shown only to the controlling player; other clients
			// only record the target.
			if (base.Owner.IsNetCommunicateSelfPlayer())
			{
				SingletonByMonoBehaviour<AudioManager3D>.Instance.ReqSE(base.gameObject, "BTL_LOCK_ON");
				_LockOnParticle = ParticleManager.View(target.gameObject, "EHC_LockOn02");
				_LockOnParticle.UseAnimator = true;
				_LockOnParticle.INAnimeName = null;
			}
		}
	}

	public void ReleaseLockonTarget()
	{
		// Does nothing without a target, so calling it repeatedly plays the unlock sound at most
		// once.
		if (!(_AttackTarget == null))
		{
			if (_LockOnParticle != null)
			{
				_LockOnParticle.Stop();
			}
			SingletonByMonoBehaviour<AudioManager3D>.Instance.ReqSE(base.gameObject, "BTL_LOCK_OFF");
			_AttackTarget = null;
		}
	}
}
