/*
 * Runs a delayed area blast for a bullet. Setup reads the bullet's life time in as a fuse and
 * looks up the weapon's ballistic kind. Update explodes the bullet once Bullet.FiringTime reaches
 * that fuse. Explosion calls RangeAttack, which sets the shared search range and centre and then
 * damages enemy players, units, bases and turrets in turn, with each search result held in a
 * class-level list until it is cleared.
 */
using UnityEngine;
using System.Collections.Generic;

public class BombHitTrigger : HitTriggerBase
{
	private ParticleController _HitGuide;
	/// <summary>
	/// Fuse value compared with Bullet.FiringTime; Setup starts it at Bullet.LifeTime, and one
	/// Launch field hit can extend it.
	/// </summary>
	private float mBombTime  = 0.0f;
	private bool  mBombUpdateTimeFlag  = false;
	/// <summary>
	/// Set by the first Explosion so later calls from Update or the triggers do not damage twice;
	/// Setup clears it.
	/// </summary>
	private bool  mBomberFlag  = false;
	
	// 検索リスト
	private List<PlayerCore> _EnemyZoidList = null;
	private List<UnitCore> _EnemyUnitList = null;
	private List<BaseCommon> _EnemyBaseList = null;
	private List<TurretCore> _EnemyTurretList = null;
	private BallisticKind mBallistickKind = BallisticKind.Undefine;
	
	void RangeAttack(Vector3 hitPos)
	{
		if(Bullet.Owner == null)
		{
			return;
		}
		
		// 範囲攻撃
		float range = (Bullet.Weapon as WeaponBulletBase).HitTrigger.HitRange;

		// 前回検索した情報をキャッシュする
		FindRangeInTargetController.Range = range;
		FindRangeInTargetController.Position = hitPos;


		CheckZoidHit();

		CheckUnitHit();

		CheckBaseHit();

		CheckTurretHit();

	}

	void CheckZoidHit()
	{
		// ゾイドリストを取得して特定範囲内で検索
		_EnemyZoidList = FindRangeInTargetController.FindTargetsInRange(
			SingletonByMonoBehaviour<ObjectPlayer>.Instance.GetPlayerList(Bullet.Owner.HostileTeam),
			obj => false,
			obj => obj);
		
		// 特定範囲内にターゲット対象が存在する
		if(_EnemyZoidList != null)
		{
			// Null, hidden and downed (flag 2u) targets are skipped. Every other target is
			// damaged. A boost medal comes first when the target lacks flag 270540806u and
			// HitPoint minus GetDamageAddRate is zero or less, e.g. 30 minus 30 gives 0.
			Debug.Log("敵ゾイド数" +  _EnemyZoidList.Count);
			
			// ターゲット対象が見つかった
			foreach(CharacterCore target in _EnemyZoidList)
			{
				// 相手が居ない
				if(target == null)
				{
					continue;
				}
				
				// 対象キャラが非表示中
				if(target.gameObject.activeSelf == false)
				{
					continue;
				}
				
				// ダウン中
				if(target.CheckChrFlag(2u))
				{
					continue;
				}
				
				// 無敵チェック(強制死亡以外)
				if(target.CheckChrFlag(270540806u) == false
				&& target.HitPoint - UtilityGame.GetDamageAddRate(Bullet.Owner, target, Bullet.Weapon) <= 0)
				{
					// ブーストメダル追加
					SingletonByMonoBehaviour<BattleScoreManager>.Instance.AddBoostMedal(Bullet.Owner, target);
				}
				
				// 被弾方向
				Vector3 damageDir = Bullet.transform.position - target.transform.position;
				// Zeroing y before normalizing keeps the hit direction horizontal.
				damageDir.y = 0;
				damageDir = damageDir.normalized;
				
				// ダメージ
				target.OnDamage(Bullet.Owner, Bullet.Weapon, damageDir, Bullet.KnockDown, false, false);
			}
			
			// リストをクリアにする
			_EnemyZoidList.Clear();
		}
	}

	void CheckUnitHit()
	{
		// ターゲット対象を取得
		foreach (CharacterUnit unit in SystemBase<UnitController>.Instance.GetUnitList(Bullet.Owner.HostileTeam))
		{
			if(unit == null)
			{
				continue;
			}
			
			if (unit.gameObject.activeSelf == false)
			{
				continue;
			}

			// Each active unit is searched on its own, so the list holds one unit's members at a
			// time and is cleared before the next unit.
			_EnemyUnitList = FindRangeInTargetController.FindTargetsInRange(
				unit.GetUnitArray(),
				obj => false,
				obj => obj);

			if (_EnemyUnitList == null)
			{
				continue;
			}

			// ターゲット対象が見つかった
			foreach (CharacterCore target in _EnemyUnitList)
			{
				Debug.Log("敵兵士数" +  _EnemyUnitList.Count);

				if (target.HitPoint - UtilityGame.GetDamageAddRate(Bullet.Owner, target, Bullet.Weapon) <= 0)
				{
					// ブーストメダル追加
					SingletonByMonoBehaviour<BattleScoreManager>.Instance.AddBoostMedal(Bullet.Owner, target);
				}
					
				// ダメージ
				target.OnDamage(Bullet.Owner, Bullet.Weapon, Vector3.zero, Bullet.KnockDown, false, false);
			}

			// リストをクリアにする
			_EnemyUnitList.Clear();

		}
	}

	void CheckBaseHit()
	{
		// ターゲット対象を取得
		_EnemyBaseList = FindRangeInTargetController.FindTargetsInRange(
			SystemBase<BaseController>.Instance.GetBaseList(Bullet.Owner.HostileTeam),
			obj => false,
			obj => obj);
		
		// 特定範囲内にターゲット対象が存在する
		if(_EnemyBaseList != null)
		{
			// Bases with flag 270540806u take no damage, and bases never award a boost medal.
			Debug.Log("敵基地数" +  _EnemyBaseList.Count);

			// ターゲット対象が見つかった
			foreach(BaseCommon target in _EnemyBaseList)
			{
				// 相手が居ない
				if(target == null)
				{
					continue;
				}
				
				// 無敵チェック(強制死亡以外)
				if(target.CheckChrFlag(270540806u) == false)
				{
					// ダメージ
					target.OnDamage(Bullet.Owner, Bullet.Weapon, Vector3.zero, Bullet.KnockDown, false, false);
				}
			}
			
			// リストをクリアにする
			_EnemyBaseList.Clear();
		}
	}

	void CheckTurretHit()
	{
		// ターゲット対象を取得
		_EnemyTurretList = FindRangeInTargetController.FindTargetsInRange(
			SystemBase<TurretController>.Instance.GetTurretList(Bullet.Owner.HostileTeam),
			obj => false,
			obj => obj);
		
		// 特定範囲内にターゲット対象が存在する
		if(_EnemyTurretList != null)
		{
			Debug.Log("タレット数" +  _EnemyTurretList.Count);
			
			// ターゲット対象が見つかった
			foreach(CharacterCore target in _EnemyTurretList)
			{
				// Turrets get no flag check; the medal rule matches the one for players, and
				// damage carries no direction.
				if(target.HitPoint - UtilityGame.GetDamageAddRate(Bullet.Owner, target, Bullet.Weapon) <= 0)
				{
					// ブーストメダル追加
					SingletonByMonoBehaviour<BattleScoreManager>.Instance.AddBoostMedal(Bullet.Owner, target);
				}
				
				// ダメージ
				target.OnDamage(Bullet.Owner, Bullet.Weapon, Vector3.zero, Bullet.KnockDown, false, false);
			}
			
			// リストをクリアにする
			_EnemyTurretList.Clear();
		}
	}

	/// <summary>
	/// True as soon as any hostile entry has IsPlayer set; Setup and OnTriggerField then skip
	/// creating the landing guide.
	/// </summary>
	private bool CheckHostileTeam()
	{
		foreach (CharacterCore item in SingletonByMonoBehaviour<ObjectPlayer>.Instance.GetPlayerList(Bullet.Owner.HostileTeam))
		{
			if (item.IsPlayer)
			{
				return true;
			}
		}

		return false;
}

	
	/// <summary>
	/// Stops the guide on every call, but plays effects and runs RangeAttack at the bullet's
	/// position only on the first call after Setup.
	/// </summary>
	private void Explosion()
	{
				// 着弾予測のパーティクルをオフにする
		if (_HitGuide != null)
		{
			_HitGuide.Stop(null);
			_HitGuide = null;
		}

		if (mBomberFlag == false) 
		{
			Bullet.Weapon.PlayHitParticle(Bullet.gameObject);
			Bullet.Weapon.PlayHitSE(Bullet.gameObject);
			RangeAttack(Bullet.gameObject.transform.position);
			mBomberFlag = true;
		}
	}
	
	public override bool OnTriggerCharacter(CharacterCore core)
	{
		// Launch and Put bullets ignore character contact; other kinds explode on touch.
		if(mBallistickKind == BallisticKind.Launch)
		{
			return false;
		}
		
		if(mBallistickKind == BallisticKind.Put)
		{
			return false;
		}

		Explosion();
		return true;
	}
	
	public override bool OnTriggerField(Vector3 hitPos)
	{
		if(Bullet.Owner == null)
		{
			// 攻撃者が取得できなかったらスルーする(格納庫に置いている、シュミレーター上では出したままのことがあるので)
			return false;
		}

		// 着弾までのカウントダウンを行う
		if(mBallistickKind == BallisticKind.Launch)
		{
			// Only the first field hit after the fuse is reached extends it by the current
			// FiringTime, e.g. fuse 2 and FiringTime 2.5 give 4.5.
			if(mBombUpdateTimeFlag == false
			&& mBombTime <= Bullet.FiringTime)
			{
				// 着弾時間更新フラグをたてる
				mBombUpdateTimeFlag = true;
				
				WeaponBulletBase weaponBase = Bullet.Weapon as WeaponBulletBase;
				mBombTime += Bullet.FiringTime;

				// 敵がレーダー内にいるがどうか
				if (CheckHostileTeam() == true)
				{
					return false;
				}
				
				// 着弾予測のパーティクル
				if(_HitGuide == null)
				{
					float range = weaponBase.HitTrigger.HitRange;
					_HitGuide = ParticleManager.View(null, "EHC_LaunchGuide", Bullet.gameObject.transform.position);
					_HitGuide.OffsetScale = new Vector3(range, 0, range);

					_HitGuide.OffsetPosition = new Vector3(_HitGuide.OffsetPosition.x, - Bullet.Owner.transform.position.y, _HitGuide.OffsetPosition.z);
				}
			}
			
			return false;
		}

		else if(mBallistickKind == BallisticKind.Put)
		{
			return false;
		}

		Explosion();
		return true;
	}
	
	/// <summary>
	/// Sets the fuse, clears both flags and reads the kind before Update runs. Launch bullets get
	/// their guide only from a later field hit.
	/// </summary>
	public override void Setup()
	{
		base.Setup();

		// 設置攻撃は自ら消えない
		Bullet.DestroyInTime = false;
		// 発射攻撃は着弾しても爆発しない
		Bullet.LaunchHitExplosion = false;
		
		// 着弾までの時間を取得
		mBombTime = Bullet.LifeTime;
		
		mBombUpdateTimeFlag = false;

		mBomberFlag = false;

		WeaponBulletBase weaponBase = Bullet.Weapon as WeaponBulletBase;
		mBallistickKind = weaponBase.Ballistic.Kind;
		if(mBallistickKind.Equals(BallisticKind.Launch) == true)
		{
			return;
		}

		// 敵がレーダー内にいるがどうか
		if (CheckHostileTeam() == true)
		{
			return;
		}

		// 着弾予測のパーティクル
		if(_HitGuide == null)
		{
			float range = weaponBase.HitTrigger.HitRange;
			_HitGuide = ParticleManager.View(null, "EHC_LaunchGuide", Bullet.gameObject.transform.position);
			_HitGuide.OffsetScale = new Vector3(range, 0, range);
		}
	}
	
	public override void Update()
	{
		// While a guide exists, it follows the bullet's x and z at height zero.
		if(mBombTime <= Bullet.FiringTime)
		{
			Explosion();
			Bullet.ReleaseBullet(true);
		}
		
		// 着弾予測のパーティクルも着弾位置に合わせて位置を更新する
		if(_HitGuide != null)
		{
			Vector3 pos = Bullet.transform.position;
			pos.y = 0;
			_HitGuide.OffsetPosition = pos;
		}
	}
}
