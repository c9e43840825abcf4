/*
 * Tracks each battle participant's member data and progress stage in parallel arrays indexed by
 * the Photon player slot. Initialize must run first: it sizes both arrays and, when a
 * PhotonController exists, registers the network callbacks that fill them. Local changes go
 * through SetMemberDataList and SetProgress, which write the local slot and then broadcast
 * "index|payload" strings. Other clients read those strings back into the same slot through the
 * receive callbacks. Progress checks compare stored stage numbers with "at least" rather than
 * equality, so later stages satisfy earlier ones.
 */
using LitJson;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class BattleMemberDatabase
{
	/// <summary>
	/// Stages are stored and compared as their int values, so declaration order is the progression
	/// order; inserting or reordering members changes every threshold check and the numbers already
	/// exchanged between clients.
	/// </summary>
	public enum MemberProgress
	{
		None,
		MatchingRoomRaedy,
		ReceiveRoomId,
		MatchingFinish,
		TeamSortFinish,
		FinishStartQeust,
		SwitchedHost,
		LoadedPlayer,
		FinishVSBattle,
		FinishStartBattleComfirm,
		FinishMemberIntroduction,
		FinishLoadResource,
		FinishMapView,
		BattleSetting,
		BattleStart,
		BattleTimeUp,
		BattleFinsh,
		EndBattleAPI,
		BattleResultAPI,
		BattleScoreAPI,
		BattleResult,
		Error,
	}

	//戦闘参加者リスト
	[SerializeField]
	private BattleMemberData[] _MemberDataList;
	//戦闘進捗状況リスト
	[SerializeField]
	private int[] _MemberProgressList;
	//戦闘参加者人数
	[SerializeField]
	private int _BattleMemberCount;
	//自分自身のメンバーデータID
	[SerializeField]
	private int _SelfIndex = -1;

	/// <summary>
	/// Sizes the slot loop in SetMemberDataList; Initialize sets it to the array length.
	/// </summary>
	public int BattleMemberCount
	{
		get { return _BattleMemberCount; }
		set { _BattleMemberCount = value; }
	}
	/// <summary>
	/// Holds the local player's slot index, -1 until the local member data arrives or it is
	/// assigned here.
	/// </summary>
	public int PlayerId { 
		get { return _SelfIndex; }
		set { _SelfIndex = value; }
	}
	public BattleMemberData SelfData
	{
		get
		{
			// Null until the local slot is known.
			if(_SelfIndex < 0) { return null; }
			return _MemberDataList[_SelfIndex];
		}
	}
	//自分自身の進捗状況
	public MemberProgress Progress
	{
		get
		{
			// Reports None both before the local slot is known and when the index lies outside the
			// progress array.
			if(_SelfIndex == -1 || _MemberProgressList.Length <= _SelfIndex) { return MemberProgress.None; }
			return (MemberProgress)_MemberProgressList[_SelfIndex];
		}
	}

	//ネットワーク経由から送られて来た指定IDユーザーのメンバーデータを指定IDのメンバーデータリストに代入する（IDはわかるので検索する必要はない）
	private void InternalCall_SetMemberData(int index, BattleMemberData data)
	{
		// A failed parse upstream leaves index at -1, which is rejected here with a log.
		if(index < 0 || _MemberDataList.Length <= index) { PhotonController.PhotonLog(PhotonController.PhotonLogLevel.Error, "送られて来たインデックスが_MemberDataListの範囲外です。"); return; }
		if (data == null) { PhotonController.PhotonLog(PhotonController.PhotonLogLevel.Error, "data is null"); return; }
		PhotonPlayer player = PhotonController.Instance.GetPlayer(index);
		if (player == null) { PhotonController.PhotonLog(PhotonController.PhotonLogLevel.Error, "指定IDのユーザーは存在しません"); return; }
		//自分自身のメンバーデータだったら変数に格納しておく
		if(player.ID == PhotonNetwork.player.ID) { _SelfIndex = index; }
		_MemberDataList[index] = data;
	}
	//指定IDメンバーのデータをデシリアライズし、メンバーリストにデータを格納する
	private void InternalCallback_ReceiveData(string[] parameters)
	{
		// Fields 1 and 2 hold the slot index and the JSON written by SetMemberDataList.
		if (parameters.Length < 3) { PhotonController.PhotonLog(PhotonController.PhotonLogLevel.Error, "内部データに欠損があります。 Data:" + parameters.ToStringFull()); return; }
		int playerId = -1;
		BattleMemberData data = null;
		try
		{
			playerId = int.Parse(parameters[1]);
			data = JsonMapper.ToObject<BattleMemberData>(parameters[2]);
		}
		catch(Exception er)
		{
			PhotonController.PhotonLog(PhotonController.PhotonLogLevel.Exception, er);
		}
		InternalCall_SetMemberData(playerId, data);
	}

	/// <summary>
	/// Receives "index|stage" from SetProgress on another client; a fourth field on an EndBattleAPI
	/// message selects the retry flag instead of the end flag.
	/// </summary>
	private void InternalCallback_ReceiveSetProgress(string[] parameters)
	{
		if(parameters.Length < 3) { PhotonController.PhotonLog(PhotonController.PhotonLogLevel.Error, "内部データに欠損があります。 Data:" + parameters.ToStringFull()); return; }
		int playerId = -1;
		MemberProgress progress = MemberProgress.None;
		try
		{
			playerId = int.Parse(parameters[1]);
			progress = (MemberProgress)int.Parse(parameters[2]);
		}
		catch(Exception er)
		{
			PhotonController.PhotonLog(PhotonController.PhotonLogLevel.Exception, er);
		}

		// AndApp API:戦闘終了用
		if (progress == MemberProgress.EndBattleAPI) {
			if (parameters.Length >= 4) {
				Debug.Log("EndBattleToRetry true");
				SingletonByMonoBehaviour<BattleSystemManager>.Instance.IsEndBattleToRetry = true;
			} else {
				Debug.Log("EndBattle true");
				SingletonByMonoBehaviour<BattleSystemManager>.Instance.IsEndBattle = true;
			}
		}
		InternalCall_SetProgress(playerId, progress);
	}

	// 進捗状況を内部データリストに格納
	private void InternalCall_SetProgress(int index, MemberProgress progress)
	{
		//離脱によりデータが未だに消去されずにいる人からの同期が来る可能性があるので、進捗データ配列の消去終了チェックを挟む
		if(_MemberProgressList == null || index < 0) { return; }
		if(_MemberProgressList.Length <= index) { return; }
		_MemberProgressList[index] = (int)progress;
	}

	/// <summary>
	/// While matching has started but not finished, every disconnect goes to the host-disconnection
	/// error handler and the progress array is left unchanged.
	/// </summary>
	private void InternalCall_DisconnectMember(PhotonPlayer otherPlayer)
	{
		// マッチング待機中にホストの切断を確認した場合
		if (BattleProcessController.CheckFinishProcess(BattleProcessStep.MatchingStarted) &&
			!BattleProcessController.CheckFinishProcess(BattleProcessStep.MatchingFinish))
		{
			SingletonByMonoBehaviour<BattleSystemManager>.Instance.OnBattleErrorByHostDisconnection();
			return;
		}

		int id = GetIndexOfMemberData(otherPlayer);
		if(id == -1) { return; }
		// Error is the highest stage value (21), so a departed member never holds back
		// CheckProgressAllClear.
		_MemberProgressList[id] = (int)MemberProgress.Error;
	}

	private void InternalCall_MemberConnected(PhotonPlayer player)
	{
		// Runs on each join; it does nothing until the local slot is known.
		if(_SelfIndex == -1 || _MemberProgressList.Length <= _SelfIndex) { return; }
		InternalCall_SetProgress(_SelfIndex, (MemberProgress)_MemberProgressList[_SelfIndex]);
	}

	/// <summary>
	/// Recreating the arrays discards all earlier member data and progress; without a
	/// PhotonController only the local arrays are set up.
	/// </summary>
	public void Initialize(int memberCount)
	{
		//初期化
		_MemberDataList = new BattleMemberData[memberCount];
		_MemberProgressList = new int[memberCount];
		_BattleMemberCount = memberCount;

		//オフラインモード下の場合はここでreturn
		if (PhotonController.Instance == null) { return; }

		//ネットワークに最新情報が飛んできた際に反応するように、コールバックを設定
		PhotonController.Instance.SetReceiveDataCallback(PhotonSyncDataType.BattleMemberData, InternalCallback_ReceiveData);
		PhotonController.Instance.SetReceiveDataCallback(PhotonSyncDataType.MemberProgress, InternalCallback_ReceiveSetProgress);

		//誰かが退出したら即座にキャッシュをクリアしてエラーとする
		PhotonController.Instance.OnPlayerDisconnect += InternalCall_DisconnectMember;

		//誰かが参加して来た際も考慮
		PhotonController.Instance.OnPlayerConnected += InternalCall_MemberConnected;
	}

	//メンバーの情報の設定
	public void SetMemberDataList(List<BattleMemberData> memberList)
	{
		PhotonPlayer player = null;
		int count = memberList.Count;
		// Slot i takes the listed member whose gameuserId equals the name of the Photon player at
		// index i; the inner break keeps only the first match.
		for(int i = 0; i < BattleMemberCount; i++)
		{
			player = PhotonController.Instance.GetPlayer(i);
			for(int j = 0; j < count; j++)
			{
				if(memberList[j].gameuserId != player.name) { continue; }
				//指定IDメンバーのリストにメンバー情報が入らなかった時用の保険
				InternalCall_SetMemberData(i, memberList[j]);
				// Offline, the data is stored but not broadcast.
				if(!PhotonController.IsOnline) { break; }
				PhotonController.Instance.SendSyncData(PhotonSyncDataType.BattleMemberData, "{0}|{1}".Replacement(i, JsonMapper.ToJson(memberList[j])));
				break;
			}
		}
	}
	//バトルの進捗を設定
	public void SetProgress(MemberProgress progress)
	{
		// The local write is bounds-checked, so an unknown slot (-1) does nothing, and the
		// broadcast is skipped too.
		InternalCall_SetProgress(_SelfIndex, progress);
		if(PhotonController.IsOnline && _SelfIndex >= 0)
		{
			PhotonController.Instance.SendSyncData(PhotonSyncDataType.MemberProgress, "{0}|{1}".Replacement(_SelfIndex, (int)progress));
		}
	}

	/// <summary>
	/// バトル情報の送信なしで進捗情報を設定する
	/// </summary>
	/// <param name="progress"></param>
	/// <param name="index"></param>
	public void SetProgressNotSync(MemberProgress progress, int index)
	{
		// Writes any slot, local copy only; other clients are not told.
		InternalCall_SetProgress(index, progress);
	}

	public int[] GetUsePlayerIds()
	{
		System.Func<BattleMemberData, int> func = data => {
			if(data == null || data == null) { return 0; }
			return data.mstId;
		};
		// One entry per slot in slot order, with 0 for a slot that has no data yet.
		return _MemberDataList.Select(func).ToArray();
	}

	//全員の進捗が一致しているか
	public bool CheckProgressAllClear(MemberProgress progress)
	{
		//オフラインモード中は判定を行わない
		if(!PhotonController.IsOnline) { return true; }
		// Example: stages [12, 11, 21] checked against FinishMapView (12) fail, because 11 is
		// below 12.
		if(_MemberProgressList == null) { return true; }
		int index = (int)progress;
		foreach(int member in _MemberProgressList)
		{
			if(member < index) { return false; }
		}
		return true;
	}
	//自分自身の進捗が一致しているか
	public bool CheckProgressClear(MemberProgress progress)
	{
		return CheckProgressClear(progress, _SelfIndex);
	}
	//指定IDのプレイヤーの進捗が一致しているか
	public bool CheckProgressClear(MemberProgress progress, int index)
	{
		int p = (int)progress;
		// Example: a stored FinishMapView (12) passes a check for FinishLoadResource (11).
		if (index < 0 || _MemberProgressList.Length  <= index ) { return false; }
		if(_MemberProgressList[index] < p) { return false; }
		return true;
	}

	//指定したIDのBattleMemberDataを取得する
	public BattleMemberData GetMemberData(int index)
	{
		if(index < 0 || _MemberDataList.Length <= index) { return null; }
		return _MemberDataList[index];
	}
	public BattleMemberData[] GetMemberDatas(ChrDefine.UnitTeam team)
	{
		if(_MemberDataList == null) { return null; }
		// Returns a new array that skips empty slots.
		return _MemberDataList.Where(data =>
		{
			if (data == null) { return false; }
			return data.team == (int)team;
		}).ToArray();
	}
	public BattleMemberData[] GetMemberDatas()
	{
		if(_MemberDataList == null) { return null; }
		// Returns the internal array itself, so writes into it change the database.
		return _MemberDataList;
	}

	//指定プレイヤー情報からメンバーリストから同じユーザーの戦闘情報を検索し、取得する
	public int GetIndexOfMemberData(PhotonPlayer player)
	{
		// Finds the first non-empty slot whose gameuserId equals the player's name, or -1 if there
		// is none.
		for (int i = 0; i < _MemberDataList.Length; i++)
		{
			if (_MemberDataList[i] == null) { continue; }
			else if(_MemberDataList[i].gameuserId == player.name)
			{
				return i;
			}
		}
		return -1;
	}

	//レブランの際に進捗状況をリセットする
	public void ResetAll()
	{
		// Sets every slot back to None (0); the array length and the member data are kept.
		if(_MemberProgressList == null) { return; }
		for(int i = 0; i < _MemberProgressList.Length; i++)
		{
			_MemberProgressList[i] = 0;
		}
	}
}
