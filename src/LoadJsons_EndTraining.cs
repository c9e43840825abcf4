/*
 * Reports the end of a training session to the EndTraining API. It posts the training id and end
 * status unencrypted, and the reply is read as TrainingResultData.
 */
using System.Collections.Generic;
using LitJson;

public class LoadJsons_EndTraining : ILoadJsonUserNlib<JsonData, TrainingResultData>
{
    private int _Training_Id;
    private int _End_Status;

    public int Training_Id { set { _Training_Id = value; } }
    public int End_Status { set { _End_Status = value; } }

    public override string getMyApiName() { return ApiTarget.Name.EndTraining.ToString(); }

    protected override Dictionary<string, object> getNlibPostParameter()
    {
        Dictionary<string, object> paramA = new Dictionary<string, object>();
        paramA.Add("training_id", _Training_Id);
        // Both values are posted as plain integers; unset ones go as 0.
        paramA.Add("end_status", _End_Status);
        return paramA;
    }
}
