/*
 * Requests a ranking list for a given mode and records the reply's data status. The nested
 * DataStatus hides the base enum and names 2000002 data_missing.
 */
using System.Collections.Generic;
using LitJson;

public class LoadJsons_GetRankingList : ILoadJsonUserNlib<JsonData, RankingData>
{
    public int data_status;

    private int _Mode;

    public int Mode { set { _Mode = value; } }

    public new enum DataStatus
    {
        data_missing = 2000002
    }

    public override string getMyApiName()
    {
        return ApiTarget.Name.GetRankingList.ToString();
    }

    protected override Dictionary<string, object> getNlibPostParameter()
    {
        Dictionary<string, object> paramA = new Dictionary<string, object>();
        paramA.Add("mode", _Mode);
        return paramA;
    }

    public override void OnDataStatus(int status)
    {
        // Unlike its neighbours, this class defines no OnLoad, so only this status is kept.
        data_status = status;
    }
}
