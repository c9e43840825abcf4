/*
 * Spawns and runs a team's single general. CreateUnit builds it for the owning player and
 * broadcasts its core id. CreateUnitSync builds the same object from a supplied id, skipping ids
 * already recorded in the retry list. Both paths instantiate the prefab under _Parent, attach a
 * GeneralCore with a collider and a kinematic rigidbody, store it in _UnitArray[0], and write its
 * core id back into UnitController's retry entry. An entry presentation, StartCameraEffect, then
 * holds the shared IsCameraAnimation flag, and on the host the global pause, until the howl motion
 * ends. SetUp picks the lane route and SearchUnit picks targets.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using MasterDataGeneralCharacter = MstMonster;

public class GeneralUnit : CharacterUnit
{
	public GeneralUnit()
	{
	}

	// キャラ種別
	public override CharacterCore.CharacterType CharaType
	{
		get{ return CharacterCore.CharacterType.General; }
	}

	// プレハブ
	protected override GameObject Prefab
	{
		get{ return SingletonByMonoBehaviour<CharacterLoadManager>.Instance.GetCharacterPrefab( this.MstId ); }
	}

	// 生成可能最大数
	protected override int UnitMax
	{
		// Only one general may exist; CreateUnit and CreateUnitSync both return early once
		// _UnitCount is nonzero.
		get{ return 1; }
	}

	private void SetCameraOther( UnitCore core )
	{
		// Builds a camera key from the first four characters of core.Name and whether this unit
		// shares the local player's team; a name shorter than four characters makes Substring
		// throw ArgumentOutOfRangeException.
		string	eff	= StringExtension.Replacement( "{0}_production_{1}", core.Name.Substring( 0, 4 ), ( this.OwnTeam == SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar.OwnTeam ) ? "friend" : "enemy" );
		// A matching camera setting wins; otherwise the generic friend or enemy production order
		// is used, chosen by the same team test.
		if( null != CameraController.getCameraSetting( eff ) )
		{
			new CameraEntity_TargetTelegram().Set( eff, _UnitArray[ 0 ].gameObject, true, false );
		}
		else if( this.OwnTeam == SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar.OwnTeam )
		{
			new CameraEntity_TargetTelegram().Set( CameraEntity_Default.CameraOrder.bigzoids_production_friend.ToString(), _UnitArray[ 0 ].gameObject, true, false );
		}
		else
		{
			new CameraEntity_TargetTelegram().Set( CameraEntity_Default.CameraOrder.bigzoids_production_enemy.ToString(), _UnitArray[ 0 ].gameObject, true, false );
		}
	}

	protected override UnitCore AddUnitComponent( GameObject obj, int number )
	{
		GeneralCore	core	= obj.AddComponent<GeneralCore>();
		core.Number			= number;

		// In tutorial battles the core is also registered in the tutorial manager's general list.
		if( SingletonByMonoBehaviour<BattleSystemManager>.Instance.IsTutorialBattle )
		{
			SingletonByMonoBehaviour<TutorialSystemManager>.Instance.GeneralList.Add( core );
		}
		return core;
	}

	protected override float GetCreateTime() { return 2.0f; }

	protected override string GetName() { return OwnTeam.ToString() + "General"; }

	protected override void CreateUnit()
	{
		// Guards: no spawning after the battle ends, none while a general already exists, and only
		// on the client for which IsNetCommunicateSelfPlayer holds.
		if( true == BattleSystemManager.IsBattleFinish )
		{
			return;
		}

		if( 0 != _UnitCount )
		{
			return;
		}

		if( false == IsNetCommunicateSelfPlayer() )
		{
			return;
		}

		GameObject	obj	= GameObject.Instantiate( this.Prefab ) as GameObject;
		obj.name		= string.Format( "{0}_{1}", GetName(), _UnitCount.ToString() );

		obj.transform.parent		= _Parent;
		obj.transform.position		= _Parent.position;
		obj.transform.localRotation	= Quaternion.Euler( Vector3.zero );

		obj.SetActive( true );

		obj.tag = Define._tag_soldiers;

		// MstId is copied before GetMstData looks up the master row by it, and ColliderHeight is
		// read only after ParameterSetting has taken that row.
		UnitCore			core			= this.AddUnitComponent( obj, _UnitCount );
		
		core.MstId							= this.MstId;
		core.SetUp( this, OwnTeam );

		MasterDataGeneralCharacter mstObj	= SystemBase<UnitController>.Instance.GetMstData( core.MstId );

		// パラメータを設定する
		core.ParameterSetting( mstObj );

		CapsuleCollider col_sol = obj.AddComponent<CapsuleCollider>();
		col_sol.center			= new Vector3( 0, 0, 0 );
		col_sol.radius			= 1.2f;
		col_sol.height			= core.ColliderHeight;
		col_sol.direction		= 1;

		Rigidbody rg_sol		= obj.AddComponent<Rigidbody>();
		// A kinematic, gravity-free body lets the collider take part in physics contacts while
		// movement stays under script control.
		rg_sol.isKinematic		= true;
		rg_sol.useGravity		= false;

		// _UnitCount is 0 here, so the core lands in slot 0, which StartCameraEffect and
		// SetCameraOther read as _UnitArray[0].
		_UnitArray[ _UnitCount ] = core;
		++_UnitCount;
		
		// Replaces bits 16 to 19 of this unit's UniqueId with the new _UnitCount, which is always
		// 1 here; e.g. UniqueId 0x00050003 masks to 0x00000003 and becomes 0x00010003.
		core.UniqueID = (this.UniqueId & 0xFFF0FFFF) | ((uint)_UnitCount << 16);
		// Finds the first retry entry belonging to this unit and replaces it with a new
		// RetryGeneralData carrying the new core id.
		for( int i=0; i<SystemBase<UnitController>.Instance.RetryGeneralDataList.Count; ++i )
		{
			UnitController.RetryGeneralData data	= SystemBase<UnitController>.Instance.RetryGeneralDataList[ i ];
			if( data.generalUniqueID == this.UniqueId )
			{
				SystemBase<UnitController>.Instance.RetryGeneralDataList[ i ]	= new UnitController.RetryGeneralData( data.baseUniqueID, data.generalUniqueID, data.mstID, core.UniqueID );
				break;
			}
		}

		// The broadcast carries only the core id; CreateUnitSync accepts an id and assigns it
		// unchanged.
		SendPhotonSyncData( PhotonSyncObject.SyncDataType.CreateCharacter, new object[] { core.UniqueID } );

		// 登場演出開始
		StartCoroutine( StartCameraEffect() );

		if( SingletonByMonoBehaviour<BattleSystemManager>.Instance.IsCoopBattle == true )
		{
			SingletonByMonoBehaviour<CoopModeManager>.Instance.AddGeneralCore( core as GeneralCore );
		}
	}

	/// <summary>
	/// Builds the general from a given core id. It uses the same guards as CreateUnit except the
	/// ownership test. It also returns when any retry entry already holds that core id, so a
	/// repeated id does not spawn a second general.
	/// </summary>
	protected override void CreateUnitSync( uint uniqueId, bool isRetry )
	{
		if( true == BattleSystemManager.IsBattleFinish )
		{
			return;
		}

		if( 0 != _UnitCount )
		{
			return;
		}

		// 既に同一IDで生成済みの場合はスルー
		for( int i=0; i<SystemBase<UnitController>.Instance.RetryGeneralDataList.Count; ++i )
		{
			UnitController.RetryGeneralData data	= SystemBase<UnitController>.Instance.RetryGeneralDataList[ i ];
			if( data.coreUniqueID == uniqueId )
			{
				return;
			}
		}


		GameObject	obj	= GameObject.Instantiate( this.Prefab ) as GameObject;
		obj.name		= string.Format( "{0}_{1}", GetName(), _UnitCount.ToString() );

		obj.transform.parent		= _Parent;
		obj.transform.position		= _Parent.position;
		obj.transform.localRotation	= Quaternion.Euler( Vector3.zero );
		
		obj.SetActive( true );

		obj.tag = Define._tag_soldiers;

		UnitCore			core			= this.AddUnitComponent( obj, _UnitCount );
		
		core.MstId							= this.MstId;
		core.SetUp( this, OwnTeam );

		MasterDataGeneralCharacter mstObj	= SystemBase<UnitController>.Instance.GetMstData( core.MstId );
		
		// パラメータを設定する
		core.ParameterSetting( mstObj );

		CapsuleCollider col_sol = obj.AddComponent<CapsuleCollider>();
		col_sol.center			= new Vector3( 0, 0, 0 );
		col_sol.radius			= 1.2f;
		col_sol.height			= core.ColliderHeight;
		col_sol.direction		= 1;

		Rigidbody rg_sol		= obj.AddComponent<Rigidbody>();
		rg_sol.isKinematic		= true;
		rg_sol.useGravity		= false;

		_UnitArray[ _UnitCount ] = core;
		++_UnitCount;
		
		// The id is taken as given, not derived from this unit's UniqueId.
		core.UniqueID = uniqueId;
		for( int i=0; i<SystemBase<UnitController>.Instance.RetryGeneralDataList.Count; ++i )
		{
			UnitController.RetryGeneralData data	= SystemBase<UnitController>.Instance.RetryGeneralDataList[ i ];
			if( data.generalUniqueID == this.UniqueId )
			{
				SystemBase<UnitController>.Instance.RetryGeneralDataList[ i ]	= new UnitController.RetryGeneralData( data.baseUniqueID, data.generalUniqueID, data.mstID, core.UniqueID );
				break;
			}
		}

		// A retry spawn skips the entry presentation and starts moving at once.
		if( false == isRetry )
		{
			StartCoroutine( StartCameraEffect() );
		}
		else
		{
			SetUnitState( eUNITSTATE.MOVE );
		}

		if( SingletonByMonoBehaviour<BattleSystemManager>.Instance.IsCoopBattle == true )
		{
			SingletonByMonoBehaviour<CoopModeManager>.Instance.AddGeneralCore( core as GeneralCore );
		}
	}

	/// <summary>
	/// Must start after _UnitArray[0] is filled. The shared IsCameraAnimation flag serialises
	/// presentations, so a second general waits until the first one clears it.
	/// </summary>
	private IEnumerator StartCameraEffect()
	{
		// 警告音 & 警告ムービー

		UIViewByWarning		wraningUI		= SingletonByMonoBehaviour<BattleUIManager>.Instance.GetOnlyUI<UIViewByWarning>();

		// Polls every frame until no warning UI is showing and no other camera animation owns the
		// flag.
		while( wraningUI.ActiveUI || SingletonByMonoBehaviour<BattleSystemManager>.Instance.IsCameraAnimation == true )
		{
			yield return 0;
		}

		SingletonByMonoBehaviour<BattleSystemManager>.Instance.IsCameraAnimation	= true;

		wraningUI.Target	= UIViewByWarning.WarningTarget.General;
		wraningUI.IsTeam	= OwnTeam;
		wraningUI.SetActive( true );

		_UnitArray[0].Motion.PlayMotion( MotionTag.HOWL, false );

		SetCameraOther( _UnitArray[0] );

		SingletonByMonoBehaviour<BattleUIManager>.Instance.Hide( 20 );

		// Only the host sets the global pause, half a second into the howl; other clients wait on
		// that pause further down.
		if( PhotonController.IsHost == true )
		{
			yield return new WaitForSeconds( 0.5f );

			BattleSystemManager.IsPause	= true;
		}

		// 咆哮モーション終了まで待機する
		while( _UnitArray[0].Motion.PlayMotionTag == MotionTag.HOWL )
		{
			yield return 0;
		}

		// ポーズ解除まで待機する
		if( SingletonByMonoBehaviour<BattleSystemManager>.Instance.IsTutorialBattle == false )
		{
			// Non-host clients in normal battles stay here until the host's pause is lifted; in
			// tutorials this wait is skipped.
			while( !PhotonController.IsHost && BattleSystemManager.IsPause == true )
			{
				yield return 0;
			}
		}

		// 生成演出終了
		if (SingletonByMonoBehaviour<ObjectPlayer>.Instance.IsTeam(ChrDefine.UnitTeam.Republic))
		{
			// Returns the camera to the local player's side, whichever team's general appeared.
			new CameraEntity_TargetTelegram().Set(CameraEntity_Default.CameraOrder.republic_cam.ToString(), FieldInterface.getInstance().m_camera_marker, true, false);
		}
		else
		{
			new CameraEntity_TargetTelegram().Set(CameraEntity_Default.CameraOrder.empire_cam.ToString(), FieldInterface.getInstance().m_camera_marker, true, false);
		}

		SetUnitState( eUNITSTATE.MOVE );
		
		// ユニットUI表示
		SingletonByMonoBehaviour<BattleUIManager>.Instance.Show_Target( 10 );

		// ポーズ解除
		if( PhotonController.IsHost == true )
		{
			// Pause and the camera flag are cleared only after the unit is set moving, which
			// releases waiting clients and any queued presentation.
			BattleSystemManager.IsPause	= false;
		}

		SingletonByMonoBehaviour<BattleSystemManager>.Instance.IsCameraAnimation	= false;

		// チュートリアルの将軍生成条件なら、カウントを進める
		if( SingletonByMonoBehaviour<BattleSystemManager>.Instance.IsTutorialBattle == true && SingletonByMonoBehaviour<TutorialSystemManager>.Instance.ClearCondition == TutorialSystemManager.TutorialClearCondition.BUILD_GENERAL )
		{
			SingletonByMonoBehaviour<TutorialSystemManager>.Instance.TutorialBreakCount++;
		}
	}

	public override void SetUnitState( eUNITSTATE _state, bool rev = false )
	{
		base.SetUnitState( _state, rev );

		// Whenever the resulting state is BATTLE, the position is broadcast, whichever caller set
		// it.
		if( _UnitState == eUNITSTATE.BATTLE )
		{
			SendPhotonSyncData( PhotonSyncObject.SyncDataType.Position );
		}
	}

	public override void SetUp( ChrDefine.UnitTeam team, Transform parent, int laneid, BattleDefine.UnitTag _tag )
	{
		_OwnTeam		= team;
		_Parent			= parent;
		_LanePos		= _Parent.position;
		// laneid is 1-based; lane 1 maps to index 0 for the route lookups.
		_LaneId			= laneid - 1;
		_UnitTag		= _tag;

		MyNodeRoot myNode	= null;
		// A general-specific route takes priority and the soldier route is the fallback. With
		// neither, the unit is only landed, left without nodes and not put into START.
		if( SingletonByMonoBehaviour<GeneralRootController>.Instance.HasGeneralRoot == true )
		{
			myNode	= SingletonByMonoBehaviour<GeneralRootController>.Instance.GetMoveNodeRoot( _LaneId );
		}
		else if( null != SystemBase<SoldierRootController>.Instance.SoldierRoot )
		{
			myNode	= SystemBase<SoldierRootController>.Instance.GetNodeRoot( _LaneId );
		}
			
		// どっちか設定されている状態が有効とする
		LandingToGround( Define._layer_Field );

		if( myNode != null )
		{
			_NodeList	= new List< MyNode >( myNode.GetNodeList() );
			if( OwnTeam == ChrDefine.UnitTeam.Empire )
			{
				// Empire walks the same node list in reverse order.
				_NodeList.Reverse();
			}

			OptimisationNodeList( GetNearNode() );

			// Faces the second node of the trimmed list, which therefore needs at least two nodes
			// or the index throws.
			transform.LookAt( _NodeList[ 1 ].mposition );

			SetUnitState( eUNITSTATE.START );

			ArrivedNode				= false;
			FinishNode				= false;
		}
	}

	protected override void SearchUnit()
	{
		// A living base target is kept and ends the search; a dead one is dropped before units are
		// searched.
		if( _TargetBase != null )
		{
			if( _TargetBase.IsDeath == false )
			{
				return;
			}

			_TargetBase			= null;
		}

		FindRangeInTargetController.Position = this.transform.position;
		FindRangeInTargetController.Range = SearchRad;

		CharacterUnit self = this;
		Vector3 unitPosition = self.transform.position;
		// Returns true only for units more than 90 degrees from the current forward direction;
		// e.g. one straight behind gives 180 and passes, one straight ahead gives 0 and fails.
		Func<CharacterUnit, bool> predicate = (unit) =>
		{
			Vector3 directionToTarget = unit.transform.position - unitPosition;
			Vector3 forwardDirection = self.transform.TransformDirection(Vector3.forward);
			float angle = Vector3.Angle(forwardDirection, directionToTarget);
			if (angle <= 90f)
			{
				return false;
			}
			return true;
		};

		if (FindRangeInTargetController.FindNearestTargetInRange<CharacterUnit>(ref _TargetUnit, SystemBase<UnitController>.Instance.GetUnitList(HostileTeam), predicate))
		{
			// Coming from CHASE, FeedBack_Soldier runs before the switch to BATTLE.
			if (_UnitState == eUNITSTATE.CHASE)
			{
				FeedBack_Soldier();
			}

			SetUnitState(eUNITSTATE.BATTLE);
		}
	}
}
