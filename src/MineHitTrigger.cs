/*
 * Turns a fired bullet into a mine. Setup reads the ballistic kind and lifetime, turns off the
 * bullet's timed release and impact explosion, and lands a BallisticKind.Put mine at once. Update
 * lands other kinds when FiringTime reaches LifeTime and explodes the mine when the timer runs
 * out. After landing, it also explodes the mine early when SerachTarget finds a hostile within
 * FiringRange. Explosion syncs a locally triggered blast, then RangeAttack damages hostile
 * players, unit members, bases and turrets within HitRange. Contacts made before landing are held
 * and replayed by Landing.
 */
using UnityEngine;
using System.Collections.Generic;

public class MineHitTrigger : HitTriggerBase
{
	/*----------------------------------------------------
		public variables
	----------------------------------------------------*/
	public WeaponStatus.WeaponAttribute WeaponAttribute
	{
		get{ return _WeaponAttribute; }
		set{ _WeaponAttribute = value; }
	}

	public int Index
	{
		get{ return _Index; }
		set{ _Index = value; }
	}

	/*----------------------------------------------------
		private variables
	----------------------------------------------------*/
	private const uint SkipTargetFlag		= 2u;
	private const uint InvalidTargetFlags	= 270540806u;
	private const uint SearchExcludeFlags	= 2097670u;

	/// <summary>
	/// The FiringTime value at which the mine explodes. It starts as LifeTime and is shifted by the
	/// FiringTime at landing.
	/// </summary>
	private float _TimeToExplosion;
	private bool _IsLanding;
	/// <summary>
	/// A character touched before landing, kept so that Landing can test it once the mine is down.
	/// OnTriggerExit clears it.
	/// </summary>
	private CharacterCore _ContactingCore;
	private BallisticKind _Ballistic;
	private List<PlayerCore>	_EnemyZoidList;
	private List<UnitCore>	_EnemyUnitList;
	private List<BaseCommon>	_EnemyBaseList;
	private List<TurretCore>	_EnemyTurretList;
	private WeaponStatus.WeaponAttribute	_WeaponAttribute;		// 発見対象属性
	/// <summary>
	/// Sent as the third item of the weapon sync data in Explosion.
	/// </summary>
	private int						_Index;

	/*----------------------------------------------------
		private methods
	----------------------------------------------------*/
	private void RangeAttack(Vector3 hitPos)
	{
		if(Bullet.Owner == null)
		{
			return;
		}

		// The blast radius comes from HitRange, not the FiringRange used for detection. Range and
		// Position are set once here and shared by all four checks below.
		float radius = ((WeaponBulletBase)Bullet.Weapon).HitTrigger.HitRange;
		FindRangeInTargetController.Range = radius;
		FindRangeInTargetController.Position = hitPos;

		CheckZoidHit();
		CheckUnitHit();
		CheckBaseHit();
		CheckTurretHit();
	}
	private void CheckZoidHit()
	{
		//ゾイドヒット
		_EnemyZoidList = FindRangeInTargetController.FindTargetsInRange
			(SingletonByMonoBehaviour<ObjectPlayer>.Instance.GetPlayerList(Bullet.Owner.HostileTeam),obj =>
			{return false;},obj => obj);
		
		if(_EnemyZoidList != null)
		{
			foreach(var zoid in _EnemyZoidList)
			{
				if(null == zoid)	{	continue;	}
				if(!zoid.gameObject.activeSelf)	{continue;}

				if (zoid.CheckChrFlag(SkipTargetFlag))	{	continue;	}

				// スコアボーナス
				if(!zoid.CheckChrFlag(InvalidTargetFlags) 
					&& (zoid.HitPoint-UtilityGame.GetDamageAddRate(Bullet.Owner, zoid, Bullet.Weapon)) <= 0)
				{
					SingletonByMonoBehaviour<BattleScoreManager>.Instance.AddBoostMedal(Bullet.Owner,zoid);
				}

				// Horizontal unit vector from the target toward the mine. A mine at (3, 2, 0) and
				// a target at the origin give (3, 0, 0), which normalizes to (1, 0, 0).
				Vector3 dir = Bullet.transform.position - zoid.transform.position;
				dir.y = 0;
				dir = dir.normalized;

				// ダメージ
				zoid.OnDamage(Bullet.Owner, Bullet.Weapon, dir, Bullet.KnockDown);
			}
			_EnemyZoidList.Clear();
		}
	}
	private void CheckUnitHit()
	{
		//配下ユニットヒット
		foreach(var unit in SystemBase<UnitController>.Instance.GetUnitList(Bullet.Owner.HostileTeam))
		{
			if(unit == null)	{	continue;	}
			if(!unit.gameObject.activeSelf)	{continue;}

			// 群れ個体の検知判定
			_EnemyUnitList = FindRangeInTargetController.FindTargetsInRange(unit.GetUnitArray(),obj =>
			{return false;},obj => obj);
		
			if(_EnemyUnitList != null)
			{
				foreach(var zoid in _EnemyUnitList)
				{
					// スコアボーナス
					if((zoid.HitPoint-UtilityGame.GetDamageAddRate(Bullet.Owner, zoid, Bullet.Weapon)) <= 0)
					{
						SingletonByMonoBehaviour<BattleScoreManager>.Instance.AddBoostMedal(Bullet.Owner,zoid);
					}
					// ダメージ
					zoid.OnDamage(Bullet.Owner, Bullet.Weapon, Vector3.zero, Bullet.KnockDown);
				}
				_EnemyUnitList.Clear();
			}
		}
	}
	private void CheckBaseHit()
	{
		//拠点
		_EnemyBaseList = FindRangeInTargetController.FindTargetsInRange
			(SystemBase<BaseController>.Instance.GetBaseList(Bullet.Owner.HostileTeam),obj =>
			{return false;},obj => obj);
		if(_EnemyBaseList != null)
		{
			foreach(var cancoreBase in _EnemyBaseList)
			{
				if(null == cancoreBase)	{	continue;	}

				// Bases with InvalidTargetFlags are skipped, and a base hit never awards a boost
				// medal here.
				if (cancoreBase.CheckChrFlag(InvalidTargetFlags))	{	continue;	}

				// ダメージ
				cancoreBase.OnDamage(Bullet.Owner, Bullet.Weapon, Vector3.zero, Bullet.KnockDown);
			}
			_EnemyBaseList.Clear();
		}
	}
	private void CheckTurretHit()
	{
		//砲台
		_EnemyTurretList = FindRangeInTargetController.FindTargetsInRange
		(SystemBase<TurretController>.Instance.GetTurretList(Bullet.Owner.HostileTeam),obj =>
		 {return false;},obj => obj);
		if(_EnemyTurretList != null)
		{
			Debug.Log("タレット数"+_EnemyTurretList.Count);
			foreach(var cancoreTurret in _EnemyTurretList)
			{
				// スコアボーナス
				if((cancoreTurret.HitPoint-UtilityGame.GetDamageAddRate(Bullet.Owner, cancoreTurret, Bullet.Weapon)) <= 0)
				{
					SingletonByMonoBehaviour<BattleScoreManager>.Instance.AddBoostMedal(Bullet.Owner,cancoreTurret);
				}
				// ダメージ
				cancoreTurret.OnDamage(Bullet.Owner, Bullet.Weapon, Vector3.zero, Bullet.KnockDown);
			}
			_EnemyTurretList.Clear();
		}
	}
	private bool SerachTarget()
	{
		PlayerCore outHit = null;
		UnitCore outHitUnit = null;
		TurretCore outHitTurret = null;

		// Detection uses FiringRange around the bullet's current position, separate from the blast
		// HitRange.
		float radius = ((WeaponBulletBase)Bullet.Weapon).FiringRange;

		FindRangeInTargetController.Range = radius;
		FindRangeInTargetController.Position = Bullet.transform.position;

		// 敵対象の判定
		System.Func<PlayerCore, bool> FuncDiscoveryCheckPlayer = (PlayerCore player)=>
								{
									// 生きている敵対象判定
									if(player.CheckChrFlag(SearchExcludeFlags))	{	return true;	}
									return false;
								};

		System.Func<UnitCore, bool> FuncDiscoveryCheckZako = (UnitCore player)=>
							{
								// 生きている敵対象判定
								if(player.CheckChrFlag(SearchExcludeFlags))	{	return true;	}
								return false;
							};
		
		System.Func<TurretCore, bool> FuncDiscoveryCheckTurret = (TurretCore player)=>
							{
								// 生きている敵対象判定
								if(player.CheckChrFlag(SearchExcludeFlags))	{	return true;	}
								return false;
							};
		
		// Telmerio searches only hostile players. Soldier searches unit group members, then
		// turrets. Free searches all three in that order. The first find returns true, and any
		// other attribute returns false.
		switch(this.WeaponAttribute)
		{
		case WeaponStatus.WeaponAttribute.Telmerio:
				if(FindRangeInTargetController.FindTargetInRange(
					ref outHit, 
					SingletonByMonoBehaviour<ObjectPlayer>.Instance.GetPlayerList(Bullet.Owner.HostileTeam), FuncDiscoveryCheckPlayer, null))
				{
					return true;
				}
			break;
		case WeaponStatus.WeaponAttribute.Soldier:
				foreach(var unit in SystemBase<UnitController>.Instance.GetUnitList(Bullet.Owner.HostileTeam))
				{
					if(FindRangeInTargetController.FindTargetInRange(
						ref outHitUnit, 
						unit.GetUnitArray(), FuncDiscoveryCheckZako, null))
					{
						return true;
					}
				}
				if(FindRangeInTargetController.FindTargetInRange(
					ref outHitTurret, 
					SystemBase<TurretController>.Instance.GetTurretList(Bullet.Owner.HostileTeam), FuncDiscoveryCheckTurret, null))
				{
					return true;
				}
			break;
		case WeaponStatus.WeaponAttribute.Free:
				if(FindRangeInTargetController.FindTargetInRange(
					ref outHit, 
					SingletonByMonoBehaviour<ObjectPlayer>.Instance.GetPlayerList(Bullet.Owner.HostileTeam), FuncDiscoveryCheckPlayer, null))
				{
					return true;
				}
				foreach(var unit in SystemBase<UnitController>.Instance.GetUnitList(Bullet.Owner.HostileTeam))
				{
					if(FindRangeInTargetController.FindTargetInRange(
						ref outHitUnit, 
						unit.GetUnitArray(), FuncDiscoveryCheckZako, null))
					{
						return true;
					}
				}
				if(FindRangeInTargetController.FindTargetInRange(
					ref outHitTurret, 
					SystemBase<TurretController>.Instance.GetTurretList(Bullet.Owner.HostileTeam), FuncDiscoveryCheckTurret, null))
				{
					return true;
				}
			break;
		default:
			break;
		}
		return false;
	}

	/*----------------------------------------------------
		public methods
	----------------------------------------------------*/
	public override bool OnTriggerCharacter(CharacterCore core)
	{
		if (Bullet.Owner == null)
		{
			return false;
		}

		// Before landing, a contact is only remembered and reported as no hit; Landing replays it.
		if (!_IsLanding)
		{
			_ContactingCore = core;
			return false;
		}

		// Any attribute other than Telmerio and Soldier accepts every character type.
		switch(this.WeaponAttribute)
		{
		case WeaponStatus.WeaponAttribute.Telmerio:
			if (core.CharType != CharacterCore.CharacterType.Telmerio)
			{
				return false;
			}
			break;
		case WeaponStatus.WeaponAttribute.Soldier:
			if (core.CharType != CharacterCore.CharacterType.Soldier 
				&& core.CharType != CharacterCore.CharacterType.General 
				&& core.CharType != CharacterCore.CharacterType.Turret)
			{
				return false;
			}
			break;
		}
		
		// On an accepted hit, the bullet's rotation is reset to zero, effects play on the target
		// and true is returned, which Landing uses to release the bullet.
		Bullet.transform.gameObject.transform.eulerAngles = Vector3.zero;
		
		// ヒットパーティクル、SE再生
		Bullet.Weapon.PlayHitParticle(core.gameObject);
		Bullet.Weapon.PlayHitSE(core.gameObject);
		
		return true;
	}

	public override bool OnTriggerField(Vector3 hitPos)
	{
		// The mine lands on field contact only when FiringTime is below 0.01 and the hit height is
		// exactly 0. The method always returns false.
		if (Bullet.FiringTime < 0.01f 
		 && hitPos.y == 0)
		{
			Landing();
		}
		
		return false;
	}

	public override void OnTriggerExit(CharacterCore core)
	{
		if (core == _ContactingCore)
		{
			_ContactingCore = null;
		}
	}

	public override void Setup()
	{
		if(PhotonController.IsOnline)
		{
			// When online and the local ObjectPlayer does not report the owner's team as its own,
			// the placement particle is stopped unless the local playable character's role is
			// Supporters.
			var owner = Bullet.Owner as PlayerCore;
			if(!SingletonByMonoBehaviour<ObjectPlayer>.Instance.IsTeam(owner.OwnTeam))
			{
				if(SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar.Roll.Roll != ChrDefine.ChrRoll.Supporters)
				{
					// サポーターじゃないなら地雷発動パーティクルをとめる
					Bullet.BulletParticle.Stop();
				}
			}
		}

		base.Setup ();

		//弾速取得
		WeaponBulletBase bullet = (WeaponBulletBase)Bullet.Weapon;
		_Ballistic = bullet.Ballistic.Kind;
		//弾リリースを無効
		Bullet.DestroyInTime = false;
		//着弾爆発を無効
		Bullet.LaunchHitExplosion = false;
		//爆発時間取得
		_TimeToExplosion = Bullet.LifeTime;
		//着弾しているか
		_IsLanding = false;
		
		// A Put mine lands during Setup, so its timer becomes LifeTime plus the FiringTime at that
		// moment.
		if (_Ballistic == BallisticKind.Put)
		{
			Landing();
		}
	}

	public override void Update()
	{
		//着弾を判定
		if (Bullet.LifeTime <= Bullet.FiringTime 
			&& _Ballistic != BallisticKind.Put)
		{
			Landing();
		}

		//爆発を判定
		if (_TimeToExplosion > 0.0f 
		 && _TimeToExplosion <= Bullet.FiringTime)
		{
			Explosion(false);
			return;
		}

		if(_IsLanding && SerachTarget())
		{
			Explosion();
		}
	}

	private void Landing()
	{
		if (!_IsLanding)
		{
			_TimeToExplosion += Bullet.FiringTime;
			_IsLanding = true;

			if (_ContactingCore != null)
			{
				// _IsLanding is already true here, so OnTriggerCharacter applies its attribute
				// filter instead of storing the core again.
				if (OnTriggerCharacter(_ContactingCore))
				{
					Bullet.ReleaseBullet();
				}
				_ContactingCore = null;
			}

			if (Bullet.BulletParticle != null)
			{
				Vector3 pos = Bullet.BulletParticle.transform.position;
				// Offsets the particle vertically by 0.2 minus its current height, so a particle
				// at y = 1.5 gets an offset of -1.3.
				Bullet.BulletParticle.OffsetPosition = new Vector3(0, 0.2f - pos.y, 0);
			}
		}
	}

	public void Explosion(bool rev = false)
	{
		// When rev is false the blast was triggered locally. It goes ahead only if
		// IsNetCommunicateSelfPlayer is true for the owner, and it then sends weapon sync data
		// with the weapon index, true and this mine's Index. When rev is true, both steps are
		// skipped.
		if (!rev)
		{
			// 通信していない場合は爆発しない
			if (!Bullet.Owner.IsNetCommunicateSelfPlayer())
			{
				return;
			}

			Bullet.Owner.SendPhotonSyncData(PhotonSyncObject.SyncDataType.Weapon, new object[] { Bullet.Weapon.Index, true, Index});
		}
		
		//ヒットパーティクル
		Bullet.Weapon.PlayImpactParticle(Bullet.gameObject);
		//ヒットSE
		Bullet.Weapon.PlayHitSE(Bullet.gameObject);
		//範囲攻撃
		RangeAttack(Bullet.gameObject.transform.position);

		//弾リリース
		Bullet.ReleaseBullet();
		
		MineWeapon mineWeapon = Bullet.Weapon as MineWeapon;
		mineWeapon.MineExplosion(Bullet);
	}
}
