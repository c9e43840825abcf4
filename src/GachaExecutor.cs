/*
 * Runs one lottery draw from the lottery screen. Execute picks the setting for the chosen group
 * and raises the screen mask. It then shows a confirm dialog built from localized text, and only
 * the left button starts the server request. The request component answers through GachaResult or
 * OnAPIWarning. GachaResult reloads profile and monster data and masks into the result state,
 * while OnAPIWarning shows the warning and reloads the top menu. The mask is lowered on cancel, on
 * warning and after a result, and _IsApiError makes a result that arrives after a warning be
 * ignored.
 */
using System.Collections.Generic;
using UnityEngine;

using Request = DialogRequestManager.Request;

public class GachaExecutor : MonoBehaviour
{
	/// <summary>
	/// Passed to every ScreenMaskController.setActive call here, so this class raises and lowers
	/// its own mask entry.
	/// </summary>
	private const string GachaExecutorMayKey="GachaExecutorMayKey"; 
	bool _IsApiError = false;
	GachaMainResult _GachaResultValue = null;
	/// <summary>
	/// Set by Execute and read later by InternalCall_ExecuteAPI and TransitionGachaResult, so it
	/// must stay set until the result state is built.
	/// </summary>
	GachaSettingData _ExecuteData = null;
	GachaTopMenu _TopMenu = null;
	public GachaTopMenu TopMenu{
		get{
			return _TopMenu;
		}
		set{ 
			_TopMenu = value;
		}
	}

	void InternalCall_ExecuteAPI()
	{
		// Cleared before each request, so a warning from an earlier run doesn't make this run's
		// result be dropped.
		_IsApiError = false;
		// ReAddingComponent gives a fresh request component on the lobby screen object for each
		// draw; type and id are copied from _ExecuteData, which Execute must have set first.
		LoadJsons_GachaMain container_open = LocationEntityBase<Lobby_Gasha>.getInstance().gameObject.ReAddingComponent<LoadJsons_GachaMain>();
		container_open.gacha_type = _ExecuteData.type;
		container_open.container_num = _ExecuteData.gachaId;
		container_open.onFinish = GachaResult;
		container_open.onWarning=OnAPIWarning;
		GachaTopMenu.AwakeEnclosureId = _ExecuteData.enclosureId;
	}
	void OnAPIWarning(LoadJsons_GachaMain.DataStatus status)
	{
		LoadJsons_GachaMain.WarningMessage(status);
		// Makes GachaResult ignore a result delivered after this warning.
		_IsApiError = true;
		ScreenMaskController.setActive(false,GachaExecutorMayKey);
		SystemBase<LobbyFooterController>.Instance.ExecuteUnLock();
		_TopMenu.GachaReload();
	}
	void GachaResult(GachaMainResult val)
	{
		if(_IsApiError==true)
		{//staticにするといろいろ面倒な状態になるので、特別にlocalに持つ
			return;
		}
		_GachaResultValue = val;
		// The points spent and the drawn parts come from the server, as after a shop purchase.
		OwnerProfileManager.Reload(OwnerProfileManager.reloadtype.ownerprofile_noachive);
		MonsterManager.Reload(false);

		// The mask callback reaches TransitionGachaResult by its name as a string, so renaming
		// that method breaks the move to the result screen.
		OneTimeMaskManager.InMask(typeof(LLState_Lobby_GachaResult), 0f, null, new EventDelegate(this, "TransitionGachaResult"));

		ScreenMaskController.setActive(false,GachaExecutorMayKey);
	}
	void TransitionGachaResult()
	{
		// Going back from the result screen returns to the lottery screen state.
		APEvent_Lobby_GachaResult._BeckState = typeof(LLState_Lobby_Gasha);
		BackGroundFrame.additive_state = new LLState_Lobby_GachaResult(_GachaResultValue,_ExecuteData,false);
		APEvent_Lobby_ChildBase.changeState(typeof(LLState_Lobby_GachaResult),true);
		LobbyFooterController.SetVisibilty(false);
	}
	public void Execute(GachaEnclosureData data,GachaEnclosureData.GachaGroupIdType type ) 
	{
		string[] texts=null;
		ScreenMaskController.setActive(true,GachaExecutorMayKey);

		switch (type)
		{
			case GachaEnclosureData.GachaGroupIdType.Normal :
				_ExecuteData = data.Normal;
				break;
			case GachaEnclosureData.GachaGroupIdType.Continuous :
				_ExecuteData = data.Continuous;
				break;
			case GachaEnclosureData.GachaGroupIdType.Compensation :
				_ExecuteData = data.Compensation; 
				break;
		}
		// Only the Compensation message also gets the current paid points and the balance after
		// paying; with 500 owned and a cost of 300 it is filled with 500 and 200. The message key
		// is "LotteryExecute_" followed by the group name.
		if (type == GachaEnclosureData.GachaGroupIdType.Compensation)
		{
			int now =	ParameterUserProfile.OwnerProfile.paidPoint;
			int next = now-_ExecuteData.cost;
			// The message must split into at least four comma-separated parts: the first two are
			// the dialog body, the third and fourth the button labels.
			texts = Messages.get (LocationEntityBase<Lobby_Gasha>.getInstance().transform, StringExtension.Replacement("LotteryExecute_{0}", new object[]{type}), new object[]{_ExecuteData.cost, _ExecuteData.name ,now,next}).Split (',');
		} else 
		{
			texts = Messages.get (LocationEntityBase<Lobby_Gasha>.getInstance().transform, StringExtension.Replacement("LotteryExecute_{0}", new object[]{type}), new object[]{_ExecuteData.cost, _ExecuteData.name }).Split (',');
		}


		Dictionary<DialogController.selector,DialogController.Customize> dialoglist = new Dictionary<DialogController.selector, DialogController.Customize>();
		dialoglist.Add(DialogController.selector.LEFT, new DialogController.Customize
		{
			text = texts[2],
			action = ()=>
			{
				// The request starts only after the dialog has finished closing, through its close
				// callback.
				DialogController.setActive(false,()=>
				{
					InternalCall_ExecuteAPI();
				});
			},
		});
		dialoglist.Add(DialogController.selector.RIGHT, new DialogController.Customize{  text =texts[3],
			action=()=>
			{
				// Cancel undoes what Execute set up: closes the dialog, unlocks the footer and
				// lowers the mask.
				DialogController.setActive(false,null);
				SystemBase<LobbyFooterController>.Instance.ExecuteUnLock();
				ScreenMaskController.setActive(false,GachaExecutorMayKey);
			},
		});
		DialogController.setActive (new string[]{ texts [0], texts [1] }, dialoglist, Request.RequestType.message);
	}
}
