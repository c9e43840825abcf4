/*
 * Implements a shield weapon in two roles. An instance whose status names a sub weapon creates
 * that sub weapon plus a hidden trigger box on the owner. The sub weapon instance marks
 * _IsSubWeapon and skips the shield, Update and MoveStart. The first Exec raises the shield, sets
 * flags, plays the motion and pays the start cost; later Execs while active fire bullets from the
 * sub weapon. After MoveStart, Update charges a duration cost per interval and sets IsFailure on
 * low energy or knockdown, and Terminate lowers everything and starts the reload.
 */
using UnityEngine;

public class MoveShootingShieldWeapon : WeaponBulletBase
{
	#region フィールド

	/// <summary>
	/// 実行中
	/// </summary>
	private bool _IsExecute;

	/// <summary>
	/// 移動開始
	/// </summary>
	private bool _IsMoveStart;

	/// <summary>
	/// サブ武器
	/// </summary>
	private bool _IsSubWeapon;

	/// <summary>
	/// 持続コスト消費間隔
	/// </summary>
	IntervalController _DurationCostInterval = new IntervalController(1.0f);

	/// <summary>
	/// シールドオブジェクト
	/// </summary>
	private GameObject _ShieldObj;

	/// <summary>
	/// エフェクト処理
	/// </summary>
	private ParticleController _ShieldEffect;

	/// <summary>
	/// サブ武装
	/// </summary>
	MoveShootingShieldWeapon _SubWeapon;
	#endregion



	#region プロパティ
	/// <summary>
	/// This is true from the first Exec until Terminate.
	/// </summary>
	public bool IsExecute { get { return _IsExecute; } }
	#endregion



	#region メソッド
	/// <summary>
	/// 条件を満たしているかどうか指定する　継承可能
	/// </summary>
	/// <returns>true：満たしてる</returns>
	public override bool CanExecute()
	{
		// While the shield is up but MoveStart has not yet been called, execution is refused.
		// After that, the check uses DurationCost instead of EnergyCost, so it also guards the
		// upkeep charged in Update.
		if (_IsExecute && _IsMoveStart == false)
		{
			return false;
		}

		if (EnergyInfinite)
		{
			return true;
		}

		// 持続のみでもチェックが効くように
		int val = 0;
		if (_IsExecute == false)
		{
			val = Owner.Energy - EnergyCost;
		}
		else
		{
			val = Owner.Energy - Status.DurationCost;
		}
		if (val < 0)
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// セットアップ。使用武器の初期化
	/// </summary>
	/// <param name="_owner">使用者ID</param>
	/// <param name="_data">リテラル</param>
	public override void SetUp(CharacterCore _owner, WeaponStatus _data)
	{
		base.SetUp(_owner, _data);

		// サブ武装のセットアップ
		if (_data.SubWeaponId.IsNullOrEmpty() == false)
		{
			GameObject subObj = new GameObject("SubWeapon");
			subObj.SetParent(gameObject, false);
			// The sub weapon's status is loaded by SubWeaponId and given this weapon's attack
			// values before the weapon manager creates it.
			WeaponStatus paramW = new WeaponStatus(ILoadJsonUserDefault<WeaponStatus>.GetInstance().Get(_data.SubWeaponId));

			// コピー
			paramW.Attack = _data.Attack;
			paramW.AttackBase = _data.AttackBase;
			paramW.AttackTelmerio = _data.AttackTelmerio;

			_SubWeapon = (MoveShootingShieldWeapon)SingletonByMonoBehaviour<WeaponManager>.Instance.CreateWeapon(_owner, paramW);
		}
		else
		{
			// A status with no sub weapon id marks this instance as the sub weapon and returns
			// before any shield is built.
			_IsSubWeapon = true;
			return;
		}

		// シールド作成
		_ShieldObj = new GameObject("Shield");
		// The shield sits 0.5 forward on Z under the owner and is tagged by team. Its box is a
		// trigger, and the kinematic, gravity-free Rigidbody lets it raise trigger events without
		// physics moving it.
		_ShieldObj.SetParent(_owner, false);
		_ShieldObj.transform.SetPositionZ(0.5f);
		_ShieldObj.tag = _owner.OwnTeam == ChrDefine.UnitTeam.Republic ? Define._tag_shield_r : Define._tag_shield_e;
		var boxc = _ShieldObj.AddComponent<BoxCollider>();
		boxc.center = _data.Center;
		boxc.size = _data.Collider;
		boxc.isTrigger = true;
		var rb = _ShieldObj.AddComponent<Rigidbody>();
		rb.isKinematic = true;
		rb.useGravity = false;
		boxc.SetLayerRecursively(LayerMask.NameToLayer("Layer3D"));
		// 非表示
		_ShieldObj.SetActive(false);
	}

	/// <summary>
	/// 実行　継承しない
	/// </summary>
	public override void Exec(CharacterCore _target=null)
	{
		// チャージ継続
		if (_IsExecute)
		{
			// While active, each Exec fires one sub weapon bullet and takes the sub weapon's cool
			// time as this weapon's reuse time.
			_SubWeapon.PlayFireSE();
			// プロジェクトファイルを呼び出す
			_SubWeapon.CreateBullet(null);
			// クールタイムを設定
			ReuseTime = _SubWeapon.WeaponCoolTimeRate;
		}
		else
		{
			// On first activation, WalkLock is cleared, Cloaking and Fighting are set, the start
			// cost is paid and the upkeep interval is restarted.
			_IsExecute = true;

			// アニメーション再生
			PlayWeaponAnime();

			// 移動開始フラグ解除
			Owner.ClrChrFlag(ChrFlag.WalkLock);

			// フラグ設定
			Owner.SetChrFlag(ChrFlag.Cloaking | ChrFlag.Fighting);

			// モーション開始
			PlayMotion();

			// 使用コスト消費
			UseCost();

			// 持続コスト消費間隔
			_DurationCostInterval.CountDownReset();

			// シールド表示
			_ShieldObj.SetActive(true);

			// エフェクト再生
			_ShieldEffect = ParticleManager.View(Owner.gameObject, Status.EffectName);
			_ShieldEffect.UseAnimator = true;
		}
	}

	/// <summary>
	/// 終了
	/// </summary>
	public override void Terminate()
	{
		base.Terminate();

		// Nothing further happens if the shield was not active.
		if (_IsExecute == false)
		{
			return;
		}

		// アニメーション
		StopWeaponAnime();
		// モーション解除
		StopMotion();
		// 武器発射状態を解除
		_IsExecute = false;

		// 移動開始フラグ解除
		_IsMoveStart = false;

		// サブ武装
		_SubWeapon.StopFireSE();

		// 移動速度フラグを解除
		Owner.ClrChrFlag(ChrFlag.Skidding);
		// フラグ復帰
		Owner.SetChrFlag(ChrFlag.WalkLock);
		
		// リロード時間
		ReloadTime = Status.ReloadTime;

		// With no effect, the shield is hidden immediately without touching flags. A playing
		// effect clears Cloaking and Fighting and hides the shield in its stop callback; otherwise
		// this happens at once.
		if (_ShieldEffect == null) 
		{
			_ShieldObj.SetActive(false);
			return;
		}

		if (_ShieldEffect.isPlaying)
		{
			_ShieldEffect.Stop(() =>
			{
				// 消去時にフラグ設定を変更
				Owner.ClrChrFlag(ChrFlag.Cloaking | ChrFlag.Fighting);

				_ShieldObj.SetActive(false);
			});
		}
		else
		{
			// 消去時にフラグ設定を変更
			Owner.ClrChrFlag(ChrFlag.Cloaking | ChrFlag.Fighting);

			_ShieldObj.SetActive(false);
		}
	}

	#endregion



	#region ライフサイクル
	protected override void Update()
	{
		// The sub weapon instance keeps no timers. The main instance also skips this work during
		// pause or after the battle ends.
		if (_IsSubWeapon)
		{
			return;
		}

		// ポーズ中ならやらない
		if (BattleSystemManager.IsPause || BattleSystemManager.IsBattleFinish)
		{
			return;
		}
		// Reload and reuse count down by battle delta time and clamp at zero.
		if (ReloadTime > 0)
		{
			ReloadTime -= SingletonByMonoBehaviour<TimeController>.Instance.GetBattleDeltaTime();
			if (ReloadTime <= 0.0f)
			{
				ReloadTime = 0;
			}
		}
		if (ReuseTime > 0)
		{
			ReuseTime -= SingletonByMonoBehaviour<TimeController>.Instance.GetBattleDeltaTime();
			if (ReuseTime <= 0.0f)
			{
				ReuseTime = 0;
			}
		}

		// 移動速度判定
		if (_IsExecute && Owner.CheckChrFlag(ChrFlag.Blow | ChrFlag.RCToppled))
		{
			// 武器を喪失したふ
			IsFailure = true;
			// Being blown or toppled while active sets IsFailure and skips this frame's upkeep
			// charge.
			return;
		}

		// 持続コスト消費間隔
		if (_IsExecute && _IsMoveStart && _DurationCostInterval.CountDownTime())
		{
			// 持続不可
			if (CanExecute() == false)
			{
				// 武器を喪失したふ
				IsFailure = true;
				// When energy cannot cover DurationCost, IsFailure is set instead of charging.
				return;
			}

			// 持続コスト消費
			UseDurationCost();
		}
	}

	/// <summary>
	/// 弾消費処理
	/// いらない処理なので上書きで何もしないようにする
	/// </summary>
	protected override void SubBulletCnt() { }

	public override void LevelUp()
	{
		base.LevelUp();

		// Level-up also raises the sub weapon's level and clears its reuse time.
		_SubWeapon.Level			+= 1;
		_SubWeapon.ReuseTime	= 0.0f;
	}
	/// <summary>
	/// 通常移動開始
	/// </summary>
	public void MoveStart()
	{
		// Only the main instance reacts here. It sets Skidding, and _IsMoveStart enables further
		// Exec calls and upkeep charging.
		if (_IsSubWeapon)
		{
			return;
		}

		// 歩行ロック
		Owner.SetChrFlag(ChrFlag.Skidding);
		// 移動開始フラグ
		_IsMoveStart = true;
	}
	#endregion
}
