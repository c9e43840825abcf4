/*
 * Applies area damage when a bullet touches a character or the field. Each trigger plays effects
 * and passes a centre to RangeAttack, which goes through hostile players, unit members, bases and
 * turrets and damages those within the weapon's HitRange. With no owner, both triggers return
 * false without effects.
 */
using UnityEngine;

public class FieldHitTrigger : HitTriggerBase
{
	void RangeAttack(Vector3 hitPos)
	{
		if(Bullet.Owner == null)
		{
			return;
		}
		//キャラクタにあたった時の処理
		CharacterCore hitOwner = Bullet.Owner; //射呈の持ち主
		float range = (Bullet.Weapon as WeaponBulletBase).HitTrigger.HitRange;

		foreach(CharacterCore target in SingletonByMonoBehaviour<ObjectPlayer>.Instance.GetPlayerList(hitOwner.HostileTeam))
		{
			if(target == null)
			{
				continue;
			}
			
			if(target.gameObject.activeSelf == false)
			{
				continue;
			}
			
			// ダウン中
			if(target.CheckChrFlag(2u))
			{
				continue;
			}
			
			// Players are skipped when null, hidden or downed (flag 2u). Players with flag
			// 270540806u are still damaged but earn no medal. With range 5, a player at distance 5
			// is hit.
			float dist = Vector3.Distance(hitPos, target.transform.position);
			if(dist <= range)
			{
				// 無敵チェック(強制死亡以外)
				if(target.CheckChrFlag(270540806u) == false
				&& target.HitPoint - UtilityGame.GetDamageAddRate(Bullet.Owner, target, Bullet.Weapon) <= 0)
				{
					// ブーストメダル追加
					SingletonByMonoBehaviour<BattleScoreManager>.Instance.AddBoostMedal(Bullet.Owner, target);
				}
				
				// 被弾方向
				Vector3 damageDir = Bullet.transform.position - target.transform.position;
				damageDir.y = 0;
				damageDir = damageDir.normalized;
				
				// ダメージ
				target.OnDamage(Bullet.Owner, Bullet.Weapon, damageDir, Bullet.KnockDown, false, false);
			}
		}

		foreach(CharacterUnit unit in SystemBase<UnitController>.Instance.GetUnitList(hitOwner.HostileTeam))
		{
			if(unit == null)
			{
				continue;
			}
			
			if(unit.gameObject.activeSelf == false)
			{
				continue;
			}
			
			foreach(CharacterCore target in unit.GetUnitArray())
			{
				if(target == null)
				{
					continue;
				}
				
				// 無敵チェック(強制死亡以外)
				if(target.CheckChrFlag(270540806u))
				{
					continue;
				}
				
				// Unit members with flag 270540806u are skipped entirely, unlike players.
				float dist = Vector3.Distance(hitPos, target.transform.position);
				if(dist <= range)
				{
					if(target.HitPoint - UtilityGame.GetDamageAddRate(Bullet.Owner, target, Bullet.Weapon) <= 0)
					{
						// ブーストメダル追加
						SingletonByMonoBehaviour<BattleScoreManager>.Instance.AddBoostMedal(Bullet.Owner, target);
					}
					
					// ダメージ
					target.OnDamage(Bullet.Owner, Bullet.Weapon, Vector3.zero, Bullet.KnockDown, false, false);
				}
			}
		}

		foreach(BaseCommon target in SystemBase<BaseController>.Instance.GetBaseList(hitOwner.HostileTeam))
		{
			if(target == null)
			{
				continue;
			}
			
			// 無敵チェック(強制死亡以外)
			if(target.CheckChrFlag(270540806u))
			{
				continue;
			}
			
			float dist = Vector3.Distance(hitPos, target.transform.position);
			// Strict comparison: with range 5, a base or turret at distance 5 is missed, though a
			// player there would be hit.
			if(dist < range)
			{
				// ダメージ
				target.OnDamage(Bullet.Owner, Bullet.Weapon, Vector3.zero, Bullet.KnockDown, false, false);
			}
		}

		foreach(TurretCore target in SystemBase<TurretController>.Instance.GetTurretList(hitOwner.HostileTeam))
		{
			if(target == null)
			{
				continue;
			}
			
			// 無敵チェック(強制死亡以外)
			if(target.CheckChrFlag(270540806u))
			{
				continue;
			}
			
			float dist = Vector3.Distance(hitPos, target.transform.position);
			if(dist < range)
			{
				// ダメージ
				target.OnDamage(Bullet.Owner, Bullet.Weapon, Vector3.zero, Bullet.KnockDown, false, false);
			}
		}
	}
	
	public override bool OnTriggerCharacter(CharacterCore core)
	{
		if(Bullet.Owner == null)
		{
			// 攻撃者が取得できなかったらスルーする(格納庫に置いている、シュミレーター上では出したままのことがあるので)
			return false;
		}

		//回転を初期化
		Bullet.gameObject.transform.eulerAngles = Vector3.zero;
		//エフェクト開始
		Bullet.Weapon.PlayHitParticle(core.gameObject);
		Bullet.Weapon.PlayImpactParticle(Bullet.gameObject);
		Bullet.Weapon.PlayHitSE(core.gameObject);
		// The blast centres on the touched character; the hit particle plays on that character and
		// the impact particle plays on the bullet.
		RangeAttack(core.transform.position);
		return true;
	}
	
	public override bool OnTriggerField(Vector3 hitPos)
	{
		if(((WeaponBulletBase)Bullet.Weapon).Ballistic.Kind == BallisticKind.Launch
		   && Bullet.Collider != null)
		{
			// Launch bullets that still have a collider centre the blast on their own position
			// instead of the reported hit point.
			hitPos = this.Bullet.gameObject.transform.position;
		}

		if(Bullet.Owner == null)
		{
			// 攻撃者が取得できなかったらスルーする(格納庫に置いている、シュミレーター上では出したままのことがあるので)
			return false;
		}

		//回転を初期化
		Bullet.gameObject.transform.eulerAngles = Vector3.zero;
		//エフェクト開始
		Bullet.Weapon.PlayImpactParticle(Bullet.gameObject);
		Bullet.Weapon.PlayHitSE(Bullet.gameObject);
		RangeAttack(hitPos);
		return true;
	}
}
