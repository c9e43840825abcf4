/*
 * Special melee attack. Exec stores a target and plays the motion, unless the owner matches a flag
 * mask, has no current weapon, or the target is null. AddBaseDamage later hits the stored target
 * and starts the reuse timer, which Update counts down.
 */
using UnityEngine;


public class MeleeSpecialWeapon : WeaponBase
{
    private CharacterCore _AttackTarget;

    public MeleeSpecialWeapon()
    {
    }

    public override void Exec(CharacterCore _target = null)
    {
        if (Owner.CheckChrFlag(1074353670u))
        {
            return;
        }
        if (Owner.CurrentWeapon == null)
        {
            return;
        }
        if (_target == null)
        {
            Debug.LogError("Argument null is _target");
            return;
        }

        _AttackTarget = _target;

        PlayMotion();
    }

    // スペシャル必殺用
    public void AddBaseDamage()
    {
        // Reads _AttackTarget as set by the last accepted Exec.
        _AttackTarget.OnDamage(UtilityGame.GetDamageAddRate(Owner, _AttackTarget, this), (int)(Status.KnockDown * this.Status.GetBoostCoef(this.Level, BoostCoefData.BoostStatusTarget.KnockDown)));

        ReuseTime = WeaponCoolTimeRate;
    }

    private void Update()
    {
        // 再使用
        if (ReuseTime > 0f)
        {
            ReuseTime = ReuseTime - (float)SingletonByMonoBehaviour<TimeController>.Instance.GetBattleDeltaTime();
            if (ReuseTime <= 0f) ReuseTime = 0f;
        }
    }
}
