/// <summary>
/// Variant of ChargedParticleWeapon whose beam has a second collider at its far end, with sound
/// cues for the beam. After the base SetUp runs, it registers its own start and end callbacks and a
/// move-frame action on the same motion. Together these create the beam, stop the looping laser
/// sound and release the beam. Its collider methods drive this class's own beam reference, which is
/// typed so the second collider can be reached.
/// </summary>
class ChargedParticleWeapon_DTST : ChargedParticleWeapon
{
	/// <summary>
	/// Held as the DTST bullet type so SetActiveBySecondCollider is available.
	/// </summary>
	private ChargedParticleBullet_DTST mWeaponInstance = null;
	private CharacterCore mTargetObj = null;

	public override void SetUp(CharacterCore _owner, WeaponStatus _data)
	{
		base.SetUp(_owner, _data);

		// 開始時のコールバック定義.
		// ここで武器を生成.
		// ※Updateさせないので
		// 　未設定のupdateActionなら続行して武器を生成.
		Owner.Motion.AddStartActionCallback(_data.MotionName, (CharacterCore chr) =>
		{
			chr.SetChrFlag(CharacterCore.Flag.Chr_NoneInput);
			
			// エモートの表情を変更
			if( ((GeneralCore)Owner).EffectBody != null )
				((GeneralCore)Owner).EffectBody.Animator.SetTrigger("STRONG");

			// Both the main and the end collider start off. They are switched on separately
			// through the public methods below.
			this.mWeaponInstance = (ChargedParticleBullet_DTST)this.CreateBullet(mTargetObj, false);
			this.mWeaponInstance.SetActiveByCollider(false);
			this.mWeaponInstance.SetActiveBySecondCollider(false);

			// Plays the beam start sound on the character.
			SingletonByMonoBehaviour<AudioManager3D>.Instance.ReqSE( chr.gameObject, "LASER_SP_TOP" );
		});

		// 終了時のコールバック定義.
		// ※Updateさせないのでキャラ毎に対応出来るように定義.
		Owner.Motion.AddEndActionCallback(_data.MotionName, (CharacterCore chr) =>
		{
			chr.ClrChrFlag(CharacterCore.Flag.Chr_NoneInput);
			
			// __VIEビームを停止.
			if( this.mWeaponInstance != null )
			{
				// ループしているサウンドを止める
				SingletonByMonoBehaviour<AudioManager3D>.Instance.StopSE( "LASER_SP_LOOP" );
				// Release happens after the loop sound stops, in both this callback and the
				// move-frame action.
				this.mWeaponInstance.ReleaseBullet(true);
				this.mWeaponInstance = null;
			}
		});

		// めっちゃ長いActionを割り込ませ且つ、
		// 「move」のタイミングで終了させる.
		var unknownAction = new ActionByCallback<CharacterCore>(Owner.AttackSetting.MeleeMoveStartFrame[_data._MotionName], 99999);
		        unknownAction.Callback = (ActionBase<CharacterCore> action, CharacterCore chr) =>
		{
			if( this.mWeaponInstance == null )
				return false;

			// ループしているサウンドを止める
			SingletonByMonoBehaviour<AudioManager3D>.Instance.StopSE( "LASER_SP_LOOP" );

			this.mWeaponInstance.ReleaseBullet(true);
			this.mWeaponInstance = null;
			return false;
		};
		
		Owner.Motion.SetAction(_data.MotionName, unknownAction);


		// 弾を作る
		this.CreateBullet(null, true);

	}
	
	/**
	 * 当たり判定を有効にする.
	 */
	public override void EnabledCollider(){
		if( mWeaponInstance == null ){
			return;
		}
		
		mWeaponInstance.SetActiveByCollider(true);
	}
	
	/**
	 * 当たり判定を無効にする.
	 */
	public override void DisableCollider(){
		if( mWeaponInstance == null ){
			return;
		}
		
		mWeaponInstance.SetActiveByCollider(false);
	}
	
	/**
	 * 末端にある当たり判定を有効にする.
	 */
	public void EnabledSecondCollider(){
		// Toggles only the collider at the beam's end, leaving the main collider's state as it is.
		if( mWeaponInstance == null ){
			return;
		}
		
		mWeaponInstance.SetActiveBySecondCollider(true);
	}
	
	/**
	 * 末端にある当たり判定を無効にする.
	 */
	public void DisableSecondCollider(){
		if( mWeaponInstance == null ){
			return;
		}
		
		mWeaponInstance.SetActiveBySecondCollider(false);
	}
}
