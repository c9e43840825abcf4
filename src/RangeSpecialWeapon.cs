/*
 * Deals area damage around the owner in two ways. SearchTargetAndAttack searches hostile players,
 * hostile unit members, the opposing side's bases and all turrets within FiringRange of the owner,
 * and damages each living target it finds. A trigger capsule on a child object, built in Awake,
 * passes touched characters to OnTriggerCharacter, which damages each of them at most once between
 * EnabledCollider calls. Exec only plays sound, starts the cooldown, flags the owner and
 * optionally plays a motion, and deals no damage itself. Update counts down the reload and reuse
 * timers in battle time.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class RangeSpecialWeapon : WeaponBase
{
	//♦変数定義

	//========================
	//　内部変数
	//========================
	private CapsuleCollider			_Collider;
	/// <summary>
	/// Reusable result buffers, one per target kind. They are created in SetUp, cleared at the
	/// start of each SearchTargetAndAttack and filled through ref by FindTargetInRangeNonAlloc, so
	/// SetUp must run before any search.
	/// </summary>
	private List<PlayerCore>		_AttackTargetTelmerio;
	private List<UnitCore>			_AttackTargetSoldier;
	private List<BaseCommon>		_AttackTargetBase;
	private List<TurretCore>		_AttackTargetTurret;
	/// <summary>
	/// Only EnabledCollider clears this list, so a character that leaves and re-enters the trigger
	/// in the same window is not hit again.
	/// </summary>
	private List<CharacterCore>		_TargetList = new List<CharacterCore>();	//一度の発動でヒットしたキャラクターのリストです
	private Vector3					_ParticleOffsetScale;


	//========================
	//　メソッド
	//========================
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
		// Every hostile unit's member array is flattened into one list with null slots dropped,
		// because the range search takes a single list of UnitCore.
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
		// Non-Republic owners search the list from GetBaseList_R, and Republic owners search the
		// list from GetBaseList_E.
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
		// Turrets come from one list with no team filter, unlike the other target kinds.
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

			// The direction points from the target toward the weapon, flattened to the ground
			// plane. For a weapon at (0,1,0) and a target at (3,0,4), this gives (-3,1,-4), then
			// (-3,0,-4) after the y reset, and (-0.6,0,-0.8) after normalising.
			Vector3 dir = transform.position - targetCore.transform.position;
			dir.y = 0f;
			dir = dir.normalized;
			targetCore.OnDamage(Owner, this, dir, Status.KnockDown);
		}
	}

	//♦コリジョン

	private void SetActiveByCollider(bool active)
	{
		if (_Collider == null)
			return;
		
		_Collider.enabled = active;
	}

	private void HitProcess(CharacterCore core)
	{
		PlayHitSE(core.gameObject);
		PlayHitParticle(core.gameObject);

		Vector3 dir = transform.position - core.transform.position;
		dir.y = 0f;
		dir = dir.normalized;
		core.OnDamage(Owner, this, dir, Status.KnockDown);
	}

	/// <summary>
	/// 攻撃対象のトリガー検知
	/// </summary>
	public void OnTriggerCharacter(CharacterCore core)
	{
		// The duplicate check comes before the Death check and the hit, so repeated trigger
		// reports in one window produce no extra sound, particle or damage.
		if (_TargetList.Contains(core))
			return;

		if (core.CheckChrFlag(CharacterCore.CharacterFlags.Death))
			return;

		//ヒット時の処理
		HitProcess(core);

		//リストに加える
		_TargetList.Add(core);
	}

	//♦virtual/override
	public override void SetUp(CharacterCore _owner, WeaponStatus _data)
	{
		base.SetUp(_owner, _data);

		_AttackTargetTelmerio = new List<PlayerCore>();
		_AttackTargetSoldier = new List<UnitCore>();
		_AttackTargetBase = new List<BaseCommon>();
		_AttackTargetTurret = new List<TurretCore>();

		//エフェクトのスケール調整
		float Scale = _data.FiringRange - 1f;
		// Effect scale is FiringRange minus one on X and Z, so a range of 5 gives (4,0,4).
		_ParticleOffsetScale = new Vector3(Scale, 0f, Scale);

		//コリジョンのセットアップ
		if (_Collider != null)
		{
			// The capsule shape comes from Status: Collider.x is the radius, Collider.y is the
			// height, and Collider.z is cast to the axis index. The capsule stays disabled until
			// EnabledCollider.
			_Collider.radius = Status.Collider.x;
			_Collider.height = Status.Collider.y;
			_Collider.direction = (int)Status.Collider.z;
			_Collider.center = Status.Center;
			_Collider.enabled = false;
		}
	}

	public override void Exec(CharacterCore _target = null)
	{
		PlayFireSE();
		ReuseTime = WeaponCoolTimeRate;
		Owner.SetChrFlag(CharacterCore.CharacterFlags.FromWeaponAction);

		//任意でモーションをかける
		if (Status.MotionName != MotionTag.NONE)
			PlayMotion();
	}

	//♦エフェクト表示
	public void ShowWeaponParticle()
	{
		ParticleController Effect = ParticleManager.View(Owner.gameObject, Status.EffectName);
		Effect.OffsetScale = _ParticleOffsetScale;
	}


	//♦巨大な攻撃範囲
	public void SearchTargetAndAttack()
	{
		//リストクリア
		_AttackTargetTelmerio.Clear();
		_AttackTargetSoldier.Clear();
		_AttackTargetBase.Clear();
		_AttackTargetTurret.Clear();

		// The search reads the static Range and Position, so both are set before the four searches
		// run in turn: players, soldiers, bases, then turrets.
		FindRangeInTargetController.Range = Status.FiringRange;
		FindRangeInTargetController.Position = Owner.transform.position;
		RangeAttackTelmerio();					//ゾイドへの攻撃
		RangeAttackSoldier();				//ソルジャーへの攻撃
		RangeAttackBase();					//ベースへの攻撃
		RangeAttackTurret();				//タレットの攻撃
	}


	//♦コリジョン表示補助
	public void EnabledCollider()
	{
		_TargetList.Clear();
		SetActiveByCollider(true);
	}
	public void DisableCollider()
	{
		SetActiveByCollider(false);
	}


	void Awake()
	{
		//子オブジェクト作る
		GameObject child = new GameObject("RangeSpecial");
		// The child sits at this weapon's origin, so the trigger capsule's Center is measured from
		// here.
		child.SetParent(this, false);
		child.transform.localPosition = Vector3.zero;

		//コリジョン
		_Collider = child.AddComponent<CapsuleCollider>();
		_Collider.isTrigger = true;

		//追加でコードを動かすようのComponentも追加
		RangeSpecialSubAttack Sub = child.ReAddingComponent<RangeSpecialSubAttack>();
		// Links the helper component on the child back to this weapon.
		Sub._Parent = this;
	}

	public void Update()
	{
		//リロード
		if (ReloadTime > 0f)
		{
			// Reload runs once, when the timer crosses zero. ReuseTime is instead clamped to zero.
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
}
