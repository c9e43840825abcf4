/*
 * Serves as the battle field's scene helper and manages the team pickup elements. FieldInterface
 * publishes itself through a static instance from Start until OnDestroy and takes its camera from
 * CameraController. It keeps a marker on the player's character and uses a large flat box collider
 * as a tap plane for choosing build points. Each team has one GeneralElement slot, indexed by
 * (int)team - 1, plus a reserve count that delayed respawns consume. GeneralElement shows the
 * pickup particle and lets a living team member in range collect it; the online host broadcasts
 * each pickup so other clients apply it too.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


/// <summary>
/// フィールドシーンのヘルパークラス
/// </summary>
public class FieldInterface : MonoBehaviour
{
	 /// <summary>
	 /// Set in Start and cleared in OnDestroy, so getInstance returns null outside that span.
	 /// </summary>
	 static FieldInterface instance ;

	 GameObject _BtnBuild;

	[SerializeField]
	private Camera m_target_camera;	//現在ターゲットにしているカメラ

	/// <summary>
	/// Tap plane hit by GetNearestBuildPointFromTouchPosition. Start creates it when the object has
	/// no BoxCollider, and Update enables it once the main battle phase runs.
	/// </summary>
	private BoxCollider m_input_collider = null;	//	タップやMoveボタンを押された際に内部処理で使う物す為。
	private CameraEntity_Default m_camera_entity;
	public string _MapName;
	public GameObject m_camera_marker = null;

	//SPのバトル一般統合属性エレメントObjects
	private GeneralElement[] GeneralElementObjArray = new GeneralElement[2] { null, null };
	//属性エレメントの生成状態
	public bool[] IsShowGeneralElementArray = new bool[2] { false, false };
	//属性エレメントの生成状態
	public int[] ReserveGeneralElementArray = new int[2] { 0, 0 };

	private static int mainLayer{ get{ return Define._layer_Layer3D; } }

	/// <summary>
	/// カメラ
	/// </summary>
	public Camera MainCamera { get { return m_target_camera; } }

	// mapのnameを渡して、loading時の文言をランダムで変える時のMap名を取得
	public string MapName { get { return this._MapName; } }



	//SPのバトル一般統合属性エレメントのゲッター
	public GeneralElement GetGeneralElementObj( ChrDefine.UnitTeam _team )
	{
		// Any team other than Republic reads slot 1.
		if( _team == ChrDefine.UnitTeam.Republic )
		{
			return GeneralElementObjArray[ 0 ];
		}
		else
		{
			return GeneralElementObjArray[ 1 ];
		}
	}

	/// <summary>
	/// フィールドインターフェースインスタンスの取得
	/// </summary>
	/// <returns></returns>
	public static FieldInterface getInstance()
	{
		return instance;
	}

	/// <summary>
	/// TutorialStart時点でのプレイヤーのポジションにカメラの座標をセット
	/// </summary>
	public void SetCam()
	{

		if( m_camera_marker != null && SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar )
		{
			m_camera_marker.transform.position = SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar.transform.position;
		}

	}

	IEnumerator postStart()
	{
		// Start runs this coroutine synchronously up to its first yield, so MainCamera and the
		// marker are set before Start returns.
		m_camera_entity = CameraController.Get()as CameraEntity_Default;
		m_target_camera  = m_camera_entity.camera ;

		if( ! m_camera_marker )
		{
			m_camera_marker = new GameObject("camera_marker");
			m_camera_marker.SetParent ( SingletonByMonoBehaviour<BattleSystemManager>.Instance.gameObject, true ) ;
		}

		// 同期で参照しそうなものが生成されるのを待つ
		while( true )
		{
			// Yields one frame at a time until the effect asset table is loaded; the coroutine
			// then ends.
			if( AssetBundleDLFromXML.instance.table( LoaderSetting.effect_asset ) == null ) { yield return true; continue; }
			break;
		}

	}

	/// <summary>
	/// With isTap, the pointer ray must hit the tap plane and distances are measured from the hit
	/// point; otherwise they are measured from the player's character. Only the player's team's
	/// points are checked. Every point closer than 4 units overwrites the result, so the last such
	/// point in list order is returned. Returns null when there is no player character, the ray
	/// misses, or no point is in range.
	/// </summary>
	GameObject GetNearestBuildPointFromTouchPosition( bool isTap )
	{
		GameObject nearestObject = null;

		PlayerCore core = ObjectPlayer.Instance.PlayableChar;
		if( isTap == true )
		{
			Ray ray = m_target_camera.ScreenPointToRay( Input.mousePosition );
			RaycastHit hit;
			if( m_input_collider.Raycast( ray, out hit, float.MaxValue ) == true )
			{
				float nearestDistance = 4.0f;

				// サーチ
				if( core == null )
				{
					return null;
				}

				//クリック箇所から一定距離内のビルドポイントを取得する。
				var buildPointList = BuildPointController.Instance.GetBuildPointList( core.OwnTeam );
				foreach( var BuildPoint in buildPointList.ToArray() )
				{
					float currentDistance = Vector3.Distance( BuildPoint.gameObject.transform.position, hit.point );
					if(nearestDistance > currentDistance)
					{
						nearestObject = BuildPoint.gameObject;
					}
				}
			}
		}
		else
		{
			float nearestDistance = 4.0f;

			// サーチ
			if( core == null )
			{
				return null;
			}

			//プレイヤーから一定距離内のビルドポイントを取得する。
			var buildPointList = BuildPointController.Instance.GetBuildPointList( core.OwnTeam );
			foreach( var BuildPoint in buildPointList.ToArray() )
			{
				float currentDistance = Vector3.Distance( BuildPoint.gameObject.transform.position, core.transform.position );
				if( nearestDistance > currentDistance )
				{
					nearestObject = BuildPoint.gameObject;
				}
			}
		}

		return nearestObject;

	}

	/// <summary>
	/// シーンによって文言をランダムで変える時のMapの名前を取得
	/// </summary>
	/// <param name="args">マップの名前</param>
	public void SetMapName( VALVORIASendMessageTelegram args )
	{
		// マップの名前をセットする
		this._MapName = args.Parameter;
		// バトル画面ような番号を追加する
		string fileRight = args.Parameter.Substring(0, 3);
		// Only the first three characters of the parameter are passed on, and a parameter shorter
		// than three characters makes Substring throw.
		SingletonByMonoBehaviour<BattleSystemManager>.Instance.AddPreparationGroup(fileRight);
	}


	/// <summary>
	/// リスポンザの位置取得
	/// </summary>
	/// <param name="_tagteam"></param>
	/// <returns></returns>
	public Vector3 GetRespawnPosition( ChrDefine.UnitTeam _tagteam )
	{
		Vector3 _ans_vec = Vector3.zero;
		string _name = string.Empty;

		if( _tagteam == ChrDefine.UnitTeam.Republic )
		{
			_name = "RespawnPoint_R";
		}
		else
		{
			_name = "RespawnPoint_E";
		}

		// Falls back to Vector3.zero when no object with the team's respawn name exists in the
		// scene.
		GameObject _obj = GameObject.Find( _name );
		if( _obj != null )
		{
			_ans_vec = _obj.transform.position;
		}
		return _ans_vec;
	}

	/// <summary>
	//	バトル一般統合属性エレメントOBJ生成
	/// </summary>
	public void CreateGeneralElement( ChrDefine.UnitTeam _team )
	{
		// チュートリアルバトル中且つ対象がエンパイアの場合、処理終了
		if( SingletonByMonoBehaviour<BattleSystemManager>.Instance.IsTutorialBattle && _team == ChrDefine.UnitTeam.Empire )
		{
			return;
		}

		// 乱入バトル中、処理終了
		if( SingletonByMonoBehaviour<BattleSystemManager>.Instance.IsCoopBattle )
		{
			return;
		}

		// Only team values 1 and 2 give a valid index into the two-element arrays; any other value
		// throws IndexOutOfRangeException.
		int id = (int)_team - 1;

		//既に存在する場合、処理終了
		if( IsShowGeneralElementArray[id] == true )
		{
			return;
		}

		//保持していない場合、バトル一般統合属性エレメントObjを探す
		if( GeneralElementObjArray[id] == null )
		{
			// Looked up once by name and cached; if the lookup fails, the slot stays null.
			SetGeneralElementObj( _team, id );
		}

		//生成開始
		IsShowGeneralElementArray[id] = true;
		GeneralElementObjArray[id].CreateElementEffect();
	}

	private void SetGeneralElementObj( ChrDefine.UnitTeam _team, int _id )
	{

		// Expects a scene object named GeneralElementBox with a child GeneralElement_R or
		// GeneralElement_E carrying the component. Each missing piece is logged and leaves the
		// slot unset.
		GameObject _obj = GameObject.Find( "GeneralElementBox" );

		if( _obj != null )
		{
			string _tag_str;
			if( _team == ChrDefine.UnitTeam.Republic )
			{
				_tag_str = "_R";
			}
			else
			{
				_tag_str = "_E";
			}

			Transform _trans = _obj.transform.FindChild( "GeneralElement" + _tag_str );

			if( _trans != null )
			{
				GeneralElementObjArray[_id] = _trans.GetComponent<GeneralElement>();
				if( GeneralElementObjArray[_id] == null )
				{
					Debug.LogError( "Not Found GeneralElement Component" );
				}
			}
			else
			{
				Debug.LogError( "Not Found GeneralElement" + _tag_str );
			}
		}
	}

	/// <summary>
	//	バトル一般統合属性エレメントOBJ予約(ログ用)
	/// </summary>
	public void ReserveGeneralElement( ChrDefine.UnitTeam _team )
	{
		// Reserve counts record pending respawns. Each reserve adds one, and each delayed creation
		// or pickup removes one, never going below zero.
		int id = (int)_team - 1;
		ReserveGeneralElementArray[id] += 1;
	}

	/// <summary>
	//	バトル一般統合属性エレメントOBJ使用(ログ用)
	/// </summary>
	public void UseReserveGeneralElement( ChrDefine.UnitTeam _team )
	{
		int id = (int)_team - 1;

		if( ReserveGeneralElementArray[id] <= 0 )
		{
			return;
		}
		ReserveGeneralElementArray[id] -= 1;
	}

	/// <summary>
	//	バトル一般統合属性エレメントOBJ遅延時間付き生成
	/// </summary>
	public void CreateGeneralElement_Delay( ChrDefine.UnitTeam _team )
	{
		// Each call starts its own coroutine, so several reserves produce several delayed
		// creations. Those after the first return early while the slot is still marked shown.
		StartCoroutine( CreateGeneralElement_Delay_Coroutine( _team ) );
	}

	/// <summary>
	//	バトル一般統合属性エレメントOBJ遅延時間付き生成用Coroutine
	/// </summary>
	private IEnumerator CreateGeneralElement_Delay_Coroutine( ChrDefine.UnitTeam _team )
	{
		//指定時間待機
		yield return new WaitForSeconds( BattleDefine.GeneralElementCreateDelayTime );

		//エレメント生成
		CreateGeneralElement( _team );

		//予約数を減らす
		UseReserveGeneralElement( _team );
	}

	/// <summary>
	//	バトル一般統合属性エレメントの状態を調べる
	/// </summary>
	public bool CheckReserveGeneralElement( ChrDefine.UnitTeam _team )
	{
		// True while at least one respawn is pending for the team; GeneralElement's cleanup uses
		// this to schedule the next delayed creation.
		int id = (int)_team;

		if( ReserveGeneralElementArray[id - 1] >= 1 )
		{
			return true;
		}

		return false;
	}

	void Start ()
	{
		instance = this ;

		StartCoroutine( postStart() );

		// The object is moved onto the main 3D layer if it was placed on another layer.
		if( ! gameObject.layer.Equals(mainLayer) )
		{
			gameObject.layer = mainLayer;
		}

		// タップやMoveボタンを押された際に内部処理で使う物す為。
		m_input_collider = gameObject.GetComponent< BoxCollider >();
		// An existing BoxCollider is used as is; only a newly created one gets the plane size and
		// starts disabled.
		if( m_input_collider == null )
		{
			m_input_collider = gameObject.AddComponent< BoxCollider >();
			m_input_collider.size   = new Vector3( 2000.0f, 0.01f, 2000.0f );
			m_input_collider.center = Vector3.zero;
			m_input_collider.enabled = false;	//pressを優先させるためにプレイヤーを描画するまでの間はオフに。
		}

	}

	void Update ()
	{
		// Outside the main battle phase, neither the marker nor the tap plane is updated.
		if( BattleProcessController.IsBattleMain == false )
		{
			return;
		}

		// カメラマーカーをプレイヤーの位置に合わせる。
		if( m_camera_marker != null && SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar )
		{
			m_camera_marker.transform.position = SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar.transform.position ;
		}

		if(BattleProcessController.IsBattleMain == false)
		{
			return;
		}
		// Enabled once and left on; nothing here disables it again.
		if( m_input_collider.enabled == false )
		{
			m_input_collider.enabled = true;
		}
	}


	//プレイヤーから発生する。main fieldタップ.	
	public bool OnClick_From_PlayerCore( bool isTap = true )
	{
		GameObject nearestObject = null;
		nearestObject = GetNearestBuildPointFromTouchPosition( isTap );

		if( nearestObject == null )
		{
			return false;
		}

		BuildPoint tmpBuildPoint = nearestObject.GetComponent<BuildPoint>();

		// Base build points build immediately with a fixed birth time and then fall through to the
		// final return false, so only the other build types can return true.
		if( tmpBuildPoint != null && tmpBuildPoint.CanBuild == true )
		{
			if( tmpBuildPoint.BuildType == BaseController.eBuildType.Base )
			{
				// ベース建築は特殊な動きをするので、birthtimeは12固定
				tmpBuildPoint.ExecuteBuild( 0, -999, false, 12f );
			}
			else
			{
				// Each check below rejects the tap: a missing manager or player character, a dead
				// or stunned character, online play without reachability, the build point's own
				// conditions, or no element carried.
				if( BattleSystemManager.HasInstance() == false )
				{
					return false;
				}

				if( ObjectPlayer.Instance.PlayableChar == null )
				{
					return false;
				}

				if( ObjectPlayer.Instance.PlayableChar.CheckChrFlag( ChrDefine.Flag.DeadMask ) )
				{
					return false;
				}

				// Stunしていた場合推力移動による建築を防ぐ
				if( ObjectPlayer.Instance.PlayableChar.CheckChrFlag( ChrDefine.Flag.StunMask ) )
				{
					return false;
				}

				if( PhotonController.IsOnline && Application.internetReachability == NetworkReachability.NotReachable )
				{
					return false;
				}

				//プレイヤーが建築する条件を満たしているか調べる
				if( tmpBuildPoint.CheckExecuteBuild( ObjectPlayer.Instance.PlayableChar ) == false )
				{
					return false;
				}
				if( ObjectPlayer.Instance.PlayableChar.HaveGeneralElement == false )
				{
					return false;
				}

				if( BattleSystemManager.Instance.IsTutorialBattle == true )
				{
					// 移動不可中は建築不可
					if( (int)TutorialSystemManager.Instance.ClearCondition == 0
						|| ( TutorialSystemManager.Instance.ClearCondition == TutorialSystemManager.TutorialClearCondition.MOVE ) )
					{
						return false;
					}
				}
				// With navigation, the build point is only stored and a selection marker shown, so
				// the element is kept. Without navigation, the build runs now and the carried
				// element is consumed.
				GeneralRootController.Instance.GeneralBuildPoint = tmpBuildPoint;
				if( GeneralRootController.Instance.HasNavigation == true )
				{
					GeneralRootController.Instance.ShowSelectNavigationMarker();
				}
				else
				{
					//建築実行
					tmpBuildPoint.ExecuteBuild( 0, -999, false, LoadJsons_BattleDefineData.Data.LargeTelmerioBirthTime );
					ObjectPlayer.Instance.PlayableChar.HaveGeneralElement = false;
				}

				// 施設No.2タップのクリアチェック
				if( BattleSystemManager.Instance.IsTutorialBattle == true
					&& TutorialSystemManager.HasInstance() == true
					&& TutorialSystemManager.Instance.ClearCondition == TutorialSystemManager.TutorialClearCondition.BUILD_GENERAL_BASE_TAP )
				{
					// クリア要素加算
					++TutorialSystemManager.Instance.TutorialBreakCount;
				}

				return true;
			}
		}

		return false;
	}

	void OnDestroy()
	{
		// The marker is destroyed here explicitly because postStart parents it under
		// BattleSystemManager, not under this object.
		if(m_camera_marker != null)
		{
			Destroy( m_camera_marker );
		}
		instance = null;
	}

}

/// <summary>
/// SPのバトル一般統合属性エレメントクラス
/// </summary>
public class GeneralElement : MonoBehaviour
{
	 /// <summary>
	 /// Non-null from CreateElementEffect until the cleanup after a pickup; Update collects nothing
	 /// while it is null.
	 /// </summary>
	 ParticleController mParticle;						//統合属性パーティクル
	 ChrDefine.UnitTeam TeamTag;						//表示用
	 /// <summary>
	 /// True from pickup until cleanup ends, which blocks a second pickup of the same spawn.
	 /// </summary>
	 bool mOpen;										//取得済みかどうか
	 /// <summary>
	 /// Measured in battle delta time, not real time.
	 /// </summary>
	 readonly float HIDE_TIME = 2.5f;					//一般会得表示時間
	 readonly float OPEN_DISTANCE = 1f;					//習得範囲
	 /// <summary>
	 /// Key built in CreateElementEffect and passed to ParticleCleanUp.
	 /// </summary>
	 string mEffectKey = string.Empty;					//突合せ時に使用


	/// <summary>
	/// SPネット対戦で入手通信
	/// </summary>
	private void InternalCall_SendSyncData( ChrDefine.UnitTeam team, PlayerCore core )
	{
		// The payload is the collector's UniqueID and the team's integer value separated by a bar;
		// the receiver reads them from parameters 1 and 2.
		PhotonController.Instance.SendSyncData( PhotonSyncDataType.GeneralElement,
		string.Format( "{0}|{1}",
		core.UniqueID,
		(int)team ) );
	}

	/// <summary>
	/// SPネット対戦で入手通信受け取り
	/// </summary>
	private void InternalCall_ReceiveSyncData( string[] parameters )
	{
		// Fewer than three parts means the id or team is missing; index 0 is not read here.
		if( parameters.Length < /* データ数＋命令文 */3 )
		{
			PhotonController.PhotonLog( PhotonController.PhotonLogLevel.Error, "内部データに欠損があります。 Data:" + parameters.ToStringFull() );
			return;
		}

		// A malformed team number makes int.Parse throw, and the exception is logged instead of
		// escaping the callback.
		try
		{
			PlayerCore core = ObjectPlayer.Instance.GetPlayerCore( parameters[ 1 ] );
			ChrDefine.UnitTeam team = (ChrDefine.UnitTeam)int.Parse( parameters[ 2 ] );
			GeneralElement element = FieldInterface.getInstance().GetGeneralElementObj( team );
			if( element == null )
			{
				PhotonController.PhotonLog( PhotonController.PhotonLogLevel.Error, "Not Find GeneralElement. Team:" + team );
				return;
			}

			if( core == null )
			{
				PhotonController.PhotonLog( PhotonController.PhotonLogLevel.Error, "Not Find Player. ID:" + parameters[ 2 ] );
				return;
			}

			// On a client that is not host, OpenGeneralElement does not send again, so the sync
			// does not echo back.
			element.OpenGeneralElement( core );
		}
		catch( System.Exception e )
		{
			PhotonController.PhotonLog( PhotonController.PhotonLogLevel.Exception, e );
		}
	}


	/// <summary>
	/// パラメータの設定
	/// </summary>
	public void SetParam( VALVORIASendMessageTelegram args )
	{
		// Only the first comma-separated field is used, as the team.
		string[] data = args.Parameter.ToString().Split(',');
		TeamTag = MyRefretion.parseEnum< ChrDefine.UnitTeam >( data[ 0 ] );
		mOpen = false;
	}

	/// <summary>
	/// 統合属性の取得
	/// </summary>
	public void OpenGeneralElement( PlayerCore core )
	{
		// A character carries at most one element, and online play with no network reachability
		// also blocks the pickup.
		if( core.HaveGeneralElement == true )
		{
			return;
		}

		// ネット未接続
		if( PhotonController.IsOnline && Application.internetReachability == NetworkReachability.NotReachable )
		{
			return;
		}

		core.HaveGeneralElement = true;
		mOpen = true;

		// A pickup also removes one pending reserve, if any.
		FieldInterface.getInstance().UseReserveGeneralElement( TeamTag );

		StartCoroutine( CleanEffectCoroutine() );

		PlayerCore playable = ObjectPlayer.Instance.PlayableChar;
		// Only the local player's team gets the pickup message.
		if( TeamTag == playable.OwnTeam )
		{
			UIViewByInformation viewer_message = BattleUIManager.Instance.GetOnlyUI<UIViewByInformation>();
			viewer_message.MessageIndex = Messages.get( LocationEntityBase<QuestMainMenu>.getInstance().transform, "GetGeneralElement" );
			viewer_message.SetActive( true );
		}

		if( PhotonController.IsOnline && PhotonController.IsHost )
		{
			InternalCall_SendSyncData( TeamTag, core );
		}
	}

	void Awake()
	{
		if( PhotonController.Instance == null )
		{
			return;
		}
		// Registered so this client can apply pickups the host reports; without a
		// PhotonController, no callback is set.
		PhotonController.Instance.SetReceiveDataCallback( PhotonSyncDataType.GeneralElement, InternalCall_ReceiveSyncData );
	}

	void Update()
	{
		// Online, only the host detects pickups; offline, every instance does.
		if( PhotonController.IsOnline == true )
		{
			if( PhotonController.IsHost == false )
			{
				return;
			}
		}

		if( mOpen )
		{
			return;
		}
		if( mParticle == null )
		{
			return;
		}
		PlayerCore[] core = ObjectPlayer.Instance.GetPlayerList( TeamTag );

		for( int i = 0; i < core.Length; i++ )
		{
			if( core[ i ] == null )
			{
				continue;
			}
			if( core[ i ].CheckChrFlag( ChrDefine.Flag.Dead ) == true )
			{
				continue;
			}
			if( core[ i ].HaveGeneralElement )
			{
				continue;
			}
			// The range checker is static and shared, so its position and range are set again
			// before each test.
			FindRangeInTargetController.Position = transform.position;
			FindRangeInTargetController.Range = OPEN_DISTANCE;
			if( FindRangeInTargetController.IsTargetInRange( core[ i ].gameObject ) )
			{
				// The first qualifying team member in list order collects it.
				OpenGeneralElement( core[ i ] );
				return;
			}
		}
	}

	/// <summary>
	/// 統合属性エレメントのクリーンコルーチン
	/// </summary>
	private IEnumerator CleanEffectCoroutine()
	{
		// パーティクルの非表示とか・・・
		if( mParticle == null )
		{
			yield break;
		}
		mParticle.Animator.SetTrigger( "OPEN" );

		// The wait ends once accumulated battle time exceeds 2.5. If no TimeController exists,
		// time never advances and the coroutine keeps waiting.
		float time = 0;
		WaitForEndOfFrame wait = new WaitForEndOfFrame();
		while( true )
		{
			//バトル時間で経過を計る
			if( time > HIDE_TIME )
			{
				break;
			}
			if( TimeController.HasInstance() == true )
			{
				time += TimeController.Instance.GetBattleDeltaTime();
			}
			yield return wait;
		}

		// Resets the element for reuse by clearing the particle and open flag and cleaning up the
		// effect by key. If a respawn is still reserved for the team, it also schedules a delayed
		// creation.
		System.Action execute_off =
		( ) =>
		{
			mParticle = null;
			mOpen = false;

			if( ParticleManager.HasInstance() == true )
			{
				ParticleManager.Instance.ParticleCleanUp( mEffectKey, false );
			}
			if( FieldInterface.getInstance() != null
				&& FieldInterface.getInstance().CheckReserveGeneralElement( TeamTag ) == true )
			{
				FieldInterface.getInstance().CreateGeneralElement_Delay( TeamTag );
			}
			return;
		};
		// Runs directly when no particle is left; otherwise it is handed to the particle's Stop as
		// a callback.
		if( mParticle == null )
		{
			execute_off();
		}
		else
		{
			mParticle.Stop( execute_off );
		}
	}

	/// <summary>
	/// 統合属性エレメントの作成
	/// </summary>
	public void CreateElementEffect()
	{
		if( mParticle != null )
		{
			return;
		}
		// Any team other than Republic gets the _E effect.
		mEffectKey = "EHC_GeneralElement" + ((TeamTag != ChrDefine.UnitTeam.Republic ) ? "_E" : "_R");
		mParticle = ParticleManager.View( gameObject, mEffectKey );
		mParticle.UseAnimator = true;
		mParticle.INAnimeName = null;
		mParticle.OUTAnimeName = null;

		// Only the local player's team is told that an element appeared.
		PlayerCore playable = ObjectPlayer.Instance.PlayableChar;
		if( TeamTag == playable.OwnTeam )
		{
			UIViewByInformation viewer_message = BattleUIManager.Instance.GetOnlyUI<UIViewByInformation>();
			viewer_message.MessageIndex = Messages.get( LocationEntityBase<QuestMainMenu>.getInstance().transform, "CreateGeneralElement" );
			viewer_message.SetActive( true );

		}

	}

}
