using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Mission list of one tab: the list is read when the tab is shown, and one row is built per
/// mission of the tab's type (missionType: normal takes type 0, any other the positive types), from
/// the grid's first child. Rows are ordered by mission id, ascending or (after ReverseOrder)
/// descending; the sort layer ("sort") only confirms or cancels. Rewards are received one by one or
/// all at once. The tab shown last is the instance.
/// </summary>
public class MissionListBase<T> : MonoBehaviour, IMissionListView where T : MissionScrollItem
{
	static MissionListBase<T> instance = null;

	UIGrid _Grid;
	GameObject _ItemOrigin;
	GameObject _SortLayer;
	List<T> _Items = new List<T>();
	bool _IsDescending;
	bool _IsReceiving;
	LoadJsons_GetMissionList _Loader;

	public MissionDetail.MissionType missionType;

	public static MissionListBase<T> GetInstance()
	{
		return instance;
	}

	public void ShowSortLayer()
	{
		if (_SortLayer != null)
		{
			_SortLayer.SetActive(true);
		}
	}

	public void SortOrder()
	{
		SortCancel();
		Reposition();
	}

	public void SortCancel()
	{
		if (_SortLayer != null)
		{
			_SortLayer.SetActive(false);
		}
	}

	public void ReverseOrder()
	{
		_IsDescending = !_IsDescending;
		Reposition();
	}

	/// <summary>
	/// Receives the rewards of every cleared mission in one request.
	/// </summary>
	public void GetAllItem()
	{
		var cleared = _Items.Select(c => c.Item).Where(c => c.data != null && c.data.status == MissionDetailData.MissionStatus.Cleared).ToList();
		Receipt(cleared);
	}

	public void ExecGetItem(MissionItemList missionItemData)
	{
		if (missionItemData.data == null || missionItemData.data.status != MissionDetailData.MissionStatus.Cleared)
		{
			return;
		}
		Receipt(new List<MissionItemList> { missionItemData });
	}

	/// <summary>
	/// Ids are joined with "*" and reward names with newlines, in the same order. As the mission
	/// list does, the profile is read again and a dialog tells the result; after a received reward
	/// the list is read again at its button.
	/// </summary>
	void Receipt(List<MissionItemList> list)
	{
		if (_IsReceiving || list.Count == 0)
		{
			return;
		}
		_IsReceiving = true;
		LoadJsons_ReceiptMissionReward receipt = gameObject.AddComponent<LoadJsons_ReceiptMissionReward>();
		receipt.mission_detail_id = string.Join("*", list.Select(c => int.Parse(c.data.index).ToString()).ToArray());
		receipt.reward_name = string.Join("\n", list.Select(c => c.detail.reward).ToArray());
		bool failure = false;
		receipt.onFinish = (api, reward) => {
			OwnerProfileManager.Reload(OwnerProfileManager.reloadtype.ownerprofile_noitem);
			// The mission list's messages (its screen's table): the reward names, or the refusal.
			string[] message = Messages.get(LocationEntityBase<Lobby_MissionList>.getInstance().transform, failure ? "MissionList.bReceivesFailure" : "MissionList.Release", reward).Split(',');
			DialogController.setActive(message, () => {
				DialogController.setActive(false);
				_IsReceiving = false;
				if (!failure)
				{
					Load();
				}
			});
		};
		receipt.onDataStatus = (status) => {
			failure = status == (int)LoadJsons_ReceiptMissionReward.DataStatus.no_reward || status == (int)LoadJsons_ReceiptMissionReward.DataStatus.received_reward;
		};
	}

	void Load()
	{
		if (_Loader != null)
		{
			Destroy(_Loader);
		}
		_Loader = gameObject.AddComponent<LoadJsons_GetMissionList>();
		_Loader.onFinish = Build;
	}

	/// <summary>
	/// Builds one row for each mission of the list that has a master row of the tab's type.
	/// </summary>
	void Build(Dictionary<string, MissionDetailData> list)
	{
		foreach (var item in _Items)
		{
			item.gameObject.RemoveSelfImmediate();
		}
		_Items.Clear();

		if (_ItemOrigin == null)
		{
			return;
		}
		foreach (MissionDetailData data in list.Values)
		{
			MissionDetail detail = MissionDetailGetter.GetMissionDetail(data.index);
			if (detail == null || (missionType == MissionDetail.MissionType.normal ? detail.mission_type != 0 : detail.mission_type <= 0))
			{
				continue;
			}
			GameObject row = FactoryPrefab.Create(_ItemOrigin, _Grid.gameObject);
			row.SetActive(true);
			T item = row.AddComponent<T>();
			item.SetMissionItem(new MissionItemList { detail = detail, data = data }, this);
			_Items.Add(item);
		}
		Reposition();
	}

	void Reposition()
	{
		var ordered = _IsDescending
			? _Items.OrderByDescending(c => int.Parse(c.Item.data.index)).ToList()
			: _Items.OrderBy(c => int.Parse(c.Item.data.index)).ToList();
		// The grid lays the rows out by name, so each row is named after its place.
		for (int i = 0; i < ordered.Count; i++)
		{
			ordered[i].gameObject.name = i.ToString("0000");
		}
		if (_Grid != null)
		{
			_Grid.sorting = UIGrid.Sorting.Alphabetic;
			_Grid.Reposition();
		}
	}

	protected virtual void Awake()
	{
		_Grid = GetComponentInChildren<UIGrid>(true);
		if (_Grid != null && _Grid.transform.childCount > 0)
		{
			_ItemOrigin = _Grid.transform.GetChild(0).gameObject;
			_ItemOrigin.SetActive(false);
		}
		_SortLayer = gameObject.FindDeep("sort", true);
		SortCancel();
	}

	protected virtual void OnEnable()
	{
		instance = this;
		Load();
	}

	protected virtual void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}
}
