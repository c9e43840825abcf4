using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Scroll grid of the ticket screen: one OtherItem row per owned item of the item box, built from
/// the grid's first child. Reload reads the item box again (the user data) and builds the rows
/// anew. ExecUseItem uses an item that opens no gacha (an effect item).
/// </summary>
public class OtherListUIGridTicket : MonoBehaviour, IOtherListView
{
	const string _ExecUseItemMaskKey = "OtherListUIGridTicket.ExecUseItem";

	UIGrid _Grid;
	UIScrollView _ScrollView;
	GameObject _ItemOrigin;
	List<GameObject> _Items = new List<GameObject>();

	/// <summary>
	/// Binds the grid of the layout prefab; its first child is the row template and stays hidden.
	/// </summary>
	public void SetLayoutPrefab(GameObject prefab)
	{
		_Grid = prefab.GetComponentInChildren<UIGrid>(true);
		_ScrollView = prefab.GetComponentInChildren<UIScrollView>(true);
		if (_Grid != null && _Grid.transform.childCount > 0)
		{
			_ItemOrigin = _Grid.transform.GetChild(0).gameObject;
			_ItemOrigin.SetActive(false);
		}
		ResetItemList();
	}

	void ResetItemList()
	{
		foreach (var item in _Items)
		{
			item.RemoveSelfImmediate();
		}
		_Items.Clear();

		if (_ItemOrigin == null)
		{
			return;
		}
		foreach (ItemBoxData data in ItemBoxDataGetter.GetList())
		{
			if (data.num <= 0)
			{
				continue;
			}
			GameObject row = FactoryPrefab.Create(_ItemOrigin, _Grid.gameObject);
			row.SetActive(true);
			OtherItem item = row.GetComponentSafe<OtherItem>();
			item.ListView = this;
			item.SetItemBoxData(data);
			_Items.Add(row);
		}
		_Grid.Reposition();
		if (_ScrollView != null)
		{
			_ScrollView.ResetPosition();
		}
	}

	public void Reload()
	{
		StartCoroutine(ReloadCoroutine());
	}

	IEnumerator ReloadCoroutine()
	{
		MonsterManager.Reload();
		while (MonsterManager.getInstance() != null && !MonsterManager.getInstance().isFinishReload())
		{
			yield return true;
		}
		ResetItemList();
	}

	/// <summary>
	/// Uses the item (UseEffectItem); the profile and the list are read again afterwards.
	/// </summary>
	public void ExecUseItem(ItemBoxData itemBoxData)
	{
		ScreenMaskController.setActive(true, _ExecUseItemMaskKey);

		LoadJsons_UserEffectItem api = gameObject.ReAddingComponent<LoadJsons_UserEffectItem>();
		api.ItemId = itemBoxData.mstId;

		QueboxCollection.createQueboxAndAddQue(_ExecUseItemMaskKey,
							  () => { return api.isLoaded(); },
							  () => {
								  ScreenMaskController.setActive(false, _ExecUseItemMaskKey);
								  OwnerProfileManager.Reload(OwnerProfileManager.reloadtype.ownerprofile_noachive);
								  Reload();
							  });
	}
}
