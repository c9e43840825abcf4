/*
 * Requests the co-op stage list as CoopStageData rows, posting no parameters.
 */
using System.Collections.Generic;
using LitJson;

public class LoadJsons_GetCoopStageList : ILoadJsonUserNlib<JsonData, CoopStageData>
{
    public override string getMyApiName()
    {
        return ApiTarget.Name.GetCoopStageList.ToString();
    }

    protected override Dictionary<string, object> getNlibPostParameter()
    {
        return new Dictionary<string, object>();
    }

}
