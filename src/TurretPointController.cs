/*
 * Holds the places where turrets can be built, issues turret unique IDs, and sends and receives
 * the Deploy message that tells other clients to build at a point. Offline, a point's list index
 * serves as its ID. Online, GetTurretUniqueID packs team, the local playable character's UniqueID
 * and a random number into one uint, retrying if an existing turret already has it.
 * SendPhotonSyncData writes Deploy, team, index and ID joined by "|". RecvPhotonSyncData, reached
 * through TurretController's receive path, reads them from indices 2 to 4 and calls Deploy on the
 * point.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

//要塞の生成予定地を記憶するクラス

public class TurretPointController : SystemBase<TurretPointController> 
{
	#region フィールド
	/// <summary>
	/// 要塞の建造予定地リスト
	/// </summary>
	[SerializeField]
	private List<TurretPoint> mTurretPointList = new List<TurretPoint>();
	#endregion

	#region メソッド
	/// <summary>
	/// 要塞の建造予定地リストを取得
	/// </summary>
	public List<TurretPoint> GetTurretPointList() { return mTurretPointList; }

	private void Awake()
	{
		// Clearing in Awake discards inspector entries before points register themselves through
		// AddTurretPoint.
		mTurretPointList.Clear();
	}

	/// <summary>
	/// 要塞の建造予定地を登録
	/// </summary>
	public void AddTurretPoint( TurretPoint _tp )
	{
		if( _tp == null )	{ return; }
		mTurretPointList.Add( _tp );
	}

	/// <summary>
	/// 要塞のユニークIDを取得
	/// ※オフライン時はリストのインデックス番号を要塞IDとしているので
	/// オンラインの場合だけ専用の計算を行う.
	/// </summary>
	public uint GetTurretUniqueID( TurretPoint target, ChrDefine.UnitTeam team )
	{
		if( PhotonController.IsOnline == false )
		{
			// A point not in the list gives IndexOf -1, which becomes 4294967295 after the cast.
			return (uint)GetTurretPointList().IndexOf( target );
		}

		// The integer Random.Range excludes its max, so the value lies from 15 to 16777213 and
		// fits in the low 24 bits.
		uint uniqueId = ( uint )Random.Range ( 15, ( 1 << 24 ) - 1 );
		// Team goes in bits 28 to 31 and the character UniqueID from bit 24. For example, team 1,
		// character 3 and random 0x100 give 0x13000100.
		uniqueId |= ( ( uint )team << 28 );
		uniqueId |= ( SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar.UniqueID << 24 );

		// もしすでに同じIDのモノが居た場合はもう一度取得し直す.
		bool isSame = false;
		// Only turrets already in TurretController's list are checked, not IDs issued but not yet
		// built.
		for( int i = 0 ; i < SystemBase<TurretController>.Instance.GetTurretList().Count ; ++i )
		{
			if( SystemBase<TurretController>.Instance.GetTurretList()[ i ] == null ) { continue; }
			if( SystemBase<TurretController>.Instance.GetTurretList()[ i ].UniqueID == uniqueId )
			{
				isSame = true;
				break;
			}
		}

		if( isSame == true )
		{
			// Each retry draws a new random value and repeats until no existing turret matches.
			return GetTurretUniqueID( target, team );
		}

		return uniqueId;
	}

	/// <summary>
	/// 指定チームの要塞建造予定地リストを取得
	/// </summary>
	/// <param name="_teamtag"></param>
	/// <returns></returns>

	public List<TurretPoint> GetTurretPointList( ChrDefine.UnitTeam _teamtag )
	{	return mTurretPointList.FindAll( tr => tr.TeamTag == _teamtag );
	}

	/// <summary>
	/// 指定チームの要塞建造予定地の数を取得
	/// </summary>
	/// <param name="_teamtag"></param>
	/// <returns></returns>
	public int GetTurretPointCount( ChrDefine.UnitTeam _teamtag )
	{
		return GetTurretPointList( _teamtag ).Count;
	}

	/// <summary>
	/// 建設データを送信する.
	/// </summary>
	/// <param name="_teamtag"></param>
	/// <param name="_laneid"></param>
	/// <param name="_idx"></param>
	/// <param name="uniqueId"></param>
	public static void SendPhotonSyncData( ChrDefine.UnitTeam _teamtag, int _laneid, int _idx, uint uniqueId )
	{
		if( PhotonController.IsOnline == false ) { return; }

		var sb			= new StringBuilder();
		// For example, the message is the Deploy number, then "|1|3|" and the ID. The receiver
		// reads team, index and ID from parameter[2], [3] and [4].
		sb.Append( (int)PhotonSyncObject.SyncDataType.Deploy ).Append( "|" );
		sb.Append( (int)_teamtag + "|" );
		sb.Append( _idx + "|" );
		sb.Append( uniqueId );
		PhotonController.Instance.SendSyncData( PhotonSyncDataType.TurretSync, sb.ToString() );
	}

	/// <summary>
	/// 受信した同期データを振り分けする.
	/// </summary>
	public static void RecvPhotonSyncData( string[] parameter )
	{
		if( parameter == null || parameter.Length < 5 )
		{
			Debug.LogError( "Turret deploy data is incomplete." );
			return;
		}

		ChrDefine.UnitTeam team	= parameter[ 2 ].parseEnum<ChrDefine.UnitTeam>();
		List<TurretPoint> turrertPoints		= Instance.GetTurretPointList();
		int idx;
		uint uniqueId;
		// The index is checked against the list bounds and for a null point before use, so a bad
		// message is logged and not indexed.
		if( int.TryParse( parameter[ 3 ], out idx ) == false || idx < 0 || idx >= turrertPoints.Count || turrertPoints[ idx ] == null )
		{
			Debug.LogError( "Turret deploy point is invalid. Data:" + string.Join( "|", parameter ) );
			return;
		}
		if( uint.TryParse( parameter[ 4 ], out uniqueId ) == false )
		{
			Debug.LogError( "Turret deploy ID is invalid. Data:" + string.Join( "|", parameter ) );
			return;
		}
		// The point is deployed with the ID received from the sender, so both clients hold the
		// same turret ID.
		turrertPoints[idx].Deploy( uniqueId, false, 12.0f);

		Debug.Log( "success" );
	}
	#endregion
}
