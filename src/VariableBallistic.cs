using UnityEngine;

/// <summary>
/// 可変弾. Stays on the muzzle it was fired from and reaches out to the weapon's firing range at
/// once: the hit area and the particle are stretched along z to that length.
/// </summary>
public class VariableBallistic : BallisticBase
{
    private int _MuzzleIndex;       // マズルの配列位置

    /// <summary>
    /// マズルに追従する
    /// </summary>
    private void FollowingMuzzle()
    {
        GameObject muzzle = Bullet.Weapon.GetMuzzle(_MuzzleIndex);
        if (muzzle == null)
        {
            // A weapon without muzzles fires from its owner.
            muzzle = Bullet.Owner.gameObject;
        }
        Bullet.transform.position = muzzle.transform.position;
        Bullet.transform.rotation = Bullet.Owner.transform.rotation;
    }

    /// <summary>
    /// 弾の挙動を設定する
    /// </summary>
    public override void Setup()
    {
        _MuzzleIndex = Bullet.Weapon.MuzzleIndex;

        // The length is the weapon's own firing range, as the aiming guide shows it.
        float length = Bullet.Weapon.Status.FiringRange;
        Bullet.Collider.height = length;
        Bullet.Collider.center = new Vector3(Bullet.Weapon.Status.Center.x, Bullet.Weapon.Status.Center.y, length / 2.0f);
        if (Bullet.BulletParticle != null && Bullet.BulletParticle.RootSystem != null)
        {
            Bullet.BulletParticle.RootSystem.transform.SetLocalScaleZ(length);
        }

        FollowingMuzzle();
    }

    /// <summary>
    /// パーティクルを移動させる関数
    /// </summary>
    public override void MoveNext()
    {
        FollowingMuzzle();
    }
}
