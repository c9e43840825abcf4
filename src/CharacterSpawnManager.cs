/*
 * Keeps a list of spawn-location components under one "Spawn" parent object, runs each one every
 * frame during the main battle phase, and mirrors the creation of locations to other peers through
 * Photon sync messages. A local call to the position overload creates the object, sends a create
 * message tagged 29, then attaches and registers the component. A peer receiving tag 29 rebuilds
 * the object from the message fields and registers it through the GameObject overload, which sends
 * nothing. Messages with any other tag go to the registered location whose UniqueId matches field
 * 2. IDs come from one shared creation counter.
 */
using System.Collections.Generic;
using static ChrDefine;
using UnityEngine;

/// <summary>
/// キャラクターのスポーン地点管理.
/// </summary>
public class CharacterSpawnManager : SingletonByMonoBehaviour<CharacterSpawnManager>
{
    /// <summary>
    /// 作成カウンター.
    /// </summary>
    private ushort _CreateCount = 0;

    /// <summary>
    /// スポーン地点オブジェクトの親.
    /// </summary>
    private GameObject _RootObject;

    /// <summary>
    /// スポーン地点のリスト.
    /// </summary>
    private List<CharacterSpawnLocation> _LocationList = new List<CharacterSpawnLocation>();

    /// <summary>
    /// ユニークIDを発行します.
    /// </summary>
    /// <returns>ユニークID.</returns>
    /// <param name="team">自分のチーム.</param>
    private uint GetUniqueId(UnitTeam team)
    {
        //フォーマット
        // (0~19|20~22|24,25|26,27|28,29,30,31)
        // [0~19] : _CreateCount
        // [24,25] : プレイヤーのTeam番目
        // [28,29,30,31] : 自分のTeam

        uint id = (uint)_CreateCount & (uint)((1 << 20) - 1);

        id |= (uint)team << 28;
        if (SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar != null)
        {
            id |= SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar.UniqueID << 24;
        }

        // The value handed back is the counter after the increment, so the first location gets 1
        // and the creation methods can use 0 for "nothing created"; because the counter is a
        // ushort it wraps to 0 after 65535 increments.
        _CreateCount++;
        return _CreateCount;
    }

    /// <summary>
    /// 開始処理.
    /// </summary>
    private void Start()
    {
        // Both creation paths parent new objects under this root, so they depend on Start having
        // run first.
        _RootObject = new GameObject("Spawn");
        _RootObject.SetParent(this, false);

        // Without a Photon controller no receive callback is registered; locations created locally
        // still work.
        if (PhotonController.Instance == null)
        {
            return;
        }

        PhotonController.Instance.SetReceiveDataCallback(PhotonSyncDataType.SpawnSync, ReceiveSyncData);
    }

    /// <summary>
    /// 更新処理.
    /// </summary>
    void Update()
    {
        // Outside the main battle phase no location is updated.
        if (BattleProcessController.IsBattleMain == false)
        {
            return;
        }

        for (int i = 0; i < _LocationList.Count; i++)
        {
            // Null entries are skipped; a destroyed Unity component also compares equal to null
            // here.
            if (_LocationList[i] == null)
            {
                continue;
            }

            _LocationList[i].UpdateMain();
        }
    }

    /// <summary>
    /// 同期データ受信時のコールバック.
    /// </summary>
    /// <param name="parametar">受信した値.</param>
    private void ReceiveSyncData(string[] parametar)
    {
        int commandType = 0;
        uint uniqueId = 0;

        try
        {
            // Field 1 holds the command type; field 0 is not read by this method.
            commandType = int.Parse(parametar[1]);
            // 29 is the create tag written by SendCreateSpawnSyc; those messages carry a position
            // instead of an ID and are handled separately.
            if (commandType == 29)
            {
                ReceiveSyncDataOnCreateSpawn(parametar);
                return;
            }

            // For every other command, field 2 is the target location's ID. Only the first match
            // receives the message, and a message with no match is dropped.
            uniqueId = uint.Parse(parametar[2]);

            for (int i = 0; i < _LocationList.Count; i++)
            {
                if (_LocationList[i] == null)
                {
                    continue;
                }

                if (_LocationList[i].UniqueId != uniqueId)
                {
                    continue;
                }

                // The whole array is passed on, so the location parses its own fields.
                _LocationList[i].ReceiveSyncData((PhotonSyncObject.SyncDataType)commandType, parametar);
                break;
            }
        }
        catch (System.Exception e)
        {
            // Parse errors and missing fields are logged, and the message is then ignored.
            PhotonController.PhotonLog(PhotonController.PhotonLogLevel.Exception, e);
        }
    }

    /// <summary>
    /// スポーン地点を作成するとき用の同時データ受信時のコールバック.
    /// </summary>
    /// <param name="parameter">受信した値.</param>
    private void ReceiveSyncDataOnCreateSpawn(string[] parameter)
    {
        Vector3 position = new Vector3();
        // The indexes are one higher than the positions in the sender's format string: 29 at 1,
        // x/y/z at 2–4, team at 5, mstId at 6, lane at 7, interval at 8.
        position.x = float.Parse(parameter[2]);
        position.y = float.Parse(parameter[3]);
        position.z = float.Parse(parameter[4]);

        UnitTeam team = (UnitTeam)int.Parse(parameter[5]);
        string mstId = parameter[6];
        int laneId = int.Parse(parameter[7]);
        float interval = float.Parse(parameter[8]);

        // The name uses the counter value before the ID is issued.
        GameObject target = new GameObject("Spawn" + _CreateCount);
        target.SetParent(_RootObject, false);
        target.transform.SetPosition(position);

        // Calls the GameObject overload directly, which skips the tutorial check and does not send
        // again.
        CreateSpawnLocation(target, team, mstId, laneId, interval);
    }

    /// <summary>
    /// スポーン地点を作成時の同時データの送信.
    /// </summary>
    /// <param name="targetPosition">ターゲットのポジション.</param>
    /// <param name="team">自分のチーム.</param>
    /// <param name="mstId">敵機体のMstID.</param>
    /// <param name="laneId">Route_LaneMstID.</param>
    /// <param name="interval">スポーン間隔.</param>
    private void SendCreateSpawnSyc(Vector3 targetPosition, UnitTeam team, string mstId, int laneId, float interval)
    {
        // When offline nothing is sent, and only the local copy exists.
        if (PhotonController.IsOnline == false)
        {
            return;
        }

        // The values are joined with '|' in the order ReceiveSyncDataOnCreateSpawn reads them.
        PhotonController.Instance.SendSyncData(PhotonSyncDataType.SpawnSync
            , StringExtension.Replacement("{0}|{1}|{2}|{3}|{4}|{5}|{6}|{7}", new object[]
            {
                  29    //「作成」を指すインディケータ。ReceiveSyncDataも参照
                , targetPosition.x
                , targetPosition.y
                , targetPosition.z
                , (int)team
                , mstId
                , laneId
                , interval
            }));
    }

    /// <summary>
    /// スポーン地点を作成.
    /// </summary>
    /// <returns>ユニークID.</returns>
    /// <param name="target">スポーン地点とするオブジェクト.</param>
    /// <param name="team">自分のチーム.</param>
    /// <param name="mstId">敵機体のMstID.</param>
    /// <param name="laneId">Route_LaneMstID.</param>
    /// <param name="interval">スポーン間隔.</param>
    public uint CreateSpawnLocation(GameObject target, UnitTeam team, string mstId, int laneId, float interval)
    {
        // A non-positive interval returns 0 without adding a component. The target object is left
        // as it was.
        if (interval <= 0)
        {
            return 0;
        }

        if (target == null)
        {
            // A null target throws, but only after the interval check has passed.
            throw new System.ArgumentNullException("target is null");
        }

        CharacterSpawnLocation script = target.AddComponent<CharacterSpawnLocation>();
        // GetUniqueId advances the shared counter, so each successful call consumes one count.
        script.Initialize(GetUniqueId(team), team, mstId, laneId, interval);

        // Registration makes the location part of the Update loop, sync routing and
        // DestroySpawnLocation lookups.
        _LocationList.Add(script);

        return script.UniqueId;
    }

    /// <summary>
    /// スポーン地点を作成.
    /// </summary>
    /// <returns>ユニークID.</returns>
    /// <param name="targetPosition">新しくオブジェクトを作成する場合は必要.</param>
    /// <param name="team">自分のチーム.</param>
    /// <param name="mstId">敵機体のMstID.</param>
    /// <param name="laneId">Route_LaneMstID.</param>
    /// <param name="interval">スポーン間隔.</param>
    public uint CreateSpawnLocation(Vector3 targetPosition, UnitTeam team, string mstId, int laneId, float interval)
    {
        //インスタンスが存在しないならreturn
        if (!SingletonByMonoBehaviour<BattleSystemManager>.HasInstance() || SingletonByMonoBehaviour<BattleSystemManager>.Instance.IsTutorialBattle )
        {
            // With no battle manager, or in a tutorial battle, nothing is created or sent, and 0
            // is returned.
            return 0;
        }


        // The interval is checked here, before the object is created or anything is sent, so an
        // invalid interval leaves nothing behind on any peer.
        if (interval <= 0)
        {
            return 0;
        }

        GameObject target = new GameObject("Spawn" + _CreateCount);
        target.SetParent(_RootObject, false);
        target.transform.SetPosition(targetPosition);

        // The message is sent before local registration. Each peer's copy takes its ID from that
        // peer's own counter.
        SendCreateSpawnSyc(targetPosition, team, mstId, laneId, interval);

        return CreateSpawnLocation(target, team, mstId, laneId, interval);
    }

    /// <summary>
    /// スポーン地点を削除.
    /// </summary>
    /// <param name="uniqueId">ユニークID.</param>
    /// <param name="componentOnly">コンポーネントのみ削除.</param>
    public void DestroySpawnLocation(uint uniqueId, bool componentOnly = false)
    {
        // An ID equal to or above the current list count is rejected with
        // ArgumentOutOfRangeException before any search.
        if (uniqueId < 0 || uniqueId >= _LocationList.Count)
        {
            throw new System.ArgumentOutOfRangeException(StringExtension.Replacement("uniqueId is out of range on _LocationList. uniqueId:{0} Count:{1}", new object[] { uniqueId, _LocationList.Count }));
        }

        for (int i = 0; i < _LocationList.Count; i++)
        {
            if (_LocationList[i] == null)
            {
                continue;
            }

            if (_LocationList[i].UniqueId != uniqueId)
            {
                continue;
            }

            // With componentOnly, RemoveSelfImmediate is called on the component alone and the
            // GameObject stays under the root; otherwise it is called on the whole GameObject.
            if (componentOnly == true)
            {
                _LocationList[i].RemoveSelfImmediate();
            }
            else
            {
                _LocationList[i].gameObject.RemoveSelfImmediate();
            }

            // The entry is removed and the loop breaks at once, so the index never goes stale and
            // at most one entry is removed.
            _LocationList.RemoveAt(i);
            break;
        }
    }
}
