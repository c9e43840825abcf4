/*
 * Runs a base character on the battlefield: it produces soldier units along a lane on a timer,
 * picks a hostile player, unit group or siege unit within its search radius as its attack target,
 * fires its first weapon at that target on a cooldown, and destroys nearby non-general units when
 * asked. A two-slot siege array is the main shared state. Filling a slot locks production and
 * redirects targeting to the siege unit, and the Collateral method can destroy the unit in slot 0.
 * Initialize must run before any siege or search method, because it allocates that array. Damage,
 * unit creation, death and recovery are sent to online peers as pipe-separated strings and applied
 * again on receipt.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


/// <summary>
/// Subclasses drive the per-frame order of production, searching, attacking and state checks. This
/// class supplies those steps and the sync format.
/// </summary>
public class BaseCommon : CharacterCore
{
	/// <summary>
	/// Written by reference in SearchUnit as the nearest hostile group. UpdateCreateUnit keeps
	/// production locked while it is non-null, even after both siege slots are empty.
	/// </summary>
	private CharacterUnit _TargetUnit;
	/// <summary>
	/// Set by SetSiegeArray. It is cleared only in UpdateCreateUnit, once both siege slots and
	/// _TargetUnit are null, and clearing it also restarts the production timer.
	/// </summary>
	[SerializeField]
	private bool _ProductionLock = false;
	[SerializeField]
	private BaseCommon.eBaseState mBaseState = BaseCommon.eBaseState.NONE;
	/// <summary>
	/// The radius UnitDestruction uses; it is read and written through DestructionArea rather than
	/// directly.
	/// </summary>
	[SerializeField]
	private MyUtility.CryptFloat mDestructionArea = new MyUtility.CryptFloat(0f);
	/// <summary>
	/// Filled by either SetParam overload; the telegram path always uses the master-base constant.
	/// </summary>
	private int mMedalSupply;
	/// <summary>
	/// Null for a base without a build point, which makes BuildType fall back to Master or NONE.
	/// </summary>
	private BuildPoint mPoint;

	/// <summary>
	/// Lazily resolved cache for Player; a null lookup result is retried on the next access.
	/// </summary>
	[SerializeField]
	private PlayerCore mPlayer;

	/// <summary>
	/// Production threshold in seconds. UpdateCreateUnit produces once mProductTime strictly
	/// exceeds it.
	/// </summary>
	[SerializeField]
	private float mProductInterval;

	[SerializeField]
	private float mProductTime;

	/// <summary>
	/// Hit-point threshold. CheckBaseState moves NORMAL to DAMAGE once HitPoint drops below it;
	/// SetDamageBorder sets it to half the current hit points.
	/// </summary>
	private int mDamageBorder;

	/// <summary>
	/// Production pauses until this unit reports ArrivedNode, which spaces consecutive soldiers
	/// along the lane.
	/// </summary>
	protected CharacterUnit mLastCreateUnit;

	/// <summary>
	/// Two siege slots; slot 0 is the one Collateral and the siege search treat as front. Every
	/// method indexes 0 and 1 directly, so the array must come from Initialize first.
	/// </summary>
	[SerializeField]
	private CharacterUnit[] mSiegeArray;

	/// <summary>
	/// Lane handed to every unit this base creates, both locally and for units rebuilt from sync
	/// messages.
	/// </summary>
	private int mLaneID;

	/// <summary>
	/// Accumulator for AttackExec. It is reset to 0 on each shot and by SetUpWeapon.
	/// </summary>
	private float mAttackTime;

	/// <summary>
	/// Taken from the weapon's CoolTime in SetUpWeapon.
	/// </summary>
	private float mAttackInterval;

	////////////////
	///プロパティ///
	////////////////

	public BaseCommon.eBaseState BaseState
	{
		get
		{
			return this.mBaseState;
		}
		set
		{
			this.mBaseState = value;
		}
	}

	public BaseController.eBuildType BuildType
	{
		get
		{
			// With no build point, only a master base has a type; anything else reports NONE.
			if( this.Point == null )
			{
				if( this.IsMasterBase == true )
				{
					return BaseController.eBuildType.Master;
				}
				else
				{
					return BaseController.eBuildType.NONE;
				}
			}

			return this.Point.BuildType;
		}
	}

	public int MedalSupply
	{
		get
		{
			return this.mMedalSupply;
		}
	}

	public BuildPoint Point
	{
		get
		{
			return this.mPoint;
		}
		set
		{
			this.mPoint = value;
		}
	}

	public PlayerCore Player
	{
		get
		{
			if( this.mPlayer != null )
			{
				return this.mPlayer;
			}

			// Bits 24 to 27 of UniqueID select the player. For example, 0x12345678 >> 24 is 0x12,
			// and masking with 0x0F gives player 2.
			uint player = ( this.UniqueID >> 24 ) & 0x0Fu;

			this.mPlayer = ObjectPlayer.Instance.GetPlayerCore( player );

			return this.mPlayer;
		}
	}

	public float ProductInterval
	{
		get
		{
			return this.mProductInterval;
		}
		set
		{
			this.mProductInterval = value;
		}
	}

	public float ProductTime
	{
		get
		{
			return this.mProductTime;
		}
		set
		{
			this.mProductTime = value;
		}
	}

	public int DamageBorder
	{
		get
		{
			return this.mDamageBorder;
		}
		set
		{
			this.mDamageBorder = value;
		}
	}

	public float DestructionArea
	{
		get
		{
			return mDestructionArea.Param;
		}
		set
		{
			mDestructionArea.Param = value;
		}
	}

	/// <summary>
	/// Returns the live array, so writes by a caller change this base's slots.
	/// </summary>
	public CharacterUnit[] GetSiegeArray
	{
		get
		{
			return this.mSiegeArray;
		}
	}

	public override CharacterCore.CharacterType CharType
	{
		get
		{
			return CharacterCore.CharacterType.Base;
		}
	}

	/*====================================================================*/
	///攻城兵器の配列にユニットを入れる
	public void SetSiegeArray( CharacterUnit _unit, bool _fill = false )
	{
		// The lock is set even when both slots are already full and the unit is not stored.
		this._ProductionLock = true;

		// The first free slot wins. Slot 0 gets siege position 1.0 and slot 1 gets 0.0.
		if( this.mSiegeArray[0] == null )
		{
			_unit.SetSiegePosition( 1.0f, true );

			this.mSiegeArray[0] = _unit;
		}
		else if( this.mSiegeArray[1] == null )
		{
			_unit.SetSiegePosition( 0.0f, true );

			this.mSiegeArray[1] = _unit;
		}

		return;
	}
	//===============================
	///攻城兵器の配列に空きがあるかどうか
	public bool CheckSiegeArray()
	{
		// True while at least one slot is free, meaning another siege unit can be placed.
		if( this.mSiegeArray[0] == null || this.mSiegeArray[1] == null )
		{
			return true;
		}

		return false;
	}
	//===============================
	///攻城兵器の配列を入れ替える
	public void SwapSiegeArray()
	{
		// Swaps only when at least one slot is empty, for example [A, null] becomes [null, A];
		// with both slots filled nothing moves.
		if( this.mSiegeArray[0] == null || this.mSiegeArray[1] == null )
		{
			CharacterUnit tmp = this.mSiegeArray[0];

			this.mSiegeArray[0] = this.mSiegeArray[1];
			this.mSiegeArray[1] = tmp;

			Debug.Log( "Swap SiegeArray!" );
		}

		return;
	}
	//===============================
	///攻城兵器の配列を全て詰める
	public void FillSiegeArray()
	{
		// Shifts slot 1 forward and empties it, for example [null, B] becomes [B, null]. Whatever
		// was in slot 0 is replaced.
		if( this.mSiegeArray[1] == null )
		{
			return;
		}
		
		this.mSiegeArray[0] = this.mSiegeArray[1];
		this.mSiegeArray[1] = null;
		
		Debug.Log( "Fill in SiegeArray!" );

		return;
	}

	public int LaneID
	{
		get
		{
			return this.mLaneID;
		}
		set
		{
			this.mLaneID = value;
		}
	}
	public float AttackTime
	{
		get
		{
			return this.mAttackTime;
		}
		set
		{
			this.mAttackTime = value;
		}
	}

	public float AttackInterval
	{
		get
		{
			return this.mAttackInterval;
		}
		set
		{
			this.mAttackInterval = value;
		}
	}
	/// <summary>
	/// Counted down by UpdateBuildTimer until it reaches zero or below.
	/// </summary>
	public float BuildTimer
	{
		get;
		set;
	}

	/*====================================================================*/
	/** @brief			拠点破壊によるユニット破壊 */
	/** @param	no		引数なし */
	/** @return	なし */
	/*------------------------------------------------------------------*/
	/** @attention	特になし */
	/*====================================================================*/
	protected void UnitDestruction()
	{
		// Targets are collected from both lists first, and ForceDeath_Unit runs only after both
		// enumerations have finished.
		List<CharacterUnit> targets = new List<CharacterUnit>();
		
		// FindRangeInTargetController is configured through shared static fields, so Position and
		// Range must be set right before the range checks. SearchUnit overwrites the same fields.
		FindRangeInTargetController.Position	= this.transform.position;
		FindRangeInTargetController.Range		= this.DestructionArea;
		
		// リストから範囲内のユニットを探索
		foreach( var unit in UnitController.Instance.GetUnitList_E() )
		{
			if( unit == null )
			{
				continue;
			}

			if( unit.UnitTag == BattleDefine.UnitTag.General )
			{
				continue;
			}

			if( FindRangeInTargetController.IsTargetInRange( unit ) == false )
			{
				continue;
			}

			// リストにユニット追加
			targets.Add( unit );
		}

		// リストから範囲内のユニットを探索
		foreach( var unit in UnitController.Instance.GetUnitList_R() )
		{
			if( unit == null )
			{
				continue;
			}

			if( unit.UnitTag == BattleDefine.UnitTag.General )
			{
				continue;
			}

			if( FindRangeInTargetController.IsTargetInRange( unit ) == false )
			{
				continue;
			}

			// リストにユニット追加
			targets.Add( unit );
		}

		// 範囲内のユニット破壊
		foreach( var unit in targets )
		{
			unit.ForceDeath_Unit( true );
		}

		return;
	}

	/*====================================================================*/
	///サイドメニュー以外からのビーコンにより作られたか
	public void SetParam( VALVORIASendMessageTelegram args )
	{
		// SetParamCoroutine never yields before its end, so Unity runs the whole setup inside this
		// StartCoroutine call.
		base.StartCoroutine( this.SetParamCoroutine( args ) );
		
		return;
	}
	
	/// <summary>
	/// Sets team, lane and medal supply without loading master data, then runs Initialize.
	/// </summary>
	public void SetParam( ChrDefine.UnitTeam _team, int _laneid, int medal = 0 )
	{
		this.OwnTeam		= _team;
		this.mLaneID		= _laneid;
		this.mMedalSupply	= medal;

		this.Initialize();

		return;
	}

	/*====================================================================*/
	///サイドメニュー以外から作られるときのパラメタセット
	private IEnumerator SetParamCoroutine( VALVORIASendMessageTelegram args )
	{
		// The parameter is a comma list: a team enum name, then an optional lane. For example,
		// "Republic,2" gives team Republic and lane 2.
		string[] param = args.Parameter.ToString().Split( ',' );
		
		this.OwnTeam	= MyRefretion.parseEnum<ChrDefine.UnitTeam>( param[0] );
		
		// マスタ拠点のステータス設定
		string _mstId = BattleConfig.Instance.GetBaseId( BaseController.eBuildType.Master, this.OwnTeam );
		// Stats must be loaded before Initialize so that overrides using hit points see real
		// values.
		this.ParameterSetting( ILoadJsonUserDefault<MstMonster>.GetInstance().Get( _mstId ) );

		this.Initialize();

		// The lane is reset after Initialize. A missing, zero or negative lane leaves it at 0, and
		// a non-numeric lane makes int.Parse throw.
		this.mLaneID = 0;

		if( param.Length > 1 )
		{
			int lane = int.Parse( param[1] );
			if( lane > 0 )
			{
				this.mLaneID = lane;
			}
		}

		this.ProductInterval = BattleConfig.Instance.GetSoldierInterval( this.OwnTeam );
		this.mMedalSupply = BattleDefine.ZOIDSMEDAL_SUPPLY_VALUE_BASE_MASTER;

		yield break;
	}
	
	/*====================================================================*/
	///共通で必要な初期化
	public override void Initialize()
	{
		// A fresh array replaces any previous one, dropping units held in the old slots.
		this.mSiegeArray = new CharacterUnit[2];

		/* 不滅 */
		this.MaxDownResistance = int.MaxValue;

		this.tag = Define._tag_base;
		if( BaseController.Instance != null )
		{
			BaseController.Instance.AddBaseObj( this );
		}

		this.mBaseState = BaseCommon.eBaseState.NORMAL;	//拠点が使われる状態になる
		// Tutorial battles also start with production stopped; subclasses may clear the flag after
		// calling this.
		this.SetChrFlag( ChrDefine.FLAG_BIT_IGNORANCE );

		if( BattleSystemManager.Instance.IsTutorialBattle == true )
		{
			this.SetChrFlag( ChrDefine.FLAG_BIT_STOP_PRODUCT );
		}

		return;
	}

	/*====================================================================*/
	///製造可能なときはユニットの製造
	public virtual void UpdateCreateUnit( bool _laneskip = false )
	{
		// Checks run in order: stop flag, online ownership, siege lock, lane spacing, then the
		// timer.
		if( this.CheckChrFlag( ChrDefine.FLAG_BIT_STOP_PRODUCT ) == true )
		{
			return;
		}

		if(PhotonController.IsOnline)
		{
			// A base with UniqueID 0 is produced by the host only; any other base is produced only
			// by its own player's client, and the result reaches peers through the CreateUnit
			// sync.
			if(0 == this.UniqueID)
			{
				if(!PhotonController.IsHost)
					return;
			}
			else
			{
				if(!IsNetCommunicateSelfPlayer())
					return;
			}
		}
		
		/* 攻城兵器の配列に入っている間はユニット生成ロックされている */
		if( this._ProductionLock == true )
		{
			// While either slot is occupied, production stays blocked.
			if( this.mSiegeArray[0] != null || this.mSiegeArray[1] != null )
			{
				return;
			}
			else
			{
				if( this._TargetUnit == null )
				{
					this._ProductionLock = false;
					this.mProductTime = 0.0f;
				}
				else
				{
					return;
				}
			}
		}
		
		/* 前回生成したユニットが次のレーンのオブジェに到達するまではユニット生成待機 */
		if( this.mLastCreateUnit != null && this.mLastCreateUnit.ArrivedNode == false )
		{
			return;
		}

		// Uses battle delta time, and the leftover is discarded on reset. With an interval of 3
		// and 1-second steps the timer reads 1, 2, 3 and 4; it produces on the fourth step and
		// goes back to 0.
		this.mProductTime += TimeController.Instance.GetBattleDeltaTime();
		if( this.mProductTime > this.mProductInterval )
		{
			this.mProductTime = 0.0f;

			uint createID = SystemBase<UnitController>.Instance.GetUnitUniqueID( this.OwnTeam, CharacterCore.CharacterType.Soldier );

			string id = BattleConfig.Instance.GetSoldierId( this.OwnTeam );

			this.mLastCreateUnit = UnitController.Instance.CreateUnit( this.OwnTeam, BattleDefine.UnitTag.Soldier, this.transform, id, this.mLaneID, createID, this.UniqueID );
			// Tag, creation ID and master ID become fields of the CreateUnit message that
			// ReceiveSyncData uses to rebuild the unit on peers.
			this.SendPhotonSyncData( PhotonSyncObject.SyncDataType.CreateUnit, new object[]{ BattleDefine.UnitTag.Soldier, createID, id } );

			/* チュートリアル用 */
			if( SingletonByMonoBehaviour<BattleSystemManager>.Instance.IsTutorialBattle == true )
			{
				// In the tutorial, production stops for good once ProductSoldierOnce is set.
				if( SingletonByMonoBehaviour<TutorialSystemManager>.Instance.ProductSoldierOnce == true )
				{
					this.SetChrFlag( ChrDefine.FLAG_BIT_STOP_PRODUCT );
				}
			}
		}

		return;
	}
	
	/*====================================================================*/
	///ゾイド探索
	public void SearchTelmerio()
	{
		// The target is cleared on every call, so an early return leaves the base without a player
		// target.
		this.AttackTarget = null;
		
		// 状態によって攻撃できるかどうかチェック
		if( this.CheckChrFlag( ChrDefine.FLAG_BIT_STOP_SEARCH ) == true )
		{
			return;
		}

		// 攻城兵器の配置があるならゾイドは狙われない
		if( mSiegeArray[0] != null || mSiegeArray[1] != null )
		{
			return;
		}

		// 探索範囲を測る
		float searchRad = this.SearchRad;
		
		// 相手チームのプレイヤーたちへのアクセス
		foreach( var player in SingletonByMonoBehaviour<ObjectPlayer>.Instance.GetPlayerList( this.HostileTeam ) )
		{
			if( player == null )
			{
				continue;
			}

			// ゾイド探索できない状態なら短絡評価
			if( player.CheckChrFlag( ChrDefine.NOT_FOUND_FLAGS ) == true )
			{
				continue;
			}
			
			// 姿消し状態なら短絡評価
			if( player.CheckChrFlag( ChrDefine.FLAG_BIT_APPLY_INVISIBLE ) == true )
			{
				continue;
			}

			// SearchTelmerioDisturbanceを計算
			searchRad = this.SearchRad * ( 1.0f - player.SearchTelmerioDisturbance );

			// ターゲットのQGを見つけて取得
			float dist = Vector3.Distance( this.transform.position, player.transform.position );
			// The first qualifying player in list order is chosen, not the nearest one.
			if( dist < searchRad )
			{
				this.AttackTarget = player;

				break;
			}
		}

		return;
	}

	/*====================================================================*/
	///ユニットを探索
	public void SearchUnit()
	{
		// 攻城兵器の配置があるならユニットは狙われない
		if( mSiegeArray[0] != null || mSiegeArray[1] != null )
		{
			return;
		}
		
		// Uses the undisturbed SearchRad. On a hit, the first non-null member of the nearest group
		// becomes the target and replaces any player picked by SearchTelmerio.
		FindRangeInTargetController.Position	= this.transform.position;
		FindRangeInTargetController.Range		= this.SearchRad;

		// リストから範囲内のユニットを探索
		if( FindRangeInTargetController.FindNearestTargetInRange(
			ref this._TargetUnit, UnitController.Instance.GetUnitList( this.HostileTeam ) ) == false )
		{
			return;
		}

		// ユニットの配列へのアクセス
		foreach( var unit in this._TargetUnit.GetUnitArray() )
		{
			if( unit == null )
			{
				continue;
			}

			this.AttackTarget = unit;

			break;
		}

		return;
	}

	/*====================================================================*/
	///攻城兵器を探索
	public void SearchUnit_Siege()
	{
		// 攻城兵器の配置がないなら探索はしない
		if( mSiegeArray[0] == null && mSiegeArray[1] == null )
		{
			return;
		}

		CharacterUnit u;

		// Slot 0 is preferred; slot 1 is used only when slot 0 is empty.
		if( mSiegeArray[0] != null )
		{
			u = mSiegeArray[0];
		}
		else
		{
			u = mSiegeArray[1];
		}

		foreach( var unit in u.GetUnitArray() )
		{
			if( unit == null )
			{
				continue;
			}

			this.AttackTarget = unit;

			break;
		}

		return;
	}
	
	/*====================================================================*/
	///ロックしてるターゲットが一定距離以上なら解除
	public void CheckSearchDistance()
	{
		// Drops a target that has become invisible or is strictly farther than the undisturbed
		// SearchRad.
		if( this.AttackTarget == null )
		{
			return;
		}

		if( this.AttackTarget.CheckChrFlag( ChrDefine.FLAG_BIT_APPLY_INVISIBLE ) == true )
		{
			this.AttackTarget = null;

			return;
		}

		if( Vector3.Distance( this.transform.position, this.AttackTarget.transform.position ) > this.SearchRad )
		{
			this.AttackTarget = null;
		}
		
		return;
	}

	/*====================================================================*/
	///攻撃実行
	public void AttackExec()
	{
		if( this.AttackTarget == null )
		{
			return;
		}

		// Uses Time.deltaTime, unlike production, which uses battle delta time. With a CoolTime of
		// 1.5, weapon 0 fires on the first frame after 1.5 seconds have accumulated.
		this.mAttackTime += Time.deltaTime;
		if( this.mAttackTime > this.mAttackInterval )
		{
			this.mAttackTime = 0.0f;

			this.GetWeaposData( 0 ).Exec( this.AttackTarget );
		}

		return;
	}

	/*====================================================================*/
	///前方の攻城兵器を撃破する
	[ContextMenu("Collateral")]
	public void Collateral()
	{
		// Slot 0 is the front siege unit.
		if( this.mSiegeArray[0] == null )
		{
			return;
		}
		
		// 敵将ならタゲ取るだけ
		if( this.mSiegeArray[0].LeaderChar.CharType == CharacterCore.CharacterType.General )
		{
			return;
		}

		// The slot is not cleared here.
		this.mSiegeArray[0].ForceDeath_Unit( true );

		return;
	}
	
	/*====================================================================*/
	///上位クラスで拠点の挙動を決める
	/// 拠点の状態を定期的に見る処理
	protected virtual void CheckBaseState()
	{
		// NORMAL to DAMAGE is the only transition made here. With DamageBorder still 0 it cannot
		// fire, because HitPoint would have to be negative.
		switch( this.mBaseState )
		{
		case BaseCommon.eBaseState.NORMAL:
			if( this.HitPoint < this.DamageBorder )
			{
				this.SetBaseState( BaseCommon.eBaseState.DAMAGE );
			}
			break;
		case BaseCommon.eBaseState.DAMAGE:
			break;
		case BaseCommon.eBaseState.BROKEN:
			break;
		}

		return;
	}
	
	public void SetBaseState( BaseCommon.eBaseState _state )
	{
		// Repeating the current state is ignored.
		if( this.mBaseState == _state )
		{
			Debug.Log( "same state..." );
			return;
		}
		
		this.mBaseState = _state;
		
		Debug.Log( "set state@{0}", this.mBaseState );
		
		return;
	}
	
	public BaseCommon.eBaseState GetBaseState()
	{
		return this.mBaseState;
	}
	
	public void SetDamageBorder()
	{
		// Half of the current hit points, truncated, with a floor of 1. For example, 301 gives 150
		// and 1 gives 1. Below 1 hit point the old border is kept.
		if( this.HitPoint < 1 )
		{
			Debug.Log( "SetDamageBorder Error" );
		}
		else
		{
			float border = this.HitPoint * 0.5f;
			if( border < 1f )
			{
				border = 1f;
			}
			this.DamageBorder = (int)border;
		}

		return;
	}

	/*====================================================================*/
	///ステータスのセット(マスタデータ)
	public override void ParameterSetting( MstMonster mstData )
	{
		// Both overloads keep the same order: base stats, then the weapon from main_equip_id, then
		// tolerances.
		base.ParameterSetting( mstData );
		this.SetUpWeapon( mstData.main_equip_id );
		this.AddTolerance( mstData );
	}
	
	/*====================================================================*/
	///ステータスのセット(セッティングデータ)
	public override void ParameterSetting( CharacterSetting setting )
	{
		base.ParameterSetting( setting );
		this.SetUpWeapon( setting.main_equip_id );
		this.AddTolerance( setting );
	}

	/*====================================================================*/
	///武器に関するステータスセット
	protected virtual void SetUpWeapon( string weaponId )
	{
		// When no weapon status matches the ID, the attack interval and timer are left unchanged.
		WeaponStatus status = ILoadJsonUserDefault<WeaponStatus>.GetInstance().Get( weaponId );
		if( status != null )
		{
			// The weapon comes from CreateWeapon; AttackExec later uses weapon 0 through
			// GetWeaposData(0).
			this.CreateWeapon( status, 2 );
			
			// 射撃クールタイム、射撃時間などキャッシュ
			this.mAttackInterval = status.CoolTime;
			this.mAttackTime = 0f;
		}

		return;
	}

	/*====================================================================*/
	///死亡時に必要な時間待つ
	protected IEnumerator WaitDeathCoroutine()
	{
		// Waits until more than one second of battle time has accumulated, checking once per end
		// of frame. Then it unregisters the base, destroys its build point, hides it and marks it
		// BROKEN.
		float time = 0f;

		WaitForEndOfFrame wait = new WaitForEndOfFrame();

		while( true )
		{
			if( time > 1f )
			{
				break;
			}

			time += TimeController.Instance.GetBattleDeltaTime();

			yield return wait;
		}

		BaseController.Instance.RemoveBase( this );

		this.Point.DestroyBuildPoint();
		this.gameObject.SetActive( false );

		this.SetBaseState( BaseCommon.eBaseState.BROKEN );
	}
	
	/*====================================================================*/
	///ビルドタイムゲージ更新
	protected virtual void UpdateBuildTimer()
	{
		// Stops once the timer is at or below zero, so the last step can leave it slightly
		// negative.
		if( this.BuildTimer <= 0f )
		{
			return;
		}
		
		this.BuildTimer -= Time.deltaTime;
		
		return;
	}

	/*====================================================================*/
	///フォトン同期専用
	public override void SendPhotonSyncData( PhotonSyncObject.SyncDataType _type, params object[] args )
	{
		// Only the owning player's client sends, which keeps one source for each base's events.
		if(!PhotonController.IsOnline)
			return;

		/* 送信者が1Pのプレイヤーでないときは送信しない */
		if(!IsNetCommunicateSelfPlayer())
			return;

		System.Text.StringBuilder sb = new System.Text.StringBuilder();

		// The message starts with "type|UniqueID|". A Damage message then carries damage, down
		// amount and a 0 or 1 for multiHit.
		sb.Append((int)_type).Append('|');

		switch(_type)
		{
		case PhotonSyncObject.SyncDataType.Damage:
			sb.Append(UniqueID).Append('|');				//基底の固有ID
			sb.Append(args[0]).Append('|');					//受けたダメージ量
			sb.Append(args[1]).Append('|');					//受けたノックダウン量
			sb.Append( args[2] );							//multiHit
			break;

		case PhotonSyncObject.SyncDataType.CreateUnit:
			sb.Append(UniqueID).Append('|');				//基底の固有ID
			sb.Append(args[0]).Append('|');					//生成するユニットの種類
			sb.Append(args[1]).Append('|');					//生成するユニットの固有ID
			sb.Append(args[2]);								//生成するユニットの名前データベースID
			break;

		case PhotonSyncObject.SyncDataType.Death:
			sb.Append(UniqueID).Append('|');				//基底の固有ID
			// When no attacker is recorded, the Death message ends right after the trailing
			// separator.
			if(null != LastAttacker)
				sb.Append(LastAttacker.UniqueID);			//キャラの固有ID
			break;
		case PhotonSyncObject.SyncDataType.Recovery:
			sb.Append(UniqueID).Append("|");				//基底の通信ID
			sb.Append( args[0] );							//回復させるHPの量
			break;

		default:
			// Other sync types produce no message.
			return;	//送るデータではないので
		}

		PhotonController.Instance.SendSyncData(PhotonSyncDataType.BaseSync, sb.ToString() );
	}

	/*====================================================================*/
	///フォトン同期専用
	public override void ReceiveSyncData( PhotonSyncObject.SyncDataType _type, string[] parametar )
	{
		switch( _type )
		{
		case PhotonSyncObject.SyncDataType.Damage:
			{
				int point, downpoint, multiHit;
				// Malformed or short messages are dropped silently. Damage reads fields 3 to 5 and
				// applies them with rev true, marking the damage as received.
				if( parametar == null || parametar.Length < 6 ||
					!int.TryParse( parametar[3], out point ) ||
					!int.TryParse( parametar[4], out downpoint ) ||
					!int.TryParse( parametar[5], out multiHit ) )
				{
					break;
				}
				this.OnDamage(	point, downpoint, 
								(multiHit == 1 ? true : false ), true );
			}
			break;

		case PhotonSyncObject.SyncDataType.CreateUnit:
			{
				uint ownerID, createID;
				if( parametar == null || parametar.Length < 6 ||
					!uint.TryParse( parametar[2], out ownerID ) ||
					!uint.TryParse( parametar[4], out createID ) )
				{
					break;
				}
				// The team is in the top four bits of the owner ID; for example, 0x20000005 >> 28
				// gives 2.
				ChrDefine.UnitTeam team = (ChrDefine.UnitTeam)(ownerID >> 28);
				UnitController.Instance.CreateUnit(	team,
													MyRefretion.parseEnum<BattleDefine.UnitTag>(parametar[3]), 
													this.transform, 
													parametar[5],
													this.mLaneID, 
													createID, 
													ownerID );
				// Restarts the local production timer so this client does not produce a duplicate
				// right away.
				this.mProductTime = 0.0f;
			}
			break;

		case PhotonSyncObject.SyncDataType.Death:
		{
			// Five or more fields select the retry death routine. Either routine plays its
			// animation only when both the fall-position and erase flags are set.
			if(parametar != null && 5 <= parametar.Length)		// ﾘﾄﾗｲが含まれている場合
			{
				if(!CheckChrFlag(ChrDefine.FLAG_BIT_APPLY_FALL_POSITION) || !CheckChrFlag(ChrDefine.FLAG_BIT_ERASE))
				{	// フォールポジション処理をしていないときは死亡処理が完了していないなのでリトライする
					StartCoroutine(DeathCoroutineToRetry(false));
				}
				else
				{
					StartCoroutine(DeathCoroutineToRetry(true));
				}
			}	// ﾘﾄﾗｲが含まれていない場合
			else	
			{
				if(!CheckChrFlag(ChrDefine.FLAG_BIT_APPLY_FALL_POSITION) || !CheckChrFlag(ChrDefine.FLAG_BIT_ERASE))
				{	// フォールポジション処理をしていないときは死亡処理が完了していないなのでリトライする
					StartCoroutine(DeathCoroutine(false));
				}
				else
				{
					StartCoroutine(DeathCoroutine(true));
				}
			}
		}
		break;

		case PhotonSyncObject.SyncDataType.Recovery:
			{
				int recovery;
				if( parametar == null || parametar.Length < 4 ||
					!int.TryParse( parametar[3], out recovery ) )
				{
					break;
				}
				// The death-trigger flag is cleared before healing is applied.
				ClrChrFlag(ChrDefine.FLAG_BIT_DEATH_TRIGGER);	//一時的に無敵を解除
				this.OnRecovery( recovery ,true );					//受ける回復量
			}
			break;
		}
	}
	
	/*====================================================================*/
	///被ダメージ
	public override void OnDamage( CharacterCore core, WeaponBase damage, Vector3 _vec, int _downpoint = 0, bool multiHit = false, bool rev = false )
	{
		// 攻撃者の登録
		this.LastAttacker = core;

		// このまま被ダメージ
		this.OnDamage(
			UtilityGame.GetDamageAddRate( core, this, damage ),
			_downpoint,
			false,
			false );

		// 前方ユニットのチェック
		if( this.mSiegeArray[0] != null )
		{
			// Checks whether the attacker belongs to the front siege group; if so, Collateral
			// destroys that group unless it is led by a General.
			List<UnitCore> arr = this.mSiegeArray[0].GetUnitArray();

			for( int i = 0; i < arr.Count; i++ )
			{
				if( arr[i] == null )
				{
					continue;
				}

				if( arr[i].Equals( core ) == true )
				{
					this.Collateral();

					break;
				}
			}
		}

		return;
	}

	/*====================================================================*/
	///デバッグ用 最大HPの半分のダメージ
	[ContextMenu("Certain Damage")]
	public void DebugDamage()
	{
		// Integer half of max hit points; for example, 1001 gives 500. Defense is added to the
		// damage passed on.
		int point = MaxHitPoint / 2;

		this.OnDamage( point + this.Defense, this.MaxDownResistance, false, false );

		return;
	}
	
	/*====================================================================*/
	/// 以下デバッグ用
	[ContextMenu("Death")]
	public void DebugDeath()
	{
		this.OnDamage( MaxHitPoint + this.Defense, this.MaxDownResistance, false, false );
	}
	
	/*====================================================================*/
	///ステートの型宣言
	public enum eBaseState
	{
		/// <summary>
		/// NONE is the state until Initialize sets NORMAL. The rest run NORMAL = 0, DAMAGE = 1,
		/// MAJOR_DAMAGE = 2, BROKEN = 3 and BUILD_GENERAL = 4.
		/// </summary>
		NONE = -1,
		
		NORMAL = 0,
		DAMAGE,
		MAJOR_DAMAGE,
		BROKEN,
		BUILD_GENERAL,
	}
}
