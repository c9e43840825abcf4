/*
 * Singleton that holds the co-op stage chosen in the lobby, whether it is an event battle, and the
 * battle point counter used in ranking battles. A stage is picked either directly by index or, for
 * events, by a coroutine. That coroutine waits for the co-op stage list to load and matches a rule
 * id, showing a dialog and returning to stage select when nothing matches.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

internal class Lobby_CoopBattleConfig
	: SingletonByMonoBehaviour<Lobby_CoopBattleConfig>
{
	[SerializeField]
	private CoopStageData _SelectedStageData;
	public CoopStageData SelectedStage
	{
		get { return _SelectedStageData; }
	}

	private bool _IsEventBattle;
	public bool IsEventBattle
	{
		get { return _IsEventBattle; }
	}

	public void SelecteCoopStage(string stageIndex, bool eventBattle)
	{
		// The flag is written both to the shared battle setting state and to this instance.
		LLState_Lobby_BattleSetting.eventBattle = eventBattle;
		_IsEventBattle = eventBattle;

		_SelectedStageData =
			ILoadJsonUserNlib<LitJson.JsonData, CoopStageData>.GetInstance().Get(stageIndex);
	}

	/// EventBattleのIdを設定
	public static void SetEventStageId(string stageIndex)
	{
		// Runs on the BackGroundFrame instance because a static method cannot start a coroutine
		// itself, and this singleton may not exist yet.
		LocationEntityBase<BackGroundFrame>.getInstance().StartCoroutine(SetEventStageIdCoroutine(stageIndex));
	}

	private static IEnumerator SetEventStageIdCoroutine(string stageIndex)
	{
		// instance取得
		if (!Lobby_CoopBattleConfig.HasInstance())
		{
			Lobby_CoopBattleConfig.AttachToObject(LocationEntityBase<Lobby>.getInstance().gameObject, false);
		}
		// The stage list loader is re-added, and the loop below polls once per frame until its
		// instance exists and reports loaded.
		Instance.ReAddingComponent<LoadJsons_GetCoopStageList>();

		while (false == (ILoadJsonUserNlib<LitJson.JsonData, CoopStageData>.GetInstance() != null &&
			ILoadJsonUserNlib<LitJson.JsonData, CoopStageData>.GetInstance().isLoaded()))
			yield return null;

		var coopStagesList =
			ILoadJsonUserNlib<LitJson.JsonData, CoopStageData>.GetInstance().GetAll();
		// The index is parsed as an integer and compared with both rule ids of each stage; the
		// first stage whose easy or hard id matches wins.
		var intStageIndex = int.Parse(stageIndex);
		foreach (var stage in coopStagesList)
		{
			if (stage.Value.ruleIdEasy == intStageIndex)
			{
				SingletonByMonoBehaviour<Lobby_CoopBattleConfig>.Instance._SelectedStageData = stage.Value;
				yield break;
			}
			if (stage.Value.ruleIdHard == intStageIndex)
			{
				SingletonByMonoBehaviour<Lobby_CoopBattleConfig>.Instance._SelectedStageData = stage.Value;
				yield break;
			}
		}

		ShowNotHoldingDialog();
	}

	private static void ShowNotHoldingDialog()
	{
		var messages =
			Messages.get(LocationEntityBase<Lobby>.getInstance().transform, "CoopBattle.NotHolding").Split(',');

		// The first two message parts form the dialog text, and the third labels the done button.
		DialogController.setActive(new string[] { messages[0], messages[1] },
		new Dictionary<DialogController.selector, DialogController.Customize>()
		{
			{ DialogController.selector.DONE, new DialogController.Customize() {
				text = messages[2],
				action = () =>
				{
					if (! LobbyFooterController.IsFooterBackAndHomeOnly())
					{
						SystemBase<LobbyFooterController>.Instance.ChangeParametor("OUT");
					}
					APEvent_Lobby_ChildBase.changeState(typeof(LLState_Lobby_BattleStageSelect), true);
					DialogController.setActive(false);
				}
				} },
		}, DialogRequestManager.Request.RequestType.message);
	}

	private int _BP;
	public int BP
	{
		get { return _BP; }
		set { _BP = value; }
	}

	private int _BPMax;
	public int BPMax
	{
		get { return _BPMax; }
		set { _BPMax = value; }
	}

	private float _BPRecoverElapsedTime;
	public float BPRecoverElapsedTime
	{
		get { return _BPRecoverElapsedTime; }
		set { _BPRecoverElapsedTime = value; }
	}

	private float _BPRecoverTime;
	public float BPRecoverTime
	{
		get { return _BPRecoverTime; }
		set { _BPRecoverTime = value; }
	}

	private void UpdateBP()
	{
		if (_BP < _BPMax)
		{
			_BPRecoverElapsedTime += Time.deltaTime;
		}

		// Elapsed time only grows below the max; at the recover time one point is added and the
		// timer restarts. With BPRecoverTime 60 and BP 2 of 5, BP reaches 3 after 60 seconds. With
		// BPRecoverTime 0, the check passes every frame.
		if (_BPRecoverElapsedTime >= _BPRecoverTime)
		{
			if (_BP < _BPMax)
			{
				_BP += 1;
			}

			_BPRecoverElapsedTime = 0f;
		}
	}

	private void Update()
	{
		if (LLState_Lobby_BattleSetting.rankingBattle)
		{
			UpdateBP();
		}
	}
}
