using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// ガチャ: draws gacha gacha_type (container_num is the container slot or gacha id, virtual_ticket
/// a ticket bought in a bundle). onFinish gets the result; a non-zero data_status goes to
/// onWarning instead.
/// </summary>
public class LoadJsons_GachaMain : ILoadJsonUserNlib<JsonData_GachaMain, GachaMainResult>
{
	/// <summary>
	/// The server's answers; WarningMessage shows "LoadJsons_GachaMain.{name}".
	/// </summary>
	public enum DataStatus
	{
		none = 0,
		under_cost = 400001,		// 支払うポイント・チケットが足りない
		inventory_over = 400002,	// 所持枠がいっぱい
		equipment_over = 400003,	// 装備枠がいっぱい
	}

	public int gacha_type;
	public int container_num;
	public int virtual_ticket;

	public Action<GachaMainResult> onFinish;
	public Action<DataStatus> onWarning;

	int data_status;

	public override string getMyApiName() { return ApiTarget.Name.GachaMain.ToString(); }

	protected override Dictionary<string, object> getNlibPostParameter()
	{
		Dictionary<string, object> param = new Dictionary<string, object>();
		param.Add("gacha_type", gacha_type);
		param.Add("container_num", container_num);
		param.Add("virtual_ticket", virtual_ticket);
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
		string[] messages = Messages.get(tf, string.Format("LoadJsons_GachaMain.{0}", status)).Split(',');
		DialogController.setActive(new string[] { messages[0], messages[1] }, new Dictionary<DialogController.selector, DialogController.Customize> {
			{ DialogController.selector.OK, new DialogController.Customize {
					text = messages[2],
					action = () => { DialogController.setActive(false); }
				}
			}
		}, DialogRequestManager.Request.RequestType.message);
	}
}
