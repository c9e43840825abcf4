/*
 * Continuous fixed-mount shot. Exec plays the weapon motion, and CreateCallback spawns one bullet
 * at the motion's shot frame. While executing, Update turns the firing joint toward the joystick
 * at a capped speed and charges DurationCost each second. The local player sends its direction
 * over Photon and remote copies apply it in SetSyncParameter. Terminate releases the bullet,
 * resets the joint's rotation and starts the reload. m_executing gates all of this.
 */
using UnityEngine;

public class FixedShootingWeapon : WeaponBulletBase
{
	/// <summary>
	/// True between Exec and Terminate. It blocks a second Exec.
	/// </summary>
	private bool m_executing = false;
	
	//弾.
	private BulletBase m_Bullet = null;
	
	/// <summary>
	/// The "Y_null" joint under the mount point. Rotating it aims the shot.
	/// </summary>
	private Transform m_BulletDirction = null;
	
	//前の方向.
	private Vector3 m_old_dirction;
	
	//向いている方向.
	private Vector3 m_dirction;
	
	//方向の同期状態.
	private bool m_UpdateSyncDirction = false;
	
	//発射口パーティクル.
	private ParticleController _MuzzleEffect = null;

	//1秒バッファ
	private IntervalController _DurationCostInterval = new IntervalController( 1.0f );
	
	//----------------------------------------------------------------------------------------------------
	/**
	 * Update.
	 */
	//----------------------------------------------------------------------------------------------------
	protected override void Update()
	{
		// Pausing or finishing the battle freezes the cooldowns as well.
		if( BattleSystemManager.IsPause || BattleSystemManager.IsBattleFinish  )
			return;

		if( ReloadTime > 0.0f )
		{
			ReloadTime -= SingletonByMonoBehaviour<TimeController>.Instance.GetBattleDeltaTime();
			
			if( ReloadTime <= 0.0f )
			{
				ReloadTime = 0.0f;
			}
		}

		if( ReuseTime > 0.0f )
		{
			ReuseTime -= SingletonByMonoBehaviour<TimeController>.Instance.GetBattleDeltaTime();
			
			if( ReuseTime <= 0.0f )
			{
				ReuseTime = 0.0f;
			}
		}
		
		if( !m_executing ){
			return;
		}
		
		if( Owner.CheckChrFlag( CharacterCore.Flag.Chr_NewFrozen |CharacterCore.Flag.Chr_Dodge | CharacterCore.Flag.Chr_AttackPause | CharacterCore.Flag.Chr_SheakPause ) )
		{
			IsFailure = true;
			return;
		}

		UpdateBulletDirection();

		// Each second it first checks Energy against EnergyCost and then charges DurationCost, so
		// a shortfall is found before paying.
		if( this._DurationCostInterval.CountDownTime(true) == true )
		{
			//燃料切れ.
			if( this.CanExecute() == false )
			{
				IsFailure = true;
				return;
			}
			//毎秒消費.
			this.UseDurationCost();
		}
	}
	
	//============================================================
	//	攻撃側関数.
	//============================================================
	//----------------------------------------------------------------------------------------------------
	/**
	 * Update.
	 */
	//----------------------------------------------------------------------------------------------------
	private void UpdateBulletDirection()
	{
		// Remote copies turn toward a synced direction only. When synced angles arrive,
		// SetSyncParameter has already set the rotation.
		if( !Owner.IsNetCommunicateSelfPlayer() ){
			if( !m_UpdateSyncDirction ){
				return;
			}
		}
		else
		{
			//ジョイスティックが動いていない場合は同期を取る.
			if( !SystemBase<VirtualPadController>.Instance.IsMove){
				// With the stick idle the local player sends the current local angles flagged
				// false every frame and does not turn the joint.
				var eulerAngle = this.m_BulletDirction.localEulerAngles;
				Owner.SendPhotonSyncData( PhotonSyncObject.SyncDataType.WeaponParameter, this.Index, false, eulerAngle );
				return;
			}

			m_dirction = SystemBase<VirtualPadController>.Instance.GetNormalizePosition();
		}

		// Turn cap: move is SlowlyMoveAngle times frame time, in degrees, and cross_cos holds the
		// gap in degrees. With 90 and 0.02 the cap is 1.8°, so a 36° gap slerps by 1.8/36 = 0.05,
		// turning 1.8° this frame.
		var rot_dir		= m_BulletDirction.TransformDirection( Vector3.forward );
		var cross_cos	= Vector3.Angle( rot_dir, m_dirction );
		var taregetRot	= Quaternion.LookRotation( m_dirction );
		var move		= this.Owner.AttackSetting.SlowlyMoveAngle * Time.deltaTime;
		// Snaps when the gap fits in one step, which also avoids dividing by a zero gap.
		if( cross_cos <= move ){
			this.m_BulletDirction.rotation = taregetRot;
		}else{
			var delta = (move / cross_cos) * 1.0f;
			this.m_BulletDirction.rotation = Quaternion.Slerp( this.m_BulletDirction.rotation, taregetRot, delta );
		}


		// Sends the direction flagged true only when it changed, not every frame.
		if( m_old_dirction != m_dirction ){
			// 同期情報更新.
			m_old_dirction = m_dirction;
			Owner.SendPhotonSyncData( PhotonSyncObject.SyncDataType.WeaponParameter, this.Index, true, m_dirction );
		}

	}
	
	/// <summary>
	/// Returns null without a WeaponManager. A failed cache request returns null quietly, while a
	/// failed real request also logs an error. On success it shows the muzzle effect, sets the
	/// target, jitters the position, pays the cost and moves to the next muzzle.
	/// </summary>
	protected override BulletBase CreateBullet(CharacterCore _target = null, bool forCache = false)
	{
		if(!SingletonByMonoBehaviour<WeaponManager>.HasInstance())
			return null;

		BulletBase	 obj = SingletonByMonoBehaviour<WeaponManager>.Instance.CreateBullet( Status, Ballistic, HitTrigger, forCache );
		
		if( obj == null )
		{
			if( forCache == true ){
				return null;
			}

			Debug.LogError("CreateBullet Error!! Do't Create ChargedParticle Bullet.");
			return null;
		}

		//発射口パーティクル.
		_MuzzleEffect = ParticleManager.View(this.MuzzlePeek, "EHC_Muzzle{0}".Replacement(Status.EffectName));
		
		// Non-Telmerio owners fall back to UnitTarget when no target is passed.
		if (Owner.CharType != CharacterCore.CharacterType.Telmerio && _target == null) {
			obj.Setup(this, UnitTarget);
		}
		else {
			obj.Setup(this, _target);
		}

		//--------------------------------------------------.
		//	オフセット値を変える.
		//--------------------------------------------------.
		if( Status.OffsetAnchor.x != 0.0f || Status.OffsetAnchor.y != 0.0f )
		{
			float x = 0f;
			float y = 0f;
			
			if( Status.OffsetAnchor.x != 0.0f )
			{
				x = Random.Range( -1.0f * Status.OffsetAnchor.x, Status.OffsetAnchor.x );
			}
			
			if( Status.OffsetAnchor.y != 0.0f )
			{
				y = Random.Range( -1.0f * Status.OffsetAnchor.y, Status.OffsetAnchor.y );
			}
			
			obj.gameObject.transform.AddPosition( x, y, 0.0f );
		}

		
		// Energy is paid per created bullet, after setup.
		SubBulletCnt();
		this.NextMuzzle();
		
		return	obj;
	}

	/// <summary>
	/// Index 4 is the flag, and indices 5 to 7 are a vector. With fewer than 8 entries only the
	/// flag updates. A true flag marks a direction for Update to turn toward, and a false flag
	/// marks local angles applied at once, matching the two sends in UpdateBulletDirection.
	/// </summary>
	public override void SetSyncParameter(string[] parameter)
	{
		m_UpdateSyncDirction = bool.Parse(parameter[4]);

		if (parameter.Length < 8)
			return;

		if( m_UpdateSyncDirction ){
			m_dirction.x = float.Parse(parameter[5]);
			m_dirction.y = float.Parse(parameter[6]);
			m_dirction.z = float.Parse(parameter[7]);
		}else{
			Vector3 rot;
			rot = default(Vector3);
			rot.x = float.Parse(parameter[5]);
			rot.y = float.Parse(parameter[6]);
			rot.z = float.Parse(parameter[7]);
			this.m_BulletDirction.localEulerAngles = rot;
		}
	}

	public override void SetUp(CharacterCore _owner, WeaponStatus _data)
	{
		base.SetUp(_owner, _data);

		var muzzleJoint = ModelJointCashier.GetJoint(_owner.gameObject, _data.MountPosition);
		// The aim joint is found under the mount point named by MountPosition.
		m_BulletDirction = ModelJointCashier.GetJoint(muzzleJoint, "Y_null").transform;

		// Fires at this motion's shot frame from AttackSetting.ShotFrame, with a length of 999999.
		CreateCallback = new ActionByCallback<CharacterCore>((float)Owner.AttackSetting.ShotFrame[_data.MotionName.ToString()], 999999);
		CreateCallback.Callback = (ActionBase<CharacterCore> action, CharacterCore chr) =>
		{
			//====================.
			//	発射.
			//====================.
			m_Bullet = this.CreateBullet(null);
			//出現位置にヒットエフェクトがあるため、ここでパーティクルを消す.
			if( m_Bullet != null && m_Bullet.BulletParticle != null )
			{
				// Switches the bullet particle to animator-driven IN and OUT states.
				m_Bullet.BulletParticle.INAnimeName = "IN";
				m_Bullet.BulletParticle.OUTAnimeName = "OUT";
				m_Bullet.BulletParticle.UseAnimator = true;
			}
			return false;
		
		};
	}

	override public bool	CanExecute()
	{
		if (EnergyInfinite)
			return true;

		// Zero energy left still passes.
		int energy = Owner.Energy - EnergyCost;

		if (energy < 0) {
			return false;
		}

		return true;
	}
	
	//----------------------------------------------------------------------------------------------------
	//	更新不要.
	//----------------------------------------------------------------------------------------------------
	protected override void SubBulletCnt()
	{
		if (!UseCost()) {
			// A failed payment only flags failure. Ending the attack is left to whoever checks
			// IsFailure.
			IsFailure = true;
		}
	}
	
	//----------------------------------------------------------------------------------------------------
	//	指定した敵に射撃等の攻撃をする.
	/**
 	 * Exec.
	 * 
	 * @parad CharacterCore 対象キャラクター.
	*/
	//----------------------------------------------------------------------------------------------------
	public override void Exec(CharacterCore _target = null)
	{
		if( m_executing ){
			return;
		}

		
		//ElectroShootingWeapon用.
		m_executing = true;
		
		//発射SE.
		this.PlayFireSE();
		
		//武器アニメー再生.
		this.PlayWeaponAnime();
		
		// The callback is bound before the motion plays, so the shot frame is caught.
		Owner.Motion.SetAction(Status.MotionName, CreateCallback);
		
		//モーション再生.
		this.PlayMotion();

		//武器攻撃チェックフラグを無効.
		Owner.ClrChrFlag(CharacterCore.Flag.Chr_NoSharedAttackMotion);

		//1秒出来たらカウントダウン
		_DurationCostInterval.CountDownReset();
	}
	
	/**
	 * 終了.
	 */
	public override void Terminate()
	{
		// base.Terminate runs even when not executing. The cleanup below runs once per execution.
		base.Terminate();
		if( m_executing == false ){
			return;
		}

		//ElectroShootingWeapon用.
		m_executing = false;
		
		//武器アニメー停止.
		this.StopWeaponAnime();
		
		//モーション停止.
		this.StopMotion();
		
		//発射SE.
		this.StopFireSE();

		//回転を戻す
		m_BulletDirction.ResetLocalEulerAngles();

		if( m_Bullet != null )
		{
			m_Bullet.ReleaseBullet(true);
		}
		
		//パーティクルを止める.
		if (_MuzzleEffect != null) {	
			_MuzzleEffect.StopImmediate();
			_MuzzleEffect = null;
		}
		
		//武器攻撃チェックフラグを無効.
		Owner.SetChrFlag(CharacterCore.Flag.Chr_NoSharedAttackMotion);


		// Reload starts only after the run ends, because Update's cooldown countdown runs all the
		// time.
		ReloadTime = Status.ReloadTime;
		PostExecute();
	}
}
