/*
 * Keeps the list of stage turrets, builds new turrets from a character prefab, and routes turret
 * sync messages received through PhotonController. CreateTurret instantiates the prefab under
 * BattleFieldController's TurretBox. It then adds a TurretCore, a capsule collider and a kinematic
 * Rigidbody, and appends the core to the list. Lookups by UniqueID scan that list. ReceiveSyncData
 * passes Deploy messages to TurretPointController and hands all other types to the TurretCore
 * whose UniqueID matches parameter[2]. LoadCharacterPrefab requests in advance the prefab named by
 * each registered turret point's MstId.
 */
using UnityEngine;
using System.Collections.Generic;

//ステージルート直下のturretを管理する	ギミック的な扱い

public class TurretController : SystemBase<TurretController>
{
	#region 定義
	/// <summary>
	/// 要塞タイプ
	/// </summary>
	public enum eTurretType
	{
		/// <summary>
		/// AddTurretComponent has no case for NONE and returns null for it.
		/// </summary>
		NONE = -1,

		ELEVATION,		//時間ごとに段階的に攻撃力が上昇する
	}
	#endregion

	#region フィールド

	/// <summary>
	/// This counter only feeds object names. RemoveTurret never lowers it, so names are not reused.
	/// </summary>
	private int mTurretCount;

	/// <summary>
	/// 要塞リスト
	/// </summary>
	[SerializeField]
	private List<TurretCore> mTurretList = new List<TurretCore>();
	#endregion

	#region
	/// <summary>
	/// The live list is returned, so anything a caller adds or removes changes this controller's
	/// state.
	/// </summary>
	public List<TurretCore> GetTurretList() { return mTurretList; }

	/// <summary>
	/// 要塞のコアを取得する.
	/// </summary>
	/// <param name="uniqueId"></param>
	/// <returns></returns>
	public TurretCore GetTurretCore( uint uniqueId )
	{
		for( int i = 0 ; i < mTurretList.Count ; ++i )
		{
			// Null entries are skipped. In Unity, a destroyed object also compares equal to null.
			if( mTurretList[ i ] == null )		{ continue; }
			if( mTurretList[ i ].UniqueID == uniqueId )	{ return mTurretList[ i ]; }
		}
		return null;
	}

	/// <summary>
	/// 要塞のプレハブを取得する
	/// </summary>
	/// <returns></returns>
	private GameObject GetTurretPrefab( string mstId )
	{
		return SingletonByMonoBehaviour<CharacterLoadManager>.Instance.GetCharacterPrefab( mstId );
	}

	private void Awake()
	{
		// Clearing in Awake discards any entries set in the inspector before turrets are
		// registered at runtime.
		mTurretList.Clear();
		mTurretCount = 0;

		// Offline, no callback is registered, so ReceiveSyncData is reached only in online play.
		if ( PhotonController.IsOnline == false ) { return; }
		PhotonController.Instance.SetReceiveDataCallback( PhotonSyncDataType.TurretSync, ReceiveSyncData );
	}

	/// <summary>
	/// 要塞を追加
	/// </summary>
	public void AddTurret( TurretCore _turret )
	{
		if( _turret == null )	{ return; }
		mTurretList.Add( _turret );
	}

	/// <summary>
	/// 要塞を除去
	/// </summary>
	public void RemoveTurret( TurretCore _turret )
	{
		if( _turret == null )	{ return; }
		mTurretList.Remove( _turret );

		// The GameObject is destroyed after it leaves the list, so the caller's reference then
		// points to a destroyed object.
		Destroy( _turret.gameObject );
	}

	/// <summary>
	/// 指定チームの要塞リストを取得
	/// </summary>
	/// <param name="team"></param>
	/// <returns></returns>
	public List<TurretCore> GetTurretList ( ChrDefine.UnitTeam team )
	{
		return mTurretList.FindAll( tr => tr.OwnTeam == team );
	}

	/// <summary>
	/// 要塞を生成
	/// </summary>
	public TurretCore CreateTurret( TurretPoint point, ChrDefine.UnitTeam team, Transform _parent, string mstId, uint uniqueId = 0 )
	{
		// The counter is incremented before naming, so the first turret is named "Turret_1".
		++mTurretCount;
		GameObject _go = (GameObject)GameObject.Instantiate( GetTurretPrefab( mstId ) );
		_go.name = string.Format( "Turret_{0}", mTurretCount.ToString() );

		{
			// Position is set in world space after parenting, so the parent does not offset the
			// point's position.
			_go.transform.parent		= BattleFieldController.instance.TurretBox;
			_go.transform.position		= point.transform.position;
			_go.transform.localRotation	= Quaternion.Euler( Vector3.zero );
			_go.SetActive( true );

			_go.tag					= Define._tag_soldiers;
		}

		// ELEVATION is the only type AddTurretComponent builds, so _core is non-null here.
		TurretCore _core		= AddTurretComponent( _go, eTurretType.ELEVATION );
		{
			_core.MstId			= mstId;
			_core.UniqueID		= uniqueId;
			_core.Point			= point;
			_core.SetUp( null, team );
			_core.ParameterSetting( SystemBase<UnitController>.Instance.GetMstData( _core.MstId ) );
		}
		
		CapsuleCollider _capCol = _go.AddComponent<CapsuleCollider>();
		{
			// direction 1 is the Y axis, so the capsule stands upright. Its height comes from the
			// core's parameters.
			_capCol.center		= new Vector3( 0.0f, 0.5f, 0.0f );
			_capCol.radius		= 0.5f;
			_capCol.height		= _core.ColliderHeight;
			_capCol.direction	= 1;
		}

		Rigidbody _rb			= _go.AddComponent<Rigidbody>();
		{
			// Being kinematic without gravity, the turret moves only when its transform is set,
			// not under physics forces.
			_rb.isKinematic = true;
			_rb.useGravity	= false;
		}

		_core.transform.SetEulerAnglesY( 0.0f );

		// CreateTurret registers the core itself, so also passing it to AddTurret would list it
		// twice.
		mTurretList.Add( _core );
		return _core;
	}

	/// <summary>
	/// 要塞用スクリプト追加
	/// </summary>
	private TurretCore AddTurretComponent( GameObject _go, eTurretType _type )
	{
		TurretCore _core;
		switch( _type )
		{
			case eTurretType.ELEVATION:
				{
				_core = _go.AddComponent<TurretCore>();
				}
				break;
			default:
				_core = null;
			break;
		}
		return _core;
	}

	/// <summary>
	/// 受信した同期データを振り分けする.
	/// </summary>
	private static void ReceiveSyncData( string[] parameter )
	{
		// Indices 0 to 2 are needed: the type is at 1 and the ID at 2.
		if( parameter == null || parameter.Length < 3 )
		{
			Debug.LogError( "Turret sync data is incomplete." );
			return;
		}

		int syncTypeValue;
		if( int.TryParse( parameter[ 1 ], out syncTypeValue ) == false )
		{
			Debug.LogError( "Turret sync type is invalid. Data:" + string.Join( "|", parameter ) );
			return;
		}
		PhotonSyncObject.SyncDataType syncType = ( PhotonSyncObject.SyncDataType )syncTypeValue;

		// 建設時は専用のデータスロットで行う.
		if ( syncType == PhotonSyncObject.SyncDataType.Deploy )
		{
			// Deploy messages carry a team, point index and ID rather than an existing turret's
			// ID, so they are not matched against the list.
			TurretPointController.RecvPhotonSyncData( parameter );
			return;
		}

		TurretCore		target		= null;
		uint			uniqueId;
		if( uint.TryParse( parameter[ 2 ], out uniqueId ) == false )
		{
			Debug.LogError( "Turret sync ID is invalid. Data:" + string.Join( "|", parameter ) );
			return;
		}
		// The top four bits of the ID hold the team, as GetTurretUniqueID packs it. For example,
		// 0x20001234 gives team 2. The value is used only in the error log.
		uint			team		= (( uniqueId >> 28 ) & 0x0000000F );
		// Being static, the handler reaches the turret list through Instance.
		List<TurretCore>	obj		= Instance.mTurretList;
		for(int i = 0;i < obj.Count;++i)
		{
			if( obj[ i ] == null ) { continue; }
			if( obj[ i ].UniqueID == uniqueId )
			{
				target	= obj[ i ];
				break;
			}
		}

		if( target == null )
		{
			// A message for an unknown ID is logged and dropped.
			Debug.LogError( "Not Find Base Object Type:{0} Team:{1} ID:{2}".Replacement( syncType, team, uniqueId ) );
			return;
		}
		target.ReceiveSyncData( syncType, parameter );
	}
	/// <summary>
	/// 要塞のプレハブを先にロードしておく
	/// </summary>
	public void LoadCharacterPrefab()
	{
		//要塞建造予定地を監視する
		foreach( var _point in SystemBase<TurretPointController>.Instance.GetTurretPointList() )
		{
			//建造予定地が無ければ飛ばし
			if( _point == null )
			{
				continue;
			}

			// Loading is requested with a null callback, so nothing waits for it to finish.
			SingletonByMonoBehaviour<CharacterLoadManager>.Instance.LoadCharacterPrefab( _point.MstId, null );

		}
	}

	#endregion
}
