using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Story tab of the mission list: one row per story the user has unlocked (a cleared entry of the
/// story list), built from the grid's first child. A row carries the "new" mark until its story has
/// been played. The story list is read each time the tab is shown, and the rows are built once it
/// is read.
/// </summary>
public class MissionListUIGridStory : MonoBehaviour
{
	static MissionListUIGridStory instance = null;

	UIGrid _Grid;
	GameObject _ItemOrigin;
	Dictionary<int, GameObject> _Rows = new Dictionary<int, GameObject>();
	HashSet<int> _Played = new HashSet<int>();
	LoadJsons_StoryViewerList _Loader;

	public static MissionListUIGridStory GetInstance()
	{
		return instance;
	}

	/// <summary>
	/// Builds the rows again from the story list.
	/// </summary>
	public void Reload()
	{
		foreach (var row in _Rows.Values)
		{
			row.RemoveSelfImmediate();
		}
		_Rows.Clear();

		var stories = ISettingGetter<StoryViewerList>.GetAll();
		if (stories == null || _ItemOrigin == null)
		{
			return;
		}
		foreach (StoryViewerList story in stories.Values)
		{
			if (story.cleared == 0)
			{
				continue;
			}
			int id = int.Parse(story.index);
			GameObject row = FactoryPrefab.Create(_ItemOrigin, _Grid.transform, id.ToString(), true);
			row.SetActive(true);
			row.AddComponent<MissionItemStory>().SetMissionItem(new MissionDataListStory { mstId = id });
			_Rows[id] = row;
			SetNewMark(id);
		}
		_Grid.Reposition();
	}

	/// <summary>
	/// Marks the story as played, which takes the "new" mark off its row.
	/// </summary>
	public void PlayedMissionStory(int id)
	{
		_Played.Add(id);
		SetNewMark(id);
	}

	void SetNewMark(int id)
	{
		GameObject row;
		if (!_Rows.TryGetValue(id, out row))
		{
			return;
		}
		Transform mark = row.transform.Find("new");
		if (mark != null)
		{
			NGUITools.SetActive(mark.gameObject, !_Played.Contains(id));
		}
	}

	void Awake()
	{
		instance = this;
		_Grid = GetComponentInChildren<UIGrid>(true);
		if (_Grid != null && _Grid.transform.childCount > 0)
		{
			_ItemOrigin = _Grid.transform.GetChild(0).gameObject;
			_ItemOrigin.SetActive(false);
		}
	}

	void OnEnable()
	{
		if (_Loader != null)
		{
			Destroy(_Loader);
		}
		_Loader = gameObject.AddComponent<LoadJsons_StoryViewerList>();
		_Loader.actionOnLoad += Reload;
	}

	void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}
}
