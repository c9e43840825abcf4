/*
 * Edits a player's stamp slots. Prefab callbacks attach the collection area, the stamp list view
 * and the slot items, and the slots are then filled from the owner profile's comma-separated
 * stampSetting. Choosing a slot and then clicking a stamp puts that stamp there, swapping it with
 * another slot that already holds it. Any change sets _IsChanged, and OnDisable reads that flag to
 * decide whether to send. AttachListController waits for AttachCollectionArea, so the two may
 * arrive in either order.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class Lobby_OtherStampSetting : Lobby_Basic<Lobby_OtherStampSetting>
{
	[SerializeField] private ListViewControllerByStamp _ListController;

	[SerializeField] private GameObject _ListItemBase;

	[SerializeField] private UIWidget _CollectionArea;

	[SerializeField] private SelectStampItem _SelectedStamp;

	[SerializeField] private List<SelectStampItem> _SelectStampList;

	[SerializeField] private bool _IsChanged;

	/// <summary>
	/// Lists the index of each filled slot in slot order, skipping empty ones; for example, [s1,
	/// empty, s3] gives [s1.index, s3.index]. Returns null before any slot list is attached.
	/// </summary>
	public string[] StampIds {
		get {
			if(_SelectStampList == null)
			{
				return null;
			}
			return _SelectStampList.Where(stamp => { return stamp.Stamp != null; }).Select(stamp => { return stamp.Stamp.index; }).ToArray();
		}
	}

	public bool IsChanged {
		get {
			return _IsChanged;
		}
		set {
			_IsChanged = value;
		}
	}

	private IEnumerator AttachListControllerCoroutine(GameObject obj)
	{
		if(obj == null)
		{
			yield break;
		}

		// Waits frame by frame until AttachCollectionArea has run; if it never runs, the list is
		// never built.
		while(_CollectionArea == null)
		{
			yield return 0;
		}

		var _BarArea = base.gameObject.GetComponentFromTarget<UIWidget>("bar_area");
		_ListController = obj.AddComponent<ListViewControllerByStamp>();
		_ListController.MaxPerPage = 9;
		_ListController.RemoveButtonEnable(false);
		_ListController.EnabledScrollBar = false;
		_ListItemBase = obj.FindDeep("DragRoot").FindDeepest("stamp_base_01");
		_ListController.Init(_ListItemBase);
		_ListController.SetViewArea(new Vector4(0, 0, _CollectionArea.width, _CollectionArea.height));
		var barRoot = base.gameObject.FindGameObject("UILayerNonCamera/UI_layout_other_stamp_setting");
		// The scroll bar area is set only when the layout object is found.
		if(barRoot)
		{
			_ListController.SetScrollBarArea(_BarArea, barRoot.GetComponent<UIPanel>());
		}
		obj.GetComponentFromTarget<Transform>("viewport").SetPosition(_CollectionArea.gameObject);
		_ListController.UpdateList(_ListItemBase);
	}

	private IEnumerator InitializeCoroutine()
	{
		// The profile can arrive later, so this waits for it frame by frame.
		while(ParameterUserProfile.OwnerProfile == null)
		{
			yield return 0;
		}
		// Empty entries use up no slot, and parsing stops when the slots run out; for example,
		// "a,,b" fills slot 0 with a and slot 1 with b.
		var stamps = ParameterUserProfile.OwnerProfile.stampSetting.Split(',');
		var currnetIndex = 0;
		foreach (var stamp in stamps)
		{
			if(_SelectStampList.Count <= currnetIndex)
			{
				break;
			}
			if(stamp.IsNullOrEmpty())
			{
				continue;
			}
			var mst = ILoadJsonUserDefault<MstStamp>.GetInstance().Get(stamp);

			_SelectStampList[currnetIndex].Stamp = mst;
			++currnetIndex;
		}
	}

	public void OnSelectStamp(SelectStampItem obj)
	{
		AudioManager2.Instance.ReqSE("SYS_CLICK","UI_Preload");
		// Only the previously chosen slot is unmarked here; the new slot's IsSelected is not set
		// by this method.
		if(_SelectedStamp != null)
		{
			_SelectedStamp.IsSelected = false;
		}
		_SelectedStamp = obj;
	}

	public void OnClickStamp(MstStamp mst)
	{
		AudioManager2.Instance.ReqSE("STAMP-v1",null);

		var selected = _SelectedStamp;

		// With no slot chosen, the first empty slot is the target; if none is empty, the click
		// does nothing.
		if(selected == null)
		{
			foreach (var stamp in _SelectStampList)
			{
				if(stamp.Stamp != null)
				{
					continue;
				}
				selected = stamp;
				break;
			}
		}

		if(selected == null)
		{
			return;
		}

		// If the stamp already sits in another slot and the target is empty, the click returns
		// with no change, so a stamp is never held twice. If the target is filled, the two slots
		// swap: with [A, B] and slot 1 chosen, clicking A gives [B, A].
		foreach (var stamp in _SelectStampList)
		{
			if(stamp.Stamp == null)
			{
				continue;
			}
			if(stamp.Stamp.index != mst.index)
			{
				continue;
			}
			if(selected.Stamp == null)
			{
				return;
			}
			stamp.Stamp = selected.Stamp;
			selected.Stamp = mst;
			_IsChanged = true;
		}
		selected.Stamp = mst;
		_IsChanged = true;
	}

	public void AttachListController(GameObject obj)
	{
		this.StartCoroutine(AttachListControllerCoroutine(obj));
	}

	public void AttachCollectionArea(GameObject obj)
	{
		_CollectionArea = obj.GetComponentFromTarget<UIWidget>("collection_area");
	}

	/// <summary>
	/// Creates one SelectStampItem per direct child, in child order, replacing any earlier list,
	/// then fills the slots from the profile.
	/// </summary>
	public void AttachSelectStampList(GameObject obj)
	{
		if(_SelectStampList == null)
		{
			_SelectStampList = new List<SelectStampItem>();
		}
		else 
		{
			_SelectStampList.Clear();
		}
		obj.ExecuteChildrenWithoutGrandchildren( o => {
			var item = o.AddComponent<SelectStampItem>();
			_SelectStampList.Add(item);
		});
		this.StartCoroutine(InitializeCoroutine());
	}

	public void StampAllRemove()
	{
		AudioManager2.Instance.ReqSE("STAMP-v4",null);
		// The sound plays even when there are no slots to clear.
		if(_SelectStampList == null || _SelectStampList.Count == 0)
		{
			return;
		}
		for(int i=0;i<_SelectStampList.Count;++i)
		{
			_SelectStampList[i].Stamp = null;
			_IsChanged = true;
		}
	}

	/// <summary>
	/// Leaving the screen with the slots changed sends them, gaps closed (the loader lives on the
	/// background frame, which stays); the profile takes them once the server does.
	/// </summary>
	void OnDisable()
	{
		if (!_IsChanged)
		{
			return;
		}
		// The flag is cleared before sending, so a later disable with no new edits sends nothing.
		_IsChanged = false;
		var send = LocationEntityBase<BackGroundFrame>.getInstance().gameObject.AddComponent<LoadJsons_SetStampSetting>();
		// Empty slots are left out, so slots holding "3", empty and "7" send "3,7".
		send.stamp_setting = string.Join(",", StampIds);
	}

	public void SetActiveOnList(bool active)
	{
		// Ignored until AttachListController has built the list.
		if(_ListController == null)
		{
			return;
		}

		_ListController.gameObject.SetActive(active);
	}
}
