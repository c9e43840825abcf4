/*
 * Runs a squad of soldiers in a Unity battle: it spawns up to UnitMax soldiers over time, walks
 * them along a lane's node path, reacts to enemy bases, enemy squads and friendly squads, and
 * keeps its state as an eUNITSTATE value. Each frame Update calls UpdateMain, which runs
 * CheckState for transitions, then CheckUnitState for leader loss, then per-state work such as
 * CreateUnit in START or the three searches plus UpdateMove in MOVE. SetUp must run first, because
 * it loads _NodeList and _LanePos and enters START. Spawning, movement and sync code all share
 * _UnitArray, _UnitCount, _NodeList and the node indices. In online battles only the peer that
 * owns the squad, as IsNetCommunicateSelfPlayer reports, picks nodes, spawns soldiers and sends
 * text packets, while other peers apply them through RecvPhotonSyncData.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections.Generic;

[System.Serializable]
public abstract class CharacterUnit : MonoBehaviour
{

    #region Inspector_Variable

    /// <summary>
    /// Squad-level state. It is read and written through SetUnitState so that online changes are
    /// broadcast; it is NONE before SetUp and START while soldiers are being spawned.
    /// </summary>
    [System.Serializable]
    public enum eUNITSTATE
    {
        /// <summary>
        /// With NONE at -1, START is 0 and the rest follow in order. ChangeState packets put the
        /// value into a StringBuilder through Append(object), which writes the enum's name text.
        /// </summary>
        NONE = -1,
        START,      // 出撃(生成)
        FORM,       // 隊列形成
        MOVE,       // 移動中
        CHASE,      // 略奪
        BATTLE,     // 戦闘
        SIEGE,      // 攻城戦
        WAIT,        // 停止中
        FINISH,      // 略奪、戦闘終了(動作終了)
        CUSTOM,       // 操作モード
    }

    /// <summary>
    /// キャラフラグ
    /// </summary>
    private const uint CHRFLAG_SIEGE = 8u;
    /// <summary>
    /// ADJUSTMENT marks a soldier still getting into formation. CheckAdjust reports it, CreateUnit
    /// and the FORM transition wait until it is gone, and RemoveUnit does not record the front
    /// position of a leader that carries it.
    /// </summary>
    private const uint CHRFLAG_ADJUSTMENT = 16u;
    /// <summary>
    /// ESCAPE_FIGHTING is counted by the CHASE transition in CheckState and cleared by
    /// ResetSoldier.
    /// </summary>
    private const uint CHRFLAG_ESCAPE_FIGHTING = 96u;
    /// <summary>
    /// TELEPO is set on each newly spawned soldier. It is cleared once the full squad stops
    /// adjusting, or when a START state change arrives from the owning peer.
    /// </summary>
    private const uint CHRFLAG_TELEPO = 8192u;
    /// <summary>
    /// NOT_TARGETABLE makes AddEnchant skip a soldier and makes SearchBase drop a base it has just
    /// found.
    /// </summary>
    private const uint CHRFLAG_NOT_TARGETABLE = 2097158u;
    /// <summary>
    /// If any active soldier carries MOVE_LOCK, CheckMoving returns false, which freezes path
    /// movement and blocks most of the returns to MOVE in CheckState.
    /// </summary>
    private const uint CHRFLAG_MOVE_LOCK = 611846u;
    
    /// <summary>
    /// Backing field for UnitState. SearchFellow's filter reads it directly on other squads.
    /// </summary>
    [SerializeField]
    protected eUNITSTATE _UnitState = eUNITSTATE.NONE;

    /// <summary>
    /// Copy of the lane's path for this squad. SetUp reverses it for Empire and trims it to begin
    /// at the nearest node, and _NextPosIndex, _SecondPosIndex and _PosCount all index into this
    /// trimmed list.
    /// </summary>
    [SerializeField]
    protected List<MyNode> _NodeList = new List<MyNode>();
    /// <summary>
    /// Holds UnitMax slots, all set to null in Awake. A slot's index is the soldier's formation
    /// number, and slot 0 is the leader. Dead or removed soldiers leave null behind instead of
    /// shrinking the list, so every loop skips nulls.
    /// </summary>
    [SerializeField]
    protected List<UnitCore>	_UnitArray = new List<UnitCore>();
    /// <summary>
    /// Master-data id, copied to each spawned soldier and used to look up its parameters.
    /// </summary>
    [SerializeField]
    string _MstId;
    /// <summary>
    /// Network id of the squad. Bits 24–27 name the creating player for IsNetCommunicateSelfPlayer,
    /// and soldier ids are derived from it. A value of zero stops SendPhotonSyncData from sending
    /// anything.
    /// </summary>
    [SerializeField]
    uint _UniqueId;

    /// <summary>
    /// 自軍チーム
    /// </summary>
    protected ChrDefine.UnitTeam _OwnTeam;

    /// <summary>
    /// LanePosの
    /// </summary>
    [SerializeField]
    protected Vector3 _LanePos;

    /// <summary>
    /// Zero-based lane index, because SetUp stores laneid - 1; lane 1 therefore maps to node root
    /// 0.
    /// </summary>
    protected int _LaneId;

    /// <summary>
    /// 次の移動先を選出
    /// </summary>
    [SerializeField]
    protected int _NextPosIndex;
    /// <summary>
    /// Index of the node after the next one, kept one ahead of _NextPosIndex. NextPos and SecondPos
    /// clamp both indices to the last node when they run past the list.
    /// </summary>
    [SerializeField]
    protected int _SecondPosIndex;



    /// <summary>
    /// 兵士の先頭位置
    /// </summary>
    protected Vector3 _UnitTopPos;

    /// <summary>
    /// 各兵士父であるスポーン座布団
    /// </summary>
    protected Transform _Parent;

    /// <summary>
    /// 兵士を出す間隔
    /// </summary>
    protected float _ProductTime;

    /// <summary>
    /// True while a node target is chosen. On arrival, UpdateMove clears it on the owning peer
    /// only, so that SetNextMovePos picks the following node; remote peers get it back from
    /// SelectedNode packets.
    /// </summary>
    [SerializeField]
    protected bool _SelectNode = false;

    /// <summary>
    /// Number of path nodes taken so far. Once it reaches _NodeList.Count, SetNextMovePos treats
    /// the path as finished.
    /// </summary>
    [SerializeField]
    protected int _PosCount;

    /// <summary>
    /// The enemy squad being fought in BATTLE, or the friendly squad being waited on in WAIT.
    /// </summary>
    [SerializeField]
    protected CharacterUnit _TargetUnit;
    [SerializeField]
    protected BaseCommon _TargetBase;
    /// <summary>
    /// 生成した兵士をカウント
    /// </summary>
    protected int _UnitCount;
    /// <summary>
    /// ユニットタグ
    /// </summary>
    protected BattleDefine.UnitTag _UnitTag;
    /// <summary>
    /// 出撃座標
    /// </summary>
    public Vector3 _SpawnPoint;

    /// <summary>
    /// Set to true once the squad comes within BASE_MASTER_INSIDE_RANGE of the hostile base master,
    /// and not reset here. SearchFellow then stops requiring a matching lane for this squad.
    /// </summary>
    [SerializeField]
    private bool _IsInsideBaseMaster = false;

    [SerializeField]
    private bool _IsPhotonMoveLock = false;

    /// <summary>
    /// Only stored and returned through CreateBaseId in this class.
    /// </summary>
    private uint _CreateBaseId;

    #endregion

    #region Abstract

    public abstract CharacterCore.CharacterType CharaType { get; }

    /// <summary>
    /// Instantiated once for each soldier spawned.
    /// </summary>
    protected abstract GameObject Prefab { get; }

    /// <summary>
    /// Number of slots Awake adds to _UnitArray and the spawn cap. It must already be valid when
    /// Awake runs.
    /// </summary>
    protected abstract int UnitMax { get; }

    /// <summary>
    /// Seconds between spawns, compared against the accumulated _ProductTime.
    /// </summary>
    protected abstract float GetCreateTime();

    /// <summary>
    /// Prefix for soldier object names, which take the form "prefix_slot".
    /// </summary>
    protected abstract string GetName();

    /// <summary>
    /// Attaches the soldier component to a new object; number is the slot index it will fill.
    /// </summary>
    protected abstract UnitCore AddUnitComponent(GameObject obj, int number);

    #endregion

    #region Property

    public string  MstId
    {
	    get { return _MstId; }
        set { _MstId = value; }
    }

    public uint UniqueId
    {
        get    { return _UniqueId; }
        set    { _UniqueId = value; }
    }

    public int LaneID
    {
        get { return _LaneId; }
    }

    public eUNITSTATE UnitState 
    {
        get { return _UnitState; }
        protected set { _UnitState = value; }
    }

    /// <summary>
    /// Maps Republic to Empire and every other team to Republic, so a squad on Empire searches the
    /// Republic lists.
    /// </summary>
    public ChrDefine.UnitTeam HostileTeam
	{
        get { return _OwnTeam == ChrDefine.UnitTeam.Republic ? ChrDefine.UnitTeam.Empire : ChrDefine.UnitTeam.Republic; }
    }
 
    public ChrDefine.UnitTeam OwnTeam
    {
        get { return _OwnTeam; }
    }

    public CharacterUnit TargetUnit
    {
        get { return _TargetUnit; }
        protected set { _TargetUnit = value; }
    }

    public BaseCommon TargetBase
    {
        get { return _TargetBase; }
        set { _TargetBase = value; }
    }

    /// <summary>
    /// Returns the first non-null slot, not necessarily slot 0, so it can still return a soldier
    /// after the leader is removed and before NotLeader refills slot 0. It returns null once all
    /// slots are empty.
    /// </summary>
    public CharacterCore LeaderChar
    {
        get 
        {
            foreach (UnitCore unit in _UnitArray)
            {
                if (unit != null)
                    return unit;
            }
            return null;
        }
    }

    /// <summary>
    /// Set to true by UpdateMove when the lane point reaches NextPos; only SetUp resets it.
    /// </summary>
    public bool ArrivedNode
    {
        get;
        set;
    }

    /// <summary>
    /// Set to true by SetNextMovePos once the path is used up; after that UpdateMove stops turning
    /// the squad toward its aim point.
    /// </summary>
    public bool FinishNode
    {
        get;
        set;
    }

    public BattleDefine.UnitTag UnitTag
    {
        get { return _UnitTag; }
        set { _UnitTag = value; }
    }

    public Vector3 SpawnPoint
    {
        get {return _SpawnPoint; }
        set { _SpawnPoint = value; }
    }
    /// <summary>
    /// 次のポジション取得
    /// </summary>
    public Vector3 NextPos
    {
        // Clamps to the last node. For example, with 5 nodes and _NextPosIndex 7 it returns node
        // 4, so a squad past the end keeps heading to the final node.
        get
        {
            if (_NodeList.Count <= _NextPosIndex)
                return _NodeList[_NodeList.Count - 1].mposition;
            else
                return _NodeList[_NextPosIndex].mposition;
        }
    }
    /// <summary>
    /// 次の次のポジション取得
    /// </summary>
    public Vector3 SecondPos
    {
        get
        {
            if (_NodeList.Count <= _SecondPosIndex)
                return _NodeList[_NodeList.Count - 1].mposition;
            else
                return _NodeList[_SecondPosIndex].mposition;
        }
    }

    /// <summary>
    /// Taken from the first live soldier. With no soldiers it returns 0, so the MoveTowards calls
    /// in UpdateMove do not move the squad.
    /// </summary>
    public float Speed
    {
        get
        {
            foreach (UnitCore unit in _UnitArray)
            {
                if (unit != null)
                    return unit.Speed;
            }
            return 0f;
        }
    }

    public float SearchRad
    {
        get
        {
            foreach (UnitCore unit in _UnitArray)
            {
                if (unit != null)
                    return unit.SearchRad;
            }
            return 0f;
        }
    }

    /// <summary>
    /// Reads SearchRadTelmerio from the first live soldier, and returns 0 when there is none.
    /// </summary>
    public float SearchRadPlayer
    {
        get
        {
            foreach (UnitCore unit in _UnitArray)
            {
                if (unit != null)
                    return unit.SearchRadTelmerio;
            }
            return 0f;
        }
    }

    public Vector3 LanePos
    {
        get { return _LanePos; }
    }

    public int PosCount
    {
        get { return _PosCount; }
    }

    public int NextPosIndex
    {
        get { return _NextPosIndex; }
    }

    public int SecondPosIndex
    {
        get { return _SecondPosIndex; }
    }

    public bool SelectNode
    {
        get { return _SelectNode; }
    }

    public uint CreateBaseId
    {
        get { return _CreateBaseId; }
        set { _CreateBaseId = value; }
    }

    #endregion

    // public checkMethod -----

    public bool IsAnnihilated
    {
        get
        {
            // NONE and START never count as annihilated, so a squad whose slots are still empty
            // while it spawns is not reported destroyed. After that, it returns true when every
            // slot is null or dead, including when all slots are null.
            if (_UnitState == eUNITSTATE.NONE || _UnitState == eUNITSTATE.START)
                return false;
            // 生成した兵士が全滅したか
            for (int i = 0; i < _UnitArray.Count; i++)
            {
                if (_UnitArray[i] == null)
                    continue;
                if (_UnitArray[i].IsDeath)
                    continue;
                return false;
            }
            return true;
        }
    }

    // ----- checkMethod
    public void AddEnchant(EnchantEfficacy eff)
    {
        // Applies the enchant to every live soldier except those with NOT_TARGETABLE.
        for (int i = 0; i < _UnitArray.Count; i++)
        {
            if (_UnitArray[i] == null)
                continue;
            if (_UnitArray[i].CheckChrFlag(CHRFLAG_NOT_TARGETABLE))    // 無敵中はスキップする
                continue;
            _UnitArray[i].Status.AddEnchant(eff);
        }
    }
    /// <summary>
    /// Unlike AddEnchant, it does not check NOT_TARGETABLE, so the enchant is removed from every
    /// live soldier.
    /// </summary>
    public void RemoveEnchant(EnchantEfficacy eff)
    {
        for (int i = 0; i < _UnitArray.Count; i++)
        {
            if (_UnitArray[i] == null)
                continue;
            _UnitArray[i].Status.RemoveEnchant(eff);
        }
    }

    /// <summary>
    /// ユニットの状態セットメソッド
    /// </summary>
    /// <param name="_state"></param>
    public virtual void SetUnitState(eUNITSTATE _state, bool rev = false)
    {
        // Setting the current state again returns early and sends nothing. On a non-owning peer, a
        // squad in WAIT ignores local changes unless rev is true, which is the path received
        // packets use, so remote copies leave WAIT only when the owner says so.
        if (_UnitState == _state)
            return;
        //-----------------------------------
        if (IsNetCommunicateSelfPlayer() == false && _UnitState == eUNITSTATE.WAIT && rev == false)
        {
            // 自プレイヤー通信中ではない場合は、オンライン対人戦中のWAIT命令は受け付けない
            return;
        }
        //-----------------------------------
        if (_state == eUNITSTATE.WAIT)
            SendPhotonSyncData(PhotonSyncObject.SyncDataType.Position);
        // Entering WAIT first sends the position, so receivers place the squad before they apply
        // the state. Changes made while the old state is NONE or START are not broadcast; for
        // example START to MOVE happens on each peer through its own CreateUnit.
        if (_UnitState != eUNITSTATE.START && _UnitState != eUNITSTATE.NONE)
            SendPhotonSyncData(PhotonSyncObject.SyncDataType.ChangeState, _state);
        _UnitState = _state;
    }

    //----------------------------------
    // Bool関数
    //----------------------------------

    public bool CheckBattleState()
    {
        // True only for BATTLE and SIEGE.
        if (_UnitState == eUNITSTATE.BATTLE || _UnitState == eUNITSTATE.SIEGE)
            return true;
        return false;
    }


    #region unitArrayMethod -----

    public void RemoveUnit(UnitCore unit)
    {
        // The slot is set to null rather than removed, so the other soldiers keep their formation
        // indices.
        int index = _UnitArray.IndexOf(unit);
        if (index != -1)
        {
            // When the leader in slot 0 leaves and is not adjusting, its position is stored as
            // _UnitTopPos.
            if (index == 0 && unit.CheckChrFlag(CHRFLAG_ADJUSTMENT) == false)
            {
                _UnitTopPos = unit.transform.position;
            }
            unit.gameObject.SetActive(false);
            _UnitArray[index] = null;
            _UnitCount--;
            // Once the live count drops to zero, the squad takes itself off UnitController's list.
            if (_UnitCount <= 0)
            {
                SystemBase<UnitController>.Instance.RemoveUnit(this);
            }
        }
    }

    // ----- unitArrayMethod 
    #endregion

    #region virtualMethod -----

    public virtual void SetUp(ChrDefine.UnitTeam team, Transform parent, int laneid, BattleDefine.UnitTag _tag)
    {
        // The order matters. _LanePos takes the spawn parent's position before GetNearNode
        // measures node distances from it.
        _OwnTeam = team;
        _Parent = parent;
        _LanePos = _Parent.position;
        _LaneId = laneid - 1;
        _UnitTag = _tag;

        // Moves the squad's own transform onto the Field layer; _LanePos keeps the parent's
        // position.
        LandingToGround(Define._layer_Field);		// 展開位置を地形上に移動する。

        // With no soldier root, no path is loaded and the state stays NONE, so UpdateMain does
        // nothing for this squad.
        if (SystemBase<SoldierRootController>.Instance.SoldierRoot != null)
        {
            // Empire walks the same lane from the opposite end, so its node copy is reversed.
            // After trimming, at least two nodes must remain for the LookAt on node 1.
            MyNodeRoot rootScript = SystemBase<SoldierRootController>.Instance.GetNodeRoot(_LaneId);
            _NodeList = new List<MyNode>(rootScript.GetNodeList());
            if (_OwnTeam == ChrDefine.UnitTeam.Empire)
                _NodeList.Reverse();

            // 拠点から最も近いノードを選択し、そこまでのノードを削除
            OptimisationNodeList(GetNearNode());

            // ノードの転属角度に向く
            transform.LookAt(_NodeList[1].mposition);

            // 状態遷移
            SetUnitState( eUNITSTATE.START );
            // Clears the node flags for a new path; START is set before them, so spawning begins
            // on the next Update.
            ArrivedNode = false;
            FinishNode = false;
        }
    }

    #endregion


    #region virtual_population_method_group -----

    /// <summary>
    /// Returns the list itself, not a copy, so callers see slot changes and can make them.
    /// </summary>
    public List<UnitCore> GetUnitArray()
    {
        return _UnitArray;
    }

    /// <summary>
    /// 対象ユーニット整列中か
    /// </summary>
    /// <returns></returns>
    public virtual bool CheckAdjust()
    {
        // True as soon as any live soldier is still adjusting. CreateUnit and the FORM transition
        // both wait on it.
        for (int i = 0; i < _UnitArray.Count; i++)
        {
            if (_UnitArray[i] == null)
                continue;
            if (_UnitArray[i].CheckChrFlag(CHRFLAG_ADJUSTMENT))
                return true;
        }
        return false;
    }

    /// <summary>
    /// 対象ユーニットは城攻め中か
    /// </summary>
    /// <returns></returns>
    public virtual bool CheckSiege()
    {
        // True if any live soldier carries the siege flag set by SetSiegePosition.
        for (int i = 0; i < _UnitArray.Count; i++)
        {
            if (_UnitArray[i] == null)
                continue;
            if (_UnitArray[i].CheckChrFlag(CHRFLAG_SIEGE))
                return true;
        }
        return false;
    }

    /// <summary>
    /// ユーニットの状態はキャラ個人に影響するところが大きいので、サブクラスで実装しているが、添付条件等の追加で必要な場合に実装する
    /// </summary>
    protected virtual void CheckStateCustom()
    {
    }

    /// <summary>
    /// 指揮官を交代させる
    /// </summary>
    protected virtual void NotLeader()
    {
        // 再配置
        SetUnitState(eUNITSTATE.FORM);

        // Promotes slot 1, or slot 2 if slot 1 is empty, into slot 0 and clears the old slot. If
        // both are empty, only the FORM state is set, and CheckUnitState calls this again on later
        // frames.
        UnitCore leader = null;
        leader = _UnitArray[1];
        if (leader != null)
        {
            _UnitArray[0] = leader;
            _UnitArray[1] = null;
        }
        else
        {
            leader = _UnitArray[2];
            if (leader != null)
            {
                _UnitArray[0] = leader;
                _UnitArray[2] = null;
            }
        }
        if (leader == null)
            return;
        // The new leader takes formation number 0 and is sent to the front position, measured from
        // the squad transform. FORM then holds until no soldier is adjusting and movement is
        // allowed.
        leader.Number = 0;
        Vector3 toPos = gameObject.transform.position + SystemBase<UnitController>.Instance.GetUnitTopPosition(OwnTeam, 0);
        leader.IndicationMove(toPos, false);
    }

    #endregion

    //-------------------------
    // virtualMethod
    //-------------------------

    /// <summary>
    /// 兵士作成メソッド
    /// </summary>
    protected virtual void CreateUnit()
    {
        // ローカルとOfflineの場合は常に側の処理を行う
        if (IsNetCommunicateSelfPlayer())
        {
            // Only the owning peer builds up spawn time. Awake starts _ProductTime at 10, so if
            // GetCreateTime is below 10 the first soldier appears on the first START frame.
            _ProductTime += SingletonByMonoBehaviour<TimeController>.Instance.GetBattleDeltaTime();
            // 規定時間経過で兵士生成
            if (_ProductTime > GetCreateTime())
            {
                // At most one soldier is spawned per interval, and the timer resets even when the
                // squad is already at the cap.
                if (_UnitCount < UnitMax)
                {
                    GameObject obj = (GameObject)Instantiate(Prefab);
                    obj.name = string.Format("{0}_{1}", GetName(), _UnitCount.ToString());
                    obj.transform.parent = _Parent;
                    obj.transform.position = _SpawnPoint;
                    obj.SetActive(true);
                    //コライダー追加
                    obj.tag = Define._tag_soldiers;

                    // The new soldier takes slot _UnitCount, which is filled and incremented
                    // further down.
                    UnitCore unit = AddUnitComponent(obj, _UnitCount);
                    unit.MstId = MstId;
                    unit.SetUp(this, _OwnTeam);
                    unit.ParameterSetting(SystemBase<UnitController>.Instance.GetMstData(unit.MstId));

                    // The capsule sits 0.5 above the pivot with radius 0.5, its height comes from
                    // the soldier's data, and direction 1 aligns it with the Y axis.
                    CapsuleCollider collider = obj.AddComponent<CapsuleCollider>();
                    collider.center = new Vector3(0f, 0.5f, 0f);
                    collider.radius = 0.5f;
                    collider.height = (float)(unit.ColliderHeight);
                    collider.direction = 1;                                 // Y軸平行

                    // A kinematic Rigidbody without gravity is not moved by physics; script code
                    // positions the soldier.
                    Rigidbody rigidbody = obj.AddComponent<Rigidbody>();
                    rigidbody.isKinematic = true;                           // 剛体演算させない
                    rigidbody.useGravity = false;


                    // The two teams face opposite ways along Z. Republic subtracts both the
                    // UNIT_POS formation offset for this slot and the 2-unit Z adjustment, while
                    // Empire adds them. Each soldier gets a move to its formation slot first and
                    // then one near the spawn point.
                    Vector3 spawnAdjust = new Vector3(0, 0.0f, 2.0f);
                    Vector3 _pos;
                    Vector3 fixedSpawnPos = BattleDefine.UNIT_POS[_UnitCount];
                    if (_OwnTeam == ChrDefine.UnitTeam.Republic)
                    {
                        _pos = _Parent.transform.position - fixedSpawnPos;
                        unit.IndicationMove(_pos, false);
                        _pos = _SpawnPoint - spawnAdjust;
                        unit.IndicationMove(_pos, true);
                    }
                    else
                    {
                        _pos = _Parent.transform.position + fixedSpawnPos;
                        unit.IndicationMove(_pos, false);
                        _pos = _SpawnPoint + spawnAdjust;
                        unit.IndicationMove(_pos, true);
                    }
                    
                    unit.SetChrFlag(CHRFLAG_TELEPO);                       // テレポ状態に設定
                    // The soldier is stored at the old count and the count is raised afterwards,
                    // so a slot's index matches the name suffix and the formation offset.
                    _UnitArray[_UnitCount] = unit;
                    _UnitCount++;

                    // Clears bits 16–19 of the squad id and writes the new count there. For
                    // example, squad 0x02000005 with its first soldier (count now 1) gives
                    // 0x02010005; four bits hold counts up to 15.
                    unit.UniqueID = (this.UniqueId & 0xFFF0FFFFu) | (uint)(_UnitCount << 16);
                    // Receivers pass this soldier id to CreateUnitSync, so both peers use the same
                    // id.
                    this.SendPhotonSyncData(PhotonSyncObject.SyncDataType.CreateCharacter, unit.UniqueID);
                }
                _ProductTime = 0f;
            }
        }
        // This part runs on every peer. Once full and no soldier is adjusting, TELEPO is cleared
        // and each empty slot lowers _UnitCount. For example, UnitMax 3 with one soldier already
        // dead leaves a count of 2, and the squad moves on.
        if (_UnitCount >= UnitMax)
        {
            // 隊列調整中か、
            if (CheckAdjust())
                return;

            // 調整終了
            {
                for (int i = 0; i < _UnitArray.Count; i++)
                {
                    if (_UnitArray[i] == null)
                    {
                        _UnitCount--;
                        continue;
                    }

                    // 指定した座標で生成したら、生成演出状態を解除
                    _UnitArray[i].ClrChrFlag(CHRFLAG_TELEPO);
                }

                // 隊列が壊滅的な被害を受けたか
                if (_UnitCount <= 0)
                    return;
            }

            // The old state is START, so SetUnitState sends no ChangeState packet here.
            SetUnitState(eUNITSTATE.MOVE);
        }
    }


    /// <summary>
    /// 兵士同期生成メソッド
    /// </summary>
    protected virtual void CreateUnitSync(uint uniqueId, bool isRetry = false)
    {
        // Spawn packets that arrive once the squad is full are ignored.
        if (_UnitCount >= UnitMax)
            return;

        // Skips an id that is already present, so a repeated or retried CreateCharacter packet
        // does not spawn a second soldier.
        for (int i = 0; i < _UnitArray.Count; i++ )
        {
            if (_UnitArray[i] == null)
                continue;
            if (_UnitArray[i].UniqueID == uniqueId)
                return;
        }

        GameObject obj = (GameObject)Instantiate(Prefab);
        obj.name = string.Format("{0}_{1}", GetName(), _UnitCount.ToString());
        obj.transform.parent = _Parent;
        obj.transform.position = _SpawnPoint;
        obj.SetActive(true);
        //コライダー追加
        obj.tag = Define._tag_soldiers;

        UnitCore unit = AddUnitComponent(obj, _UnitCount);
        unit.MstId = MstId;
        unit.SetUp(this, _OwnTeam);
        unit.ParameterSetting(SystemBase<UnitController>.Instance.GetMstData(unit.MstId));

        CapsuleCollider collider = obj.AddComponent<CapsuleCollider>();
        collider.center = new Vector3(0f, 0.5f, 0f);
        collider.radius = 0.5f;
        collider.height = (float)(unit.ColliderHeight);
        collider.direction = 1;                                 // Y軸平行

        Rigidbody rigidbody = obj.AddComponent<Rigidbody>();
        rigidbody.isKinematic = true;                           // 剛体演算させない
        rigidbody.useGravity = false;


        Vector3 spawnAdjust = new Vector3(0, 0.0f, 2.0f);
        Vector3 _pos;
        // The formation offset comes from UnitController.GetUnitTopPosition and is added for both
        // teams; only the direction of the 2-unit spawn adjustment depends on the team.
        Vector3 fixedSpawnPos = SystemBase<UnitController>.Instance.GetUnitTopPosition(_OwnTeam, _UnitCount);
        _pos = _Parent.transform.position + fixedSpawnPos;
        if (_OwnTeam == ChrDefine.UnitTeam.Republic)
        {
            unit.IndicationMove(_pos, false);
            _pos = _SpawnPoint - spawnAdjust;
            unit.IndicationMove(_pos, true);
        }
        else
        {
            unit.IndicationMove(_pos, false);
            _pos = _SpawnPoint + spawnAdjust;
            unit.IndicationMove(_pos, true);
        }

        //リトライした際に、テレポ状態にするとUIが残るため
        if (isRetry == false)
        {
            unit.SetChrFlag(CHRFLAG_TELEPO);                       // テレポ状態に設定
        }
        _UnitArray[_UnitCount] = unit;
        _UnitCount++;

        // The id is taken from the packet as sent, not derived again, so it matches the owner's
        // soldier.
        unit.UniqueID = uniqueId;
    }


    /// <summary>
    /// 敵拠点を発見する
    /// </summary>
    /// <returns></returns>
    protected virtual void SearchBase()
    {
        // While the current target base is alive, no search is done. A dead target base is dropped
        // so a new one can be found.
        if (_TargetBase != null)
        {
            if (_TargetBase.IsDeath == false)
                return;
            // 目標地点を死亡したキャラクターにしているとき
            _TargetBase = null;
        }

        // FindRangeInTargetController is static shared state, so its position and range are set
        // just before each query.
        FindRangeInTargetController.Position = transform.position;
        FindRangeInTargetController.Range = SearchRad;

        // Looks for the nearest hostile base within SearchRad. A base that is null or untargetable
        // is dropped. Otherwise the squad waits when CheckSiegeArray is false, or enters SIEGE and
        // registers itself with the base.
        if (FindRangeInTargetController.FindNearestTargetInRange<BaseCommon>(ref _TargetBase, SystemBase<BaseController>.Instance.GetBaseList(HostileTeam)))
        {
            // 頭領と兵士によって、容認しない、もしくは死亡時にセットしたキャラクターがまだ維持されているとき
            if (_TargetBase == null || _TargetBase.CheckChrFlag(CHRFLAG_NOT_TARGETABLE))
            {
                _TargetBase = null;
                return;
            }

            if (_TargetBase.CheckSiegeArray() == false)
            {
                SetUnitState(eUNITSTATE.WAIT);
                return;
            }
            else
            {
                SetUnitState(eUNITSTATE.SIEGE);
                // 対象を攻めにあげる
                _TargetBase.SetSiegeArray(this);
            }
        }
        FindRangeInTargetController.Reset();

        // 拠点中にいるかチェックする
        if (_IsInsideBaseMaster == false)
        {
            BaseMaster enemyBase = SystemBase<BaseController>.Instance.GetBaseMaster(HostileTeam);
            if (enemyBase == null || enemyBase.gameObject == null)
                return;

            if (FindRangeInTargetController.IsTargetInRange(this.gameObject, enemyBase.gameObject, BattleDefine.BASE_MASTER_INSIDE_RANGE) == true)
            {
                _IsInsideBaseMaster = true;
            }
        }
    }

    /// <summary>
    /// 敵兵士を発見する
    /// </summary>
    protected virtual void SearchUnit()
    {
        // A squad holding a live target base never looks for enemy squads.
        if (_TargetBase != null)
        {
            if (_TargetBase.IsDeath == false)
                return;
            // 目標地点を死亡したキャラクターにしているとき
            _TargetBase = null;
        }

        FindRangeInTargetController.Position = transform.position;
        FindRangeInTargetController.Range = SearchRad;

        // On finding the nearest hostile squad in range, the squad enters BATTLE; when it comes
        // from CHASE, each soldier first plays its feedback.
        if (FindRangeInTargetController.FindNearestTargetInRange<CharacterUnit>(ref _TargetUnit, SystemBase<UnitController>.Instance.GetUnitList(HostileTeam)))
        {
            // CHASE状態中のとき、索敵演出を出す
            if (_UnitState == eUNITSTATE.CHASE)
                FeedBack_Soldier();
            SetUnitState(eUNITSTATE.BATTLE);
        }
    }

    /// <summary>
    /// 味方兵士を発見したとき
    /// </summary>
    protected virtual void SearchFellow()
    {
        // Only the owning peer runs this search; remote peers learn the result from the SetTarget
        // packet sent below.
        if (_UnitState == eUNITSTATE.BATTLE)
            return;
        // オンライン対人戦で、パース用ユニット以外で実行しない
        if (IsNetCommunicateSelfPlayer() == false)
            return;

        if (_TargetBase != null)
        {
            if (_TargetBase.IsDeath == false)
                return;
            // 目標地点を死亡したキャラクターにしているとき
            _TargetBase = null;
        }


        FindRangeInTargetController.Position = transform.position;
        FindRangeInTargetController.Range = SearchRad;

        // The filter returns true to exclude a squad. Excluded are itself, other tags, squads
        // outside the base master that lack a leader or use another lane, squads waiting on this
        // squad, squads out of range or behind, and sieging squads whose base reports
        // CheckSiegeArray true.
        Func<CharacterUnit, bool> inRange_Except_Func =
            (unit) =>
            {
                // ユニットが自分なら無効
                if (this.Equals(unit))
                    return true;
                // ユニットが同じタグ内じゃない場合は無視
                if (unit.UnitTag != UnitTag)
                    return true;
                // 同じレーン内に存在しているか
                if (unit._IsInsideBaseMaster == false)
                {
                    // フラグの立っていない場合は、兵士が規定に達していない可能性があるため無視する
                    if (unit.LeaderChar == null)
                        return true;
                    // フラグの立っていない場合はレーン確認する
                    if (unit.LaneID != LaneID)
                        return true;
                }
                //--------------------------------
                // 索敵相手がWaitステートで自分をターゲットにしてるなら無視する
                if (unit._UnitState == eUNITSTATE.WAIT &&
                    unit._TargetUnit != null)
                {
                    // This skips a WAIT squad that targets this squad directly or through its own
                    // target, so two squads do not end up waiting on each other.
                    if (unit._TargetUnit.UniqueId == this.UniqueId)
                        return true;
                    if (unit._TargetUnit._TargetUnit != null &&
                        unit._TargetUnit._TargetUnit.UniqueId == this.UniqueId)
                        return true;
                }
                
                //--------------------------------
                // 索敵範囲内に存在するユニットか
                if (FindRangeInTargetController.IsInRange(this.transform.position, unit.transform.position, SearchRad) == true)
                {
                    Vector3 targetVec = unit.transform.position - transform.position;
                       
                    // 迎撃システム導入のため、ターゲットを背後なら優先順位下げるように導入。
                    float calculationResult = Vector3.Dot(this.transform.forward, targetVec);
                    // A dot product of zero or less means the other squad is level or behind. For
                    // example, forward (0,0,1) and an offset of (0,0,-3) give -3, so that squad is
                    // excluded.
                    if (calculationResult <= 0)
                        return true;

                    //--------------------------------
                    // 攻城戦

                    // 攻城状態で、拠点に攻めている。
                    if (unit._UnitState == eUNITSTATE.SIEGE)
                    {
                        // 攻めてる場所もインでないなら、無視
                        if (unit._TargetBase != null &&
                            unit._TargetBase.CheckSiegeArray() == true)
                            return true;
                    }
                    //--------------------------------
                    // それ以外のステート
                    return false;
                }
                //--------------------------------
                return true;
            };


        if (FindRangeInTargetController.FindNearestTargetInRange<CharacterUnit>(ref _TargetUnit, SystemBase<UnitController>.Instance.GetUnitList(_OwnTeam), inRange_Except_Func ))
        {
            SetUnitState(eUNITSTATE.WAIT);

            // The receiver sets TargetUnit from the id and forces WAIT with rev true.
            this.SendPhotonSyncData(PhotonSyncObject.SyncDataType.SetTarget, _TargetUnit);
        }
    }

    /// <summary>
    /// 次の目的地セットメソッド
    /// </summary>
    private void UpdateMove()
    {
        // Nothing moves unless the battle is in its main phase and no active soldier is
        // move-locked.
        if (CheckMoving() == false)
            return;

        if (_SelectNode == false)
        {
            // A non-owning peer cannot choose nodes itself, so it stands still until a
            // SelectedNode packet sets _SelectNode.
            if (SetNextMovePos() == false)
                return;
        }

        // Within MOVE_ROTATE of the node, the aim point is pushed toward SecondPos by (MOVE_ROTATE
        // - distance) * MOVE_ROTATE times the vector to SecondPos. For example, with MOVE_ROTATE 2
        // and a distance of 1.5 the factor is 1, so the squad cuts the corner.
        Vector3 _movOffsetPos = NextPos;
        float _mag = Vector3.Distance(transform.position, _movOffsetPos);

        //----------
        // ノードを通過したら、次のアクションへ移す動作を前に持ってくる
        if(_mag < SystemBase<UnitController>.Instance.MOVE_ROTATE)
        {
            float _divisionOffset = SystemBase<UnitController>.Instance.MOVE_ROTATE;
            Vector3 velocity = (SecondPos - transform.position);
            _movOffsetPos += (velocity * ((_divisionOffset - _mag) * _divisionOffset));
        }
        //----------

        //----------
        // 内部の移動データ更新
        _LanePos = Vector3.MoveTowards(_LanePos, NextPos, Speed * SingletonByMonoBehaviour<TimeController>.Instance.GetBattleDeltaTime());
        //----------

        // 0.1f以下の差なら、NextPosに向かい終了
        _mag = Vector3.Distance(_LanePos, NextPos);
        // Arrival is judged on the lane point, not the transform, within 0.1. On that frame the
        // transform does not move, and only the owner clears _SelectNode and broadcasts it.
        if (_mag < 0.1f)
        {
            ArrivedNode = true;
            // ローカルかオフライン or 対人戦ホストは次ノードへ移動可能に設定する
            if ( IsNetCommunicateSelfPlayer() == false )
                return;

            _SelectNode = false;
            SendPhotonSyncData(PhotonSyncObject.SyncDataType.SelectedNode);
            return;
        }
        else
        {
            //目的地に向く
            if (FinishNode == false)
                transform.LookAt(_movOffsetPos);
        }

        // 地形移動用に座標を一回移動する。
        LandingToGround(Define._layer_Field);

        // 移動
        transform.position = Vector3.MoveTowards(transform.position, _movOffsetPos, Speed * SingletonByMonoBehaviour<TimeController>.Instance.GetBattleDeltaTime());

    }

    /// <summary>
    /// 次に移動する場所をセットする。
    /// </summary>
    /// <returns></returns>
    bool SetNextMovePos()
    {
        // When the path is used up, the squad searches for bases once more and marks the node as
        // selected and finished. NextPos then stays clamped to the last node, and this branch runs
        // on every peer.
        if (_PosCount >= _NodeList.Count)
        {
            SearchBase();

            _SelectNode = true;
            FinishNode = true;
            return true;
        }
        // ローカルかオフライン or 対人戦ホストは次ノードへ移動可能に設定する
        if (IsNetCommunicateSelfPlayer() == false)
            return false;

        //自分の場所を記録
        if (_PosCount == 0)
        {
            // The first leg starts the lane point at the squad's current position. Later legs
            // start from the node just reached, read before _NextPosIndex advances.
            _LanePos = transform.position;
        }
        else
        {
            //ひとつ前の目的地設定
            _LanePos = NextPos;
        }
        //次と、次の次を設定
        _NextPosIndex = _PosCount;
        if (_PosCount < _NodeList.Count)
        {
            // For example, _PosCount 0 gives Next 0 and Second 1 and advances _PosCount to 1; the
            // next call gives Next 1 and Second 2.
            _SecondPosIndex = ++_PosCount;
        }

        _SelectNode = true;

        // Remote peers take these indices only if they are larger than their own, and they copy
        // _SelectNode as sent.
        SendPhotonSyncData(PhotonSyncObject.SyncDataType.SelectedNode);
        return true;
    }

    /// <summary>
    /// 攻城メソッド
    /// </summary>
    public void SetSiegePosition(float _rate, bool _fill = true)
    {
        // Slots 0–2 each get a point _rate units along their own forward from the squad position,
        // plus their UNIT_POS offset with Z set to zero. Republic negates that offset. Each
        // soldier is then given the siege flag.
        Vector3 pos = Vector3.zero;
        Vector3 multVec = Vector3.zero;
        Vector3 siegePos = Vector3.zero;
        int count = _UnitArray.Count;

        for (int i = 0; i < count; i++)
        {
            if (_UnitArray[i] == null)
                continue;
            switch (i)
            {
                case 0:
                    // Vec生成
                    siegePos = BattleDefine.UNIT_POS[0];
                    siegePos.z = 0;
                    pos = transform.position;
                    multVec = pos + _UnitArray[i].transform.forward * (_rate);
                    break;
                case 1:
                    siegePos = BattleDefine.UNIT_POS[1];
                    siegePos.z = 0;
                    multVec = pos + _UnitArray[i].transform.forward * (_rate);
                    break;
                case 2:
                    siegePos = BattleDefine.UNIT_POS[2];
                    siegePos.z = 0;
                    multVec = pos + _UnitArray[i].transform.forward * (_rate);
                    break;
            }

            // ベクトルを生成
            _UnitArray[i].SiegePos = multVec + (_OwnTeam != ChrDefine.UnitTeam.Republic ? siegePos : -siegePos);
            _UnitArray[i].SetChrFlag(CHRFLAG_SIEGE);
        }
    }

    /// <summary>
    /// ユニットを強制死亡させるメソッド
    /// </summary>
    public void ForceDeath_Unit(bool sync = true)
    {
        // The sync flag is passed to each live soldier; received Death packets call this with
        // false.
        foreach (UnitCore unit in _UnitArray)
        {
            if (unit == null)
                continue;
            unit.IndicationDeath(sync);
        }
    }

    /// <summary>
    /// 移動完了後の目標地点を指定したいときに使うメソッド。
    /// </summary>
    public void SetTargetBase(BaseCommon core)
    {
        // Only cores whose type is Base are accepted. Like SearchBase, it picks WAIT or SIEGE from
        // CheckSiegeArray and registers itself when it sieges.
        if (core == null || core.CharType != CharacterCore.CharacterType.Base)
            return;

        _TargetBase = core;

        if (_TargetBase.CheckSiegeArray() == false)
        {
            SetUnitState(eUNITSTATE.WAIT);
        }
        else
        {
            SetUnitState(eUNITSTATE.SIEGE);
            _TargetBase.SetSiegeArray(this);
        }
    }



    /// <summary>
    /// 自軍兵士が移動を実行できるか
    /// </summary>
    /// <returns></returns>
    bool CheckMoving()
    {
        // Inactive soldiers are ignored, so a hidden soldier with MOVE_LOCK does not block
        // movement.
        if (!BattleProcessController.IsBattleMain)
            return false;

        foreach (UnitCore unit in _UnitArray)
        {
            if (unit == null)
                continue;
            if (unit.gameObject.activeInHierarchy == false)
                continue;
            if (unit.CheckChrFlag(CHRFLAG_MOVE_LOCK))
                return false;
        }
        return true;
    }

    /// <summary>
    /// Characterの生存状態を優先して確認し、UnitStateの行動を決める
    /// </summary>
    void CheckUnitState()
    {
        // The leader check is skipped while spawning and during siege. In any other state, an
        // empty slot 0 calls NotLeader on each frame until the slot is filled.
        if ( _UnitState == eUNITSTATE.START ||  _UnitState == eUNITSTATE.NONE)
            return;
        if ( _UnitState == eUNITSTATE.SIEGE )       // この状態は、誰が死んでも続ける。
            return;
        if ( _UnitArray[0] == null )
            NotLeader();
    }

    /// <summary>
    /// メインメソッド
    /// </summary>
    void UpdateMain()
    {
        // 状態遷移
        CheckState();

        // ユニットの状態確認
        CheckUnitState();

        switch (_UnitState)
        {
            case eUNITSTATE.NONE:
                break;
            // On the host, spawning is held while the battle system is paused.
            case eUNITSTATE.START:					// 出撃
                //----------------------------------------
                // リザルト表示などで、止まっているときに指揮官が進むことを阻止する。
                if (PhotonController.IsHost == true &&
                    BattleSystemManager.IsPause == true)
                    break;
                //----------------------------------------
                CreateUnit();
                break;
            case eUNITSTATE.FORM:					// 隊列
                break;
            // MOVE and CHASE are the only states that do work here; other states change only
            // through CheckState or through the soldiers.
            case eUNITSTATE.MOVE:					// 移動
                SearchBase();
                SearchUnit();
                SearchFellow();
                UpdateMove();
                break;
            case eUNITSTATE.BATTLE:  // 攻撃中
                break;
            case eUNITSTATE.CHASE:
                SearchUnit();
                break;
            case eUNITSTATE.SIEGE:  // 攻城戦中
                break;
            case eUNITSTATE.WAIT:   // 待機中(移動状態の待機)
                break;
            case eUNITSTATE.FINISH:
                break;
            case eUNITSTATE.CUSTOM:
                break;
        }
    }

    /// <summary>
    /// ユニットの状態遷移処理
    /// </summary>
    void CheckState()
    {
		switch (_UnitState)
		{
			case eUNITSTATE.FORM:
                // FORM becomes MOVE once no soldier is adjusting and movement is allowed.
                if (CheckAdjust() == false && CheckMoving() == true)
				    SetUnitState(eUNITSTATE.MOVE);
				break;
			case eUNITSTATE.CHASE:
                {
                    // count starts at the slot count and drops for each slot that is null or lacks
                    // ESCAPE_FIGHTING. For example, with 3 such slots it reaches 0 on the third
                    // and the squad leaves CHASE; if any soldier still has the flag, the state
                    // stays CHASE.
                    int count = _UnitArray.Count;

                    foreach(UnitCore unit in _UnitArray)
                    {
                        if(unit != null && unit.CheckChrFlag(CHRFLAG_ESCAPE_FIGHTING))
                            continue;

                        count--;

                        if(count <= 0)
                        {
                            if(_TargetUnit != null)
                                SetUnitState(eUNITSTATE.BATTLE);
                            else if(CheckMoving() == true)
                                SetUnitState(eUNITSTATE.MOVE);
                        }
                    }
                }
                break;
			case eUNITSTATE.BATTLE:		// 戦闘中
                // 兵士が検知中は、真ん中ユニットは処理を行わない
                for (int i = 0; i < _UnitArray.Count; i++)
                {
                    if (_UnitArray[i] == null)
                        continue;
                    // While any soldier has its own player target, the squad does not re-check its
                    // target.
                    if (_UnitArray[i].TargetPlayer != null)
                        return;
                }

				// ユニットが生死状態か
				if (!SystemBase<UnitController>.Instance.CheckAliveUnit(_TargetUnit) || !SystemBase<UnitController>.Instance.CheckUnit_In_SearchRange(this, _TargetUnit))
				{
                    // MOVE中でないなら抜ける。
                    if (CheckMoving() == false)
                        return;

					// 以降ターゲットを指定しないように
					_TargetUnit = null;
					// localEulerAngles (0,0,0)
					ResetRotate_Soldier();
					SetUnitState(eUNITSTATE.MOVE);
				}
				else if (_TargetUnit != null && _TargetUnit.OwnTeam == OwnTeam)
				{
					_TargetUnit = null;
					ResetRotate_Soldier();
                    // MOVE中でないなら抜ける。
                    if (CheckMoving() == false)
                        return;
                    
					SetUnitState(eUNITSTATE.MOVE);
				}
				break;
			case eUNITSTATE.SIEGE:
				// When the siege base dies and movement is allowed, the siege flags are cleared,
				// the base is forgotten and the squad returns to MOVE.
				if (!SystemBase<BaseController>.Instance.CheckAliveBase(_TargetBase))
                {
                    // MOVE中でないなら抜ける。
                    if (CheckMoving() == false)
                        return;
                    // 陣形に戻る
                    ClrUnitFlag(CHRFLAG_SIEGE);
                    // 目標地点が設定してある場合は、ない状態から始める。
                    if (_TargetBase == null)
                    {
                        SetUnitState(eUNITSTATE.MOVE);
                        break;
                    }
                    else
                    {
                        // 次の拠点を抜かないように処理
                        _TargetBase = null;
                        SetUnitState(eUNITSTATE.MOVE);
                    }
                }
				// ベースが生死状態か
				if (_TargetBase != null && _TargetBase.GetSiegeArray[0] == null)
				{
					SetSiegePosition(1.5f);
					_TargetBase.FillSiegeArray();
				}
				break;
			case eUNITSTATE.WAIT:
				// 状態変更を自ブレイヤー通信コントロールするので、リモートの場合は、ターゲットが必要以上のことはしない。
				if (IsNetCommunicateSelfPlayer() == false)
					break;
				// 攻撃対象が破断したら、移動に戻る
				if (_TargetBase != null)
				{
					// ベースが生死状態か
					if (SystemBase<BaseController>.Instance.CheckAliveBase(_TargetBase) == false)
					{
                        // MOVE中でないなら抜ける。
                        if (CheckMoving() == false)
                            break;
                        // 次の拠点を抜かないように処理
                        _TargetBase = null;
						SetUnitState(eUNITSTATE.MOVE);
						break;
					}
					// 中央の誰かが攻城戦を行っていたら、移動ステートにする
					if(_TargetBase.CheckSiegeArray())
					{
						SetUnitState(eUNITSTATE.MOVE);
						break;
					}
				}
				// ユニットが存在しているか
				if (!SystemBase<UnitController>.Instance.CheckAliveUnit(_TargetUnit))
				{
					_TargetUnit = null;
					SetUnitState(eUNITSTATE.MOVE);
					break;
				}
				// その対象までの距離が索敵範囲より広いか
				if (FindRangeInTargetController.IsTargetInRange<CharacterUnit>(this, _TargetUnit, SearchRad) == false)
				{
					// 次のBattleになるよう状態を戻す
					_TargetUnit = null;
					SetUnitState(eUNITSTATE.MOVE);
				}
				break;
			// States outside the built-in set use CheckStateCustom, which does nothing unless
			// overridden.
			case eUNITSTATE.CUSTOM:
				// CharacterUnitのステートは、各CharacterUnit固有で処理することが多いが、
				// 特殊な条件を付ける場合に使用するValue
				// 基本的にサブクラスで処理する
				CheckStateCustom();
				break;
			case eUNITSTATE.FINISH:
				break;
		}
    }

    /// <summary>
    /// オンライン対人戦で、情報交換を行うべきプレイヤーか判定する
    /// </summary>
    public bool IsNetCommunicateSelfPlayer()
    {
        // オフラインなら必ずtrue
        if (SingletonByMonoBehaviour<BattleSystemManager>.Instance.IsOnlineBattle == false)
            return true;

        // An online battle without a live connection returns false, so this peer neither spawns
        // nor sends.
        if (PhotonController.IsOnline == false)
            return false;
        
        {//uniqueIdから生成プレイヤー取得
            // Bits 24–27 give the creating player; for example 0x03000010 gives 3. If that player
            // has disconnected, the host owns the squad; otherwise ownership means the id matches
            // the local player id.
            uint playerId = (UniqueId >> 24) & 15u;
            if (PhotonController.Instance.IsDisconnectPlayer((int)playerId))
            {// 切断したプレイヤーのカレント担当
                return PhotonController.IsHost;
            }
            else
            {
                if (playerId == SingletonByMonoBehaviour<BattleSystemManager>.Instance.PlayerId)
                    return true;
            }

            if (playerId != SingletonByMonoBehaviour<BattleSystemManager>.Instance.PlayerId)
                return false;
        }
        return true;
    }
    

    /// <summary>
    /// オンライン対人戦用の兵士情報同期送信メソッド
    /// </summary>
    public void SendPhotonSyncData(PhotonSyncObject.SyncDataType _type, params object[] args)
    {
        // Packets go out only online, only from the owning peer, and only when the squad has a
        // nonzero id.
        if (PhotonController.IsOnline == false)
            return;
        // 自プレイヤー通信中ではない場合は、情報同期用パケットを送信しない
        if (IsNetCommunicateSelfPlayer() == false)
            return;
        // 管理ユニットがない場合は、くくる対象が無いので、パケットを破棄する
        if (UniqueId <= 0)
            return;

        {
            // Fields are joined with "|" after the numeric type. For example, a Position packet
            // reads type|id|x|z|laneX|laneZ|rotY, with coordinates rounded down to 2 decimals and
            // rotation to whole degrees.
            StringBuilder _buffer = new StringBuilder();
            _buffer.Append((int)_type).Append("|");
            double _meta;
            switch(_type)
            {
                case PhotonSyncObject.SyncDataType.Position:
                    _buffer.Append(this.UniqueId).Append("|");                                      // 上位ビットに生成した隊長King or Queen
                    _meta = MyUtility.ToRoundDown(this.transform.position.x, 2);
                    _buffer.Append(_meta).Append("|");
                    _meta = MyUtility.ToRoundDown(this.transform.position.z, 2);
                    _buffer.Append(_meta).Append("|");
                    _meta = MyUtility.ToRoundDown(this._LanePos.x, 2);
                    _buffer.Append(_meta).Append("|");
                    _meta = MyUtility.ToRoundDown(this._LanePos.z, 2);
                    _buffer.Append(_meta).Append("|");
                    _meta = MyUtility.ToRoundDown(this.gameObject.transform.rotation.eulerAngles.y, 0);
                    _buffer.Append(_meta);
                    break;
                case PhotonSyncObject.SyncDataType.ChangeState:
                    _buffer.Append(this.UniqueId).Append("|");                                      // 上位ビットに生成した隊長King or Queen
                    _buffer.Append(args[0]);
                    break;
                case PhotonSyncObject.SyncDataType.SetTarget:
                    _buffer.Append(this.UniqueId).Append("|");                                      // 上位ビットに生成した隊長King or Queen
                    // Callers send SetTarget only after a target is set, because this line reads
                    // the target's id.
                    _buffer.Append(this._TargetUnit.UniqueId);
                    break;
                case PhotonSyncObject.SyncDataType.SelectedNode:
                    _buffer.Append(this.UniqueId).Append("|");                                      // 上位ビットに生成した隊長King or Queen
                    _buffer.Append(this._PosCount).Append("|");
                    _buffer.Append(this._NextPosIndex).Append("|");
                    _buffer.Append(this._SecondPosIndex).Append("|");
                    _buffer.Append(this._SelectNode);
                    break;
                case PhotonSyncObject.SyncDataType.CreateCharacter:
                    _buffer.Append(this.UniqueId);
                    _buffer.Append("|");
                    _buffer.Append(args[0]);
                    break;
                case PhotonSyncObject.SyncDataType.DestroyUnit:
                    _buffer.Append(this.UniqueId);
                    break;
                // Any other type is dropped without sending.
                default:
                    return;
            }

            PhotonController.Instance.SendSyncData(PhotonSyncDataType.UnitSync, _buffer.ToString());
        }
    }

    /// <summary>
    /// オンライン対人戦用の兵士情報同期受信メソッド
    /// </summary>
    public void RecvPhotonSyncData(PhotonSyncObject.SyncDataType _type, string[] _dataArray)
    {
        // An empty array is ignored. Fields are read with Parse, which throws on text that is not
        // a number.
        if (_dataArray.Length == 0)
            return;

        switch (_type)
        {
            case PhotonSyncObject.SyncDataType.CreateCharacter:
                bool isRetry = false;
                // More than 4 fields marks the packet as a retry, so the soldier is created
                // without TELEPO.
                if (_dataArray.Length > 4)
                {
                    isRetry = true;
                }

                CreateUnitSync(uint.Parse(_dataArray[3]), isRetry);
                break;
            case PhotonSyncObject.SyncDataType.Position:
                SyncPosition(_dataArray);
                break;
            case PhotonSyncObject.SyncDataType.ChangeState:
                SyncChangeState(MyRefretion.parseEnum<eUNITSTATE>(_dataArray[3]));
                break;
            case PhotonSyncObject.SyncDataType.DestroyUnit:
                SystemBase<UnitController>.Instance.RemoveUnit(this);
                break;
            case PhotonSyncObject.SyncDataType.SetTarget:
                TargetUnit = SystemBase<UnitController>.Instance.GetUnit(uint.Parse(_dataArray[3]));
                // rev true lets the received WAIT through even when the local copy is already in
                // WAIT.
                SetUnitState(eUNITSTATE.WAIT, true);
                break;
            case PhotonSyncObject.SyncDataType.SelectedNode:
                {
                    // Each index is taken only if it is larger than the local one, so older or
                    // reordered packets cannot move the path back. For example, a local _PosCount
                    // of 3 stays 3 when 2 arrives.
                    int result = (int)int.Parse(_dataArray[3]);
                    if (this._PosCount < result)
                        this._PosCount = result;
                    result = (int)int.Parse(_dataArray[4]);
                    if (this._NextPosIndex < result)
                        this._NextPosIndex = result;
                    result = (int)int.Parse(_dataArray[5]);
                    if (this._SecondPosIndex < result)
                        this._SecondPosIndex = result;
                    this._SelectNode = bool.Parse(_dataArray[6]);
                }
                break;
            case PhotonSyncObject.SyncDataType.Deploy:                      // 配備状態
                break;
            case PhotonSyncObject.SyncDataType.GeneralStatus:               // 状態ステータス
                // The received HP is applied to the first live soldier only.
                if (this.LeaderChar != null)
                {
                    int _HP = int.Parse(_dataArray[3]);
                    this.LeaderChar.HitPoint = _HP;
                }
                break;
            case PhotonSyncObject.SyncDataType.Death:                       // 死亡情報
                // つくったCharacterが勝手に自殺する。
                ForceDeath_Unit(false);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// 座標情報同期メソッド
    /// </summary>
    public void SyncPosition(string[] _dataArray)
    {
        // Position Y is set to 0; X and Z come from the packet. The lane point is replaced the
        // same way, and of the rotation only yaw is applied.
        if (_dataArray.Length < 4)
            return;
        int index = 3;

        Vector3 _SyncPos = Vector3.zero;
        _SyncPos.x = float.Parse(_dataArray[index++]);
        _SyncPos.z = float.Parse(_dataArray[index++]);
        transform.position = _SyncPos;

        _SyncPos = Vector3.zero;
        _SyncPos.x = float.Parse(_dataArray[index++]);
        _SyncPos.z = float.Parse(_dataArray[index++]);
        _LanePos = _SyncPos;

        Vector3 _SyncRot = Vector3.zero; 
        _SyncRot.y  = float.Parse(_dataArray[index++]);
        Vector3 _Rot = transform.eulerAngles;
        _Rot.y = _SyncRot.y;
        transform.eulerAngles = _Rot;
    }

    /// <summary>
    /// 状態変更同期メソッド
    /// </summary>
    public void SyncChangeState(eUNITSTATE state)
    {
        // A received START clears TELEPO on every live soldier. A received BATTLE that arrives in
        // CHASE plays the feedback.
        switch (state)
        {
            // ---------------------------
            // 固有の処理を行うメソッド
            case eUNITSTATE.START:  // Spawn
                for (int i = 0; i < _UnitArray.Count; i++)
                {
                    if (_UnitArray[i] == null)
                        continue;
                    _UnitArray[i].ClrChrFlag(CHRFLAG_TELEPO);
                }
                break;
            case eUNITSTATE.FORM:
                break;
            case eUNITSTATE.MOVE:
                break;
            case eUNITSTATE.CHASE:
                break;
            case eUNITSTATE.BATTLE: // Battle
                if (UnitState == eUNITSTATE.CHASE)
                    FeedBack_Soldier();
                break;
            case eUNITSTATE.SIEGE:
                break;
            case eUNITSTATE.WAIT:
                break;
            case eUNITSTATE.FINISH:
                break;
            case eUNITSTATE.CUSTOM:
                break;
            default:
                break;
                // ---------------------------
        }
        // 抜ける場合の処理
        if (_UnitState == eUNITSTATE.CHASE)
            ResetSoldier();

        // 変更する
        SetUnitState(state, true);
    }
    #region private method

    //-------------------------
    // 以降ターゲットを指定しないように
    // localEulerAngles (0,0,0)
    protected void ResetRotate_Soldier()
    {
        // Each soldier's local rotation goes back to zero, so it faces the squad's direction
        // again.
        foreach (UnitCore unit in _UnitArray)
        {
            if (unit == null)
                continue;
            unit.transform.localEulerAngles = Vector3.zero;
        }
    }

    protected void ResetSoldier()
    {
        UnitCore unit;
        for (int i = 0; i < _UnitArray.Count; i++)
        {
            unit = _UnitArray[i];
            if (unit == null)
                continue;

            // Each soldier is moved at once to the parent position plus the formation offset for
            // its slot index.
            unit.transform.position = _Parent.transform.position + SystemBase<UnitController>.Instance.GetUnitTopPosition(_OwnTeam, i);
            unit.ClrChrFlag(CHRFLAG_ESCAPE_FIGHTING);
        }
    }

    protected void FeedBack_Soldier()
    {
        foreach (UnitCore unit in _UnitArray)
        {
            if (unit == null)
                continue;

            // Called when a squad in CHASE moves to BATTLE, on both the owner and remote peers.
            unit.IndicationFeedBack();
        }
    }

    /// <summary>
    /// 拠点から最も近いノードを選択する。
    /// </summary>
    protected MyNode GetNearNode()
    {
        // Picks the nearest node by squared distance, skipping nodes whose Z lies past _LanePos.
        // For example, with Republic nodes listed at z 0, 10 and 20 and a lane z of 12, node 10 is
        // chosen and node 0 is trimmed. It returns null if no node qualifies.
        MyNode selectNode = null;
        float selectRange = float.MaxValue;
        foreach (MyNode node in _NodeList)
        {
            float distance = (_LanePos - node.GetPosition).sqrMagnitude;
            if (distance < selectRange)
            {
                // 進行方向(Z軸)的に場所確認が足りていないもの
                if (OwnTeam == ChrDefine.UnitTeam.Republic)
                {
                    if (_LanePos.z < node.GetPosition.z)
                        continue;
                }

                if (OwnTeam == ChrDefine.UnitTeam.Empire)
                {
                    if (_LanePos.z > node.GetPosition.z)
                        continue;
                }
                selectRange = distance;
                selectNode = node;
            } 
        }
        return selectNode;
    }

    /// <summary>
    /// 選んだノードまでのノードを削除する。
    /// </summary>
    protected void OptimisationNodeList(MyNode _node)
    {
        // If the node is not found (-1, including null) or is already first, the list is left as
        // it is. Otherwise every node before it is removed, so it becomes index 0.
        int count = (int)_NodeList.IndexOf(_node);
        if (count <= 0)
            return;
        _NodeList.RemoveRange(0, count);
    }

    /// <summary>
    /// UnitがnullでないUnitに対してflagを設定する
    /// </summary>
    protected void SetUnitFlag(uint flag)
    {
        // Only the first _UnitCount slots are visited.
        for (int i = 0; i < _UnitCount; i++)
        {
            if (_UnitArray[i] == null)
                continue;
            _UnitArray[i].SetChrFlag(flag);
        }
    }

    /// <summary>
    /// UnitがnullでないUnitに対してflagを削除する
    /// </summary>
    protected void ClrUnitFlag(uint flag)
    {
        for (int i = 0; i < _UnitCount; i++)
        {
            if (_UnitArray[i] == null)
                continue;
            _UnitArray[i].ClrChrFlag(flag);
        }
    }

    /// <summary>
    /// LaneのPosを地面に移動する。
    /// </summary>
    protected void LandingToGround(int layerMask)
    {
        // Casts a line from 0.5 above the squad to 5 below it on the given layer. On a hit the
        // transform is placed at the hit point; with no hit it stays where it was.
        Vector3 start = transform.position + StartOffset; // Y方向に+誤差分上げる
        Vector3 end = transform.position + EndOffset;  // 無限に下げる。

        if (Physics.Linecast(start, end, out mHitCheckObject, 1 << layerMask ) == true)
        {
            transform.position = mHitCheckObject.point;
            transform.AddLocalPosition(0,0.005f, 0);    // 地面に潜るので。
        }
    }

    private static readonly Vector3 StartOffset = new Vector3(0, 0.5f, 0);
    private static readonly Vector3 EndOffset = new Vector3(0, -5f, 0);
    /// <summary>
    /// The hit result is reused on every call.
    /// </summary>
    private RaycastHit mHitCheckObject = new RaycastHit();

    #endregion

    #region MonoBehaviourMethod

	protected virtual void Awake()
	{
		// Clears the targets and path and adds UnitMax null slots. _ProductTime starts at 10, so
		// the first spawn is not delayed.
		_NodeList.Clear();
		_TargetUnit = null;
        _TargetBase = null;
		_ProductTime = 10f;
		_UnitCount = 0;
		for (int i = 0;i < UnitMax;i ++)
			_UnitArray.Add(null);
	}

    // Update is called once per frame
    void Update()
    {
        // バトル制御及び、メニュー開いてる最中は処理を止める
        if (!BattleProcessController.IsBattleMain)
            return;
        // 処理を実行する
        UpdateMain();
    }

    #endregion
}
