/*
 * Provides per-frame bullet movement strategies: BallisticBase holds the bullet, its cached
 * Transform, speed and pause flag, and subclasses implement MoveNext as the step run after Setup.
 * BreathBallistic pins a beam to the firing muzzle and stretches its collider and particle along
 * local Z until the bullet's lifetime runs out, then stops the particle and releases the bullet.
 * BreathBallistic_LZPZ does the same, then marks a ground point ahead of the owner with a guide
 * effect and sets off the sub-weapon's explosion there once the particle has stopped.
 * FixityBallistic leaves the bullet where it is.
 */
using UnityEngine;


[System.Serializable]
public abstract class BallisticBase
{
    private BulletBase _Bullet;                 // バレットクラス
    private Transform _Transform;               // 弾オブジェクトのTransform
    private float _Speed;                       // 弾オブジェクトの飛翔速度
    private bool _RunningEventWhilePause;       // ポーズ中にMoveNextを呼ぶか

    /// <summary>
    /// バレットクラス
    /// </summary>
    public BulletBase Bullet
    {
        get { return _Bullet; }
        set
        {
            _Bullet = value;
            // The Transform is cached here, so Transform stays null until Bullet is assigned, and
            // assigning null throws.
            _Transform = _Bullet.transform;
        }
    }

    /// <summary>
    /// 弾オブジェクトのTransform
    /// </summary>
    public Transform Transform { get { return _Transform; } }

    /// <summary>
    /// 弾オブジェクトの飛翔速度
    /// </summary>
    public float Speed
    {
        get { return _Speed; }
        set { _Speed = value; }
    }

    /// <summary>
    /// ポーズ中にMoveNextを呼ぶか
    /// </summary>
    public bool RunningEventWhilePause
    {
        get { return _RunningEventWhilePause; }
        set { _RunningEventWhilePause = value; }
    }

    /// <summary>
    /// 初期化
    /// </summary>
    public virtual void Initialize()
    {
    }

    /// <summary>
    /// 弾挙動設定処理
    /// </summary>
    public virtual void Setup()
    {
    }

    /// <summary>
    /// 弾解放処理
    /// </summary>
    public virtual void Dispose()
    {
    }

    /// <summary>
    /// ヒットイベント
    /// </summary>
    /// <param name="obj"></param>
    /// <returns></returns>
    public virtual bool OnHitObject(GameObject obj)
    {
        // The default accepts every hit.
        return true;
    }

    /// <summary>
    /// 弾挙動更新処理
    /// これを実装する事で目的の弾の動きを作る
    /// </summary>
    public abstract void MoveNext();
}

/// <summary>
/// 弾挙動を制御するクラス
/// </summary>
public class BreathBallistic : BallisticBase
{
    /// <summary>
    /// Grows by Speed times battle delta time on each MoveNext and scales both the collider length
    /// and the particle's Z.
    /// </summary>
    private float _MoveValue;                   // 伸縮値
    private bool _IsEnd;                        // 処理が終了したかのフラグ

    /// <summary>
    /// Captured in Setup so the beam stays on the muzzle it was fired from even if the weapon's
    /// MuzzleIndex changes later.
    /// </summary>
    private int _MuzzleIndex;               // マズルの配列位置

    /// <summary>
    /// マズルに追従する
    /// </summary>
    private void FollowingMuzzle()
    {
        // Position and rotation are copied from the muzzle each frame, then the X angle is zeroed
        // so the beam keeps the muzzle's heading but stays level.
        Bullet.BulletParticle.RootObject.transform.position = Bullet.Weapon.GetMuzzle(_MuzzleIndex).transform.position;
        Bullet.transform.position = Bullet.Weapon.GetMuzzle(_MuzzleIndex).transform.position;
        Bullet.transform.SetEulerAngles(Bullet.Weapon.GetMuzzle(_MuzzleIndex));
        Bullet.transform.SetEulerAnglesX(0);
    }

    /// <summary>
    /// 弾の挙動を設定する
    /// </summary>
    public override void Setup()
    {
        _MoveValue = 0.0f;

        Bullet.BulletParticle.UseAnimator = true;
        // DestroyInTime false leaves the release to MoveNext's lifetime check; the two pause flags
        // keep the beam updating while the game is paused.
        Bullet.DestroyInTime = false;
        Bullet.NotStopWhilePause = true;
        _IsEnd = false;
        RunningEventWhilePause = true;
        _MuzzleIndex = Bullet.Weapon.MuzzleIndex;
    }

    /// <summary>
    /// パーティクルを移動させる関数
    /// </summary>
    public override void MoveNext()
    {
        if (_IsEnd)
        {
            return;
        }

        // If the particle is gone, the beam just ends without calling ReleaseBullet.
        if (this.Bullet.BulletParticle == null || this.Bullet.BulletParticle.RootObject == null)
        {
            _IsEnd = true;
            return;
        }

        FollowingMuzzle();

        _MoveValue += Speed * SingletonByMonoBehaviour<TimeController>.Instance.GetBattleDeltaTime();

        // 当たり判定
        Bullet.Collider.height = Bullet.Weapon.Status.Collider.y * _MoveValue;
        // The collider height follows _MoveValue and its centre sits at half the height, so the
        // capsule runs forward from the muzzle. Example: Collider.y 10 and _MoveValue 1.5 give
        // height 15 centred at z 7.5.
        Bullet.Collider.center = new Vector3(Bullet.Weapon.Status.Center.x , Bullet.Weapon.Status.Center.y, Bullet.Collider.height / 2.0f);

        // 拡縮処理
        Bullet.BulletParticle.RootSystem.transform.SetLocalScaleZ(_MoveValue);

        // 生存時間を超えたなら
        if (Bullet.FiringTime >= Bullet.LifeTime)
        {
            // The bullet is released in the stop callback after the particle finishes; _IsEnd
            // stops further growth in the meantime.
            Bullet.BulletParticle.Stop(() =>
            {
                Bullet.ReleaseBullet();
            });
            Bullet.BulletParticle.UseAnimator = true;
            _IsEnd = true;
        }
    }
}

/// <summary>
/// 弾挙動を制御するクラス
/// </summary>
public class BreathBallistic_LZPZ : BallisticBase
{
    private float _MoveValue;                   // 伸縮値
    private bool _IsEnd;                        // 処理が終了したかのフラグ

    private int _MuzzleIndex;               // マズルの配列位置

    /// <summary>
    /// Copied from the sub-weapon's hit trigger; sizes the guide effect on X and Z.
    /// </summary>
    private float _HitRange;    // フルバーストヒットレンジ
    private ParticleController _HitGuide;   // ヒットガイド 

    private Vector3 _GuideEndPos;         //ガイドの終点の位置
    private MultiEnergyShootingWeaponField _Weapon;
    /// <summary>
    /// マズルに追従する
    /// </summary>
    private void FollowingMuzzle()
    {
        Bullet.BulletParticle.RootObject.transform.position = Bullet.Weapon.GetMuzzle(_MuzzleIndex).transform.position;
        Bullet.transform.position = Bullet.Weapon.GetMuzzle(_MuzzleIndex).transform.position;
        Bullet.transform.SetEulerAngles(Bullet.Weapon.GetMuzzle(_MuzzleIndex));
        Bullet.transform.SetEulerAnglesX(0);
    }

    /// <summary>
    /// 爆発
    /// </summary>
    private void Explosion()
    {
        // The guide is cleared before the explosion, so Dispose will not stop it a second time.
        if (_HitGuide != null)
        {
            _HitGuide.StopImmediate();
            _HitGuide = null;
        }
        _Weapon.SubWeapon.Explosion(_GuideEndPos, Bullet.Owner);
    }

    /// <summary>
    /// 弾の挙動を設定する
    /// </summary>
    public override void Setup()
    {
        _MoveValue = 0.0f;

        Bullet.BulletParticle.UseAnimator = true;
        Bullet.DestroyInTime = false;
        Bullet.NotStopWhilePause = true;
        _IsEnd = false;
        RunningEventWhilePause = true;
        _MuzzleIndex = Bullet.Weapon.MuzzleIndex;
        // The cast throws InvalidCastException when the weapon is of another type.
        _Weapon = (MultiEnergyShootingWeaponField)Bullet.Weapon;

        var subCenter = _Weapon.SubWeapon.Status.Center;

        //左向き
        if (_MuzzleIndex == 0)
        {
            // End point = muzzle peak + owner forward × (FiringRange + subCenter.z), shifted left
            // for index 0 or right for index 1 by subCenter.x. Example: muzzle at the origin,
            // owner facing +Z, FiringRange 30 and subCenter (4, y, 2) give (-4, 0, 32) for index 0
            // once y is flattened.
            _GuideEndPos = _Weapon.MuzzlePeek.transform.position + _Weapon.Owner.transform.forward * _Weapon.FiringRange +
                _Weapon.Owner.transform.forward * subCenter.z - _Weapon.Owner.transform.right * subCenter.x;
        }
        //右向き
        if (_MuzzleIndex == 1)
        {
            _GuideEndPos = _Weapon.MuzzlePeek.transform.position + _Weapon.Owner.transform.forward * _Weapon.FiringRange +
                _Weapon.Owner.transform.forward * subCenter.z + _Weapon.Owner.transform.right * subCenter.x;
        }
        // Flattened to ground height 0; muzzle indexes other than 0 and 1 leave the previous end
        // point in place.
        _GuideEndPos.y = 0f;
        _HitRange = _Weapon.SubWeapon.HitTrigger.HitRange;
    }

    /// <summary>
    /// パーティクルを移動させる関数
    /// </summary>
    public override void MoveNext()
    {
        if (_IsEnd)
        {
            return;
        }

        if (Bullet.BulletParticle == null || Bullet.BulletParticle.RootObject == null)
        {
            _IsEnd = true;
            return;
        }

        FollowingMuzzle();

        _MoveValue += Speed * SingletonByMonoBehaviour<TimeController>.Instance.GetBattleDeltaTime();

        // 当たり判定
        Bullet.Collider.height = Bullet.Weapon.Status.Collider.y * _MoveValue;
        Bullet.Collider.center = new Vector3(Bullet.Weapon.Status.Center.x, Bullet.Weapon.Status.Center.y, Bullet.Collider.height / 2.0f);

        // 拡縮処理
        Bullet.BulletParticle.RootSystem.transform.SetLocalScaleZ(_MoveValue);

        // 生存時間を超えたなら
        if (Bullet.FiringTime >= Bullet.LifeTime)
        {
            //ガイドのパーティクルを取得
            _HitGuide = ParticleManager.View(null, "EHC_LaunchGuide", _GuideEndPos);
            // The guide appears as soon as the lifetime ends, while the explosion waits for the
            // particle's stop callback.
            _HitGuide.OffsetScale = new Vector3(_HitRange, 0f, _HitRange);
            Bullet.BulletParticle.Stop(() =>
            {
                Explosion();
                //本体武器の解放
                Bullet.ReleaseBullet();
            });

            Bullet.BulletParticle.UseAnimator = true;
            _IsEnd = true;
        }
    }

    /// <summary>
    /// 解放処理
    /// </summary>
    public override void Dispose()
    {
        base.Dispose();
        // Stops a guide that is still showing when the bullet is disposed before Explosion has
        // run.
        if (_HitGuide != null)
        {
            _HitGuide.StopImmediate();
            _HitGuide = null;
        }
    }
}

/// <summary>
/// 弾挙動を制御するクラス
/// </summary>
public class FixityBallistic : BallisticBase
{
    /// <summary>
    /// パーティクルを移動させる関数
    /// </summary>
    public override void MoveNext()
    {
    }
}
