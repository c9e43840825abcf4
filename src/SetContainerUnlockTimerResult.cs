using UnityEngine;

using LitJson;

//-------
// Container 型情報
// @max_battle_container_stock_num = int 装備可能欄
// @battle_container_1 = int バトルコンテナ1
// @battle_container_status_1 = int バトルコンテナ1開放済み
// @battle_container_2 = int バトルコンテナ2
// @battle_container_status_2 = int バトルコンテナ2間開放済み
// @battle_container_3 = int バトルコンテナ3
// @battle_container_status_3 = int バトルコンテナ3間開放済み
// @battle_container_4 = int バトルコンテナ4
// @battle_container_status_4 = int バトルコンテナ4間開放済み
// @unlock_target_num = int 開放対象間
// @unlock_remaining_time = int 開放残りタイム
//-------
public class SetContainerUnlockTimerResult
{
	public int max_battle_container_stock_num = 0;
	
	public int battle_container_1 = 0;
	public int battle_container_status_1 = 0;
	
	public int battle_container_2 = 0;
	public int battle_container_status_2 = 0;
	
	public int battle_container_3 = 0;
	public int battle_container_status_3 = 0;
	
	public int battle_container_4 = 0;
	public int battle_container_status_4 = 0;
	
	public int unlock_target_num = 0;
	public int unlock_remaining_time = 0;

	/// <summary>
	/// Copies each field from the response. Every key must be present and hold an int, or LitJson
	/// throws before the object exists.
	/// </summary>
	public SetContainerUnlockTimerResult(JsonData v)
	{
		// Four container slots follow, each a value with its status, then the unlock target and
		// its remaining time.
		max_battle_container_stock_num = (int)v["max_battle_container_stock_num"];
		
		battle_container_1 = (int)v["battle_container_1"];
		battle_container_status_1 = (int)v["battle_container_status_1"];
		
		battle_container_2 = (int)v["battle_container_2"];
		battle_container_status_2 = (int)v["battle_container_status_2"];
		
		battle_container_3 = (int)v["battle_container_3"];
		battle_container_status_3 = (int)v["battle_container_status_3"];
		
		battle_container_4 = (int)v["battle_container_4"];
		battle_container_status_4 = (int)v["battle_container_status_4"];
		
		unlock_target_num = (int)v["unlock_target_num"];
		unlock_remaining_time = (int)v["unlock_remaining_time"];
	}

}
