/*
 * Heals allies around the owner. Exec checks cost, shows an effect around the owner, pays either
 * one magazine round or energy, then searches within FiringRange and heals players, unit leaders,
 * bases or all three, depending on Status.Attribute. Each healed target gets its own effect, and
 * after OnRecovery the Enchant is applied to any target that is not dead. The heal amount is
 * either flat or a percentage of maximum HP, depending on AttackType. Update counts down the
 * reload and reuse timers.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class RepairWeapon : WeaponBase
{
	//キャラの回復を行うクラスです

	//♦Field
	private List<CharacterCore> _RepairTarget;
	private ParticleController _RepairGuide;
	private Vector3 _ParticleOffsetScale;

	/// <summary>
	/// 対象の回復を行います
	/// </summary>
	private void SerachTargetAndRepair()
	{
		//対象の検索
		FindRangeInTargetController.Range = Status.FiringRange;
		// Range and Position are static search inputs shared by every Repair method below.
		// RepairBase raises Range for its own search and then restores it.
		FindRangeInTargetController.Position = Owner.transform.position;
		// Attributes other than these four heal nothing.
		switch (Status.Attribute)
		{
			case WeaponStatus.WeaponAttribute.Telmerio:	//ゾイド
				RepairTelmerio();
				break;
			case WeaponStatus.WeaponAttribute.Soldier:	//ソルジャー
				RepairSoldier();
				break;
			case WeaponStatus.WeaponAttribute.Base:		//ベース
				RepairBase();
				break;
			case WeaponStatus.WeaponAttribute.Free:		//フリー
				RepairFree();				//フリー
				break;
		}

	}

	//ゾイド回復
	private void RepairTelmerio()
	{
		//リストクリア
		_RepairTarget.Clear();

		//検索
		if (FindRangeInTargetController.FindTargetInRangeNonAlloc(ref _RepairTarget, SingletonByMonoBehaviour<ObjectPlayer>.Instance.GetPlayerList(Owner.OwnTeam)))
		{
			foreach (CharacterCore core in _RepairTarget)
			{
				// The effect name combines EffectName with the first four characters of the
				// target's Name.
				ParticleManager.View(core.gameObject, "EHC_{0}_{1}".Replacement(Status.EffectName, core.Name.Substring(0, 4)));			//エフェクト表示
				core.OnRecovery(GetRepairValue(core), false);
				// OnRecovery runs before the Death check, so the check only keeps the Enchant off
				// targets that are dead.
				if (core.CheckChrFlag(CharacterCore.CharacterFlags.Death))
					continue;

				if (Enchant != null)
				{
					Enchant.SetTarget(core, false);
					Enchant.ExecuteEnchant();
				}
			}
		}
	}

	//Unit回復
	private void RepairSoldier()
	{
		//リストクリア
		_RepairTarget.Clear();

		//検索
		if (FindRangeInTargetController.FindTargetInRangeNonAlloc(ref _RepairTarget, UnitController.Instance.GetUnitList(Owner.OwnTeam).Select(x => x.LeaderChar)))
		{
			foreach (CharacterCore core in _RepairTarget)
			{
				// Only each unit's LeaderChar is searched, and only leaders of the General type
				// are healed.
				if (core.CharType != CharacterCore.CharacterType.General)
					continue;

				ParticleManager.View(core.gameObject, "EHC_{0}_{1}".Replacement(Status.EffectName, core.Name.Substring(0, 4)));			//エフェクト表示
				core.OnRecovery(GetRepairValue(core), false);
				if (core.CheckChrFlag(CharacterCore.CharacterFlags.Death))
					continue;

				if (Enchant != null)
				{
					Enchant.SetTarget(core, false);
					Enchant.ExecuteEnchant();
				}
			}
		}
	}

	//Base回復
	private void RepairBase()
	{
		//リストクリア
		_RepairTarget.Clear();

		//BaseのHitサイズは通常の攻撃では大きすぎる
		//回復の時のみ＋１で照準をあわせる
		FindRangeInTargetController.Range++;
		// Range is one above FiringRange here, so a FiringRange of 5 searches bases within 6. It
		// is reset after the loop.
		if (FindRangeInTargetController.FindTargetInRangeNonAlloc(ref _RepairTarget, BaseController.Instance.GetBaseList(Owner.OwnTeam).OfType<CharacterCore>()))
		{
			foreach (CharacterCore core in _RepairTarget)
			{
				ParticleManager.View(core.gameObject, "EHC_{0}_{1}".Replacement(Status.EffectName, core.Name.Substring(0, 4)));			//エフェクト表示
				core.OnRecovery(GetRepairValue(core), false);
				if (core.CheckChrFlag(CharacterCore.CharacterFlags.Death))
					continue;

				if (Enchant != null)
				{
					Enchant.SetTarget(core, false);
					Enchant.ExecuteEnchant();
				}
			}
		}
		//変更している探索範囲を戻す
		FindRangeInTargetController.Range = Status.FiringRange;
	}

	//Free回復
	private void RepairFree()
	{
		// Bases go last, so the temporary Range increase in RepairBase does not affect the other
		// two searches.
		RepairTelmerio();
		RepairSoldier();
		RepairBase();
	}

	/// <summary>
	/// リペアウエポンの回復値を返します
	/// </summary>
	/// <returns>回復率に応じた値</returns>
	private int GetRepairValue(CharacterCore core)
	{
		//攻撃タイプ2は最大HPに対する割合で回復
		if (Status.AttackType == 2)
			return (int)(core.MaxHitPoint * (AttackTelmerio / 100f));
		// For AttackType 2, AttackTelmerio is instead a percentage: 25 against a MaxHitPoint of
		// 400 gives (int)(400*0.25) = 100. Otherwise it is the flat heal amount.
		return (int)AttackTelmerio;
	}

	//コストを消費します
	private void ConsumingCosts()
	{
		//Energyが不要ということは弾数を管理している
		if (Status.BulletCount != 0)
			SubBulletCnt();
		else
			//コスト払う
			UseCost();
	}

	//マガジンから弾数を消費します
	private void SubBulletCnt()
	{
		//装弾数の方に弾数を消費する
		MagazineCount -= 1;
		// When the magazine empties, the reload timer becomes ReloadTime times the level's boost
		// coefficient, and press-type weapons are also terminated.
		if (MagazineCount <= 0)
		{
			//リロード時間計測開始
			ReloadTime = Status.ReloadTime*Status.GetBoostCoef(Level, BoostCoefData.BoostStatusTarget.ReloadTime);
			if (Status.CanPress)
				Terminate();
		}
	}

	//実行可能か判定します
	public override bool CanExecute()
	{
		// A BulletCount of 0 selects energy use. Otherwise the weapon uses ammo and is blocked
		// while reloading or while the magazine is empty.
		if (Status.BulletCount == 0)
		{
			//無限化チェック
			if (EnergyInfinite)
				return true;
			int cost = Owner.Energy - EnergyCost;
			if (cost < 0)
			{
				return false;
			}
		}
		else
		{
			if (ReloadTime > 0)
				return false;
			if (MagazineCount <= 0)
				return false;
		}
		return true;
	}

	protected override void SetActiveWeaponGuide(bool active)
	{
		//表示フラグによってガイドを表示するか変更する
		if (active)
		{
			// Only the self player on this client sees the guide.
			if (!Owner.IsNetCommunicateSelfPlayer())
				return;

			//表示するガイドはすでに前のが有効な状態であったら、消す
			if (_RepairGuide != null)
				_RepairGuide.Stop();

			//ガイド出す
			_RepairGuide = ParticleManager.View(gameObject, "EHC_RepairGuide");
			_RepairGuide.UseAnimator = true;

			//エフェクトのスケール調整
			float Scale = Status.FiringRange*2 - 1f;
			// The guide uses the diameter, FiringRange times 2 minus 1, so a range of 3 gives
			// (5,0,5).
			_RepairGuide.OffsetScale = new Vector3(Scale, 0f, Scale);
		}
		else
		{
			if (_RepairGuide != null)
				_RepairGuide.Stop();
		}
	}

	public override void SetUp(CharacterCore _owner, WeaponStatus _data)
	{
		base.SetUp(_owner, _data);

		_RepairTarget = new List<CharacterCore>();

		//エフェクトのスケール調整
		float Scale = _data.FiringRange - 1f;
		// The activation effect in Exec uses FiringRange minus 1, so a range of 3 gives (2,0,2).
		_ParticleOffsetScale = new Vector3(Scale, 0f, Scale);
	}

	public override void Exec(CharacterCore _target = null)
	{
		if (!CanExecute())
			return;

		//SEの再生
		PlayFireSE();

		//ゾイドの周囲にかかるエフェクト
		ParticleController Effect = ParticleManager.View(Owner.gameObject, "EHC_{0}".Replacement(Status.EffectName));
		Effect.OffsetScale = _ParticleOffsetScale;

		//任意のタイプでコストを払います
		ConsumingCosts();

		//対象を検索して、回復させる
		SerachTargetAndRepair();

		ReuseTime = WeaponCoolTimeRate;
		Owner.SetChrFlag(CharacterCore.CharacterFlags.FromWeaponAction);
		PlayMotion();
	}

	//♦update
	public void Update()
	{
		//リロード
		if (ReloadTime > 0f)
		{
			ReloadTime -= TimeController.Instance.GetBattleDeltaTime();
			if (ReloadTime <= 0f)
				Reload();
		}

		//リユース
		if (ReuseTime > 0f)
		{
			ReuseTime -= TimeController.Instance.GetBattleDeltaTime();
			if (ReuseTime <= 0f)
				ReuseTime = 0f;
		}
	}
}
