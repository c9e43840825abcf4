/*
 * Runs a charged beam attack whose beam bullet exists only while one attack motion plays, plus an
 * optional "tail" sub-attack that knocks down characters it touches. SetUp builds the tail child
 * object when the status names a sub weapon. Then, only for the ChargedParticle_BDSR kind, it
 * hooks the motion's start and end callbacks and a move-frame action that create and release the
 * beam. Exec stores the target and then plays the motion, and the start callback reads that stored
 * target, so Exec must run before the motion starts. The beam field is shared by the callbacks,
 * Terminate and the collider toggles, and each of them null-checks it first.
 */
using UnityEngine;


class ChargedParticleWeapon_BDSR : WeaponBulletBase
{
	/// <summary>
	/// The live beam. The motion start callback sets it, and the end callback, the move-frame
	/// action or Terminate releases it. Null means no beam is out.
	/// </summary>
	private BulletBase mWeaponInstance = null;
	/// <summary>
	/// Written by Exec and read by the start callback when it creates the beam.
	/// </summary>
	private CharacterCore mTargetObj = null;

	/// <summary>
	/// Stays null unless SubWeaponId is set, and then both tail collider methods do nothing.
	/// </summary>
	private ChargedParticleSubAttack _SubWeapon = null;

	/// <summary>
	/// Trigger-only weapon on a child object that knocks down characters of other teams on contact,
	/// reporting damage as the parent's owner.
	/// </summary>
	class ChargedParticleSubAttack : WeaponBase
	{
		public ChargedParticleWeapon_BDSR		_Parent		= null;
		public CapsuleCollider					_Collider	= null;

		bool CheckCharacterObject(GameObject go)
		{
			// Only objects tagged as players, enemies, soldiers or base count as characters. Every
			// other trigger contact is ignored.
			if( go.tag == Define._tag_players || go.tag == Define._tag_enemys || go.tag == Define._tag_soldiers || go.tag == Define._tag_base )
			{
				return true;
			}

			return false;
		}

		void Awake()
		{
			// Unity raises trigger events only when one side has a Rigidbody. Making it kinematic
			// without gravity keeps physics from moving the object.
			var rigidbody = gameObject.AddComponent<Rigidbody>();
			rigidbody.isKinematic   = true;
			rigidbody.useGravity    = false;
			gameObject.layer        = Define._layer_Layer3D;
		}

		void OnTriggerEnter(Collider other)
		{
			var go = other.gameObject;

			if( go == null ){
				return;
			}

			// キャラじゃなければ無視する.
			if( CheckCharacterObject(go) == false ){
				return;
			}

			var chr = go.GetComponent<CharacterCore>();
			// A character in hyper-speed dash passes through without being hit.
			if( chr.CheckChrFlag(CharacterCore.Flag.Chr_HyperSpeedDash) )
			{
				return;
			}

			// 自分自身ならヒットしない.
			if( _Parent.Owner.OwnTeam == chr.OwnTeam ){
				return;
			}

			this.PlayHitSE(go);
			this.PlayHitParticle(go);
			
			// Horizontal unit vector from the hit character toward this object. For example, this
			// object at (0,5,0) and a target at (3,0,4) gives (-3,5,-4), then (-3,0,-4) after
			// flattening, then (-0.6,0,-0.8).
			var dirction = (this.transform.position - chr.transform.position);
			        dirction.y = 0.0f;
			        dirction = dirction.normalized;
			
			chr.OnDamage(_Parent.Owner, this, dirction, Status.KnockDown, false );
		}

		/// <summary>
		/// Base setup runs before the capsule is added. Collider.x is the radius, y is the height,
		/// and z is cast to Unity's axis index (0=X, 1=Y, 2=Z).
		/// </summary>
		public override void SetUp(CharacterCore _owner, WeaponStatus _data)
		{
			base.SetUp(_owner, _data);
			
			// コライダーを追加.
			_Collider           = gameObject.AddComponent<CapsuleCollider>();
			_Collider.radius    = _data.Collider.x;
			_Collider.height    = _data.Collider.y;
			_Collider.direction = (int)_data.Collider.z;
			_Collider.center    = _data.Center;
			_Collider.isTrigger = true;
		}

	}

	public override void SetUp(CharacterCore _owner, WeaponStatus _data)
	{
		base.SetUp(_owner, _data);
	
		if( _data.SubWeaponId.IsNullOrEmpty() == false )
		{

			var goSubWeapon = new GameObject("SubWeapon");
			goSubWeapon.SetParent(gameObject, false);

			_SubWeapon = goSubWeapon.AddComponent<ChargedParticleSubAttack>();
			// Parent is assigned before the collider exists, because OnTriggerEnter reads
			// _Parent.Owner on any hit.
			_SubWeapon._Parent	= this;
			// The sub weapon's status comes from the JSON-loaded WeaponStatus table, keyed by
			// SubWeaponId.
			_SubWeapon.SetUp(_owner, ILoadJsonUserDefault<WeaponStatus>.GetInstance().Get(_data.SubWeaponId));
		
			// The tail starts disabled, so it hits nothing until EnableTailCollider is called.
			DisableTailCollider();
		}


		// チャージショットかどうかチェック.
		if( _data.Kind != WeaponKind.ChargedParticle_BDSR ){
			// Other kinds keep the tail setup but get no motion hooks and no cached bullet.
			return;
		}

		// 開始時のコールバック定義.
		// ここで武器を生成.
		// ※Updateさせないので
		// 　未設定のupdateActionなら続行して武器を生成.
		Owner.Motion.AddStartActionCallback(_data.MotionName, (CharacterCore chr) =>
		{
			// Input stays locked for the whole motion. The end callback unlocks it.
			chr.SetChrFlag(CharacterCore.Flag.Chr_NoneInput);

			// エモートの表情を変更
			if( ((GeneralCore)Owner).EffectBody != null )
				((GeneralCore)Owner).EffectBody.Animator.SetTrigger("STRONG");

			// The beam aims at the target Exec stored. Its collider stays off until
			// EnabledCollider is called.
			mWeaponInstance = this.CreateBullet(mTargetObj, false);
			mWeaponInstance.SetActiveByCollider(false);
		});

		// 終了時のコールバック定義.
		// ※Updateさせないのでキャラ毎に対応出来るように定義.
		Owner.Motion.AddEndActionCallback(_data.MotionName, (CharacterCore chr) =>
		{
			chr.ClrChrFlag(CharacterCore.Flag.Chr_NoneInput);
			
			// __VIEビームを停止.
			if( mWeaponInstance != null )
			{
				mWeaponInstance.ReleaseBullet(true);
				mWeaponInstance = null;
			}
		});
		
		// めっちゃ長いActionを割り込ませ且つ、
		// 「move」のタイミングで終了させる.
		var unknownAction = new ActionByCallback<CharacterCore>(Owner.AttackSetting.MeleeMoveStartFrame[_data._MotionName], 99999);
		        unknownAction.Callback = (ActionBase<CharacterCore> action, CharacterCore chr) =>
		{
			// Nothing to do if the end callback or Terminate already released the beam.
			if( mWeaponInstance == null )
				return false;

			SingletonByMonoBehaviour<AudioManager3D>.Instance.StopSE( "LASER_SP_LOOP" );

			mWeaponInstance.ReleaseBullet(true);
			mWeaponInstance = null;
			return false;
		};
		
		Owner.Motion.SetAction(_data.MotionName, unknownAction);


		// 弾を作る
		this.CreateBullet(null, true);

	}

	/// <summary>
	/// Requires a current weapon. The motion it plays fires the start callback that creates the
	/// beam.
	/// </summary>
	public override void Exec(CharacterCore _target = null)
	{
		// 武器データ無ければ実行できない.
		if( Owner.CurrentWeapon == null ){
			return;
		}

		mTargetObj = _target;
		
		// 武器専用のモーションを設定
		Owner.Motion.PlayMotion( Owner.CurrentWeapon.Status.MotionName, false );

	}
	
	/// <summary>
	/// Stops the motion only if it is still this weapon's motion. When no beam is alive the method
	/// returns before base.Terminate.
	/// </summary>
	public override void Terminate()
	{
		// 武器データ無ければ実行できない.
		if( Owner.CurrentWeapon == null ){
			return;
		}
		
		// モーションが武器ダメージのままだったら、モーション終了するよ.
		if( Owner.Motion.PlayMotionTag == Owner.CurrentWeapon.Status.MotionName ){
			Owner.Motion.StopMotion(Owner.CurrentWeapon.Status.MotionName, false);
		}
		
		if( mWeaponInstance == null ){
			return;
		}
		
		mWeaponInstance.ReleaseBullet(true);
		mWeaponInstance = null;
		
		base.Terminate();
	}


	//---------------------------------------------.
	//	外部制御用.
	//---------------------------------------------.
	//--------------------.
	//	当たり判定を有効にする.
	//--------------------.
	public virtual void EnabledCollider(){
		// With no live beam there is no collider to toggle.
		if( mWeaponInstance == null ){
			return;
		}
		
		mWeaponInstance.SetActiveByCollider(true);
	}

	
	//--------------------.
	//	当たり判定を無効にする.
	//--------------------.
	public virtual void DisableCollider(){
		if( mWeaponInstance == null ){
			return;
		}
		
		mWeaponInstance.SetActiveByCollider(false);
	}

	
	//--------------------.
	//	尻尾当たり判定を有効にする.
	//--------------------.
	public void EnableTailCollider()
	{
		// No-op when no sub weapon was configured.
		if( _SubWeapon == null )
			return;
		
		_SubWeapon._Collider.SetActive(true);
	}
	
	//--------------------.
	//	尻尾当たり判定を無効にする.
	//--------------------.
	public void DisableTailCollider()
	{
		if( _SubWeapon == null )
			return;
		
		_SubWeapon._Collider.SetActive(false);
	}


}
