using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// シナリオ終了の登録: records that scenario m_senario_id is played. onFinish gets the result (the
/// scenario file to play); a non-zero data_status goes to onWarning instead.
/// </summary>
public class LoadJsons_PlayScenario : ILoadJsonUserNlib<JsonData_PlayScenario, PlayScenarioResult>
{
	public enum DataStatus
	{
		none = 0,
	}

	public int m_senario_id;
	public Action<PlayScenarioResult> onFinish;
	public Action<DataStatus> onWarning;

	int data_status;

	public override string getMyApiName() { return ApiTarget.Name.PlayScenario.ToString(); }

	protected override Dictionary<string, object> getNlibPostParameter()
	{
		Dictionary<string, object> param = new Dictionary<string, object>();
		param.Add("scenario_id", m_senario_id);
		return param;
	}

	public override void OnDataStatus(int status)
	{
		data_status = status;
		base.OnDataStatus(status);
	}

	public override void OnLoad()
	{
		if (data_status != (int)DataStatus.none)
		{
			if (onWarning != null)
			{
				onWarning((DataStatus)data_status);
			}
		}
		else if (onFinish != null)
		{
			onFinish(data.Count > 0 ? data.First().Value : null);
		}
		base.OnLoad();
	}

	/// <summary>
	/// Shows the message of the status (title, body and button label, comma separated).
	/// </summary>
	public static void WarningMessage(DataStatus status)
	{
		Transform tf = LocationEntityBase<Lobby>.getInstance() != null
			? LocationEntityBase<Lobby>.getInstance().transform
			: LocationEntityBase<BackGroundFrame>.getInstance().transform;
		string[] messages = Messages.get(tf, string.Format("LoadJsons_PlayScenario.{0}", status)).Split(',');
		DialogController.setActive(new string[] { messages[0], messages[1] }, new Dictionary<DialogController.selector, DialogController.Customize> {
			{ DialogController.selector.OK, new DialogController.Customize {
					text = messages[2],
					action = () => { DialogController.setActive(false); }
				}
			}
		}, DialogRequestManager.Request.RequestType.message);
	}
}
