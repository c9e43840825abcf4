/*
 * Tracks elapsed battle time and a pause flag, and keeps both in step across an online match
 * through PhotonController. Start registers a receive callback on the GameTime sync channel.
 * Update advances the clock only during an online battle that is not paused. Once syncing is
 * enabled, the host also sends the current time whenever the interval reports true. Each message
 * is a SyncDataType number and a value joined by "|", and a received message overwrites the local
 * time or pause flag directly.
 */
using UnityEngine;

/// <summary>
/// ゲームの時間管理を委譲するクラス.
/// </summary>
public class TimeController : SingletonByMonoBehaviour<TimeController>
{
	#region 定義

	/// <summary>
	/// 時間同期データ
	/// </summary>
	private enum SyncDataType
	{
		/// <summary>
		/// ゲームの時間
		/// </summary>
		GameTime,
		/// <summary>
		/// ポーズ状態
		/// </summary>
		Pause
	}
	#endregion

	#region フィールド

	/// <summary>
	/// ゲームの経過時間.
	/// </summary>
	[SerializeField]
	private	float	mGameTime = 0.0f;

	/// <summary>
	/// 時間同期の間隔制御
	/// </summary>
	private IntervalController _TimeSyncInterval;

	/// <summary>
	/// ゲームの残り時間を同期するか
	/// </summary>
	private bool _IsGameTimeSync = false;

	/// <summary>
	/// バトルのポーズ中かどうか.
	/// ゲーム内データを止める.
	/// </summary>
	private	bool	_IsBattlePause	= false;
	#endregion

	#region プロパティ

	/// <summary>
	/// ゲームの経過時間.
	/// </summary>
	public float	GameTime		{ get { return mGameTime; } }

	/// <summary>
	/// ゲームの制限時間.
	/// </summary>
	public float	TimeLimit		{ get { return SingletonByMonoBehaviour<BattleConfig>.HasInstance() == false ? 600.0f : SingletonByMonoBehaviour<BattleConfig>.Instance.TimeLimit; } }
	
	/// <summary>
	/// ゲームの残り時間.
	/// </summary>
	public float	RemainingTime	{ get { if( SingletonByMonoBehaviour<BattleSystemManager>.Instance.IsTutorialBattle){ return TimeLimit; } else { return TimeLimit - GameTime >= 0.0f ? TimeLimit - GameTime : 0.0f; } } }

	/// <summary>
	/// ゲームの残り時間を同期するかどうか
	/// </summary>
	public bool IsTimeSync
	{
		get { return _IsGameTimeSync; }
		set
		{
			_IsGameTimeSync = value;
			if( _IsGameTimeSync == true )
			{// 直ちに現在のポーズ状態を送る.
				// The message is the enum number, "|" and the bool text, for example "1|True". The
				// receiver reads the type from parameters[1] and the value from parameters[2].
				string parameter = ( int )SyncDataType.Pause + "|" + _IsBattlePause.ToString();
				PhotonController.Instance.SendSyncData( PhotonSyncDataType.GameTime, parameter );
			}
		}
	}

	/// <summary>
	/// ポーズかどうか
	/// </summary>
	public bool IsPause
	{
		get { return _IsBattlePause; }
		set
		{
			_IsBattlePause = value;
			// Only the host broadcasts a pause change. On other clients, setting IsPause changes
			// only the local flag.
			if( PhotonController.IsHost == false ) { return; }
			string parameter = ( int )SyncDataType.Pause + "|" + _IsBattlePause.ToString();
			PhotonController.Instance.SendSyncData( PhotonSyncDataType.GameTime, parameter );
		}
	}

	#endregion

	#region メソッド

	private void Start()
	{
		// With no PhotonController, the interval is never created and no callback is registered,
		// so Update returns at its null check before sending.
		if( PhotonController.Instance == null ) { return; }

		_TimeSyncInterval = new IntervalController();
		_TimeSyncInterval.Interval = BattleDefine.UI_PhotonSync_Interval;
		PhotonController.Instance.SetReceiveDataCallback( PhotonSyncDataType.GameTime, InternalCall_ReceiveData );
	}

	private void Update()
	{
		// The clock advances only in an online battle. Offline, mGameTime keeps whatever value it
		// last had.
		if( SingletonByMonoBehaviour<BattleSystemManager>.HasInstance() == false ) { return; }
		if( SingletonByMonoBehaviour<BattleSystemManager>.Instance.IsOnlineBattle == false ) { return; }

		// While paused the clock stops, and clients receive this same flag from the host.
		if ( IsPause == true ) { return; }

		mGameTime += Time.deltaTime;

		if( _TimeSyncInterval == null )	{ return; }
		if( PhotonController.IsHost == false ) { return; }
		if( _IsGameTimeSync == false ) { return; }

		// Sending happens only when UpdateTime reports true, which spaces messages by the interval
		// set in Start.
		if( _TimeSyncInterval.UpdateTime( true ) == true )
		{// ゲームの現在の時間を送る.
			// The invariant culture writes "." as the decimal point, matching the float.Parse call
			// on the receiving side.
			string parameter = ( int )SyncDataType.GameTime + "|" + mGameTime.ToString( System.Globalization.CultureInfo.InvariantCulture );
			PhotonController.Instance.SendSyncData( PhotonSyncDataType.GameTime, parameter );
		}
	}

	/// <summary>
	/// サーバーからの同期情報を受信する.
	/// </summary>
	/// <param name="parameters"></param>
	private void InternalCall_ReceiveData( string[] parameters )
	{
		// Indices 0 to 2 must exist because the type and value are read from 1 and 2.
		if( parameters.Length < 3 )
		{
			PhotonController.PhotonLog( PhotonController.PhotonLogLevel.Error, "内部データに欠損があります。 Data:" + parameters.ToStringFull() );
			return;
		}

		try
		{
			// A non-numeric type, float or bool throws and is logged by the catch. A number that
			// matches no case is ignored.
			SyncDataType type = ( SyncDataType )int.Parse( parameters[ 1 ] );
			switch( type )
			{
				case SyncDataType.GameTime: mGameTime = float.Parse( parameters[ 2 ], System.Globalization.CultureInfo.InvariantCulture ); break;
				// This writes the field rather than IsPause, so receiving a pause state never
				// triggers the host-only send in the setter.
				case SyncDataType.Pause: _IsBattlePause = bool.Parse( parameters[ 2 ] ); break;
			}
		}
		catch( System.Exception e )
		{
			PhotonController.PhotonLog( PhotonController.PhotonLogLevel.Exception, e );
		}
	}

	/// <summary>
	/// バトルのデルタ時間を取得する.
	/// </summary>
	/// <returns></returns>
	public float GetBattleDeltaTime()
	{
		// Callers that scale by this value get zero movement while the battle is paused.
		return _IsBattlePause == true ? 0.0f : Time.deltaTime;
	}

	/// <summary>
	/// タイマーリセット.
	/// </summary>
	public void TimeReset()
	{
		// Resetting is local only; no sync message is sent.
		mGameTime = 0.0f;
	}
	#endregion
}
