using UnityEngine;

/// <summary>
/// 荷電粒子砲の弾. The beam lasts as long as its weapon's motion: it goes through what it hits,
/// has no life time, and the weapon switches its hit area and releases it.
/// </summary>
public class ChargedParticleBullet : BulletBase
{
	protected override bool ReleaseOnHit
	{
		get { return false; }
	}
}
