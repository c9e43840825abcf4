using UnityEngine;

/// <summary>
/// One row of a mission list: the mission's name, reward and progress. Its receive button hands
/// the entry to the list, and shows only while the reward can be received.
/// </summary>
public class MissionScrollItem : ScrollViewItemBase
{
	MissionItemList _Item;
	IMissionListView _ListView;

	public MissionItemList Item
	{
		get { return _Item; }
	}

	public void SetMissionItem(MissionItemList item, IMissionListView listView)
	{
		_Item = item;
		_ListView = listView;

		setLabel("Label_mission_name", item.detail.content);
		setLabel("Label_remuneration", item.detail.reward);
		if (item.data != null)
		{
			// Shows progress such as "3/5".
			setLabel("Label_situation", string.Format("{0}/{1}", item.data.clearCount, item.data.needClearCount));
		}

		Transform release = transform.Find("btn_release");
		if (release != null)
		{
			NGUITools.SetActive(release.gameObject, item.data != null && item.data.status == MissionDetailData.MissionStatus.Cleared);
		}
	}

	void OnReleaseButton()
	{
		if (_Item != null && _ListView != null)
		{
			_ListView.ExecGetItem(_Item);
		}
	}

	protected override void awakeControll()
	{
		setEventTrigger("btn_release", "OnReleaseButton");
	}
}
