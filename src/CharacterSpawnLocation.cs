/*
 * Spawns soldier units for one team and lane at a fixed interval and keeps online peers in step.
 * UpdateMain drives UpdateCreateUnit. Spawning is done only by the peer that owns the location
 * (player id taken from UniqueId), or by the host once that owner has disconnected, and it is
 * skipped while the last spawned unit has ArrivedNode set. Each spawn is sent as a pipe-delimited
 * message, and receivers build the same unit in ReceiveSyncData and reset their own timer.
 * Initialize must run first because it creates the interval controller.
 */
using System;
using UnityEngine;
using System.Text;

//====================================================================================================
/*!
 ＠file		CharacterSpawnLocation.cs
 @brief		キャラ生成場所
 */
//====================================================================================================
public class CharacterSpawnLocation : MonoBehaviour {
	IntervalController _CharacterSpawnInterval;

	[SerializeField]
	private String _MstId;

	[SerializeField]
	private uint _UniqueId;

	[SerializeField]
	private CharacterUnit _LastCreateUnit;

	[SerializeField]
	private ChrDefine.UnitTeam _Team;

	[SerializeField]
	private int _LaneId;

	private ParticleController _Particle;

	public uint UniqueId
	{
		get { return _UniqueId; }
	}

	public ChrDefine.UnitTeam OwnTeam
	{
		get { return _Team; }
	}

	private bool IsNetCommunicateSelfPlayer()
	{
		// In an offline battle every location spawns locally.
		if (SingletonByMonoBehaviour<BattleSystemManager>.Instance.IsOnlineBattle == false)
		{
			return true;
		}

		if (PhotonController.IsOnline == false)
		{
			return false;
		}

		// Bits 24 to 27 hold the owner; e.g. UniqueId 0x03000012 shifted right by 24 gives 0x03,
		// and masking with 0xf gives player 3.
		uint playerId = (UniqueId >> 24) & 0xf;
		if (PhotonController.Instance.IsDisconnectPlayer((int)playerId))
		{
			// 切断済みの場合、ホストプレイヤーが呼び出す
			return PhotonController.IsHost;
		}

		if (playerId == SingletonByMonoBehaviour<BattleSystemManager>.Instance.PlayerId)
		{
			return true;
		}

		return playerId == SingletonByMonoBehaviour<BattleSystemManager>.Instance.PlayerId;
	}


	void UpdateCreateUnit()
	{
		// 通信してない場合、自分の管理対象じゃない場合は処理をしない
		if(PhotonController.IsOnline && IsNetCommunicateSelfPlayer() == false)
		{
			return;
		}
		if(_LastCreateUnit != null && _LastCreateUnit.ArrivedNode == true)
		{
			return;
		}

		// 時間の部分だけ通信する必要があるため
		if(_CharacterSpawnInterval.UpdateTime(true))
		{
			// The timer restarts as soon as it fires, so the next spawn is a full interval later.
			_CharacterSpawnInterval.UpdateReset();
			uint unitId = SystemBase<UnitController>.Instance.GetUnitUniqueID(OwnTeam, CharacterCore.CharacterType.Soldier);
			string mstId = SingletonByMonoBehaviour<BattleConfig>.Instance.GetSoldierId(OwnTeam);
			
			// The location's own UniqueId is passed with the new unit id, and the same two ids go
			// into the message below.
			_LastCreateUnit = SystemBase<UnitController>.Instance.CreateUnit(OwnTeam, BattleDefine.UnitTag.Soldier, transform, mstId, _LaneId,  unitId, UniqueId);
			
			SendPhotonSyncData(PhotonSyncObject.SyncDataType.CreateUnit, BattleDefine.UnitTag.Soldier, unitId, mstId);
		}
	}

	//====================================================================================================
	 /*!
		@brief	Photon通信したい内容をここに集約	

		@param	PhotonSyncObject.SyncDataType _type	命令受信側での振り分けに必要
		@param	params object[] args				任意の情報

		@return	注意事項
 	 */
	//====================================================================================================
	public void SendPhotonSyncData(PhotonSyncObject.SyncDataType _type, params object[] args )
	{
		if(PhotonController.IsOnline == false)
		{
			return;
		}

		if(IsNetCommunicateSelfPlayer() == false)
		{
			return;
		}
		
		var s = new StringBuilder();
		// The message is the type number, then the location UniqueId, the unit tag, the unit id
		// and the master id, separated by '|'.
		s.Append((int)_type).Append('|');

		switch(_type)
		{
			case PhotonSyncObject.SyncDataType.CreateUnit:
				s.Append(UniqueId).Append('|');
				s.Append(args[0]).Append('|');
				s.Append(args[1]).Append('|');
				s.Append(args[2]);
				break;
			default:
				// Types other than CreateUnit send nothing.
				return;
		}

		PhotonController.Instance.SendSyncData(PhotonSyncDataType.SpawnSync, s.ToString());
	}

	//====================================================================================================
	/*!
		@brief	Photon通信の結果受け取った内容をここに集約	
			
		@param	PhotonSyncObject.SyncDataType _type	命令振り分けに必要
		@param	parametar							任意の情報

		@return	注意事項
	*/
		//====================================================================================================
	public void ReceiveSyncData(PhotonSyncObject.SyncDataType _type, string[] parametar)
	{
		switch (_type)
		{
			case PhotonSyncObject.SyncDataType.CreateUnit:

				// Index 2 is parsed as the spawn location id, 3 as the unit tag, 4 as the unit id
				// and 5 as the master id.
				SystemBase<UnitController>.Instance.CreateUnit(OwnTeam, MyRefretion.parseEnum<BattleDefine.UnitTag>(parametar[3]), 
					transform, parametar[5], _LaneId,  uint.Parse(parametar[4]), uint.Parse(parametar[2]));

				// この後アップデートが走る事を防ぐためタイマーリセット
				_CharacterSpawnInterval.UpdateReset();
				break;
			default:
				return;
		}
	}

	public void Initialize(uint uniqueId, ChrDefine.UnitTeam team, string createUnitMstId, int laneId, float interval)
	{
		_UniqueId = uniqueId;
		_Team = team;
		_LaneId = laneId;
		_MstId = createUnitMstId;
		_CharacterSpawnInterval = new IntervalController(interval);

		// The effect name includes the team enum name, so each team gets its own spawn-area
		// particle.
		_Particle = ParticleManager.View(gameObject, "EHC_Spawnarea_" + _Team.ToString());
		if (_Particle != null)
		{
			_Particle.SetLayerRecursively(Define._layer_Layer3D);
		}
	}

	public void UpdateMain()
	{
		UpdateCreateUnit();
	}
}
