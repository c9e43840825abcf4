//--------------------------------------------------------------
// Name: UnitController.cs
// What: ユニット生成
//--------------------------------------------------------------
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System.Text;

/// <summary>
/// ユニット管理コントローラー
/// </summary>
public class UnitController : SystemBase<UnitController> {
    /// <summary>
    /// Counter behind the low 16 bits of every id made by GetUnitUniqueID. It rises once per call
    /// and is never reset in this class, so ids stay distinct across Start and UnitAllClear until
    /// the counter wraps.
    /// </summary>
    public int	_UnitCreateCount = 0;

	// Mst!!
	[SerializeField]
	Dictionary<string, MstMonster>	mUnitMasterChach = new Dictionary<string, MstMonster>();



    //==========================================================================
    // variable.
    //==========================================================================
	public float	MOVE_ROTATE;

	public static readonly float SOLDIER_CREATE_TIME = 2.0f;


    /// <summary>
    /// Used only to name new GameObjects. It is raised before the name is built, so the first unit
    /// after Start is "Unit_1". It is separate from _UnitCreateCount and has no effect on ids.
    /// </summary>
    int		mCreateCnt = 0;

	/// <summary>
	/// IsLoadSoldierId is true only when both this and _EmpireSoldierId are non-empty.
	/// </summary>
	[SerializeField]
	string _RepublicSoldierId;
	[SerializeField]
	string _EmpireSoldierId;
	/// <summary>
	/// Divisor for MOVE_ROTATE. Start stores its reciprocal, so 2.0 gives 0.5.
	/// </summary>
	float	_MOVE_ROTATE_ = 2.0f;

	public Vector3 _SpawnOffset = new Vector3(0.0f, 0.0f, -4.0f);			// 兵士が湧くオフセット

	/// <summary>
	/// Record of one general's creation, kept so SendForceGeneralUnitSyncData can replay it.
	/// AddGeneralUnitInfo4Retry always stores coreUniqueID as 0.
	/// </summary>
	public struct RetryGeneralData
	{
		public uint baseUniqueID;
		public uint generalUniqueID;
		public string mstID;

		public uint coreUniqueID;

		public RetryGeneralData(uint _baseid, uint _generalid, string _mstid, uint _coreid)
		{
			baseUniqueID = _baseid;
			generalUniqueID = _generalid;
			mstID = _mstid;
			coreUniqueID = _coreid;
		}
	}

	/// <summary>
	/// Holds at most one entry per generalUniqueID, because AddGeneralUnitInfo4Retry skips ids that
	/// are already listed. Nothing in this class removes entries.
	/// </summary>
	List<RetryGeneralData> _RetryGeneralDataList = new List<RetryGeneralData>();
	public List<RetryGeneralData> RetryGeneralDataList
	{
		get{ return _RetryGeneralDataList; }
	}

	/// <summary>
	/// ReceiveSyncData fills this with masked unit ids from ReserveForceSyncUnit messages.
	/// RunForceSyncUnit reads it and then clears it.
	/// </summary>
	List<uint> _ForceSyncUnitUniqueIDList = new List<uint>();

	List<uint> _DestroyGeneralUnitUniqueIDList = new List<uint>();
	public List<uint> DestroyGeneralUnitUniqueIDList
	{
		get{ return _DestroyGeneralUnitUniqueIDList; }
	}

	/// <summary>
	/// CreateUnit puts Republic units in mUnitList_R and units of every other team in mUnitList_E.
	/// The id lookups pick mUnitList_E only when the id's team bits equal Empire.
	/// </summary>
	[SerializeField]
	List<CharacterUnit>			mUnitList_R = new List<CharacterUnit>();
	[SerializeField]
	List<CharacterUnit>			mUnitList_E = new List<CharacterUnit>();


    //==========================================================================
    //!start.
    //==========================================================================
	public List<CharacterUnit> GetUnitList_R()	{ return mUnitList_R; }
	public List<CharacterUnit> GetUnitList_E()	{ return mUnitList_E; }

	public bool IsLoadSoldierId
	{
		get{ return (!_RepublicSoldierId.IsNullOrEmpty() && !_EmpireSoldierId.IsNullOrEmpty()); }
	}

	/// <summary>
	/// Checks mUnitList_E first, then mUnitList_R. It returns true at the first entry whose leader
	/// is a General that is not dead. Null units and units without a leader are skipped.
	/// </summary>
	public bool IsAliveGeneralUnit
	{
		get{
			foreach (CharacterUnit unit in mUnitList_E)
			{
				if (unit == null)
					continue;
				if (unit.LeaderChar == null)
					continue;
				if (unit.LeaderChar.CharType != CharacterCore.CharacterType.General)
					continue;
				if (unit.LeaderChar.IsDeath)
					continue;
				return true;
			}
			foreach (CharacterUnit unit in mUnitList_R)
			{
				if (unit == null)
					continue;
				if (unit.LeaderChar == null)
					continue;
				if (unit.LeaderChar.CharType != CharacterCore.CharacterType.General)
					continue;
				if (unit.LeaderChar.IsDeath)
					continue;
				return true;
			}
			return false;
		}

	}

    /// <summary>
    /// Resets the unit lists and the name counter, then derives MOVE_ROTATE. These steps run before
    /// the online check, so offline play also gets them. ReceiveSyncData is hooked up only when
    /// online.
    /// </summary>
    private void Start() {
        mUnitList_R.Clear();
        mUnitList_E.Clear();

        mCreateCnt	= 0;


		MOVE_ROTATE = 1.0f / _MOVE_ROTATE_;

		if (PhotonController.IsOnline == false)
			return;

		PhotonController.Instance.SetReceiveDataCallback(PhotonSyncDataType.UnitSync, ReceiveSyncData);
    }

	/// <summary>
	/// Packs an id as team in bits 28-31, the playable character's UniqueID in bits 24-27, the type
	/// in bits 20-23 and the create counter in bits 0-15. Bits 16-19 stay zero here because they
	/// hold the core slot in core ids. With team value 1, type value 2, counter 5 and no playable
	/// character, the id is 0x10200005.
	/// </summary>
	public uint GetUnitUniqueID(ChrDefine.UnitTeam team, CharacterCore.CharacterType type)
	{
		// Only the low 16 bits of the counter are kept, so these bits repeat after 65,536
		// calls.
		uint ret = (uint)(_UnitCreateCount & 0xFFFF);
		ret |= ((uint)team) << 28;
		if (ObjectPlayer.Instance.PlayableChar != null)
			ret |= ObjectPlayer.Instance.PlayableChar.UniqueID << 24;
		ret |= ((uint)type) << 20;

		// The counter is raised after it is read, so the first id uses counter value 0.
		_UnitCreateCount++;
		return ret;
	}

    /// <summary>
    /// ユニット生成
    /// </summary>
    public CharacterUnit CreateUnit(ChrDefine.UnitTeam team, BattleDefine.UnitTag _tagUnit, Transform _parent, string mstId, int _laneid, uint uniqueId = 0, uint _baseuniqueid = 0)
    {
		CharacterUnit		unitData;
        Vector3				offset;

		// If an id is already present, the call does nothing new. It returns the existing unit and
		// skips the new object, the counter bump and the retry entry. GetUnit masks bits 16-19, so
		// this match ignores the core slot.
		unitData = GetUnit(uniqueId);
		if (unitData != null)
		{
			return unitData;
		}

		mCreateCnt++;

        // ユニットオブジェクト作成
        GameObject  unitObj = new GameObject("Unit_" + mCreateCnt.ToString());
        unitObj.transform.parent = BattleFieldController.instance.SoldierBox;

		offset = Vector3.zero;
		// A Republic soldier spawns at parent plus _SpawnOffset, and soldiers of other teams at
		// parent minus it. For a parent at (0,0,10), Republic gives (0,0,6) and Empire gives
		// (0,0,14). SpawnPoint keeps the parent position, not this offset. A general spawns
		// exactly on the parent.
		switch (_tagUnit)
		{
		case BattleDefine.UnitTag.Soldier:

			offset = _parent.position + ((team == ChrDefine.UnitTeam.Republic) ? _SpawnOffset : -_SpawnOffset);
			unitData = unitObj.AddComponent<SoldierUnit>();
			unitData.SpawnPoint = _parent.position;
			break;

		case BattleDefine.UnitTag.General:

			offset = _parent.position;
			unitData = unitObj.AddComponent<GeneralUnit>();
			unitData.SpawnPoint = offset;

			// The original uniqueId and base id are recorded so the general can be rebuilt on
			// other clients later.
			AddGeneralUnitInfo4Retry(_baseuniqueid, uniqueId, mstId);
			break;
		}

		// Only x and z of the spawn position are used, and the height is always set to 0.
		unitObj.transform.SetPosition(offset.x, 0.0f, offset.z);
		unitData.MstId = mstId;
		unitData.CreateBaseId = _baseuniqueid;
		unitData.SetUp(team, unitObj.transform, _laneid, _tagUnit);

		unitData.UniqueId = uniqueId;

		// ユニットリストに追加
		if (team == ChrDefine.UnitTeam.Republic)
		{
			// Republic units turn to -180 degrees of yaw and the others to 0. This matches the
			// mirrored positions that GetUnitTopPosition returns.
			unitData.transform.SetEulerAnglesY(-180.0f);
			mUnitList_R.Add(unitData);
		}
		else
		{
			unitData.transform.SetEulerAnglesY(0.0f);
			mUnitList_E.Add(unitData);
		}
        
        return unitData;
    }

    /// <summary>
    /// ユニットのリストから削除
    /// </summary>
    public void RemoveUnit(CharacterUnit _unit) {
        // ユニットリストから削除する
        if (_unit.OwnTeam == ChrDefine.UnitTeam.Republic) {
			// The unit is removed only from the list of its own OwnTeam. Its GameObject is
			// destroyed whether or not it was found in that list.
			if (mUnitList_R.Contains(_unit)) {
				mUnitList_R.Remove(_unit);
			}
        }
        else {
			if (mUnitList_E.Contains(_unit)) {
				mUnitList_E.Remove(_unit);
			}
        }

        GameObject.Destroy(_unit.gameObject);
    }

	/// <summary>
	/// ユニットのMaster参照
	/// </summary>
	public MstMonster GetMstData(string index)
	{
		// Whatever the JSON loader returns for a key is cached. Later calls with the same key skip
		// the loader.
		if (mUnitMasterChach.ContainsKey(index))
			return mUnitMasterChach[index];

		mUnitMasterChach.Add(index, ILoadJsonUserDefault<MstMonster>.GetInstance().Get(index));

		return mUnitMasterChach[index];
	}

	/// <summary>
	/// ユニットリストを取得
	/// </summary>
	public List<CharacterUnit> GetUnitList(ChrDefine.UnitTeam _team)
	{
		// Returns the live list, not a copy. Any team other than Republic gets the Empire list.
		if (_team == ChrDefine.UnitTeam.Republic)
			return mUnitList_R;
		else
			return mUnitList_E;
	}

	/// <summary>
	/// 敵対軍の最短ユニットを取得
	/// </summary>
	public CharacterUnit GetHostileUnit_Nearest(ChrDefine.UnitTeam _hostile, GameObject _owner)
	{
		List<CharacterUnit>      targetlist;
        CharacterUnit		ret;
		float				distance;
        float       distanceRet;

		// This is a linear scan. An empty list gives null. Because the test is a strict <, a tie
		// keeps the earlier unit.
		targetlist = GetUnitList(_hostile);
        distanceRet = float.MaxValue;
        ret = null;
        foreach (var val in targetlist)
        {
			distance = Vector3.Distance(_owner.transform.position, val.transform.position);
            if (distance < distanceRet)
            {
                distanceRet = distance;
                ret = val;
            }
        }
		return ret;
	}

	/// <summary>
	/// Tests only whether the unit is still in its team's list, meaning RemoveUnit has not removed
	/// it. It does not look at death state.
	/// </summary>
	public bool CheckAliveUnit(CharacterUnit _unit)
	{
		List<CharacterUnit>		unitlist;
		int			i;

		if (_unit == null)
			return false;

		unitlist = GetUnitList(_unit.OwnTeam);
		if (unitlist != null)
		{
			i = unitlist.IndexOf(_unit);
			if (i >= 0)
				return true;
		}
		return false;
	}

	public bool CheckUnit_In_SearchRange(CharacterUnit _this_unit, CharacterUnit _target_unit)
	{
		// Position and Range are static values on FindRangeInTargetController. They must be set
		// right before each IsTargetInRange call, because the query reads them.
		FindRangeInTargetController.Position = _this_unit.transform.position;
		FindRangeInTargetController.Range = _this_unit.SearchRad;
		if (FindRangeInTargetController.IsTargetInRange(_target_unit))
			return true;

		return false;
	}



	/// <summary>
	/// ユニットの親になるポジションを取得
	/// </summary>
	public Vector3       GetUnitTopPosition(ChrDefine.UnitTeam tema, int unitNumber)
	{
		// An index outside UNIT_POS gives Vector3.zero instead of throwing.
		if (unitNumber < 0 || unitNumber >= BattleDefine.UNIT_POS.Length)
			return Vector3.zero;

		Vector3 pos = BattleDefine.UNIT_POS[unitNumber];
		
		// 自陣は、逆方向に向いているので、Ｚ軸は逆。
		if (tema == ChrDefine.UnitTeam.Republic)
			return -pos;

		return pos;
	}


	/// <summary>
	/// ＣharacterCoreを取ってくる
	/// </summary>
	public CharacterCore GetUnitCore(uint index)
	{
		List<UnitCore>	list = null;
		CharacterCore	ret = null;

		uint team		= 0;
		uint unitid		= 0;

		// The team comes from the top 4 bits. Clearing bits 16-19 drops the core slot, which turns
		// a core id into its unit id. For example, core 0x10230005 has team 1 and belongs to unit
		// 0x10200005. Any team value other than Empire searches the Republic list.
		team	= (index >> 28);
		unitid	= index & 0xFFF0FFFF;

		var unitlist = (team != (uint)ChrDefine.UnitTeam.Empire) ?
				UnitController.Instance.mUnitList_R : UnitController.Instance.mUnitList_E;

		for (int i = 0; i < unitlist.Count; i++)
		{
			if (unitlist[i].UniqueId == unitid)
			{
				list = unitlist[i].GetUnitArray();
				for (int j = 0; j < list.Count; j++)
				{
					// Once the owning unit is found, its cores are matched against the full,
					// unmasked id.
					if (list[j] != null && list[j].UniqueID == index)
					{
						ret = list[j];
						return ret;
					}
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Masks bits 16-19 the same way, so passing a core id returns the unit that owns it.
	/// </summary>
	public CharacterUnit GetUnit(uint index)
	{
		uint team		= 0;
		uint unitid		= 0;

		team	= (index >> 28);
		unitid	= index & 0xFFF0FFFF;

		var unitlist = (team != (uint)ChrDefine.UnitTeam.Empire) ?
				UnitController.Instance.mUnitList_R : UnitController.Instance.mUnitList_E;

		for (int i = 0; i < unitlist.Count; i++)
		{
			if (unitlist[i].UniqueId == unitid)
			{
				return unitlist[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Destroys every unit object at once and then empties both lists. The retry and
	/// sync-reservation lists are left as they are.
	/// </summary>
	public void UnitAllClear()
	{
		int n;
		
		for (n = 0; n < mUnitList_R.Count; n++)
		{
			mUnitList_R[n].gameObject.RemoveSelfImmediate();
		}
		for (n = 0; n < mUnitList_E.Count; n++)
		{
			mUnitList_E[n].gameObject.RemoveSelfImmediate();
		}

		mUnitList_R.Clear();
		mUnitList_E.Clear();
	}

	public void AddGeneralUnitInfo4Retry(uint _baseid, uint _generalid, string _mstid)
	{
		for (int i = 0; i < _RetryGeneralDataList.Count; i++)
		{
			if (_RetryGeneralDataList[i].generalUniqueID == _generalid)
				return;
		}
		_RetryGeneralDataList.Add(new RetryGeneralData(_baseid, _generalid, _mstid, 0));
	}

	/// <summary>
	/// Returns at once when no reservations arrived. Otherwise it works on a combined copy of both
	/// team lists, so the lists themselves are not changed while it runs.
	/// </summary>
	public void RunForceSyncUnit()
	{
		if (UnitController.Instance._ForceSyncUnitUniqueIDList.Any() == false)
			return;

		List<CharacterUnit> unitlist = new List<CharacterUnit>(UnitController.Instance.mUnitList_R);
		unitlist.AddRange(UnitController.Instance.mUnitList_E);

		// The loop walks backward so RemoveAt does not skip the entry after each one removed.
		// Units still in NONE or START are kept out of the cull, and so are reserved units.
		for (int i = unitlist.Count - 1; i >= 0; i--)
		{
			CharacterUnit unit = unitlist[i];

			if (unit == null)
				continue;

			if (unit.UnitState == CharacterUnit.eUNITSTATE.NONE || unit.UnitState == CharacterUnit.eUNITSTATE.START)
			{
				unitlist.RemoveAt(i);
			}
			else if (UnitController.Instance._ForceSyncUnitUniqueIDList.Contains(unit.UniqueId))
			{
				unitlist.RemoveAt(i);
			}
		}

		// 予約をかけたにも関わらず同期対象に含まれなかったユニットは消す
		if (unitlist.Any())
		{
			// What is left is every active unit that is not NONE or START and was never reserved.
			// Generals are spared.
			for (int i = 0; i < unitlist.Count; i++)
			{
				if (unitlist[i].UnitTag == BattleDefine.UnitTag.General)
					continue;
				Debug.LogError("RemvoeUnit:{0} State:{1}".Replacement(unitlist[i].UniqueId, unitlist[i].UnitState));
				unitlist[i].ForceDeath_Unit(false);
			}
		}

		// Clearing the list at the end keeps each reservation round separate from the next.
		UnitController.Instance._ForceSyncUnitUniqueIDList.Clear();
	}

	/// <summary>
	/// parameter[1] holds the sync data type and parameter[2] the full unique id. The method is
	/// static, so it works through UnitController.Instance.
	/// </summary>
	private static void ReceiveSyncData(string[] parameter)
	{
		List<UnitCore> list = null;

		uint team		= 0;
		uint unitid		= 0;
		int baseid		= 0;

		// CharacterControl　< - theUnit
		// BaseとDataが送られてきてるから 一緒に返してやる
		uint uniqueid = uint.Parse(parameter[2]);
		PhotonSyncObject.SyncDataType dataType = (PhotonSyncObject.SyncDataType)int.Parse(parameter[1]);

		team	= (uniqueid >> 28);
		// The core slot is stored plus one, so a unit id with slot 0 gives -1. That value routes
		// the message to the unit itself. For 0x10230005, slot bits 3 give baseid 2, and the
		// message goes to the core with that full id.
		baseid	= (((int)uniqueid & 0xF0000) >> 16) - 1;
		unitid	= uniqueid & 0xFFF0FFFF;

		// Reserve and execute messages are handled before any lookup. A reservation stores the
		// masked unit id, matching how RunForceSyncUnit compares UniqueId.
		if (dataType == PhotonSyncObject.SyncDataType.ReserveForceSyncUnit)
		{
			UnitController.Instance._ForceSyncUnitUniqueIDList.Add(unitid);
			return;
		}

		if (dataType == PhotonSyncObject.SyncDataType.ExecuteReserveForce)
		{
			if (UnitController.Instance == null)
				return;
			UnitController.Instance.RunForceSyncUnit();
			return;
		}

		List<CharacterUnit> unitlist = (team != (uint)ChrDefine.UnitTeam.Empire) ?
				UnitController.Instance.mUnitList_R : UnitController.Instance.mUnitList_E;

		// A message for a unit or core that is not found is dropped without notice.
		for (int i = 0; i < unitlist.Count; i++)
		{
			if (unitlist[i].UniqueId == unitid)
			{
				if (baseid < 0)
				{
					unitlist[i].RecvPhotonSyncData(dataType, parameter);
					return;
				}

				list = unitlist[i].GetUnitArray();
				for (int j = 0; j < list.Count; j++)
				{
					if (list[j] == null)
						continue;

					if (list[j].UniqueID == uniqueid)
					{
						list[j].ReceiveSyncData(dataType, parameter);
						return;
					}
				}
				return;
			}
		}
	}

	/// <summary>
	/// Covers living soldiers of one team. When syncAdmin is true, units for which
	/// IsNetCommunicateSelfPlayer is true are skipped. Every unit sent gets a reservation message,
	/// so a receiver's RunForceSyncUnit keeps it.
	/// </summary>
	public void SendForceSoldierUnitSyncData(ChrDefine.UnitTeam team, bool syncAdmin = true)
	{
		List<CharacterUnit> characterUnitList;
		if (team == ChrDefine.UnitTeam.Republic)
			characterUnitList = UnitController.Instance.GetUnitList_R();
		else
			characterUnitList = UnitController.Instance.GetUnitList_E();

		CharacterUnit characterUnit;

		for (int i = 0; i < characterUnitList.Count; i++)
		{
			characterUnit = characterUnitList[i];
			if (characterUnit == null)
				continue;

			if (characterUnit.CharaType != CharacterCore.CharacterType.Soldier)
				continue;

			if (characterUnit.IsNetCommunicateSelfPlayer() && syncAdmin != false)
				continue;

			if (characterUnit.IsAnnihilated)
				continue;

			PhotonController.Instance.SendSyncDataNotBuffering(PhotonSyncDataType.UnitSync,
					"{0}|{1}".Replacement((int)PhotonSyncObject.SyncDataType.ReserveForceSyncUnit, characterUnit.UniqueId));

			// Only units still in NONE or START are also sent as a new base creation followed by
			// one message per living core.
			if (characterUnit.UnitState != CharacterUnit.eUNITSTATE.NONE && characterUnit.UnitState != CharacterUnit.eUNITSTATE.START)
				continue;

			// The base creation message carries the unit's stored CreateBaseId, type, id and
			// master id. This lets a receiver rebuild a soldier that has not yet left NONE or
			// START.
			PhotonController.Instance.SendSyncDataNotBuffering(PhotonSyncDataType.BaseSync,
				"{0}|{1}|{2}|{3}|{4}".Replacement(
					(int)PhotonSyncObject.SyncDataType.BaseCreateUnit_New,
						characterUnit.CreateBaseId,
						CharacterCore.CharacterType.Soldier,
						characterUnit.UniqueId,
						characterUnit.MstId));
			
			List<UnitCore> coreList = characterUnit.GetUnitArray();
			for (int k = 0; k < coreList.Count; k++)
			{
				if (coreList[k] == null || coreList[k].IsDeath)
					continue;

				// 兵士のコア情報送信
				PhotonController.Instance.SendSyncDataNotBuffering(PhotonSyncDataType.UnitSync,
                    	"{0}|{1}|{2}|{3}".Replacement((int)PhotonSyncObject.SyncDataType.UnitCreateUnitCore,
							characterUnit.UniqueId,
							coreList[k].UniqueID, true));
			}
		}
	}

	/// <summary>
	/// For each living general, it first sends position, lane position and yaw, then a reservation.
	/// If a retry record matches, it also replays creation, core, path state and HP in that order.
	/// Generals without a record get only the first two messages.
	/// </summary>
	public void SendForceGeneralUnitSyncData(ChrDefine.UnitTeam team, bool hostCheck = false)
	{
		var unitlist = UnitController.Instance.GetUnitList(team);

		// 男死送信
		for (int i = 0; i < unitlist.Count; i++)
		{
			CharacterUnit unit = unitlist[i];

			if (unit == null || unit.CharaType != CharacterCore.CharacterType.General)
				continue;

			if (unit.LeaderChar == null)
				continue;

			if (unit.LeaderChar.IsDeath)
				continue;

			StringBuilder builder = new StringBuilder();

			// 本体情報
			Vector3 tpos = unit.transform.position;
			double px, pz, nx, nz, rt;

			// Positions pass through ToRoundDown(2) and yaw through ToRoundDown(0) before they are
			// written to the message.
			px = tpos.x.ToRoundDown(2);
			pz = tpos.z.ToRoundDown(2);

			nx = unit.LanePos.x.ToRoundDown(2);
			nz = unit.LanePos.z.ToRoundDown(2);

			rt = unit.transform.rotation.eulerAngles.y.ToRoundDown(0);

			builder.Append((int)PhotonSyncObject.SyncDataType.UnitCharPanelCopy).Append('|').Append(unit.UniqueId).Append('|')
					.Append(px).Append('|').Append(pz).Append('|')
					.Append(nx).Append('|').Append(nz).Append('|')
					.Append(rt);
			PhotonController.Instance.SendSyncDataNotBuffering(PhotonSyncDataType.UnitSync, builder.ToString());
			// Setting Length to 0 empties the builder so it can be reused for the next message.
			builder.Length = 0;

			//==============================================================
			builder.Append((int)PhotonSyncObject.SyncDataType.ReserveForceSyncUnit).Append('|').Append(unit.UniqueId);
			PhotonController.Instance.SendSyncDataNotBuffering(PhotonSyncDataType.UnitSync, builder.ToString());
			builder.Length = 0;

			int idx;
			for (idx = 0; idx < UnitController.Instance.RetryGeneralDataList.Count; idx++)
			{
				RetryGeneralData rgd = UnitController.Instance.RetryGeneralDataList[idx];
				if (rgd.generalUniqueID != unit.UniqueId)
					continue;

				builder.Append((int)PhotonSyncObject.SyncDataType.BaseCreateUnit_New).Append('|')
					.Append(rgd.baseUniqueID).Append('|')
					.Append(BattleDefine.UnitTag.General).Append('|')
					.Append(rgd.generalUniqueID).Append('|')
					.Append(rgd.mstID);
				PhotonController.Instance.SendSyncDataNotBuffering(PhotonSyncDataType.BaseSync, builder.ToString());
				builder.Length = 0;

				// 男死の場合。進行具合を飛ばすと壊れるので
				// 去の前に進行度を送っておく
				builder.Append((int)PhotonSyncObject.SyncDataType.UnitCreateUnitCore).Append('|')
					.Append(rgd.generalUniqueID).Append('|')
					.Append(rgd.coreUniqueID);
				PhotonController.Instance.SendSyncDataNotBuffering(PhotonSyncDataType.UnitSync, builder.ToString());
				builder.Length = 0;

				builder.Append((int)PhotonSyncObject.SyncDataType.SyncPosAndState).Append('|')
					.Append(rgd.generalUniqueID).Append('|')
					.Append(unit.PosCount).Append('|')
					.Append(unit.NextPosIndex).Append('|')
					.Append(unit.SecondPosIndex).Append('|')
					.Append(unit.SelectNode);
				PhotonController.Instance.SendSyncDataNotBuffering(PhotonSyncDataType.UnitSync, builder.ToString());
				builder.Length = 0;

				CharacterCore character = unit.LeaderChar;
				if (character != null)
				{
					builder.Append((int)PhotonSyncObject.SyncDataType.UnitForceSendHP).Append('|')
						.Append(rgd.generalUniqueID).Append('|')
						.Append(character.HitPoint);

					PhotonController.Instance.SendSyncDataNotBuffering(PhotonSyncDataType.UnitSync, builder.ToString());
					builder.Length = 0;
				}
				// Only the first matching retry record is replayed. The add path keeps one record
				// per general in any case.
				break;
			}
		}
	}

	/// <summary>
	/// Sends one ForceDestroyUnit message per queued id, then empties the queue. An empty queue
	/// sends nothing.
	/// </summary>
	public void SendForceDestroyGeneralUnit()
	{
		if (_DestroyGeneralUnitUniqueIDList.Any() == false)
			return;

		for (int i = 0; i < _DestroyGeneralUnitUniqueIDList.Count; i++)
		{
			uint uniqueID = _DestroyGeneralUnitUniqueIDList[i];
			PhotonController.Instance.SendSyncDataNotBuffering(PhotonSyncDataType.UnitSync,
				"{0}|{1}".Replacement((int)PhotonSyncObject.SyncDataType.ForceDestroyUnit, uniqueID));
		}
		_DestroyGeneralUnitUniqueIDList.Clear();
	}
}
