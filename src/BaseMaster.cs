/*
 * Runs one team's master base in battle. Initialize adds a trigger collider and a kinematic
 * rigidbody, registers an HP gauge, fills the effect names with the team and creates the medal
 * timer. UpdateMain runs each frame only during the main battle phase: it advances the base state,
 * searches for targets, attacks, turns the turret and flags nearby own-team players. Damage and
 * recovery are synced over Photon. When HP runs out, DamageCoroutine starts DeathCoroutine, which
 * stages the base's destruction, records the winner and deactivates the object.
 * DeathCoroutineToRetry runs the same sequence once the retry dialog closes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using static LoadJsons_EndBattle;
using UnityEngine;

public class BaseMaster : BaseCommon
{
	/// <summary>
	/// The {0} is filled with OwnTeam in Initialize, so these names are only usable after
	/// Initialize has run.
	/// </summary>
	private string mHalfDamageEffectName = "EHC_{0}BaseHalfDamage";

	private string mMajorDamageEffectName = "EHC_{0}BaseMajorDamage";

	/// <summary>
	/// The damage-state particle currently shown, or null when none is. ViewDamegaStateEffect
	/// creates one only while this is null, and OnRecovery clears it once HP is back above half.
	/// </summary>
	private ParticleController mDamegaStateEffect;

	/// <summary>
	/// Created in Initialize; UpdateMain uses it to pace the medal supply.
	/// </summary>
	private IntervalController _MedalInterval;

	private void Start()
	{
		LaneID = 2;
	}

	public override void Initialize()
	{
		// The team value is shifted into bit 28 and above, leaving the lower 28 bits zero; a team
		// value of 1 gives 0x10000000.
		UniqueID = (uint)(int)OwnTeam << 28;
		SetDamageBorder();
		// A trigger capsule along the X axis (direction 0), with radius 1.8 and height 7. The
		// kinematic, gravity-free rigidbody lets Unity report trigger contacts without physics
		// moving the base.
		CapsuleCollider capsuleCollider = base.gameObject.AddComponent<CapsuleCollider>();
		capsuleCollider.isTrigger = true;
		capsuleCollider.radius = 1.8f;
		capsuleCollider.height = 7f;
		capsuleCollider.direction = 0;
		Rigidbody rigidbody = base.gameObject.AddComponent<Rigidbody>();
		rigidbody.isKinematic = true;
		rigidbody.useGravity = false;
		DestructionArea = 20f;
		base.Initialize();
		UIViewByHPGauge component = SingletonByMonoBehaviour<BattleUIManager>.Instance.RegisterUI<UIViewByHPGauge>(base.gameObject.name, "Layer3D");
		component.Target = this;
		Vector3 gAUGE_OFFSET_BASEMASTER = BattleDefine.GAUGE_OFFSET_BASEMASTER;
		// For a player on the Empire team the gauge's z offset is mirrored.
		if (SingletonByMonoBehaviour<ObjectPlayer>.Instance.IsTeam(ChrDefine.UnitTeam.Empire))
		{
			gAUGE_OFFSET_BASEMASTER.z *= -1f;
		}
		component.OffsetAnchor = gAUGE_OFFSET_BASEMASTER;
		component.SetScale(new Vector3(10f, 10f, 10f));
		mHalfDamageEffectName = mHalfDamageEffectName.Replacement(OwnTeam);
		mMajorDamageEffectName = mMajorDamageEffectName.Replacement(OwnTeam);
		_MedalInterval = new IntervalController();
		_MedalInterval.Interval = BattleDefine.ZOIDSMEDAL_SUPPLY_INTERVAL;
		IsMasterBase = true;
		base.gameObject.layer = LayerMask.NameToLayer("Layer3D");
		SetChrFlag(1u);
	}

	protected override void CheckBaseState()
	{
		// DAMAGE moves to MAJOR_DAMAGE once, when HP drops below the border fraction of max.
		// MAJOR_DAMAGE stays put, and every other state is handled by the base class.
		switch (BaseState)
		{
		case eBaseState.DAMAGE:
			// For example, with MaxHitPoint 1000 and a border of 0.3, the switch happens when
			// HitPoint falls below 300.
			if (HitPoint < (float)MaxHitPoint * ChrDefine.BASE_INFORMATION_BORDER)
			{
				// Only players on this base's own team see the major-damage message.
				if (SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar.OwnTeam == OwnTeam)
				{
					UIViewByInformation onlyUI = SingletonByMonoBehaviour<BattleUIManager>.Instance.GetOnlyUI<UIViewByInformation>();
					onlyUI.MessageIndex = Messages.get(LocationEntityBase<QuestMainMenu>.getInstance().transform, "BaseMajorDamage.Master");
					onlyUI.SetActive(true);
				}
				SetBaseState(eBaseState.MAJOR_DAMAGE);
			}
			break;
		case eBaseState.MAJOR_DAMAGE:
			break;
		default:
			base.CheckBaseState();
			break;
		}
	}

	protected override void UpdateMain()
	{
		if (!BattleProcessController.IsBattleMain)
		{
			return;
		}
		CheckBaseState();
		if (!IsDeath)
		{
			SearchTelmerio();
			SearchUnit();
			SearchUnit_Siege();
			UpdateCreateUnit(false);
			UpdateAttack();
			CheckSearchDistance();
			CheckOwnTeamTelmerioInside();
			Status.UpdateMain();
			// Medals are supplied only on clients whose playable character belongs to this team.
			if (SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar.OwnTeam != OwnTeam)
			{
				return;
			}
			if (MedalSupply != 0 && _MedalInterval.UpdateTime(true))
			{
				SingletonByMonoBehaviour<BattleScoreManager>.Instance.AddBoostMedal(MedalSupply);
			}
		}
	}

	public override void OnDamage(int _point, int _downpoint = 0, bool multiHit = false, bool rev = false)
	{
		if (!CheckChrFlag(270540806u))
		{
			// Online, damage is applied directly only by the client that owns network
			// communication; other clients apply it only when rev is true.
			if (!rev && PhotonController.IsOnline && !IsNetCommunicateSelfPlayer())
			{
				return;
			}
			SendPhotonSyncData(PhotonSyncObject.SyncDataType.Damage, _point, _downpoint, (!multiHit) ? 0 : 1);
			// Damage is raised to at least 1. The attacker's score uses num2, capped at the
			// remaining HP, while HitPoint loses the uncapped value. With HP 50 and a hit of 80,
			// the score gains 50 and HP becomes -30 until DamageCoroutine sets it to 0.
			int num = _point;
			if (num < 1)
			{
				num = 1;
			}
			int num2 = num;
			if (num2 >= HitPoint)
			{
				num2 = HitPoint;
			}
			if (null != LastAttacker)
			{
				PlayerCore playerCore = SingletonByMonoBehaviour<ObjectPlayer>.Instance.GetPlayerCore(LastAttacker.UniqueID);
				if (null != playerCore)
				{
					playerCore.ScoreCtrl.AddGiveDamage(num2);
				}
			}
			if (IsNetCommunicateSelfPlayer())
			{
				SingletonByMonoBehaviour<BattleScoreManager>.Instance.AddtPointByBaseMasterDamage(this, num);
			}
			HitPoint -= num;
			// This override ignores the damage value and only tries to show the half-damage
			// effect.
			CheckDown(_downpoint);
			StartCoroutine(DamageCoroutine(multiHit));
		}
	}

	public override void OnRecovery(int _point, bool rev = false)
	{
		// Recovery follows the same guards as damage, then clamps HP to MaxHitPoint.
		if (CheckChrFlag(2097154u))
		{
			return;
		}
		if (!rev && PhotonController.IsOnline && !IsNetCommunicateSelfPlayer())
		{
			return;
		}
		SendPhotonSyncData(PhotonSyncObject.SyncDataType.Recovery, _point);
		HitPoint += _point;
		if (HitPoint >= MaxHitPoint)
		{
			HitPoint = MaxHitPoint;
		}
		if ((float)HitPoint > (float)MaxHitPoint * ChrDefine.HALF_DAMAGE_RATIO && mDamegaStateEffect != null)
		{
			mDamegaStateEffect.StopImmediate();
			mDamegaStateEffect = null;
		}
	}

	/// <summary>
	/// Returns true only when it creates the effect: HP is at or below the half ratio, HP is above
	/// zero, and no effect is already shown. With max 1000 and a ratio of 0.5, 500 HP shows the
	/// effect and 501 does not.
	/// </summary>
	public bool ViewDamegaStateEffect()
	{
		if ((float)HitPoint > (float)MaxHitPoint * ChrDefine.HALF_DAMAGE_RATIO || mDamegaStateEffect != null)
		{
			return false;
		}
		if (HitPoint <= 0)
		{
			return false;
		}
		mDamegaStateEffect = ParticleManager.View(base.gameObject, mHalfDamageEffectName);
		return true;
	}

	protected override void CheckDown(int damage)
	{
		ViewDamegaStateEffect();
	}

	protected override IEnumerator DeathCoroutine(bool playAnime)
	{
		// SetChrFlag(6u) below includes the 4 bit, so a second run stops here.
		if (CheckChrFlag(4u))
		{
			yield break;
		}
		SetChrFlag(6u);
		UIViewByWarning onlyUI = SingletonByMonoBehaviour<BattleUIManager>.Instance.GetOnlyUI<UIViewByWarning>();
		// Destruction staging waits until the warning UI and any camera animation have finished.
		while (onlyUI.ActiveUI || SingletonByMonoBehaviour<BattleSystemManager>.Instance.IsCameraAnimation)
		{
			yield return 0;
		}
		BattleSystemManager.IsMasterBaseDestroyed = true;
		SystemBase<BattleObjectController>.Instance.OffBattlePanel(false);
		SingletonByMonoBehaviour<AudioManager3D>.Instance.ReqSE(base.gameObject, "BTL_MBASEDMG_2");
		SingletonByMonoBehaviour<BattleSystemManager>.Instance.BattleStaging();
		SingletonByMonoBehaviour<BattleScoreManager>.Instance.FinishReason = FinishReason.BaseDestory;
		SingletonByMonoBehaviour<BattleScoreManager>.Instance.WinnerTeam = HostileTeam;
		// Runs when the break-base camera finishes; tutorial battles skip settlement.
		Action callback2 = delegate
		{
			if (!SingletonByMonoBehaviour<BattleSystemManager>.Instance.IsTutorialBattle)
			{
				SingletonByMonoBehaviour<BattleSystemManager>.Instance.BattleSettled();
			}
		};
		// The camera order chosen depends on whether the local player owns this base.
		bool cameraOrderFriend = OwnTeam == SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar.OwnTeam;
		new CameraEntity_TargetTelegram().SetCallback(callback2).Set((!cameraOrderFriend) ? CameraEntity_Default.CameraOrder.breakbase_enemy.ToString() : CameraEntity_Default.CameraOrder.breakbase_friend.ToString(), new GameObject[] { base.gameObject, SingletonByMonoBehaviour<BattleUIManager>.Instance.gameObject }, true, false);
		BaseMaster bm = this;
		yield return new WaitForSeconds(0.5f);
		// An active damage effect is stopped and allowed to finish before the major-damage effect
		// starts, so the two never overlap.
		if (mDamegaStateEffect == null)
		{
			mDamegaStateEffect = ParticleManager.View(base.gameObject, mMajorDamageEffectName);
			bm.UnitDestruction();
			SystemBase<BaseController>.Instance.RemoveBase(bm);
		}
		else
		{
			mDamegaStateEffect.Stop(null);
			while (mDamegaStateEffect.isPlaying)
			{
				yield return 0;
			}
			mDamegaStateEffect = ParticleManager.View(base.gameObject, mMajorDamageEffectName);
			bm.UnitDestruction();
			SystemBase<BaseController>.Instance.RemoveBase(bm);
		}
		// Hides the object named houdai_ followed by the first letter of the team name, if it
		// exists.
		GameObject x = GameObject.Find("houdai_{0}".Replacement(OwnTeam.ToString().Substring(0, 1)));
		if (x != null)
		{
			x.SetActive(false);
		}
		Status.RemoveEnchantAll();
		mDamegaStateEffect = null;
		// Deactivating the object stops its coroutines in Unity, so the last yield is never
		// resumed.
		base.gameObject.SetActive(false);
		yield return 0;
	}

	protected override IEnumerator DeathCoroutineToRetry(bool playAnime)
	{
		// Waits for the retry dialog to close; if the battle is ending for retry, the base is not
		// destroyed.
		while (SingletonByMonoBehaviour<RetryDialog>.Instance.GetActive())
		{
			yield return 0;
		}
		if (!SingletonByMonoBehaviour<BattleSystemManager>.Instance.IsEndBattleToRetry)
		{
			if (CheckChrFlag(4u))
			{
				yield break;
			}
			SetChrFlag(6u);
			BattleSystemManager.IsMasterBaseDestroyed = true;
			SystemBase<BattleObjectController>.Instance.OffBattlePanel(false);
			SingletonByMonoBehaviour<AudioManager3D>.Instance.ReqSE(base.gameObject, "BTL_MBASEDMG_2");
			SingletonByMonoBehaviour<BattleSystemManager>.Instance.BattleStaging();
			SingletonByMonoBehaviour<BattleScoreManager>.Instance.FinishReason = FinishReason.BaseDestory;
			SingletonByMonoBehaviour<BattleScoreManager>.Instance.WinnerTeam = HostileTeam;
			Action callback2 = delegate
			{
				if (!SingletonByMonoBehaviour<BattleSystemManager>.Instance.IsTutorialBattle)
				{
					SingletonByMonoBehaviour<BattleSystemManager>.Instance.BattleSettled();
				}
			};
			bool cameraOrderFriend = OwnTeam == SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar.OwnTeam;
			new CameraEntity_TargetTelegram().SetCallback(callback2).Set((!cameraOrderFriend) ? CameraEntity_Default.CameraOrder.breakbase_enemy.ToString() : CameraEntity_Default.CameraOrder.breakbase_friend.ToString(), new GameObject[] { base.gameObject, SingletonByMonoBehaviour<BattleUIManager>.Instance.gameObject }, true, false);
			BaseMaster bm = this;
			yield return new WaitForSeconds(0.5f);
			if (mDamegaStateEffect == null)
			{
				mDamegaStateEffect = ParticleManager.View(base.gameObject, mMajorDamageEffectName);
				bm.UnitDestruction();
				SystemBase<BaseController>.Instance.RemoveBase(bm);
			}
			else
			{
				mDamegaStateEffect.Stop(null);
				while (mDamegaStateEffect.isPlaying)
				{
					yield return 0;
				}
				mDamegaStateEffect = ParticleManager.View(base.gameObject, mMajorDamageEffectName);
				bm.UnitDestruction();
				SystemBase<BaseController>.Instance.RemoveBase(bm);
			}
			GameObject x = GameObject.Find("houdai_{0}".Replacement(OwnTeam.ToString().Substring(0, 1)));
			if (x != null)
			{
				x.SetActive(false);
			}
			Status.RemoveEnchantAll();
			mDamegaStateEffect = null;
			base.gameObject.SetActive(false);
			yield return 0;
		}
	}

	protected override IEnumerator DamageCoroutine(bool multiHit)
	{
		// Exits if the component was destroyed or deactivated before the coroutine ran.
		if (!this || !base.gameObject.activeInHierarchy)
		{
			yield break;
		}
		SingletonByMonoBehaviour<AudioManager3D>.Instance.ReqSE(base.gameObject, "BTL_BASEDMG");
		// While alive, a hit only plays the damage effect. Otherwise HP is zeroed, and only the
		// client that owns network communication starts the death and sends the Death sync.
		if (!IsDeath && HitPoint > 0)
		{
			ParticleManager.View(base.gameObject, "EHC_MasterBaseDamage");
			yield break;
		}
		HitPoint = 0;
		if (!IsNetCommunicateSelfPlayer())
		{
			yield break;
		}
		if (SingletonByMonoBehaviour<BattleSystemManager>.Instance.IsTutorialBattle && SingletonByMonoBehaviour<TutorialSystemManager>.HasInstance())
		{
			SingletonByMonoBehaviour<TutorialSystemManager>.Instance.DestroyGuideArrow();
		}
		// The death animation flag is passed as true only when both 512 and 65536 flags are set.
		if (!base.CheckChrFlag(512u) || !base.CheckChrFlag(65536u))
		{
			StartCoroutine(DeathCoroutine(playAnime: false));
		}
		else
		{
			StartCoroutine(DeathCoroutine(playAnime: true));
		}
		SendPhotonSyncData(PhotonSyncObject.SyncDataType.Death);
	}

	/// <summary>
	/// Recomputed every frame: sets flag 131072 on own-team players closer than _distance and
	/// clears it on the rest.
	/// </summary>
	private void CheckOwnTeamTelmerioInside(float _distance = 20f)
	{
		float num = 0f;
		PlayerCore[] playerList = SingletonByMonoBehaviour<ObjectPlayer>.Instance.GetPlayerList(OwnTeam);
		foreach (PlayerCore playerCore in playerList)
		{
			num = Vector3.Distance(base.transform.position, playerCore.transform.position);
			if (num < _distance)
			{
				playerCore.SetChrFlag(131072u);
			}
			else
			{
				playerCore.ClrChrFlag(131072u);
			}
		}
	}

	/// <summary>
	/// The muzzle's parent pitches (X) and its grandparent yaws (Y). With no target, the turret
	/// returns to the base's forward direction, and returns false at once if both angles are
	/// already zero. With a target, it aims at the target's "breast_j003" joint. It turns at most
	/// BASE_LOCKON_TURN times deltaTime per frame and returns true only when it snaps onto the aim.
	/// </summary>
	protected bool UpdateRotetoWeapon()
	{
		WeaponBase weaposData = GetWeaposData(0);
		Transform transform = weaposData.MuzzlePeek.transform;
		GameObject parent = transform.GetParent();
		GameObject parent2 = parent.GetParent();
		Vector3 from;
		Vector3 to;
		float num;
		float num2;
		Quaternion quaternion;
		Vector3 eulerAngles;
		if (AttackTarget == null)
		{
			Vector3 eulerAngles2 = parent.transform.eulerAngles;
			if (eulerAngles2.x == 0f)
			{
				Vector3 eulerAngles3 = parent2.transform.eulerAngles;
				if (eulerAngles3.y == 0f)
				{
					return false;
				}
			}
			from = base.transform.TransformDirection(Vector3.forward);
			to = transform.TransformDirection(Vector3.forward);
			num = Vector3.Angle(to, from);
			num2 = ChrDefine.BASE_LOCKON_TURN * Time.deltaTime;
			quaternion = Quaternion.LookRotation(from);
			eulerAngles = quaternion.eulerAngles;
		}
		else
		{
			GameObject joint = ModelJointCashier.GetJoint(AttackTarget.gameObject, "breast_j003", 10);
			from = joint.transform.position - transform.position;
			to = transform.TransformDirection(Vector3.forward);
			num = Vector3.Angle(to, from);
			num2 = ChrDefine.BASE_LOCKON_TURN * Time.deltaTime;
			quaternion = Quaternion.LookRotation(from);
			eulerAngles = quaternion.eulerAngles;
		}
		if (num <= num2)
		{
			parent.transform.SetEulerAnglesX(eulerAngles.x);
			parent2.transform.SetEulerAnglesY(eulerAngles.y);
			return true;
		}
		// This is the fraction of the remaining turn covered this frame. A 30 degree gap with a 6
		// degree step slerps 0.2 of the way.
		float num3 = num2 / num;
		Vector3 eulerAngles4 = parent.transform.eulerAngles;
		Vector3 euler = new Vector3(eulerAngles4.x, parent2.transform.eulerAngles.y, 0f);
		eulerAngles = Quaternion.Slerp(Quaternion.Euler(euler), quaternion, num3).eulerAngles;
		parent.transform.SetEulerAnglesX(eulerAngles.x);
		parent2.transform.SetEulerAnglesY(eulerAngles.y);
		return false;
	}

	public void UpdateAttack()
	{
		// Weapon 0 fires every AttackInterval seconds while a target exists; on a firing frame the
		// turret does not turn. Losing the target resets the timer.
		if (AttackTarget != null)
		{
			AttackTime += Time.deltaTime;
			if (AttackTime >= AttackInterval)
			{
				AttackTime = 0f;
				GetWeaposData(0).Exec(AttackTarget);
				return;
			}
		}
		else
		{
			AttackTime = 0f;
		}
		UpdateRotetoWeapon();
	}
}
