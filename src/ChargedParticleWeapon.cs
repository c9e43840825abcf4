/*
 * Runs a charged laser attack that is tied to one owner motion. SetUp hooks the motion's start and
 * end callbacks and a late action. Exec stores the target and plays the motion. The start callback
 * then spawns the beam with its collider off and keeps it in mWeaponInstance. The end callback,
 * the late action or Terminate releases it, and EnabledCollider and DisableCollider switch its
 * hits on and off in between.
 */
using UnityEngine;

/// <summary>
/// チャージレーザー武装.
/// </summary>
class ChargedParticleWeapon : WeaponBulletBase
{
	/// <summary>攻撃中フラグ</summary>
	private const uint FLAG_ATTACK = 128u;

	private BulletBase mWeaponInstance = null;
	private CharacterCore mTargetObj = null;

	/// <summary>
	/// 武器の生成.
	/// </summary>
	/// <param name="_owner"></param>
	/// <param name="data"></param>
	public override void SetUp(CharacterCore _owner, WeaponStatus _data)
	{
		base.SetUp(_owner, _data);

		// Weapons of any other kind get only the base setup and none of the callbacks below.
		if (_data.Kind != WeaponKind.ChargedParticle) return;

		// モーション開始に呼ばれるコールバックを登録
		Owner.Motion.AddStartActionCallback(_data.MotionName, (CharacterCore chr) =>
		{
			// リソース作成
			chr.SetChrFlag(FLAG_ATTACK);
			if (((GeneralCore)Owner).EffectBody != null)
			{
				//ロボット側のエフェクト

				((GeneralCore)Owner).EffectBody.Animator.SetTrigger("STRONG");
			}
			// mTargetObj is the target that Exec stored just before the motion started.
			mWeaponInstance = CreateBullet(mTargetObj, false/*falseだとプレイヤーのレーザーが消える*/);
			// 直後にコリジョンを無効にする
			mWeaponInstance.SetActiveByCollider(false);

			SingletonByMonoBehaviour<AudioManager3D>.Instance.ReqSE(chr.gameObject, "LASER_SP_TOP");
		});

		// モーション終了に呼ばれるコールバックを登録
		Owner.Motion.AddEndActionCallback(_data.MotionName, (CharacterCore chr) =>
		{
			chr.ClrChrFlag(FLAG_ATTACK);
			if (mWeaponInstance != null)
			{
				SingletonByMonoBehaviour<AudioManager3D>.Instance.StopSE("LASER_SP_LOOP");
				mWeaponInstance.ReleaseBullet();
				mWeaponInstance = null;
			}
		});

		// ラストキックアクション
		var lastKickAction = new ActionByCallback<CharacterCore>(_owner.AttackSetting.MeleeMoveStartFrame[_data._MotionName], 99999f);
		// Releases the beam early at the motion's melee move start frame and stops the loop sound.
		// When the beam is already gone it does nothing, and it returns false on both paths.
		lastKickAction.Callback = (ActionBase<CharacterCore> action, CharacterCore chr) =>
		{
			if (mWeaponInstance == null)
			{
				return false;
			}

			SingletonByMonoBehaviour<AudioManager3D>.Instance.StopSE("LASER_SP_LOOP");
			mWeaponInstance.ReleaseBullet();
			mWeaponInstance = null;

			return false;
		};
		Owner.Motion.SetAction(_data.MotionName, lastKickAction);
		CreateBullet(null);
	}

	/// <summary>
	/// 武器の起動.
	/// </summary>
	/// <param name="_target"></param>
	public override void Exec(CharacterCore _target = null)
	{
		if (Owner.CurrentWeapon == null)
		{
			return;
		}

		// Stored before PlayMotion because the start callback reads it when it creates the beam.
		mTargetObj = _target;

		Owner.Motion.PlayMotion(Owner.CurrentWeapon.Status.MotionName, false);
	}

	public override void Terminate()
	{
		if (Owner.CurrentWeapon == null)
		{
			return;
		}

		if (Owner.Motion.PlayMotionTag == Owner.CurrentWeapon.Status.MotionName)
		{
			Owner.Motion.StopMotion(Owner.CurrentWeapon.Status.MotionName, false);
		}

		if (mWeaponInstance == null)
		{
			return;
		}
		mWeaponInstance.ReleaseBullet();
		mWeaponInstance = null;
		base.Terminate();
	}

	/// <summary>
	/// コリジョンを表示.
	/// </summary>
	public virtual void EnabledCollider()
	{
		if (mWeaponInstance == null)
		{
			return;
		}
		// Beam hits stay off from the moment the start callback creates the beam until this runs.
		mWeaponInstance.SetActiveByCollider(true);
	}

	/// <summary>
	/// コリジョンを無効にします.
	/// </summary>
	public virtual void DisableCollider()
	{
		if (mWeaponInstance == null)
		{
			return;
		}
		mWeaponInstance.SetActiveByCollider(false);
	}
}
