using UnityEngine;

/// <summary>
/// 誘導弾. Flies forward and turns toward its target by at most Turning degrees per second. Without
/// a target, or once the target is down, it flies straight on.
/// </summary>
public class LockOnBallistic : BallisticBase
{
    private float _Turning;     // 旋回速度(度/秒)

    /// <summary>
    /// 旋回速度(度/秒)
    /// </summary>
    public float Turning
    {
        get { return _Turning; }
        set { _Turning = value; }
    }

    /// <summary>
    /// パーティクルを移動させる関数
    /// </summary>
    public override void MoveNext()
    {
        float delta = SingletonByMonoBehaviour<TimeController>.Instance.GetBattleDeltaTime();

        CharacterCore target = Bullet.Target;
        if (target != null && !target.IsDeath)
        {
            Vector3 dir = target.transform.position - Transform.position;
            if (dir != Vector3.zero)
            {
                Transform.rotation = Quaternion.RotateTowards(Transform.rotation, Quaternion.LookRotation(dir), _Turning * delta);
            }
        }

        Transform.position += Transform.forward * (Speed * delta);
    }
}
