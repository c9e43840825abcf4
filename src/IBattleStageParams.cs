/*
 * Declares the stage info record and an abstract base whose subclasses fill info in SetStage, then
 * update it in Refresh.
 */
using UnityEngine;

public class StageInfo{
	public string stage_name;
	//ステージ設定情報
	public int max_turn;
}

public abstract class IBattleStageParams : InterfaceBSP{
	/// <summary>
	/// ステージ情報のインスタンス
	/// </summary>
	public StageInfo info;

	/// <summary>
	/// バトルを実行するために必要な情報をセットするメソッド
	/// </summary>
	protected abstract void SetStage (int num);

	public abstract void Refresh();

	/// <summary>
	/// The base constructor ignores num, so subclasses must call SetStage themselves.
	/// </summary>
	public IBattleStageParams(int num){

	}

}
