using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The takeover screen of the title: the takeover ID and code typed in its fields are checked
/// (LoadJsons_TakeoverCheck), then the takeover is ended on this device (LoadJsons_TakeoverEnd),
/// which becomes the account taken over; back at the title, the next tap logs in as it.
/// </summary>
internal class APEvent_Takeover : AttachPrefabEvent_Base
{
	/// <summary>
	/// Static, as in the name screens: each field registers itself in Start, while the decide
	/// button is another instance.
	/// </summary>
	protected static UIInput m_uid;

	protected static UIInput m_code;

	private void Start()
	{
		if (name.Equals("field_uid"))
		{
			m_uid = gameObject.GetComponentInChildren<UIInput>();
		}
		else if (name.Equals("field_code"))
		{
			m_code = gameObject.GetComponentInChildren<UIInput>();
		}
	}

	private void Event_Takeover_Decide()
	{
		if (DialogController.IsActiveDialog)
		{
			return;
		}
		string uid = m_uid.value;
		string code = m_code.value;
		LoadJsons_TakeoverCheck check = gameObject.AddComponent<LoadJsons_TakeoverCheck>();
		check.uid = uid;
		check.code = code;
		check.OnErrorDelegete = () => { DispError(check.error != null ? 0 : LoadJsons_TakeoverCheck.data_status); };
		check.OnSucceedDelegete = () =>
		{
			LoadJsons_TakeoverEnd end = gameObject.AddComponent<LoadJsons_TakeoverEnd>();
			end.uid = uid;
			end.code = code;
			end.OnErrorDelegete = () => { DispError(end.error != null ? 0 : LoadJsons_TakeoverEnd.data_status); };
			end.OnSucceedDelegete = () =>
			{
				Account.TakeOver(end.Get<TakeOverEnd>("0").gameuserId);
				DispResult(1, () => { BackToTitle<LLState_Takeover>(); });
			};
		};
	}

	/// <summary>
	/// The message of a refused status: 3 same_id, 4 out_of_period, 5 any other (unknown_error, or
	/// an error reply, given as 0).
	/// </summary>
	private static void DispError(int status)
	{
		int dispnum;
		switch ((LoadJsons_TakeoverCheck.DataStatus)status)
		{
			case LoadJsons_TakeoverCheck.DataStatus.same_id:       dispnum = 3; break;
			case LoadJsons_TakeoverCheck.DataStatus.out_of_period: dispnum = 4; break;
			default:                                               dispnum = 5; break;
		}
		DispResult(dispnum, null);
	}

	/// <summary>
	/// Element dispnum of the screen's result message (0 title, 1 done, 2 the button, then the
	/// errors), closed by its button, which then runs ok.
	/// </summary>
	private static void DispResult(int dispnum, Action ok)
	{
		string[] info = Messages.get(LocationEntityBase<Takeover>.getInstance().transform, "APEvent_Takeover.DispResult").Split(',');
		ShowResult(info, dispnum, ok);
	}

	internal static void ShowResult(string[] info, int dispnum, Action ok)
	{
		var buttons = new Dictionary<DialogController.selector, DialogController.Customize>() {
			{ DialogController.selector.center, new DialogController.Customize() {
				text = info[2],
				action = () => {
					DialogController.setActive(false);
					if (ok != null)
					{
						ok();
					}
				}
			} }
		};
		DialogController.setActive(info[0], info[dispnum], buttons);
	}

	/// <summary>
	/// Closes the screen's state over the title, as the title's back button does.
	/// </summary>
	internal static void BackToTitle<T>() where T : ILocationLoaderOnState
	{
		var addition = LocationEntityBase<BackGroundFrame>.getInstance().getAdditionStateInstance<T>();
		LocationEntityBase<BackGroundFrame>.RemoveLocation(addition);
	}
}
