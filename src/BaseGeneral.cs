/*
 * Turns a base into a General: once its production timer passes the interval, the base creates a
 * General unit, destroys nearby non-general units and removes itself. Peers get a CreateUnit
 * message and repeat the same steps. Damage taken directly lowers its hit points. At zero the
 * owning client starts a death sequence that awards boost medals, clears the area, may show a
 * message and then runs the shared delayed removal. Each frame in battle, UpdateMain runs the
 * state check, production, the three searches, the attack and the distance check, in that order.
 */
using UnityEngine;
using System.Collections;


/// <summary>
/// Replaces soldier production with a one-time General build and handles its own damage and death.
/// </summary>
public class BaseGeneral : BaseCommon
{
	/*====================================================================*/
	///初期化
	public override void Initialize()
	{
		// SetDamageBorder reads the current hit points, so stats must already be set, as
		// SetParamCoroutine does before calling Initialize.
		this.ProductTime		= 0f;

		this.SetDamageBorder();

		// 持続的にCollider付けたいのでファイル内で
		CapsuleCollider collider =	this.gameObject.AddComponent< CapsuleCollider >();
		// A trigger capsule 2.5 units in radius and 8 units high along Y. The kinematic Rigidbody
		// lets trigger events fire without physics moving the base.
		collider.isTrigger		= true;
		collider.radius			= 2.5f;
		collider.height			= 8f;
		collider.direction		= 1;	// Y軸方向 

		Rigidbody rigidbody		= this.gameObject.AddComponent< Rigidbody >();
		rigidbody.isKinematic	= true;
		rigidbody.useGravity	= false;
		
		this.DestructionArea	= 10f;	//仮

		// base.Initialize sets the stop-production flag in tutorial battles, so the tutorial clear
		// at the end must come after this call.
		base.Initialize();

		// 大将ユニットのUIを生成し、生成したUIインスタンスからスクリプトへアクセスする
		UIViewByHPGauge gauge = 
			BattleUIManager.Instance.RegisterUI< UIViewByHPGauge >(
				this.gameObject.name, "Layer3D" );

		// UIインスタンスに対象をセットして初期化
		gauge.Target = this;

		Vector3 offset = BattleDefine.GAUGE_OFFSET_BASEGENERAL;
		if( ObjectPlayer.Instance.IsTeam( ChrDefine.UnitTeam.Empire ) == true )
		{
			// The gauge offset is mirrored on z when the local player's team is Empire.
			offset.z = offset.z * -1f;
		}
		gauge.OffsetAnchor		= offset;

		gauge.SetScale( new Vector3( 10.0f, 10.0f, 10.0f ) );
	
		/* チュートリアル用 */
		if( SingletonByMonoBehaviour<BattleSystemManager>.Instance.IsTutorialBattle == true )
		{
			this.ClrChrFlag( ChrDefine.FLAG_BIT_STOP_PRODUCT );
		}
	}
	
	/*====================================================================*/
	///メイン更新
	protected override void UpdateMain()
	{
		// Nothing runs outside the battle-main phase, and after death only the state check runs.
		if( BattleProcessController.IsBattleMain == false )
		{
			return;
		}
		
		// 拠点状態のチェック
		this.CheckBaseState();
		if( this.IsDeath == true )
		{
			return;
		}

		// ビルドユニット
		this.UpdateCreateUnit();
		
		//ここでｵﾌﾞｼﾞｪがなくなるケースがあるので
		if(this == null || this.gameObject == null)
			return;
		
		// ゾイド探索
		this.SearchTelmerio();
		// ユニット探索
		this.SearchUnit();
		// 攻城兵器探索
		this.SearchUnit_Siege();
		
		// 攻撃する
		this.AttackExec();
		
		// ターゲットが索敵範囲ないか
		this.CheckSearchDistance();
		
		// ステータス状態
		Status.UpdateMain();

		return;
	}

	/*====================================================================*/
	///将拠点独自のユニット生成
	public override void UpdateCreateUnit( bool _laneskip = false )
	{
		if( this.CheckChrFlag( ChrDefine.FLAG_BIT_STOP_PRODUCT ) == true )
		{
			return;
		}

		/* 攻城兵器の配列に入っている間はユニット生成ロックされている */
		if( this.GetSiegeArray[0] != null || this.GetSiegeArray[1] != null )
		{
			return;
		}

		// The timer advances before the online ownership check, so non-owning clients also
		// accumulate time but never build.
		this.ProductTime += TimeController.Instance.GetBattleDeltaTime();

		/* 通信対戦用 */
		if(PhotonController.IsOnline)
		{
			if(!this.IsNetCommunicateSelfPlayer())
				return;
		}

		if( this.ProductTime > this.ProductInterval )
		{
			// No build after the battle ends or in its final second.
			if( BattleSystemManager.IsBattleFinish == true )
			{
				return;
			}

			if( TimeController.Instance.RemainingTime < 1f )
			{
				return;
			}

			Debug.Log( "Build General" );
			uint createID = SystemBase<UnitController>.Instance.GetUnitUniqueID( OwnTeam, CharacterCore.CharacterType.General );
			
			string id;

			if( BattleSystemManager.Instance.IsTutorialBattle == true )
			{
				id = this.OwnTeam == ChrDefine.UnitTeam.Republic ? 
					TutorialSystemManager.Instance.UseRepublicGeneral :
					TutorialSystemManager.Instance.UseEmpireGeneral;
			}
			else if(BattleSystemManager.Instance.IsCoopBattle)
			{
				// In co-op the general is chosen by how many have been built for this team. A team
				// whose enum value is 1 reads counter index 0.
				id = BattleConfig.Instance.GetGeneralMasterId(OwnTeam)[BattleConfig.Instance.BuildGeneralCount[(int)OwnTeam-1]];
			}
			else
			{
				id = this.Player.UseLargeTelmerioId;
			}

			UnitController.Instance.CreateUnit( OwnTeam, BattleDefine.UnitTag.General, this.transform, id, this.LaneID, createID, this.UniqueID );

			++BattleConfig.Instance.BuildGeneralCount[(int)OwnTeam-1];

			BaseGeneral bg = this;

			SingletonByMonoBehaviour<AudioManager3D>.Instance.ReqSE( this.gameObject, "BTL_XLZOIDS_FINISH" );
			// The area is cleared of non-general units before the base removes itself.
			this.UnitDestruction();

			SystemBase<BaseController>.Instance.RemoveBase( bg );
			bg.gameObject.RemoveSelfImmediate();

			this.SetChrFlag( ChrDefine.FLAG_BIT_DEATH_TRIGGER );
			Status.RemoveEnchantAll();

			// Peers rebuild the General from this message through the override of ReceiveSyncData
			// below.
			this.SendPhotonSyncData( PhotonSyncObject.SyncDataType.CreateUnit, new object[]{ BattleDefine.UnitTag.General, createID, id } );
		}
	}
	
	/*====================================================================*/
	///被ダメージ
	public override void OnDamage( int _point, int _downpoint = 0, bool multiHit = false, bool rev = false )
	{
		// Invincible, inactive or unreachable-online bases ignore damage. Damage that is not
		// received (rev false) is handled only on the owning client.
		if( CheckChrFlag( ChrDefine.INVINCIBLE_FLAGS ) == true )
		{
			return;
		}

		if( null == this.gameObject || false == this.gameObject.activeInHierarchy )
		{
			return;
		}

		if(PhotonController.IsOnline)
		{
			if(Application.internetReachability == NetworkReachability.NotReachable)
				return;	//ｵﾌﾗｲﾝ時は何もしない

			/* 同期情報を送る処理のとき送信者が1Pのプレイヤーでないときは送信しない */
			if(!rev && !IsNetCommunicateSelfPlayer())
				return;
		}

		// Sent before the sub-1 check, so zero damage is still broadcast.
		SendPhotonSyncData(	PhotonSyncObject.SyncDataType.Damage,
							_point, _downpoint, (multiHit == true) ? (int)1 : (int)0 );

		int CallDamage = _point;
		if(CallDamage < 1)
		{
			return;
		}

		//ここで受けたダメージを反映
		this.HitPoint -= CallDamage;

		//エフェクトやSE呼び出しはコルーチンでまとめて
		base.StartCoroutine( this.DamageCoroutine( multiHit ) );
		
		return;
	}
	
	/*====================================================================*/
	///キャラクタダメージ時の効果処理
	protected override IEnumerator DamageCoroutine( bool multiHit )
	{
		if( !this || !this.gameObject.activeInHierarchy )
		{
			yield break;
		}

		SingletonByMonoBehaviour<AudioManager3D>.Instance.ReqSE( this.gameObject, "BTL_BASEDMG" );

		ParticleManager.View( this.gameObject, "EHC_BaseDamage" );

		// Hit points are clamped at 0. Only the owning client starts the death routine and reports
		// the Death event.
		if( this.IsDeath == true || this.HitPoint <= 0 )
		{
			this.HitPoint = 0;

			/* 把握できないプレイヤーとのオンラインの場合 */
			if(!IsNetCommunicateSelfPlayer())
				yield break;

			if( !this.CheckChrFlag( ChrDefine.FLAG_BIT_APPLY_FALL_POSITION ) || !this.CheckChrFlag( ChrDefine.FLAG_BIT_ERASE ) )
			{	// フォールポジション処理をしていないときは死亡処理が完了していないなのでリトライする
				StartCoroutine( this.DeathCoroutine( false ) );
			}
			else
			{
				StartCoroutine( this.DeathCoroutine( true ) );
			}
			
			this.SendPhotonSyncData( PhotonSyncObject.SyncDataType.Death );
		}

		yield break;
	}

	/*=====================================================================*/
	///キャラクタ死亡処理
	protected override IEnumerator DeathCoroutine( bool playAnime )
	{
		// 破壊カウント
		BaseController.Instance.SetDestroyedBaseUniqueID( this.UniqueID );

		this.SetChrFlag( ChrDefine.FLAG_BIT_ME_DESTROY );
		
		SingletonByMonoBehaviour<AudioManager3D>.Instance.ReqSE( this.gameObject, "BTL_SBASEDMG_2" );

		ParticleManager.View( this.gameObject, "EHC_BaseGeneralDestory" );

		// Awards 200 boost medals and clears the destruction area on every client running this
		// routine.
		BattleScoreManager.Instance.AddBoostMedal( 200 );
		
		/* 破壊範囲 */
		this.UnitDestruction();

		// メインウィンドウ表示中の場合は拠点破壊のメッセージを出す
		if(SingletonByMonoBehaviour<BattleSystemManager>.HasInstance() &&
		ObjectPlayer.Instance.PlayableChar.OwnTeam == this.OwnTeam)
		{
			UIViewByInformation messageUI = BattleUIManager.Instance.GetOnlyUI<UIViewByInformation>();
			messageUI.MessageIndex = Messages.get( LocationEntityBase<QuestMainMenu>.getInstance().transform, "BaseDestory.General");
			messageUI.SetActive(true);
		}
		
		Status.RemoveEnchantAll();

		yield return this.WaitDeathCoroutine();
	}

	/*=====================================================================*/
	///キャラクタ死亡処理
	protected override IEnumerator DeathCoroutineToRetry( bool playAnime )
	{
		// Same sequence as DeathCoroutine, except that the destroyed ID is not recorded again.
		this.SetChrFlag( ChrDefine.FLAG_BIT_ME_DESTROY );
		
		SingletonByMonoBehaviour<AudioManager3D>.Instance.ReqSE( this.gameObject, "BTL_SBASEDMG_2" );

		ParticleManager.View( this.gameObject, "EHC_BaseGeneralDestory" );

		BattleScoreManager.Instance.AddBoostMedal( 200 );
		
		/* 破壊範囲 */
		this.UnitDestruction();

		// メインウィンドウ表示中の場合は拠点破壊のメッセージを出す
		if(SingletonByMonoBehaviour<BattleSystemManager>.HasInstance() &&
		ObjectPlayer.Instance.PlayableChar.OwnTeam == this.OwnTeam)
		{
			UIViewByInformation messageUI = BattleUIManager.Instance.GetOnlyUI<UIViewByInformation>();
			messageUI.MessageIndex = Messages.get( LocationEntityBase<QuestMainMenu>.getInstance().transform, "BaseDestory.General");
			messageUI.SetActive(true);
		}
		
		Status.RemoveEnchantAll();

		yield return this.WaitDeathCoroutine();
	}
	
	/*====================================================================*/
	///フォトン同期専用
	public override void ReceiveSyncData(	PhotonSyncObject.SyncDataType _type, string[] parametar )
	{
		switch( _type )
		{
		case PhotonSyncObject.SyncDataType.CreateUnit:
			{
				uint ownerID, createID;
				if( parametar == null || parametar.Length < 6 ||
					!uint.TryParse( parametar[2], out ownerID ) ||
					!uint.TryParse( parametar[4], out createID ) )
				{
					break;
				}
				Debug.Log("Build General");
				ChrDefine.UnitTeam team = (ChrDefine.UnitTeam)(ownerID >> 28);
				string id = parametar[5];

				// Creates the General with this base's UniqueID as owner, matching the sender's
				// call.
				UnitController.Instance.CreateUnit( team, BattleDefine.UnitTag.General, this.transform, id, this.LaneID, createID, this.UniqueID );

				BaseGeneral bg = this;
					
				SingletonByMonoBehaviour<AudioManager3D>.Instance.ReqSE( this.gameObject, "BTL_XLZOIDS_FINISH" );

				//今フレームの間ダメージ判定を受けないように
				this.gameObject.SetActive(false);

				SystemBase<BaseController>.Instance.RemoveBase( bg );
				bg.gameObject.RemoveSelfImmediate();
				
				this.SetChrFlag( ChrDefine.FLAG_BIT_DEATH_TRIGGER );
			}
			break;

		default:
			// Damage, Death and Recovery go to the shared handlers in BaseCommon.
			base.ReceiveSyncData(_type, parametar);
			break;
		}
	}
	
	/*====================================================================*/
	///デバッグ用 将大将破壊
	[ContextMenu("Forced Destroy")]
	public void ForcedDestroy()
	{
		// Damage of max hit points plus defense, with no down amount.
		this.OnDamage( MaxHitPoint + this.Defense, 0 );
	}
}
