/*
 * Calls the friend-room matching API with no parameters and keeps the roomId and teamId from the
 * response, which callers read through RoomId and TeamId.
 */
using UnityEngine;
using LitJson;
using System.Collections.Generic;

public class LoadJsons_MatchingFriendRoom : ILoadJsonUserNlib<JsonData, JsonData>
{
    private string _RoomId;

    public string RoomId
    {
        get
        {
            return _RoomId;
        }
    }

    private int _TeamId;

    public int TeamId
    {
        get
        {
            return _TeamId;
        }
    }

    protected override void setParamExtensionParseBefore(ref JsonData val)
    {
        // Both keys must be present: roomId as a string and teamId as an int. They are read before
        // the base parse runs.
        _RoomId = (string)val["roomId"];
        _TeamId = (int)val["teamId"];
        base.setParamExtensionParseBefore(ref val);
    }

    protected override Dictionary<string, object> getNlibPostParameter()
    {
        return new Dictionary<string, object>();
    }

    public override string getMyApiName()
    {
        return ApiTarget.Name.MatchingFriendRoom.ToString();
    }

    /// <summary>
    /// OnLoad and OnError only pass through to the base class.
    /// </summary>
    public override void OnLoad()
    {
        base.OnLoad();
    }

    public override void OnError(object message)
    {
        base.OnError(message);
    }
}
