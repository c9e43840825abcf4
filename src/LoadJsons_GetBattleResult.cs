/*
 * Requests the battle result for a room and, once it is loaded, sets BackGroundFrame's container
 * flags from the result's container status.
 */
using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine.Assertions;

public class LoadJsons_GetBattleResult : ILoadJsonUserNlib<JsonData, BattleResultData>
{
    private string _RoomId;

    public string RoomId { set { _RoomId = value; } }

    private void SetBattleResultContainerInfo(bool _goto_containerroom,bool _getnewcontaiiner,int _index_getnewcontainer_place) {
        BackGroundFrame.GoToContainerRoom = _goto_containerroom;
        BackGroundFrame.IsGetNewContainer = _getnewcontaiiner;
        BackGroundFrame.IndexGetNewContainerPlace = _index_getnewcontainer_place;
    }

    public override void OnLoad() {
        base.OnLoad();

        // Needs at least one loaded row; on an empty set First throws.
        BattleResultData data = GetAll().First().Value;

        // GET goes to the container room with a new container in slot containerGetNumber. NOTGET
        // stays out with slot -1, and FULL goes to the room with no new container and slot -2. Any
        // other code logs an error and is treated like NOTGET.
        switch ((ContainerGetStatus)data.containerGetStatus) {
            case ContainerGetStatus.GET:
                Debug.Log("Get");
                SetBattleResultContainerInfo(true,true,data.containerGetNumber);
                break;
            case ContainerGetStatus.NOTGET:
                Debug.Log("NotGet");
                SetBattleResultContainerInfo(false, false, -1);
                break;
            case ContainerGetStatus.FULL:
                Debug.Log("FULL");
                SetBattleResultContainerInfo(true, false, -2);
                break;
            default:
                Debug.LogError("不正なパラメータです");
                SetBattleResultContainerInfo(false,false,-1);
                break;
        }
    }

    public override string getMyApiName() { return ApiTarget.Name.GetBattleResult.ToString(); }

    protected override Dictionary<string, object> getNlibPostParameter()
    {
        Dictionary<string, object> paramA = new Dictionary<string, object>();
        paramA.Add("room_id", _RoomId);
        return paramA;
    }
    /// <summary>
    /// Values are 0, 1 and 2 in declared order and must match containerGetStatus numbers from the
    /// server.
    /// </summary>
    public enum ContainerGetStatus {
        GET,
        NOTGET,
        FULL,
    }
}
