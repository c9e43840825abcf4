using UnityEngine;

/// <summary>
/// 設置弾. Laid on the ground where it is fired and does not move.
/// </summary>
public class PutBallistic : BallisticBase
{
    /// <summary>
    /// 弾の挙動を設定する
    /// </summary>
    public override void Setup()
    {
        // The owner's feet, at ground height 0.
        Vector3 pos = Bullet.Owner.transform.position;
        pos.y = 0.0f;
        Transform.position = pos;
    }

    /// <summary>
    /// パーティクルを移動させる関数
    /// </summary>
    public override void MoveNext()
    {
    }
}
