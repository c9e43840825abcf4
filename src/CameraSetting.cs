/*
 * Per-shot camera configuration record holding trigger, target, focus, movement, rotation, time
 * scale, field of view and render settings, plus trigger actions. Several Vector3 values come in
 * two forms, a string parsed through ILoadJsonsUserConverter.ParseVector3 and a serialized
 * Vector3, and the string wins when it is non-empty. getTargetObject turns the configured target
 * into GameObjects. It either looks an object up by scene name or goes through
 * GetTargetFromMember, which checks the CameraStack's own target table first and then falls back
 * to team bases and player slots from the ObjectPlayer singleton.
 */
using UnityEngine;

[System.Serializable]
public class CameraSetting : ISetting
{
	public string camera_trigger;           //トリガー発動条件

	//カメラワーク先
	public string camera_target;			//カメラ遷移先（指定する場合はこちらを優先、アプリ起動中は破壊されるものを指定しないこと）
	public string target_index;				//カメラ遷移先（イベントターゲット識別子）
	public double camera_trigger_time;		//カメラ転換タイミング

	//カメラ動作先
	public string focus_index;				//カメラフォーカス先（イベントターゲット識別子）
	public double camera_move_time;		//カメラの遷移時間

	//カメラ動作タイプ
	public string camera_move_easetype;	//カメラワーク種別

	//カメラ情報
	public string rootanchor_localPosition;//カメラ位置（カメラターゲット原点からのローカル座標/aiti_LookAt等）*設定Vecter3のx()
	[SerializeField]private Vector3 _target_pos;				//遷移先オブジェクトのローカル座標採用位置（Vector3指定）
	/// <summary>
	/// Parsed again on every read while target_localPosition is non-empty; the setter only changes
	/// the fallback, which is ignored until the string is emptied. anchor_pos and rootanchor_pos
	/// follow the same rule.
	/// </summary>
	public Vector3 target_pos { get {return !string.IsNullOrEmpty(target_localPosition) ? ILoadJsonsUserConverter.ParseVector3(target_localPosition) : _target_pos; }
	set { _target_pos = value; }}
	public string target_localPosition;	//遷移先オブジェクトのローカル座標採用位置（文字列指定）
	[SerializeField]private Vector3 _anchor_pos;				//アンカー（カメラの基点）となるオブジェクトのローカル座標採用位置（Vector3指定）
	public Vector3 anchor_pos { get {return !string.IsNullOrEmpty(anchor_localPosition) ? ILoadJsonsUserConverter.ParseVector3(anchor_localPosition) : _anchor_pos; }
	set { _anchor_pos = value; }}
	public string anchor_localPosition;	//アンカー（カメラの基点）となるオブジェクトのローカル座標採用位置（文字列指定）
	[SerializeField]private Vector3 _rootanchor_pos;			//カメラ自身の基点のローカル座標採用位置（カメラターゲット原点からのローカル座標/aiti_LookAt等）（Vector3指定）
	public Vector3 rootanchor_pos { get {return !string.IsNullOrEmpty(rootanchor_localPosition) ? ILoadJsonsUserConverter.ParseVector3(rootanchor_localPosition) : _rootanchor_pos; }
	set { _rootanchor_pos = value; }}
	public string amount;					//カメラポジションオフセット(end_target_posに対する増減値/target_cameraLookAt)
	public string zoom;						//カメラ引き量（aiti_LookAt/Amount減算値）
	public double position_rate;			//ターゲットの座標更新割合（？）
	public bool lockRotation;
	public bool lockPosition;

	[SerializeField]private Vector3 _camera_rotate;			//カメラの回転量（Vector3指定）
	public Vector3 camera_rotate_vector {
		get {
			// Caches the parsed value in _camera_rotate, but only while it is zero: once a
			// non-zero vector is stored, later edits to camera_rotate are not seen, and a string
			// that parses to zero is re-parsed on each read.
			if(!string.IsNullOrEmpty(camera_rotate) && _camera_rotate == Vector3.zero)
				_camera_rotate = ILoadJsonsUserConverter.ParseVector3(camera_rotate);
			return _camera_rotate;
		}
	}
	public string camera_rotate;			//カメラの回転量（文字指定）

	public string shake_target;				//回転の中心オブジェクト
	public bool rootRotate;					//ルートオブジェクトの角度を初期化する
	public bool rootRotateLink;				//カメラとルートアンカーの回転角度関連付けの可否
	public bool loopRotate;					//回転の繰り返し
	public string loopRotateSpeed;			//回転の繰り返し速度

	//ゲームステータス
	public double timescale;		//ゲームスピード
	public bool timescale_rollback;
	public float fieldofview;		//カメラ視野角
	public bool fieldofview_rollback;
	public string rendersetting;	//ステージ光量？
	public bool rendersetting_mapchange;
	public bool rendersetting_rollback;
	public bool camera_collision;	//カメラ衝突判定

	public string focus_find_node;

	public string target_find_node;

	//付随エフェクト
	public bool isMarker;							//カメラマーカーのエフェクトを表示するか否か
	/// <summary>
	/// Starts as an empty array so a new instance has no null here.
	/// </summary>
	public CameraTriggerAction[] trigger_actions = new CameraTriggerAction[]{};	//カメラ関連のトリガー


	/// <summary>
	/// Reuses camera_move_time narrowed to float; there is no separate rotation duration field.
	/// </summary>
	public float rootRotatetime { get {return (float)camera_move_time;} }
	/// <summary>
	/// These three parse their string on every access rather than caching.
	/// </summary>
	public Vector3 amount_vector { get {return ILoadJsonsUserConverter.ParseVector3(amount);} }
	public Vector3 zoom_vector { get {return ILoadJsonsUserConverter.ParseVector3(zoom);} }
	public Vector3 loopRotateSpeed_vector { get {return ILoadJsonsUserConverter.ParseVector3(loopRotateSpeed);} }

	public CameraEntity_TargetHolder getTargetObject(CameraStack setting)
	{
		// Without a named camera_target, both target and focus come from the index keys; with one,
		// only target is set, by GameObject.Find, which returns null if no active object has that
		// name.
		if(string.IsNullOrEmpty(camera_target)){	//カメラ特定オブジェクト指定がない場合は、キーワードで見る
			var holder = new CameraEntity_TargetHolder();
			holder.target	= GetTargetFromMember(setting, target_index);
			holder.focus	= GetTargetFromMember(setting, focus_index);
			return holder;
		}else{			//カメラ特定オブジェクト指定があるときはそれを使う
			var holder = new CameraEntity_TargetHolder();
			holder.target = GameObject.Find(camera_target);
			return holder;
		}
	}
	
	/// <summary> 
	/// 浅いコピーを生成 
	/// </summary> 
	public CameraSetting Clone() { 
		// MemberwiseClone copies references, so the clone shares trigger_actions and other
		// reference-typed members with this instance.
		CameraSetting p = (CameraSetting)this.MemberwiseClone();
		return p; 
	} 

	public GameObject GetTargetFromMember(CameraStack setting, string targetIndex)
	{
		// An empty key maps to the enum's default value; a name that is not a tgt member makes
		// Enum.Parse throw.
		var t = (!targetIndex.IsNullOrEmpty())? (CameraEntity_TargetTelegram.tgt)System.Enum.Parse(typeof(CameraEntity_TargetTelegram.tgt), targetIndex): default(CameraEntity_TargetTelegram.tgt);
		
		// Targets registered on the CameraStack take precedence over every case below.
		if(setting.targets.List.ContainsKey(t))return setting.targets.List[t];
		
		// The fallback cases need an ObjectPlayer instance with a playable character to tell the
		// own team from the hostile one.
		if(!SingletonByMonoBehaviour<ObjectPlayer>.HasInstance() || SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar == null)return null;
		
		var CT = SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar.OwnTeam;
		var ET = SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar.HostileTeam;
		
		switch(t)
		{
			case CameraEntity_TargetTelegram.tgt.pBaseMaster:
				var pBase = SystemBase<BaseController>.Instance.GetBaseMaster(CT);
				if(pBase == null)return null;
				return pBase.gameObject;
			case CameraEntity_TargetTelegram.tgt.eBaseMaster:
				var eBase = SystemBase<BaseController>.Instance.GetBaseMaster(ET);
				if(eBase == null)return null;
				return eBase.gameObject;
			// Player and enemy slots index the team arrays from 1, so Player2 needs an array of
			// length at least 3 with a non-null element at 2; element 0 is never returned here.
			case CameraEntity_TargetTelegram.tgt.Player1:
				var pPlayers = SingletonByMonoBehaviour<ObjectPlayer>.Instance.GetOwnPlayers();
				if(pPlayers.Length <= 1 || pPlayers[1] == null)return null;
				return pPlayers[1].gameObject;
			case CameraEntity_TargetTelegram.tgt.Player2:
				var pPlayers2 = SingletonByMonoBehaviour<ObjectPlayer>.Instance.GetOwnPlayers();
				if(pPlayers2.Length <= 2 || pPlayers2[2] == null)return null;
				return pPlayers2[2].gameObject;
			case CameraEntity_TargetTelegram.tgt.Player3:
				var pPlayers3 = SingletonByMonoBehaviour<ObjectPlayer>.Instance.GetOwnPlayers();
				if(pPlayers3.Length <= 3 || pPlayers3[3] == null)return null;
				return pPlayers3[3].gameObject;
			case CameraEntity_TargetTelegram.tgt.Player4:
				var pPlayers4 = SingletonByMonoBehaviour<ObjectPlayer>.Instance.GetOwnPlayers();
				if(pPlayers4.Length <= 4 || pPlayers4[4] == null)return null;
				return pPlayers4[4].gameObject;
			case CameraEntity_TargetTelegram.tgt.Enemry1:
				var ePlayers1 = SingletonByMonoBehaviour<ObjectPlayer>.Instance.GetHostilePlayers();
				if(ePlayers1.Length <= 1 || ePlayers1[1] == null)return null;
				return ePlayers1[1].gameObject;
			case CameraEntity_TargetTelegram.tgt.Enemry2:
				var ePlayers2 = SingletonByMonoBehaviour<ObjectPlayer>.Instance.GetHostilePlayers();
				if(ePlayers2.Length <= 2 || ePlayers2[2] == null)return null;
				return ePlayers2[2].gameObject;
			case CameraEntity_TargetTelegram.tgt.Enemry3:
				var ePlayers3 = SingletonByMonoBehaviour<ObjectPlayer>.Instance.GetHostilePlayers();
				if(ePlayers3.Length <= 3 || ePlayers3[3] == null)return null;
				return ePlayers3[3].gameObject;
			case CameraEntity_TargetTelegram.tgt.Enemry4:
				var ePlayers4 = SingletonByMonoBehaviour<ObjectPlayer>.Instance.GetHostilePlayers();
				if(ePlayers4.Length <= 4 || ePlayers4[4] == null)return null;
				return ePlayers4[4].gameObject;
			default:
				return null;
		}
	}
}
