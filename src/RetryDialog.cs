/*
 * Shows a reconnection dialog whose texts and buttons depend on a RetryStep. Initialize shows the
 * dialog, switches the step and restarts a 15-second interval. Update then acts on the Connecting
 * and Success steps. While Connecting, it reports a timeout to the battle manager and disconnects
 * when the interval runs out, or hides the dialog once the end-battle request step has finished.
 * While Success, it hides the dialog when the own team's connection check passes. For the master
 * client in a running coop battle, it also counts a reconnect and settles the battle. Once the
 * step is Error, Initialize and SetRestartButton ignore further calls.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RetryDialog : SingletonByMonoBehaviour<RetryDialog>
{
	public enum RetryStep
	{
		None,
		Connecting,
		Error,
		Success,
		Max,
		BattleEnd
	}

	private const float TIMELIMIT = 15f;

	private const string RetryMaskKey = "RetryDialogMaskKey";

	private RetryDialog.RetryStep _NowStep;

	private UILabel _RetryTitle;

	private UILabel _RetryText;

	private GameObject _Loading;

	private UIButton _TitleButton;

	private UIButton _RestartButton;

	/// <summary>
	/// Error code passed to OnBattleErrorByRetry when the Connecting step times out.
	/// </summary>
	private int RetryTimeOut = 10002;

	private IntervalController _DisConnectInterval = new IntervalController(15f);

	public void Start()
	{
		this._RetryTitle = base.gameObject.GetComponentFromTarget<UILabel>("Label_title", false, false);
		this._RetryText = base.gameObject.GetComponentFromTarget<UILabel>("Label_text", false, false);
		this._TitleButton = base.gameObject.GetComponentFromTarget<UIButton>("btn_title", false, false);
		this._RestartButton = base.gameObject.GetComponentFromTarget<UIButton>("btn_restart", false, false);
		this._Loading = base.gameObject.FindDeepest("loading", 10, true);
		this._DisConnectInterval.UseGameTime = false;
		// The dialog and all its buttons start hidden; Initialize shows the dialog with the parts
		// its step needs.
		base.gameObject.SetActive(false);
		this._TitleButton.SetActive(false);
		this._RestartButton.SetActive(false);
		this._Loading.SetActive(false);
	}

	public void Initialize(RetryDialog.RetryStep step)
	{
		// Error is final: no later step replaces it. BattleEnd shows the same text but does not
		// block later calls this way.
		if (this._NowStep == RetryDialog.RetryStep.Error)
		{
			return;
		}
		base.gameObject.SetActive(true);
		this._TitleButton.SetActive(false);
		this._RestartButton.SetActive(false);
		this._Loading.SetActive(false);
		this._NowStep = step;
		// Each step change restarts the timeout, so Connecting gets a full interval from the
		// moment it is entered.
		this._DisConnectInterval.UpdateReset();
		switch (this._NowStep)
		{
		case RetryDialog.RetryStep.Connecting:
		{
			// Each message is split on commas into the title (part 0) and the body (part 1).
			string[] array = Messages.get(LocationEntityBase<QuestMainMenu>.getInstance().transform, "PhotonController.RetryConnecting", null).Split(new char[]
			{
				','
			});
			this._RetryTitle.text = array[0];
			this._RetryText.text = array[1];
			this._Loading.SetActive(true);
			break;
		}
		case RetryDialog.RetryStep.Error:
		{
			string[] array = Messages.get(LocationEntityBase<QuestMainMenu>.getInstance().transform, "PhotonController.RetryFail", null).Split(new char[]
			{
				','
			});
			this._RetryTitle.text = array[0];
			this._RetryText.text = array[1];
			this._TitleButton.SetActive(true);
			break;
		}
		case RetryDialog.RetryStep.Success:
		{
			// The success text takes MaxRetryCount as a format argument.
			string[] array = Messages.get(LocationEntityBase<QuestMainMenu>.getInstance().transform, "PhotonController.RetrySuccess", new object[]
			{
				PhotonController.Instance.MaxRetryCount
			}).Split(new char[]
			{
				','
			});
			this._RetryTitle.text = array[0];
			this._RetryText.text = array[1];
			this._RestartButton.SetActive(true);
			break;
		}
		case RetryDialog.RetryStep.Max:
		{
			string[] array = Messages.get(LocationEntityBase<QuestMainMenu>.getInstance().transform, "PhotonController.RetryConnectionMax", null).Split(new char[]
			{
				','
			});
			this._RetryTitle.text = array[0];
			this._RetryText.text = array[1];
			this._TitleButton.SetActive(true);
			break;
		}
		case RetryDialog.RetryStep.BattleEnd:
		{
			string[] array = Messages.get(LocationEntityBase<QuestMainMenu>.getInstance().transform, "PhotonController.RetryFail", null).Split(new char[]
			{
				','
			});
			this._RetryTitle.text = array[0];
			this._RetryText.text = array[1];
			this._TitleButton.SetActive(true);
			break;
		}
		}
	}

	public void SetRestartButton()
	{
		if (this._NowStep == RetryDialog.RetryStep.Error)
		{
			return;
		}
		// Shows the Success step with the restart button, unless the dialog is already in the
		// Error step.
		RetryDialog.Instance.Initialize(RetryDialog.RetryStep.Success);
	}

	private void Update()
	{
		if (this._NowStep == RetryDialog.RetryStep.Connecting)
		{
			if (this._DisConnectInterval.UpdateTime(false))
			{
				if (SingletonByMonoBehaviour<BattleSystemManager>.HasInstance())
				{
					// The error is reported only when a battle manager exists, but the server is
					// disconnected in either case.
					SingletonByMonoBehaviour<BattleSystemManager>.Instance.OnBattleErrorByRetry(this.RetryTimeOut, RetryDialog.RetryStep.Error);
				}
				PhotonController.Instance.DisconnectServer();
			}
			else if (SingletonByMonoBehaviour<BattleSystemManager>.HasInstance())
			{
				// The dialog hides itself once the end-battle request step has finished, since a
				// reconnect is then no longer needed.
				if (BattleProcessController.CheckFinishProcess(BattleProcessStep.RequestEndBattleAPI))
				{
					base.gameObject.SetActive(false);
				}
			}
		}
		else if (this._NowStep == RetryDialog.RetryStep.Success)
		{
			if (!SingletonByMonoBehaviour<ObjectPlayer>.HasInstance())
			{
				return;
			}
			bool flag = SingletonByMonoBehaviour<ObjectPlayer>.Instance.CheckConnectionOwnTeam();
			if (flag)
			{
				base.gameObject.SetActive(false);
			}
			if (SingletonByMonoBehaviour<BattleSystemManager>.HasInstance())
			{
				// Only the master client in the main phase of a coop battle that is not yet
				// finished settles the battle for a disconnection.
				if (BattleProcessController.IsBattleMain && SingletonByMonoBehaviour<BattleSystemManager>.Instance.IsCoopBattle && PhotonNetwork.isMasterClient)
				{
					if (!BattleProcessController.IsBattleFinish)
					{
						Dictionary<string, int> userReconnectCounter = SingletonByMonoBehaviour<BattleSystemManager>.Instance.UserReconnectCounter;
						string nickName = SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar.NickName;
						// The player's nickname must already be a key; the dictionary indexer
						// throws for an unknown key.
						userReconnectCounter[nickName] = userReconnectCounter[nickName] + 1;
						SingletonByMonoBehaviour<BattleScoreManager>.Instance.FinishReason = LoadJsons_EndBattle.FinishReason.DisConnection;
						SingletonByMonoBehaviour<BattleSystemManager>.Instance.BattleSettled();
						base.gameObject.SetActive(false);
					}
				}
			}
		}
	}
}
