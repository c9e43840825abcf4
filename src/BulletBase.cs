using UnityEngine;

/// <summary>
/// 弾. One shot of a weapon: a trigger capsule that a BallisticBase moves and a HitTriggerBase
/// resolves. WeaponManager builds it once per weapon (Initialize) and keeps it in the bullet cache;
/// every shot takes it from the cache and calls Setup, and ReleaseBullet hands it back.
/// </summary>
public class BulletBase : MonoBehaviour
{
	private WeaponStatus _Status;					// 武器ステータス(キャッシュのキー)
	private BallisticBase _Ballistic;				// 弾道
	private HitTriggerBase _HitTrigger;				// 被弾処理
	private CapsuleCollider _Collider;				// 当たり判定
	private ParticleController _BulletParticle;		// 弾のパーティクル
	private WeaponBase _Weapon;						// 発射した武器
	private CharacterCore _Owner;					// 持ち主
	private CharacterCore _Target;					// 狙う対象(無ければnull)
	private float _FiringTime;						// 発射からの経過時間
	private float _LifeTime;						// 生存時間
	private int _KnockDown;							// ダウン値
	private bool _IsReleased = true;				// キャッシュに戻っているか

	private bool _DestroyInTime = true;				// 生存時間を過ぎたら消えるか
	private bool _IsOwnerDestory = false;			// 持ち主が倒れたら消えるか
	private bool _LaunchHitExplosion = true;		// 投射弾が着弾で爆発するか
	private bool _NotStopWhilePause = false;		// ポーズ中も動くか

	#region プロパティ
	/// <summary>
	/// 発射した武器
	/// </summary>
	public WeaponBase Weapon { get { return _Weapon; } }

	/// <summary>
	/// 持ち主
	/// </summary>
	public CharacterCore Owner { get { return _Owner; } }

	/// <summary>
	/// 狙う対象. Null for a shot fired straight ahead.
	/// </summary>
	public CharacterCore Target { get { return _Target; } }

	/// <summary>
	/// 被弾処理
	/// </summary>
	public HitTriggerBase HitTrigger { get { return _HitTrigger; } }

	/// <summary>
	/// 当たり判定. Ballistics that stretch the shot change its height and centre.
	/// </summary>
	public CapsuleCollider Collider { get { return _Collider; } }

	/// <summary>
	/// 弾のパーティクル. Null while the bullet is in the cache.
	/// </summary>
	public ParticleController BulletParticle { get { return _BulletParticle; } }

	/// <summary>
	/// 発射からの経過時間(バトル時間)
	/// </summary>
	public float FiringTime { get { return _FiringTime; } }

	/// <summary>
	/// 生存時間. The weapon's life time with its level boost.
	/// </summary>
	public float LifeTime { get { return _LifeTime; } }

	/// <summary>
	/// ダウン値. The weapon's knock down with its level boost.
	/// </summary>
	public int KnockDown { get { return _KnockDown; } }

	/// <summary>
	/// 生存時間を過ぎたら消えるか. Bullets that end by their own rule (beams, launched shots, bombs,
	/// mines) turn this off.
	/// </summary>
	public bool DestroyInTime
	{
		get { return _DestroyInTime; }
		set { _DestroyInTime = value; }
	}

	/// <summary>
	/// 持ち主が倒れたら消えるか. Set for shots that stay on the weapon (fixed, breath, variable).
	/// </summary>
	public bool IsOwnerDestory
	{
		get { return _IsOwnerDestory; }
		set { _IsOwnerDestory = value; }
	}

	/// <summary>
	/// 投射弾が着弾で爆発するか. Bombs and mines turn this off and explode on their own timer.
	/// </summary>
	public bool LaunchHitExplosion
	{
		get { return _LaunchHitExplosion; }
		set { _LaunchHitExplosion = value; }
	}

	/// <summary>
	/// ポーズ中も動くか. The ballistic's RunningEventWhilePause then decides whether it moves.
	/// </summary>
	public bool NotStopWhilePause
	{
		get { return _NotStopWhilePause; }
		set { _NotStopWhilePause = value; }
	}

	/// <summary>
	/// 命中したら消えるか. A beam goes through what it hits and lasts until its weapon ends it.
	/// </summary>
	protected virtual bool ReleaseOnHit
	{
		get { return true; }
	}
	#endregion

	/// <summary>
	/// 生成時の初期化. Builds the trigger collider from the weapon's Collider and Center and binds the
	/// movement and the hit handling to this bullet.
	/// </summary>
	public virtual void Initialize(WeaponStatus status, BallisticBase ballistic, HitTriggerBase hitTrigger)
	{
		_Status = status;
		_Ballistic = ballistic;
		_HitTrigger = hitTrigger;

		// Unity only raises trigger events when a rigidbody is involved; a kinematic one leaves
		// the moving to the ballistic.
		Rigidbody body = gameObject.AddComponent<Rigidbody>();
		body.isKinematic = true;
		body.useGravity = false;
		gameObject.layer = Define._layer_Layer3D;

		// Collider packs radius in x, height in y and the capsule axis in z.
		_Collider = gameObject.AddComponent<CapsuleCollider>();
		_Collider.radius = status.Collider.x;
		_Collider.height = status.Collider.y;
		_Collider.direction = (int)status.Collider.z;
		_Collider.center = status.Center;
		_Collider.isTrigger = true;

		_Ballistic.Bullet = this;
		_Ballistic.Initialize();
		_HitTrigger.Bullet = this;
		_HitTrigger.Initialize();
	}

	/// <summary>
	/// 発射. Places the bullet at the weapon's current muzzle, facing the target or the owner's
	/// front, and starts its particle, movement and hit handling.
	/// </summary>
	public virtual void Setup(WeaponBulletBase weapon, CharacterCore target)
	{
		_Weapon = weapon;
		_Owner = weapon.Owner;
		_Target = target;
		_FiringTime = 0.0f;
		_IsReleased = false;

		_LifeTime = weapon.Status.LifeTime * weapon.Status.GetBoostCoef(weapon.Level, BoostCoefData.BoostStatusTarget.LifeTime);
		_KnockDown = (int)(weapon.Status.KnockDown * weapon.Status.GetBoostCoef(weapon.Level, BoostCoefData.BoostStatusTarget.KnockDown));

		transform.position = weapon.MuzzlePeek.transform.position;
		if (target != null)
		{
			Vector3 dir = target.transform.position - transform.position;
			dir.y = 0.0f;
			transform.rotation = (dir == Vector3.zero) ? _Owner.transform.rotation : Quaternion.LookRotation(dir);
		}
		else
		{
			transform.rotation = _Owner.transform.rotation;
		}

		_Ballistic.Speed = weapon.WeaponBulletSpeed;

		// Level is zero-based, so level 0 shows the "_Lv1" bullet.
		_BulletParticle = ParticleManager.View(gameObject, "EHC_Bullet{0}_Lv{1}".Replacement(weapon.BulletParticleName, weapon.Level + 1));
		ChangeTeamMaterial();

		SetActiveByCollider(true);

		_Ballistic.Setup();
		_HitTrigger.Setup();
	}

	/// <summary>
	/// The parts under the particle's "TEAM" object take the material of the owner's team, which
	/// WeaponManager cached when the weapon was made.
	/// </summary>
	private void ChangeTeamMaterial()
	{
		if (_BulletParticle == null || _Status.Kind == WeaponKind.DashRam || !SingletonByMonoBehaviour<WeaponManager>.HasInstance())
		{
			return;
		}

		GameObject team = _BulletParticle.gameObject.FindDeepest("TEAM");
		if (team == null)
		{
			return;
		}

		foreach (Renderer renderer in team.GetComponentsInChildren<Renderer>(true))
		{
			SingletonByMonoBehaviour<WeaponManager>.Instance.ChangeMaterialOfBullet(_Owner.OwnTeam, renderer);
		}
	}

	/// <summary>
	/// 当たり判定の有効・無効
	/// </summary>
	public void SetActiveByCollider(bool active)
	{
		if (_Collider != null)
		{
			_Collider.enabled = active;
		}
	}

	/// <summary>
	/// 弾の解放. Stops the particle (at once with immediate, else through its out animation) and
	/// hands the bullet back to the cache. A second call does nothing.
	/// </summary>
	public virtual void ReleaseBullet(bool immediate = false)
	{
		if (_IsReleased)
		{
			return;
		}
		_IsReleased = true;

		SetActiveByCollider(false);
		_Ballistic.Dispose();
		_HitTrigger.Dispose();

		if (_BulletParticle != null)
		{
			if (immediate)
			{
				_BulletParticle.StopImmediate();
			}
			else
			{
				_BulletParticle.Stop();
			}
			_BulletParticle = null;
		}

		_Target = null;

		if (SingletonByMonoBehaviour<WeaponManager>.HasInstance())
		{
			SingletonByMonoBehaviour<WeaponManager>.Instance.BulletCache.Release(_Status.index, this);
		}
		else
		{
			gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// 弾の破棄. Called when the bullet cache is cleared.
	/// </summary>
	public void DestroyBullet()
	{
		if (!_IsReleased)
		{
			_IsReleased = true;
			_Ballistic.Dispose();
			_HitTrigger.Dispose();
			if (_BulletParticle != null)
			{
				_BulletParticle.StopImmediate();
				_BulletParticle = null;
			}
		}
		Destroy(gameObject);
	}

	protected virtual void Update()
	{
		if (_IsReleased)
		{
			return;
		}

		bool pause = BattleSystemManager.IsPause;
		if (pause && !_NotStopWhilePause)
		{
			return;
		}

		// Battle time does not pass while paused.
		_FiringTime += SingletonByMonoBehaviour<TimeController>.Instance.GetBattleDeltaTime();

		if (!pause || _Ballistic.RunningEventWhilePause)
		{
			_Ballistic.MoveNext();
		}
		if (_IsReleased)
		{
			return;
		}

		_HitTrigger.Update();
		if (_IsReleased)
		{
			return;
		}

		if (_IsOwnerDestory && (_Owner == null || _Owner.IsDeath))
		{
			ReleaseBullet(true);
			return;
		}

		if (_DestroyInTime && _FiringTime >= _LifeTime)
		{
			ReleaseBullet();
		}
	}

	/// <summary>
	/// Characters of the owner's team are passed through; walls count as field hits. A hit that
	/// ends the shot releases the bullet.
	/// </summary>
	protected virtual void OnTriggerEnter(Collider other)
	{
		if (_IsReleased)
		{
			return;
		}

		CharacterCore chr = other.gameObject.GetComponentInParent<CharacterCore>();
		if (chr != null)
		{
			if (chr == _Owner || (_Owner != null && chr.OwnTeam == _Owner.OwnTeam))
			{
				return;
			}
			if (_HitTrigger.OnTriggerCharacter(chr) && ReleaseOnHit)
			{
				ReleaseBullet();
			}
			return;
		}

		if (other.gameObject.tag == Define._tag_wall)
		{
			if (_HitTrigger.OnTriggerField(transform.position) && ReleaseOnHit)
			{
				ReleaseBullet();
			}
		}
	}

	protected virtual void OnTriggerExit(Collider other)
	{
		if (_IsReleased)
		{
			return;
		}

		CharacterCore chr = other.gameObject.GetComponentInParent<CharacterCore>();
		if (chr != null)
		{
			_HitTrigger.OnTriggerExit(chr);
		}
	}
}
