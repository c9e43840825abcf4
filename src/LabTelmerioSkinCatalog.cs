/*
 * Runs a lobby panel that lists skins for the character currently shown in the lobby and keeps one
 * icon highlighted as the selection. When SetUp receives a list view it has not seen before, it
 * attaches a ListControllerTelmerioSkin and builds a remove_btn icon standing for skin id 0. After
 * that, each call refreshes the rows for the shown character. Every row passes through
 * TelmerioListUpCallback, which wires its click handlers and highlights it if it is the equipped
 * skin. CurrentTelmerioSkinIcon is the shared selection state, and clicks are forwarded to
 * whatever OnTelmerioClick holds.
 */
using System;
using UnityEngine;

public class LabTelmerioSkinCatalog : MonoBehaviour
{
	[SerializeField]
	private UIWidget _CollectionArea;

	[SerializeField]
	private UIWidget _BarArea;

	[SerializeField]
	private GameObject _TelmerioListView;

	[SerializeField]
	private GameObject _TelmerioListitemBase;

	[SerializeField]
	private ListControllerTelmerioSkin ListTelmerioSkin;

	/// <summary>
	/// Set only through OnTelmerioClick. While it is null, TelmerioClick drops clicks silently.
	/// </summary>
	private Action<UICardControllTelmerioSkin> _TelmerioClickCallback;

	/// <summary>
	/// The icon currently highlighted. ChangeTelmerioSkinIconSelected unhighlights it before
	/// marking a new one.
	/// </summary>
	private GameObject CurrentTelmerioSkinIcon;

	/// <summary>
	/// Holds the remove_btn icon that SetUp builds for skin id 0. It stays null until then, and
	/// ChangeActiveDefaultSkinIcon returns early while it is.
	/// </summary>
	private GameObject _DefaultColorItem;

	/// <summary>
	/// Write-only. Assigning replaces any earlier callback rather than adding to it.
	/// </summary>
	public Action<UICardControllTelmerioSkin> OnTelmerioClick
	{
		set
		{
			_TelmerioClickCallback = value;
		}
	}

	/// <summary>
	/// Looks up both area widgets by child name under catalog_window, overwriting any serialized
	/// values, and hides the sort and hoisting buttons.
	/// </summary>
	private void Awake()
	{
		GameObject gameObject = GameObjectExtension.FindGameObject(base.gameObject, "catalog_window");
		_CollectionArea = GameObjectExtension.FindComponent<UIWidget>(gameObject, "collection_area");
		_BarArea = GameObjectExtension.FindComponent<UIWidget>(gameObject, "bar_area");
		UIButton uIButton = GameObjectExtension.FindComponent<UIButton>(gameObject, "btn_sort");
		UIButton uIButton2 = GameObjectExtension.FindComponent<UIButton>(gameObject, "btn_hoisting");
		ComponentExtension.SetActive(uIButton, false);
		ComponentExtension.SetActive(uIButton2, false);
	}

	/// <summary>
	/// Does nothing until SetUp has supplied a list view. After that it shows the view and
	/// refreshes its rows.
	/// </summary>
	private void OnEnable()
	{
		if (!(_TelmerioListView == null))
		{
			_TelmerioListView.SetActive(value: true);
			Resetting();
		}
	}

	private void OnDisable()
	{
		if (!(_TelmerioListView == null))
		{
			_TelmerioListView.SetActive(value: false);
		}
	}

	/// <summary>
	/// Passed to UpdateList as the per-row callback; val is not read.
	/// </summary>
	private void TelmerioListUpCallback(CardObjBaseTelmerioSkin cardObj, int val)
	{
		// The click and long-tap handlers are bound by method name, so renaming TelmerioClick or
		// TelmerioLongTap breaks them without a compile error.
		cardObj.uiCardControll.SetButtonMethod(base.gameObject, "TelmerioClick", "TelmerioLongTap");
		cardObj.uiCardControll.SetIcon();
		// The equipped skin is remembered as CurrentTelmerioSkinIcon so a later selection can clear
		// its highlight. Every other row is explicitly unselected.
		if (cardObj.uiCardControll.SkinId == SingletonByMonoBehaviour<LobbyCharacterManager>.Instance.ShowChar.TrnData.skinId)
		{
			CurrentTelmerioSkinIcon = cardObj.uiCardControll.gameObject;
			Lobby.SetIconSelect(CurrentTelmerioSkinIcon, selected: true);
		}
		else
		{
			Lobby.SetIconSelect(cardObj.uiCardControll.gameObject, selected: false);
		}
	}

	private void TelmerioClick(UICardControllTelmerioSkin cce)
	{
		if (_TelmerioClickCallback != null)
		{
			_TelmerioClickCallback(cce);
		}
	}

	private void TelmerioLongTap(UICardControllTelmerioSkin cce)
	{
	}

	/// <summary>
	/// A null listView is ignored. Passing the same view again skips construction and only
	/// reapplies the base monster, the remove callback, the layout and the refresh.
	/// </summary>
	public void SetUp(GameObject listView)
	{
		if (listView == null)
		{
			return;
		}
		if (_TelmerioListView != listView)
		{
			_TelmerioListView = listView;
			_TelmerioListitemBase = GameObjectExtension.FindGameObject(_TelmerioListView, "DragRoot/Offset/size_grid/UI_parts_item_icon");
			_TelmerioListView.name = "TelmerioSkinListView";
			_TelmerioListView.SetActive(value: true);
			_TelmerioListitemBase.transform.localPosition = Vector3.zero;
			ListTelmerioSkin = _TelmerioListView.AddComponent<ListControllerTelmerioSkin>();
			ListTelmerioSkin.MaxPerLine = 3;
			ListTelmerioSkin.MaxPerPage = 7;
			// Any existing remove_btn under the controller is destroyed immediately and replaced
			// with a fresh copy of the item template. The copy shows sprite STAN_0000 at 146 by
			// 146.
			_DefaultColorItem = ComponentExtension.FindDeepest(ListTelmerioSkin, "remove_btn");
			_DefaultColorItem.gameObject.RemoveSelfImmediate();
			_DefaultColorItem = FactoryPrefab.Create(_TelmerioListitemBase);
			_DefaultColorItem.name = "remove_btn";
			UISprite uISprite = GameObjectExtension.FindComponent<UISprite>(_DefaultColorItem, "icon");
			string chrIconAtlas = UtilityGame.GetChrIconAtlas();
			UIAtlas iconAtlas = SystemBase<IconResManager>.Instance.GetIconAtlas(chrIconAtlas);
			uISprite.atlas = iconAtlas;
			uISprite.spriteName = "STAN_0000";
			uISprite.width = 146;
			uISprite.height = 146;
			// If the copy's icon parent has a UIDragCamera, its camera link is cleared.
			UIDragCamera component = uISprite.transform.parent.GetComponent<UIDragCamera>();
			if (component != null)
			{
				component.draggableCamera = null;
			}
			ListTelmerioSkin.Init(_TelmerioListitemBase);
			ListTelmerioSkin.SetViewArea(new Vector4(0f, 0f, _CollectionArea.width, _CollectionArea.height));
			// The view was forced active for construction; this puts it back in step with this
			// object's active state.
			_TelmerioListView.SetActive(base.gameObject.GetActive());
			GameObjectExtension.FindGameObject(_TelmerioListView, "ViewRoot/viewport").transform.position = _CollectionArea.gameObject.transform.position;
			ListTelmerioSkin.SetScrollBarArea(_BarArea, base.gameObject.GetParent().GetParent().GetComponent<UIPanel>());
		}
		ChangeActiveDefaultSkinIcon();
		ListTelmerioSkin.SetBaseMonster(SingletonByMonoBehaviour<LobbyCharacterManager>.Instance.ShowChar.MstData);
		ListTelmerioSkin.RemoveButtonEnable(enable: true);
		// Choosing remove sets the skin to 0, unhighlights the current icon and highlights the
		// remove_btn found under the controller.
		ListTelmerioSkin.SetRemoveSelectCallback(delegate
		{
			SingletonByMonoBehaviour<LobbyCharacterManager>.Instance.ChangeSkin(0);
			Lobby.SetIconSelect(CurrentTelmerioSkinIcon, selected: false);
			GameObject telmerio = ComponentExtension.FindDeepest(ListTelmerioSkin, "remove_btn");
			ChangeTelmerioSkinIconSelected(telmerio);
		});
		// On regular aspect ratios, the viewport position and scroll bar are reapplied on every
		// call. On irregular ones this happens only during construction.
		if (!CameraAspect.IsIrregularAspect())
		{
			GameObjectExtension.FindGameObject(_TelmerioListView, "ViewRoot/viewport").transform.position = _CollectionArea.gameObject.transform.position;
			ListTelmerioSkin.SetScrollBarArea(_BarArea, base.gameObject.GetParent().GetParent().GetComponent<UIPanel>());
		}
		if (_TelmerioListView.GetActive())
		{
			GameObject selfObject = base.gameObject;
			// After the update, the view is switched off and then back to this object's active
			// state.
			ListTelmerioSkin.UpdateList(_TelmerioListitemBase, delegate
			{
				_TelmerioListView.SetActive(value: false);
				_TelmerioListView.SetActive(selfObject.GetActive());
			}, null, TelmerioListUpCallback);
		}
	}

	/// <summary>
	/// Requires SetUp to have set _TelmerioListView; the refresh is skipped while the view is
	/// inactive.
	/// </summary>
	public void Resetting()
	{
		if (_TelmerioListView.GetActive())
		{
			ListTelmerioSkin.UpdateList(_TelmerioListitemBase, null, null, TelmerioListUpCallback);
		}
	}

	/// <summary>
	/// Changes the base monster and resyncs the default icon highlight, but does not rebuild the
	/// rows.
	/// </summary>
	public void ChangeTelmerio(MstMonster mst)
	{
		ListTelmerioSkin.SetBaseMonster(mst);
		ChangeActiveDefaultSkinIcon();
	}

	/// <summary>
	/// For example, with A highlighted, passing B unhighlights A, stores B and highlights B. A null
	/// current icon skips the first step.
	/// </summary>
	public void ChangeTelmerioSkinIconSelected(GameObject telmerio)
	{
		if (CurrentTelmerioSkinIcon != null)
		{
			Lobby.SetIconSelect(CurrentTelmerioSkinIcon, selected: false);
		}
		CurrentTelmerioSkinIcon = telmerio;
		Lobby.SetIconSelect(CurrentTelmerioSkinIcon, selected: true);
	}

	public void ChangeActiveDefaultSkinIcon()
	{
		if (!_DefaultColorItem)
		{
			return;
		}
		// Skin id 0 means no skin is equipped, so the default icon becomes the tracked selection.
		if (SingletonByMonoBehaviour<LobbyCharacterManager>.Instance.ShowChar.TrnData.skinId == 0)
		{
			CurrentTelmerioSkinIcon = _DefaultColorItem.gameObject;
			Lobby.SetIconSelect(_DefaultColorItem.gameObject, selected: true);
		}
		else
		{
			Lobby.SetIconSelect(_DefaultColorItem.gameObject, selected: false);
		}
	}
}
