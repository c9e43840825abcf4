/*
 * Forwards sort, order, bulk receive and sort panel taps on the normal mission tab to the shared
 * MissionListBase<MissionScrollItem> instance.
 */
using UnityEngine;

internal class APEvent_Lobby_MissionListNormal : APEvent_Lobby_ChildBase
{
	/// <summary>
	/// ソートボタンをタップ時
	/// </summary>
	public void OnSort()
	{
		// GetInstance is fetched on every tap. The limited tab's handlers use the same call, so
		// both tabs act on whatever list it returns.
		MissionListBase<MissionScrollItem>.GetInstance().ShowSortLayer();
	}

	/// <summary>
	/// 降順昇順ボタンをタップ時
	/// </summary>
	public void OnOrder()
	{
		MissionListBase<MissionScrollItem>.GetInstance().ReverseOrder();
	}
	
	/// <summary>
	/// 一括受け取りボタンをタップ時 
	/// </summary>
	public void OnGetAllItem()
	{
		MissionListBase<MissionScrollItem>.GetInstance().GetAllItem();
	}

	/// <summary>
	/// ソートパネルのOKボタンをタップ時
	/// </summary>
	public void OnSortOK()
	{
		MissionListBase<MissionScrollItem>.GetInstance().SortOrder();
	}

	/// <summary>
	/// ソートパネルのキャンセルボタンをタップ時
	/// </summary>
	public void OnSortCancel()
	{
		MissionListBase<MissionScrollItem>.GetInstance().SortCancel();
	}
}
