using UnityEngine;

/// <summary>
/// The ID connect screen of the title: the number and connection code typed in its fields end
/// the link (LoadJsons_ConnectCodeEnd), and this device becomes the account linked; back at the
/// title, the next tap logs in as it. Its fields register themselves as the takeover screen's do.
/// </summary>
internal class APEvent_AndAppConnect : APEvent_Takeover
{
	private void Event_AndAppConnect_Decide()
	{
		if (DialogController.IsActiveDialog)
		{
			return;
		}
		LoadJsons_ConnectCodeEnd connect = gameObject.AddComponent<LoadJsons_ConnectCodeEnd>();
		connect.uid = m_uid.value;
		connect.code = m_code.value;
		connect.OnErrorDelegete = () => { DispResult(DispNum(connect.error != null ? 0 : (int)LoadJsons_ConnectCodeEnd.data_status), null); };
		connect.OnSucceedDelegete = () =>
		{
			Account.TakeOver(connect.Get<ConnectCodeEnd>("0").gameuserId);
			DispResult(1, () => { APEvent_Takeover.BackToTitle<LLState_AndAppConnect>(); });
		};
	}

	/// <summary>
	/// The message of a refused status: 3 no such code, 4 the code expired, 5 any other (also an
	/// error reply, given as 0).
	/// </summary>
	private static int DispNum(int status)
	{
		switch ((LoadJsons_ConnectCodeEnd.DataStatus)status)
		{
			case LoadJsons_ConnectCodeEnd.DataStatus.andapp_not_find_code: return 3;
			case LoadJsons_ConnectCodeEnd.DataStatus.andapp_code_expired:  return 4;
			default:                                                       return 5;
		}
	}

	/// <summary>
	/// Element dispnum of the screen's result message (0 title, 1 done, 2 the button, then the
	/// errors), closed by its button, which then runs ok.
	/// </summary>
	private static void DispResult(int dispnum, System.Action ok)
	{
		string[] info = Messages.get(LocationEntityBase<AndAppConnect>.getInstance().transform, "APEvent_AndAppConnect.DispResult").Split(',');
		APEvent_Takeover.ShowResult(info, dispnum, ok);
	}
}
