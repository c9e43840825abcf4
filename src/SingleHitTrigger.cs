/*
 * Hit trigger for bullets that hit once. On contact it plays effects, may award a boost medal,
 * applies damage and returns true, as it also does for field hits.
 */
using UnityEngine;

public class SingleHitTrigger : HitTriggerBase
{
	private const uint SkipTargetFlag		= 2u;
	private const uint InvalidTargetFlags	= 270540806u;

	public override bool OnTriggerCharacter(CharacterCore core)
	{
		if (Bullet.Owner == null)
		{
			return false;
		}
		
		if (core.CheckChrFlag(SkipTargetFlag))
		{
			return false;
		}

		// ヒットパーティクル、SE再生
		Bullet.Weapon.PlayHitSE(core.gameObject);
		Bullet.Weapon.PlayHitParticle(core.gameObject);
		
		if(!core.CheckChrFlag(InvalidTargetFlags) 
		   && (core.HitPoint-UtilityGame.GetDamageAddRate(Bullet.Owner, core, Bullet.Weapon)) <= 0)
		{
			SingletonByMonoBehaviour<BattleScoreManager>.Instance.AddBoostMedal(Bullet.Owner,core);
		}

		// ダメージ
		if(Bullet.Owner.CharType == CharacterCore.CharacterType.Soldier 
		   && core.CharType == CharacterCore.CharacterType.Soldier)
		{
			core.OnDamage(Bullet.Owner, Bullet.Weapon, Vector3.zero, 0);
		}
		else if(core.CharType ==  CharacterCore.CharacterType.Turret)
		{
			core.OnDamage(Bullet.Owner, Bullet.Weapon, Vector3.zero, 0);
		}
		else
		{
			Vector3 dir = Bullet.transform.position - core.transform.position;
			dir.y = 0;
			dir = dir.normalized;
			core.OnDamage(Bullet.Owner, Bullet.Weapon, dir, Bullet.KnockDown);
		}
		
		return true;
	}

	public override bool OnTriggerField(Vector3 hitPos)
	{
		return true;
	}
}
