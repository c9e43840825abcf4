/*
 * Holds a turret spawn location and runs its respawn cycle. Deploy creates a turret here through
 * TurretController and copies this point's height and timing settings into it. When online, the
 * host or a forced build broadcasts the new turret by the point's index in TurretPointController's
 * list. When the turret dies it calls DestroyTurret. Update, on the host or offline, then counts
 * battle time in WAIT and deploys again once the wait has elapsed.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public class TurretPoint : MonoBehaviour
{
	public static readonly int INVALID_LANE_ID = -999;

	protected float _ElapsedTime;

	[SerializeField]
	protected eTurretPointState _TurretPointState = eTurretPointState.NONE;

	[SerializeField]
	protected float _RespownWaitTime = 10.0f;

	public string MstId { get; set; }

	public uint UniqueId { get; set; }

	public ChrDefine.UnitTeam TeamTag { get; set; }

	public bool IsBuild { get; set; }

	/// <summary>
	/// 沈み度合い
	/// </summary>
	private float DescentPos { get; set; }

	/// <summary>
	/// 浮き度合い
	/// </summary>
	private float AscentPos { get; set; }
	/// <summary>
	/// 戦闘開始時沈んでる時間
	/// </summary>
	private float HideTime { get; set; }
	/// <summary>
	/// 攻撃間隔
	/// </summary>
	private float AttackTime { get; set; }

	/// <summary>
	/// LPDに記述された引数分解.
	/// </summary>
	/// <param name="args"></param>
	public void SetParam(VALVORIASendMessageTelegram args)
	{
		// Expects six comma-separated fields in eArgsParam order: team, master id, descent,
		// ascent, hide time and attack time.
		var param = args.Parameter.ToString().Split(',');
		TeamTag = param[(int)eArgsParam.TEAM_TAG].parseEnum<ChrDefine.UnitTeam>();
		MstId = param[(int)eArgsParam.MST_INDEX];
		DescentPos = float.Parse(param[(int)eArgsParam.DESCENT_POS]);
		AscentPos = float.Parse(param[(int)eArgsParam.ASCENT_POS]);
		HideTime = float.Parse(param[(int)eArgsParam.HIDE_TIME]);
		AttackTime = float.Parse(param[(int)eArgsParam.ATTACK_TIME]);
	}
	/// <summary>
	/// 初期化処理
	/// </summary>
	private void Initialize()
	{
		IsBuild = false;

		SystemBase<TurretPointController>.Instance.AddTurretPoint(this);

	}

	/// <summary>
	/// ポイントへのタレット配置指令.
	/// </summary>
	/// <param name="_uniqueId"></param>
	/// <param name="forcedBuild"></param>
	/// <param name="interval"></param>
	public void Deploy(uint _uniqueId = 0, bool forcedBuild = false, float interval = 12.0f)
	{
		// 既に建てられているならば二重では建てず、Cloneさせない
		if (IsBuild)
		{
			return;
		}
		// The interval becomes the respawn wait. Timed respawns from Update call Deploy with its
		// defaults, so they set the wait back to 12.
		_RespownWaitTime = interval;

		// 配置指令が来た時にunitUniqueで変数を作っているのでここでもunitUniqueで変数を作る
		uint unitUnique = _uniqueId;
		// An id of 0 asks TurretPointController for a new one.
		if (unitUnique == 0)
		{
			unitUnique = SystemBase<TurretPointController>.Instance.GetTurretUniqueID(this, TeamTag);
		}

		TurretCore turretCore = SystemBase<TurretController>.Instance.CreateTurret(this, TeamTag, transform, MstId, unitUnique);
		// Descent and ascent become the turret's latent and field heights, and UpdateRotate aims
		// at the field height.
		turretCore.LatentHeiht = DescentPos;
		turretCore.FieldHeiht = AscentPos;
		turretCore.LatencyTime = HideTime;
		turretCore.AttackTime = AttackTime;
		if (PhotonController.IsOnline)
		{
			if (PhotonController.IsHost || forcedBuild)
			{
				// The point's position in the registered list identifies it to other clients; the
				// list is filled by Initialize at Start.
				int turretID = SystemBase<TurretPointController>.Instance.GetTurretPointList().IndexOf(this);
				TurretPointController.SendPhotonSyncData(TeamTag, INVALID_LANE_ID, turretID, unitUnique);
			}
		}

		_TurretPointState = eTurretPointState.ALIVE;
	}

	// Use this for initialization
	void Start()
	{
		Initialize();
	}

	// Update is called once per frame
	void Update()
	{
		if (!BattleProcessController.IsBattleMain)
		{
			return;
		}

		// Clients that are online but not the host never run the respawn timer.
		if (PhotonController.IsOnline && !PhotonController.IsHost)
		{
			// 建てるのはルーム管理者のみ
			return;
		}

		switch (_TurretPointState)
		{
			case eTurretPointState.ALIVE:
				break;
			case eTurretPointState.WAIT:
				_ElapsedTime += TimeController.Instance.GetBattleDeltaTime();
				// Example: with the default 12 s wait, the state moves to RESPAWN on the first
				// frame the total reaches 12, and the turret is deployed on the next frame.
				if (_ElapsedTime >= _RespownWaitTime)
				{
					_ElapsedTime = 0.0f;
					_TurretPointState = eTurretPointState.RESPAWN;
				}
				break;
			case eTurretPointState.RESPAWN:
				Deploy();
				_TurretPointState = eTurretPointState.ALIVE;
				break;
			default:
				break;
		}
	}

	public void DestroyTurret()
	{
		// Called from TurretCore.ReserveRespown; the timer restarts from zero.
		_TurretPointState = eTurretPointState.WAIT;
		_ElapsedTime = 0.0f;
	}

	private enum eArgsParam
	{
		TEAM_TAG = 0,
		MST_INDEX,
		DESCENT_POS,
		ASCENT_POS,
		HIDE_TIME,
		ATTACK_TIME,
	}

	[Serializable]
	public enum eTurretPointState
	{
		NONE = -1,
		ALIVE = 0,
		WAIT,
		RESPAWN,
	}
}
