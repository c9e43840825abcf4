using UnityEngine;

/// <summary>
/// 直進弾. Flies straight along the direction it was fired in at the bullet speed.
/// </summary>
public class StraightBallistic : BallisticBase
{
    /// <summary>
    /// パーティクルを移動させる関数
    /// </summary>
    public override void MoveNext()
    {
        // Speed is units per second of battle time.
        Transform.position += Transform.forward * (Speed * SingletonByMonoBehaviour<TimeController>.Instance.GetBattleDeltaTime());
    }
}
