/*
 * Singleton that keeps the training stage picked in the lobby, looked up by stage index from the
 * loaded training stage data.
 */
using UnityEngine;
using LitJson;

internal class Lobby_TrainingBattleConfig
	: SingletonByMonoBehaviour<Lobby_TrainingBattleConfig>
{
	[SerializeField]
	private TrainingStageData _SelectedStageData;
	public TrainingStageData SelectedStage
	{
		get { return _SelectedStageData; }
	}

	private bool _IsAdventure;
	public bool IsAdventure
	{
		get { return _IsAdventure; }
	}

	private bool _IsClear;
	public bool IsClear
	{
		get { return _IsClear; }
	}

	public void SelecteTrainingStage(string stageIndex)
	{
		_SelectedStageData =
			ILoadJsonUserNlib<LitJson.JsonData, TrainingStageData>.GetInstance().Get(stageIndex);
	}
}
