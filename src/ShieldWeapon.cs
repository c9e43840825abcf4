/*
 * A timed shield. Exec pays the cost, plays sound and effect, applies the Enchant to the owner and
 * opens an active window. With a motion, the trigger box is enabled later through EnabledShield;
 * without one, it is enabled at once. Update counts the window up to Status.LifeTime and sets
 * IsFailure when it expires or when the owner is stopped, dead or out of the battle zone.
 * Terminate closes the window, sets WeaponStop, starts the cooldown and hides the box.
 */
using UnityEngine;

public class ShieldWeapon : WeaponBase
{
	protected GameObject mShieldObj;
	private ParticleController mShieldEffect;

	/// <summary>
	/// Elapsed active time. A value of -1 marks the window as expired, and UpdateTime stops
	/// counting.
	/// </summary>
	protected float _ContinuationTime = 0f;
	protected bool _Executing = false;

	public override bool CanExecute()
	{
		//エネルギー無限化チェック
		if(EnergyInfinite)
			return true;

		int cost = Owner.Energy - EnergyCost;
		if(cost < 0)
			return false; //エネルギー不足

		return true;
	}

	//♦virtual/override
	public override void SetUp(CharacterCore _owner, WeaponStatus _data)
	{
		base.SetUp(_owner, _data);

		mShieldObj = new GameObject("Shield");
		mShieldObj.SetParent(_owner, false);
		// The box is a child of the owner, with Z set to 0.5. Non-Republic owners get
		// _tag_shield_e, and Republic owners get _tag_shield_r.
		mShieldObj.transform.SetPositionZ(0.5f);
		mShieldObj.tag = (_owner.OwnTeam != ChrDefine.UnitTeam.Republic) ?
		Define._tag_shield_e : Define._tag_shield_r;

		BoxCollider collider = mShieldObj.AddComponent<BoxCollider>();
		collider.center = _data.Center;
		collider.size = _data.Collider;
		collider.isTrigger = true;


		Rigidbody rigidbody = mShieldObj.AddComponent<Rigidbody>();
		// A kinematic Rigidbody without gravity lets the trigger report contacts without physics
		// moving the box.
		rigidbody.isKinematic = true;
		rigidbody.useGravity = false;

		collider.SetLayerRecursively(LayerMask.NameToLayer("Layer3D"));

		mShieldObj.SetActive(false);
	}
	public override void Exec(CharacterCore _target = null)
	{
		// Exec is ignored while already active. If UseCost fails, IsFailure is set and the shield
		// stays off.
		if(_Executing) return;
		if(!UseCost())
		{
			//使用に失敗した場合
			IsFailure = true;
			return;
		}
		// WeaponStop is cleared on start and set again in Terminate, and Update treats it as a
		// stop condition.
		Owner.ClrChrFlag(CharacterCore.CharacterFlags.WeaponStop);

		SingletonByMonoBehaviour<AudioManager3D>.Instance.ReqSE(Owner.gameObject, Status.FireSE);
		string effect = Status.EffectName;
		if (Status.MotionName != MotionTag.NONE)
		{
			PlayMotion();
			Owner.SetChrFlag(CharacterCore.CharacterFlags.FromWeaponAction | CharacterCore.CharacterFlags.CloseShield);
		}
		else
		{
			mShieldObj.SetActive(true);
			effect = "EHC_{0}".Replacement(effect);
		}

		mShieldEffect = ParticleManager.View(Owner.gameObject, effect);
		mShieldEffect.UseAnimator = true;

		if (Enchant != null)
		{
			Enchant.SetTarget(Owner, false);
			Enchant.ExecuteEnchant();
		}

		_ContinuationTime = 0f;
		_Executing = true;
	}
	public override void Terminate()
	{
		base.Terminate();
		// base.Terminate always runs, but the rest of the teardown runs only once per activation.
		if (!_Executing) return;

		_Executing = false;

		Owner.SetChrFlag(CharacterCore.CharacterFlags.WeaponStop);
		if (Status.MotionName != MotionTag.NONE)
		{
			StopMotion();
			Owner.ClrChrFlag(CharacterCore.CharacterFlags.FromWeaponAction | CharacterCore.CharacterFlags.CloseShield);
		}
		ReuseTime = WeaponCoolTimeRate;

		mShieldObj.SetActive(false);

		//再生中のエフェクトをとめる
		if (mShieldEffect != null && mShieldEffect.isPlaying)
		{
			mShieldEffect.Stop();
			mShieldEffect = null;
		}
	}
	virtual protected void Update()
	{
		if (BattleSystemManager.IsPause)
			return;

		if (Status == null)
			return;
		if (mShieldObj == null)
			return;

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

		//作動してないなら処理を飛ばします
		if (!_Executing) return;

		if (Owner.CheckChrFlag((CharacterCore.CharacterFlags.WeaponStop | CharacterCore.CharacterFlags.Death | CharacterCore.CharacterFlags.OutBattleZone)))
		{
			//死亡などによりウエポンが使用不能で有る場合は
			//処理を終了する
			IsFailure = true;
			return;
		}

		if (_ContinuationTime < 0)
		{
			IsFailure = true;
			return;
		}

		UpdateTime();
	}

	private void UpdateTime()
	{
		if (!_Executing || _ContinuationTime < 0) return;

		_ContinuationTime += TimeController.Instance.GetBattleDeltaTime();
		//継続時間で表示終了
		if (_ContinuationTime >= Status.LifeTime)
		{
			// After expiry, Update sets IsFailure every frame and counts no further.
			_ContinuationTime = -1;
			IsFailure = true;
		}
	}

	//♦モーション接続用

	public void EnabledShield()
	{
		//セットされてなかったら何もしない
		if (!_Executing)
			return;
		
		//盾表示
		mShieldObj.SetActive(true);
	}
	public void DisabledShield()
	{
		//セットされてなかったら何もしない
		if (!_Executing)
			return;

		// Runs the full Terminate, not just hiding the box.
		Terminate();
	}
}
