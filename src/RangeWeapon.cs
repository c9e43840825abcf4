/*
 * Area attack weapon that spends energy in Exec and applies damage when SearchTargetAndAttack
 * runs. The search is centred on the owner, limited by FiringRange, and its target kinds depend on
 * Status.Attribute. SearchTargetAndAttack and ShowWeaponParticle both act only when the owner's
 * current weapon is a RangeWeapon with the same Index. Before each hit, RangeAttack checks whether
 * the damage would finish the target and, if so, awards the owner a boost medal. The range guide
 * is drawn only for the local self player and is scaled to the range diameter.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class RangeWeapon : WeaponBase
{
	/// <summary>
	/// Per-kind result buffers, created in SetUp and reused by every search.
	/// </summary>
	private List<PlayerCore> _AttackTargetTelmerio;
	private List<UnitCore> _AttackTargetSoldier;
	private List<BaseCommon> _AttackTargetBase;
	private List<TurretCore> _AttackTargetTurret;
	/// <summary>
	/// The live guide particle. It is stopped before a new one is shown and whenever the guide is
	/// hidden.
	/// </summary>
	private ParticleController _AttackGuide;
	private Vector3 _ParticleOffsetScale;

	/// <summary>
	/// ゾイドの検索を行います
	/// </summary>
	private void RangeAttackTelmerio()
	{
		if (FindRangeInTargetController.FindTargetInRangeNonAlloc(ref _AttackTargetTelmerio, SingletonByMonoBehaviour<ObjectPlayer>.Instance.GetPlayerList(Owner.HostileTeam)))
			RangeAttack(_AttackTargetTelmerio);
	}
	/// <summary>
	/// ソルジャーの検索を行います
	/// </summary>
	private void RangeAttackSoldier()
	{
		// Hostile unit members are gathered into one list, with null slots dropped, before the
		// range search.
		List<CharacterUnit> UnitList = UnitController.Instance.GetUnitList(Owner.HostileTeam);
		List<UnitCore> UnitCoreList = new List<UnitCore>();
		foreach (CharacterUnit Unit in UnitList)
			foreach (UnitCore chr in Unit.GetUnitArray())
			{
				if (chr == null)
					continue;

				UnitCoreList.Add(chr);
			}
		if (FindRangeInTargetController.FindTargetInRangeNonAlloc(ref _AttackTargetSoldier, UnitCoreList))
			RangeAttack(_AttackTargetSoldier);
	}
	/// <summary>
	/// Baseの攻撃を行います
	/// </summary>
	private void RangeAttackBase()
	{
		// Non-Republic owners target the GetBaseList_R bases, and Republic owners target the
		// GetBaseList_E bases.
		List<BaseCommon> targetList = (Owner.OwnTeam != ChrDefine.UnitTeam.Republic) ?
			BaseController.Instance.GetBaseList_R() : BaseController.Instance.GetBaseList_E();

		if (FindRangeInTargetController.FindTargetInRangeNonAlloc(ref _AttackTargetBase, targetList))
			RangeAttack(_AttackTargetBase);
	}
	/// <summary>
	/// タレットの攻撃を行います
	/// </summary>
	private void RangeAttackTurret()
	{
		List<TurretCore> targetList = TurretController.Instance.GetTurretList();

		if (FindRangeInTargetController.FindTargetInRangeNonAlloc(ref _AttackTargetTurret, targetList))
			RangeAttack(_AttackTargetTurret);
	}
	/// <summary>
	/// 対象に攻撃を行います
	/// </summary>
	/// <param name="targetList">対象リスト</param>
	private void RangeAttack<T>(List<T> targetList) where T : CharacterCore
	{
		foreach (T targetCore in targetList)
		{
			if (targetCore == null)
				continue;

			//すでに死亡しているキャラには何もしない
			if (targetCore.CheckChrFlag(CharacterCore.CharacterFlags.Death))
				continue;

			// A medal is awarded when the target has none of the listed flags and HitPoint minus
			// GetDamageAddRate is zero or less. For example, HitPoint 30 against a value of 40
			// gives -10, which qualifies. The check runs before OnDamage, so HitPoint is still the
			// value before the hit.
			if (!targetCore.CheckChrFlag(CharacterCore.CharacterFlags.Death | CharacterCore.CharacterFlags.Invincible | CharacterCore.CharacterFlags.NoDamage | CharacterCore.CharacterFlags.Respawn | CharacterCore.CharacterFlags.Escape)
				&& targetCore.HitPoint - UtilityGame.GetDamageAddRate(Owner, targetCore, this) <= 0)
				SingletonByMonoBehaviour<BattleScoreManager>.Instance.AddBoostMedal(Owner, targetCore);

			Vector3 dir = transform.position - targetCore.transform.position;
			dir.y = 0f;
			dir = dir.normalized;
			targetCore.OnDamage(Owner, this, dir, Status.KnockDown);
		}
	}

	/// <summary>
	/// 使用効果を行うウェポンかどうか
	/// </summary>
	private bool CheckUseWeapon()
	{
		//基本的には再生までやるが
		//現在装備中のウェポンなら効果をかける

		//現在装備中のウェポンがレンジウエポンでないなら何もしない
		RangeWeapon extend = Owner.CurrentWeapon as RangeWeapon;
		// Any other equipped weapon type, or a RangeWeapon with a different Index, returns false,
		// so only the matching equipped weapon shows effects or deals damage.
		if (extend == null)
			return false;

		//現在装備中のウェポン左右とメインのインデックスが同じにならないか
		if (extend.Index != this.Index)
			return false;

		return true;
	}

	//♦コスト判定
	public override bool CanExecute()
	{
		if (EnergyInfinite)
			return true;
		
		// Passes when Energy is at least EnergyCost. Energy 10 with cost 10 leaves 0 and passes,
		// while cost 11 fails.
		int cost = Owner.Energy - EnergyCost;
		if(cost < 0)
			return false;
		
		return true;
	}
	
	protected override void SetActiveWeaponGuide(bool active)
	{
		if (active)
		{
			// Other players' weapons draw no guide on this client.
			if (!Owner.IsNetCommunicateSelfPlayer())
				return;

			//表示するガイドはすでに前のが有効な状態であったら、消す
			if (_AttackGuide != null)
				_AttackGuide.Stop();

			//ガイド出す
			_AttackGuide = ParticleManager.View(gameObject, "EHC_RepairGuide");
			_AttackGuide.UseAnimator = true;

			//エフェクトのスケール調整
			float Scale = Status.FiringRange*2 - 1f;
			// The guide uses the diameter: FiringRange times 2 minus 1, so a range of 5 gives
			// (9,0,9), while the activation effect in SetUp uses FiringRange minus 1.
			_AttackGuide.OffsetScale = new Vector3(Scale, 0f, Scale);
		}
		else if (_AttackGuide != null)
			_AttackGuide.Stop();
	}

	public override void SetUp(CharacterCore _owner, WeaponStatus _data)
	{
		base.SetUp(_owner, _data);

		_AttackTargetTelmerio = new List<PlayerCore>();
		_AttackTargetSoldier = new List<UnitCore>();
		_AttackTargetBase = new List<BaseCommon>();
		_AttackTargetTurret = new List<TurretCore>();

		//エフェクトのスケール調整
		float Scale = _data.FiringRange - 1f;
		_ParticleOffsetScale = new Vector3(Scale, 0f, Scale);
	}

	public override void Exec(CharacterCore _target = null)
	{
		// UseCost is reached only after this check passes, and the cooldown and motion start only
		// after that.
		if (!CanExecute())
			return;

		//SEの再生
		PlayFireSE();

		//1回使う
		UseCost();

		ReuseTime = WeaponCoolTimeRate;
		Owner.SetChrFlag(CharacterCore.CharacterFlags.FromWeaponAction);
		PlayMotion();
	}

	//♦update
	public void Update()
	{
		//リロード
		if (ReloadTime > 0f)
		{
			ReloadTime -= TimeController.Instance.GetBattleDeltaTime();
			if (ReloadTime <= 0f)
				Reload();
		}

		//リユース
		if (ReuseTime > 0f)
		{
			ReuseTime -= TimeController.Instance.GetBattleDeltaTime();
			if (ReuseTime <= 0f)
				ReuseTime = 0f;
		}
	}

	public void ShowWeaponParticle()
	{
		//エフェクト表示
		if (!CheckUseWeapon())
			return;

		ParticleController Effect = ParticleManager.View(Owner.gameObject, Status.EffectName);
		Effect.OffsetScale = _ParticleOffsetScale;
	}

	public void SearchTargetAndAttack()
	{
		if (!CheckUseWeapon())
			return;

		//リストクリア
		_AttackTargetTelmerio.Clear();
		_AttackTargetSoldier.Clear();
		_AttackTargetBase.Clear();
		_AttackTargetTurret.Clear();

		FindRangeInTargetController.Range = Status.FiringRange;
		FindRangeInTargetController.Position = Owner.transform.position;
		// Telmerio hits only players, Soldier hits only unit members, and Free also adds bases.
		// Any other attribute skips all three, but turrets are searched in every case.
		switch (Status.Attribute)
		{
			case WeaponStatus.WeaponAttribute.Telmerio:
				RangeAttackTelmerio();						//ゾイドへの攻撃
				break;
			case WeaponStatus.WeaponAttribute.Soldier:
				RangeAttackSoldier();					//ソルジャーへの攻撃
				break;
			case WeaponStatus.WeaponAttribute.Free:
				RangeAttackTelmerio();						//ゾイドへの攻撃
				RangeAttackSoldier();					//ソルジャーへの攻撃
				RangeAttackBase();						//ベースへの攻撃
				break;
		}
		RangeAttackTurret();							//タレットの攻撃
	}
}
