using UnityEngine;

/// <summary>
/// 投射弾. Thrown in an arc onto a point on the ground: the target's feet, or the owner's front at
/// the weapon's firing range (where the launch guide shows it). On landing the hit trigger gets a
/// field hit; if LaunchHitExplosion is set and the trigger ends the shot, the bullet is released.
/// </summary>
public class LaunchBallistic : BallisticBase
{
    private Vector3 _StartPosition;     // 発射位置
    private Vector3 _EndPosition;       // 着弾位置
    private float _FlightTime;          // 着弾までの時間
    private float _Height;              // 弧の高さ
    private float _Time;                // 経過時間
    private bool _IsLanding;            // 着弾したか

    /// <summary>
    /// 弾の挙動を設定する
    /// </summary>
    public override void Setup()
    {
        _StartPosition = Transform.position;

        if (Bullet.Target != null)
        {
            _EndPosition = Bullet.Target.transform.position;
        }
        else
        {
            _EndPosition = Bullet.Owner.transform.position + Bullet.Owner.transform.forward * Bullet.Weapon.FiringRange;
        }
        _EndPosition.y = 0.0f;

        // The flight takes distance over speed; the arc rises a quarter of the distance above the
        // straight line.
        float distance = Vector3.Distance(_StartPosition, _EndPosition);
        _FlightTime = (Speed > 0.0f) ? distance / Speed : 0.0f;
        _Height = distance * 0.25f;
        _Time = 0.0f;
        _IsLanding = false;
    }

    /// <summary>
    /// パーティクルを移動させる関数
    /// </summary>
    public override void MoveNext()
    {
        if (_IsLanding)
        {
            return;
        }

        _Time += SingletonByMonoBehaviour<TimeController>.Instance.GetBattleDeltaTime();

        float rate = (_FlightTime > 0.0f) ? Mathf.Clamp01(_Time / _FlightTime) : 1.0f;
        Vector3 pos = Vector3.Lerp(_StartPosition, _EndPosition, rate);
        pos.y += _Height * 4.0f * rate * (1.0f - rate);
        Transform.position = pos;

        if (rate < 1.0f)
        {
            return;
        }

        // 着弾
        _IsLanding = true;
        if (Bullet.HitTrigger.OnTriggerField(_EndPosition) && Bullet.LaunchHitExplosion)
        {
            Bullet.ReleaseBullet();
        }
    }
}
