using UnityEngine;

/// <summary>
/// 荷電粒子砲(DTST)の弾. The beam has a second hit area at its tip: a sphere of the weapon's hit
/// range that follows the end of the beam's capsule. Both hit areas are switched separately.
/// </summary>
public class ChargedParticleBullet_DTST : ChargedParticleBullet
{
	private SphereCollider _SecondCollider;		// 末端の当たり判定

	public override void Initialize(WeaponStatus status, BallisticBase ballistic, HitTriggerBase hitTrigger)
	{
		base.Initialize(status, ballistic, hitTrigger);

		_SecondCollider = gameObject.AddComponent<SphereCollider>();
		_SecondCollider.isTrigger = true;
		_SecondCollider.enabled = false;
	}

	public override void Setup(WeaponBulletBase weapon, CharacterCore target)
	{
		base.Setup(weapon, target);

		_SecondCollider.radius = weapon.HitTrigger.HitRange;
		FollowTip();
	}

	/// <summary>
	/// 末端の当たり判定の有効・無効
	/// </summary>
	public void SetActiveBySecondCollider(bool active)
	{
		_SecondCollider.enabled = active;
	}

	public override void ReleaseBullet(bool immediate = false)
	{
		SetActiveBySecondCollider(false);
		base.ReleaseBullet(immediate);
	}

	protected override void Update()
	{
		base.Update();
		FollowTip();
	}

	/// <summary>
	/// The tip is the far end of the capsule along z, which the beam's ballistic stretches.
	/// </summary>
	private void FollowTip()
	{
		Vector3 center = Collider.center;
		_SecondCollider.center = new Vector3(center.x, center.y, center.z + Collider.height / 2.0f);
	}
}
