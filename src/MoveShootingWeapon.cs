/*
 * Keeps one continuous bullet alive while the owner moves. The first Exec sets Skidding and
 * Fighting, clears WalkLock, plays the motion and creates the bullet; later Execs only check
 * energy. Update charges a duration cost per interval and sets IsFailure when energy runs short or
 * the owner is blown, stiffened or toppled. Terminate releases the bullet, restores WalkLock and
 * starts the reload.
 */
using UnityEngine;

/// <summary>
/// 移動射撃兵器
/// </summary>
public class MoveShootingWeapon : WeaponBulletBase
{
	#region フィールド
	/// <summary>
	/// 実行中
	/// </summary>
	private bool _IsExecute;

	/// <summary>
	/// 持続コスト消費間隔
	/// </summary>
	IntervalController _DurationCostInterval = new IntervalController(1.0f);

	/// <summary>
	/// 発射したバレット
	/// </summary>
	private BulletBase _Bullet;
	#endregion



	#region メソッド
	/// <summary>
	/// 条件を満たしているかどうか指定する　継承可能
	/// </summary>
	/// <returns>true：満たしてる</returns>
	public override bool CanExecute()
	{
		// Energy must be at least EnergyCost; Energy 10 with cost 10 passes.
		if (EnergyInfinite)
		{
			return true;
		}

		int val = Owner.Energy - EnergyCost;
		if (val < 0)
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// 実行　継承しない
	/// </summary>
	public override void Exec(CharacterCore _target=null)
	{
		// Repeat calls while active fire nothing and only mark failure when energy is short.
		if (_IsExecute)
		{
			if (CanExecute() == false)
			{
				// 武器を喪失したふ
				IsFailure = true;
				return;
			}
		}
		else
		{
			_IsExecute = true;

			// SE再生
			PlayFireSE();

			// アニメーション再生
			PlayWeaponAnime();

			// フラグ設定
			Owner.SetChrFlag(ChrFlag.Skidding);
			Owner.SetChrFlag(ChrFlag.Fighting);

			// 移動速度フラグを解除
			Owner.ClrChrFlag(ChrFlag.WalkLock);

			// モーション開始
			PlayMotion();

			// プロジェクトファイルを呼び出す
			_Bullet = CreateBullet(_target);

			// 持続コスト消費間隔
			_DurationCostInterval.CountDownReset();

			// When the bullet has a particle, its IN and OUT animation names are set and the
			// animator is enabled.
			if (_Bullet.BulletParticle != null)
			{
				_Bullet.BulletParticle.INAnimeName = "IN";
				_Bullet.BulletParticle.OUTAnimeName = "OUT";
				_Bullet.BulletParticle.UseAnimator = true;
			}
		}
	}

	/// <summary>
	/// 終了
	/// </summary>
	public override void Terminate()
	{
		base.Terminate();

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

		// 残弾を削除
		if (_Bullet != null)
		{
			// This releases the bullet created by the first Exec.
			_Bullet.ReleaseBullet(true);
		}

		// SE停止
		StopFireSE();

		// フラグ解除
		Owner.ClrChrFlag(ChrFlag.Skidding);
		Owner.ClrChrFlag(ChrFlag.Fighting);

		// 歩行ロック解除
		Owner.SetChrFlag(ChrFlag.WalkLock);

		// リロード時間
		ReloadTime = Status.ReloadTime;
	}
	#endregion



	#region ライフサイクル
	protected override void Update()
	{
		// ポーズ中ならやらない
		if (BattleSystemManager.IsPause || BattleSystemManager.IsBattleFinish)
		{
			return;
		}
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
		if (_IsExecute && Owner.CheckChrFlag(ChrFlag.Blow | ChrFlag.Stiffness | ChrFlag.RCToppled))
		{
			// 武器を喪失したふ
			IsFailure = true;
			return;
		}

		// 持続コスト消費間隔
		if (_IsExecute && _DurationCostInterval.CountDownTime())
		{
			// 持続不可
			if (CanExecute() == false)
			{
				// 武器を喪失したふ
				IsFailure = true;
				return;
			}

			// 持続コスト消費
			UseDurationCost();
		}
	}

	/// <summary>
	/// 弾数を減らす
	/// </summary>
	protected override void SubBulletCnt()
	{
		// エネルギーに余裕があるかをチェック
		if (UseCost() == false)
		{
			// A failed payment marks IsFailure instead of stopping the weapon directly.
			IsFailure = true;
		}
	}
	#endregion
}
