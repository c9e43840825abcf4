/*
 * Requests event reward information for one event, posting the event code and reading the reply as
 * RewardInfoData.
 */
using System.Collections.Generic;
using LitJson;

public class LoadJsons_GetEventRewardInfo : ILoadJsonUserNlib<JsonData, RewardInfoData>
{
    private int _EventCode;

    public int EventCode { set { _EventCode = value; } }

    public override string getMyApiName()
    {
        return ApiTarget.Name.GetEventRewardInfo.ToString();
    }

    protected override Dictionary<string, object> getNlibPostParameter()
    {
        var param = new Dictionary<string, object>();
        param.Add("event_code", _EventCode);
        return param;
    }
}
