/*
 * Requests the battle score for a room. IsSkip marks a response whose data status or result code
 * is not zero.
 */
using System.Collections.Generic;
using LitJson;

public class LoadJsons_GetBattleScore : ILoadJsonUserNlib<JsonData, BattleScoreData>
{

    private string m_RoomId;

    public int data_status;

	private bool m_IsSkip = false;
	public bool IsSkip{
		get{ return m_IsSkip;}
	}

    public string RoomId { set { m_RoomId = value; } }

    public override void OnDataStatus(int status)
    {
        // Keeps the status so OnLoad can test it after the base load.
        data_status = status;
    }

    public override void OnLoad()
    {
        base.OnLoad();

        // Once set, IsSkip stays true for the life of this object.
        if(data_status != 0 || response_container.result_code != 0)
        {
			m_IsSkip = true;
			Debug.Log("********* SKIP!!!! *************");
        }
    }

    public override string getMyApiName() 
    { 
        return ApiTarget.Name.GetBattleScore.ToString(); 
    }

    protected override Dictionary<string, object> getNlibPostParameter()
    {
        Dictionary<string, object> paramA = new Dictionary<string, object>();
        paramA.Add("room_id", m_RoomId);
        return paramA;
    }
}
