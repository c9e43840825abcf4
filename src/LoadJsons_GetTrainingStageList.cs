/*
 * Requests the training stage list, sending no parameters. Each TrainingStageData in the response
 * gives a stage's name, image, training id and its adventure and clear flags.
 */
using LitJson;
using System.Collections.Generic;

/// <summary>
/// 訓練場のクエスト一覧を取得する
/// </summary>
public class LoadJsons_GetTrainingStageList : ILoadJsonUserNlib<JsonData, TrainingStageData>
{
	#region ILoadJson 実装
	
	public override string getMyApiName() { return ApiTarget.Name.GetTrainingStageList.ToString(); }
	protected override Dictionary<string, object> getNlibPostParameter()
	{
		// An empty dictionary, so the request sends no fields.
		Dictionary<string, object> nd = new Dictionary<string, object>();
		return nd;
	}

	#endregion ILoadJson 実装
}

/// <summary>
/// 訓練場のクエストデータ
/// </summary>
[System.Serializable]
public class TrainingStageData : ISetting
{
	public string stageName;
	public string stageImg;
	public int trainingId;
	public bool isAdventure;
	public bool isClear;
}
