/*
 * Gives multi-shot weapons an energy model. CanExecute needs energy for every shot of a burst,
 * each shot pays its cost in SubBulletCnt, and a failed payment calls Terminate. The field variant
 * builds a MultiEnergySubField child from SubWeaponId and forwards LevelUp and Terminate to it.
 * That sub weapon's Explosion creates a bullet at a given position, fires its field hit at once
 * and releases it.
 */
using UnityEngine;

/// <summary>
/// 多弾エネルギー兵器
/// </summary>
public class MultiEnergyShootingWeapon : MultiShootingWeapon
{
	/// <summary>
	/// 条件を満たしているかどうか指定する　継承可能
	/// </summary>
	/// <returns>true：満たしてる</returns>
	public override bool CanExecute()
	{
		if (EnergyInfinite)
		{
			return true;
		}

		// エネルギーに余裕があるかをチェック
		int current = Owner.Energy - EnergyCost * Status.FiringCount;
		if (current < 0)
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// 全弾発射済みかチェック
	/// </summary>
	/// <returns></returns>
	protected override bool YetCanExecute()
	{
		// 操作側の消費で見るので、常時TrueでOK
		return true;
	}

	/// <summary>
	/// 弾数を減らす
	/// </summary>
	protected override void SubBulletCnt()
	{
		// エネルギーに余裕があるかをチェック
		if (UseCost() == false)
		{
			// The weapon ends as soon as a shot cannot be paid for.
			Terminate();
		}
	}
}

/// <summary>
/// 多弾エネルギー兵器
/// </summary>
internal class MultiEnergyShootingWeaponField : MultiShootingWeapon
{
	/// <summary>
	/// サブ武装
	/// </summary>
	private MultiEnergySubField _SubWeapon;

	/// <summary>
	/// サブウェポン
	/// </summary>
	public MultiEnergySubField SubWeapon { get { return _SubWeapon; } set { _SubWeapon = value; } }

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
			WeaponStatus paramW = new WeaponStatus(ILoadJsonUserDefault<WeaponStatus>.GetInstance().Get(_data.SubWeaponId));

			// The sub weapon is added as a component on a child object. It gets the ballistic and
			// hit trigger settings its status names, then is set up with the loaded status.
			_SubWeapon = subObj.AddComponent<MultiEnergySubField>();
			_SubWeapon.Ballistic = ILoadJsonUserDefault<BallisticSetting>.GetInstance().Get(paramW.Ballistic);
			_SubWeapon.HitTrigger = ILoadJsonUserDefault<HitTriggerSetting>.GetInstance().Get(paramW.HitTrigger);
			// 武装のセットアップ
			_SubWeapon.SetUp(_owner, ILoadJsonUserDefault<WeaponStatus>.GetInstance().Get(_data.SubWeaponId));
		}
	}

	/// <summary>
	/// 条件を満たしているかどうか指定する　継承可能
	/// </summary>
	/// <returns>true：満たしてる</returns>
	public override bool CanExecute()
	{
		if (EnergyInfinite)
		{
			return true;
		}

		// エネルギーに余裕があるかをチェック
		int current = Owner.Energy - EnergyCost * Status.FiringCount;
		if (current < 0)
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// 全弾発射済みかチェック
	/// </summary>
	/// <returns></returns>
	protected override bool YetCanExecute()
	{
		// 操作側の消費で見るので、常時TrueでOK
		return true;
	}

	/// <summary>
	/// 弾数を減らす
	/// </summary>
	protected override void SubBulletCnt()
	{
		// エネルギーに余裕があるかをチェック
		if (UseCost() == false)
		{
			Terminate();
		}
	}

	public override void LevelUp()
	{
		base.LevelUp();
		// The sub weapon exists only when a SubWeaponId was given, hence the null checks here and
		// in Terminate.
		if (_SubWeapon != null)
		{
			_SubWeapon.LevelUp();
			_SubWeapon.ResetReuseTime();
		}
	}

	public override void Terminate()
	{
		base.Terminate();
		if (_SubWeapon != null)
		{
			_SubWeapon.Terminate();
		}
	}
}

/// <summary>
/// 多弾エネルギー兵器
/// </summary>
public class MultiEnergySubField : ShootingWeapon
{
	/// <summary>
	/// 実行　継承しない
	/// </summary>
	public void Explosion(Vector3 targetPos, CharacterCore owner)
	{
		// SE再生
		PlayFireSE();

		// アニメーション再生
		PlayWeaponAnime();

		// 直接作成
		BulletBase bullet = SingletonByMonoBehaviour<WeaponManager>.Instance.CreateBullet(Status, Ballistic, HitTrigger);
		// The bullet is moved to targetPos, triggers its field hit there and is released in the
		// same call, then PostExecute finishes the weapon.
		bullet.Setup(this, null);

		// バレットの座標を変更
		bullet.gameObject.transform.position = targetPos;

		// ヒットトリガー挙動を起こす
		bullet.HitTrigger.OnTriggerField(targetPos);

		// 機雷を破棄
		bullet.ReleaseBullet(true);

		// 武器側の終了処理
		PostExecute();
	}


	public override void LevelUp()
	{
		// Only the level changes here; the owning field weapon calls ResetReuseTime separately.
		Level += 1;
	}

	public void ResetReuseTime()
	{
		ReuseTime	= 0.0f;
	}
}
