/*
 * Asks the server which battle results are waiting to be received, posting nothing. Each reply
 * carries battle log ids, and the data status code is kept in data_status.
 */
using System.Collections.Generic;
using LitJson;

public class LoadJsons_GetReceivableBattleResult : ILoadJsonUserNlib<JsonData, ReceivableBattleResult>
{
    public int data_status;

    public override void OnDataStatus(int status)
    {
        data_status = status;
    }

    public override string getMyApiName()
    {
        return ApiTarget.Name.GetReceivableBattleResult.ToString();
    }

    protected override Dictionary<string, object> getNlibPostParameter()
    {
        return new Dictionary<string, object>();
    }
}
