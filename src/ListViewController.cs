/*
 * Builds a scrollable list of view items from a data sequence, with the list moved by a separate
 * drag camera. Derived classes supply the filtering, sorting and data binding. InitGridObject or
 * InitListObject must run first to find the DragRoot and ViewRoot children, wire the cameras and
 * add a ScrollBarControll. After that, UpdateList starts a coroutine on the BackGroundFrame
 * instance that fetches the data, creates one view item and one control per element a few at a
 * time, and then moves the drag camera to the helper's posMaxCam. The state that all of these
 * share is _ItemList, indexed by data position, plus the cached _LastControllData and the sort and
 * filter values of the last rebuild. Each frame, Update refreshes the scroll bar and clamps the
 * view drag camera.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// TViewItem is the row holder that AddItem creates, TControll is the component added to the prefab
/// instance under that row, and TData is the element type of the data sequence.
/// </summary>
[System.Serializable]
public abstract class ListViewController<TViewItem, TControll, TData> : MonoBehaviour where TViewItem : ItemObjBase where TControll : MonoBehaviour
{
    /// <summary>
    /// 再計算だぜ!!
    /// </summary>
    public static int RecalculationInterval { get { return Define.monsterlist_mRecalculationInterval; } }
    /// <summary>
    /// Used as a divisor in the re-bind loops, so it must be nonzero; the loop yields a frame
    /// whenever the index is a multiple of it.
    /// </summary>
    public static int SortRecalculationInterval { get { return Define.monsterlist_mSortRecalculationInterval; } }
    /// <summary>
    /// With a value of 5, the items at indexes 0, 5 and 10 each end their step with an extra frame
    /// yield.
    /// </summary>
    public static int yieldInterval { get{ return Define.monsterlist_yieldnum; } }

	[SerializeField]
	protected UIGrid			  _uiGrid;
	[SerializeField]
	protected UIPanel			  _uiGridPanel;
	[SerializeField]
	protected UIPanel			  _uiViewPanel;
	[SerializeField]
	protected GameObject		  _DragRoot;
	[SerializeField]
	protected GameObject		  _ViewRoot;
	[SerializeField]
	protected UIDragCamera		  _DragCamera;
	[SerializeField]
	protected UIDraggableCamera	_DraggableCamera;
	[SerializeField]
	protected Camera			  _ViewCamera;
	[SerializeField]
	protected Camera			  _ViewDragCamera;
	[SerializeField]
	protected ScrollBarControll	_ScrollBarCtrl;
	/// <summary>
	/// Entry i is the row for data element i. AddItem appends to it, RemoveItemBack and the clear
	/// methods shrink it, and CreateControllAndAddViewItem reuses an entry whenever its index is
	/// below Count.
	/// </summary>
	[SerializeField]
	protected List<TViewItem>	  _ItemList;

	[SerializeField]
	protected Vector3 _ItemFrameSize;
	[SerializeField]
	private bool _AllowScroll;
	[SerializeField]
	private bool _EnabledScrollBar;
	[SerializeField]
	private UIPanel _PanelForAlpha;

	[SerializeField]
	protected Vector3 _CameraDefaultPosition;
	[SerializeField]
	protected Bounds  _BoundsArea;
	[SerializeField]
	protected UIWidget _uiPanelArea;
	[SerializeField]
	protected UIButton _RemoveBtn;
	/// <summary>
	/// When this is true and the button exists, AddItem shifts every row one cell on, so the button
	/// takes slot 0.
	/// </summary>
	bool RemoveBtnEnable = false;

	[SerializeField]
	protected UISprite _RemoveBtnSprite;
	[SerializeField]
	protected UILabel _RemoveBtnLabel;

	[SerializeField]
	int _MaxPerLine;	// ＨＧ or ＶＧで一列に配置する数

	/// <summary>
	/// Makes CreateControllItem wire the prefab's UIDragCamera only on its first call for this
	/// controller.
	/// </summary>
	bool _CreatedViewItem = false;

	[SerializeField]
	int _CurrentSortType = 0;
	[SerializeField]
	bool[] _CurrentFilterType = null;
	/// <summary>
	/// Created empty in Awake; FilterList only overwrites existing slots, so these lists keep
	/// whatever length a derived class gives them.
	/// </summary>
	List<bool> _FilterFlag;
	List<bool> _FilterFlag_BackUp;

	Action<List<TViewItem>> _SortAndFilterActionAfter = null;
	BoxCollider _ViewAreaCollider = null;
	UIDraggableCamera _DraggableTemp = null;
	
	/// <summary>
	/// True while the onFinish variant of UpdateHaving runs, so CheckCamPosLimit leaves the camera
	/// alone during the build.
	/// </summary>
	protected bool _IsUpdate;
	protected IEnumerable<TData> _LastControllData;
	Coroutine _UpdateHavingCoroutine = null;


	[SerializeField]
	int _MaxPerPage = 1;

	protected abstract bool FilterItem(TData item, bool[] flags);
	protected abstract IEnumerable<TData> FilterItem(IEnumerable<TData> items, bool[] flags);
	protected abstract IEnumerable<TData> SortItem(IEnumerable<TData> items, int type);
	protected abstract void SetDataForItem(TViewItem item, TData data);

	public Camera ViewCamera
	{
		get{ return _ViewCamera; }
	}
	public bool AllowScroll
    {
        get
        {
            return _AllowScroll;
        }

        set
        {
            _AllowScroll = value;
            // Enabling binds the first UIScrollBar under _ViewRoot, inactive ones included, and
            // turns it on; disabling needs an existing helper with a bar, because it disables that
            // bar before removing the component.
            if( _AllowScroll )
            {
                _ScrollBarCtrl = this.gameObject.GetComponentSafe<ScrollBarControll>();
                _ScrollBarCtrl.scrollBar = _ViewRoot.GetComponentInChildren<UIScrollBar>(true);
                _ScrollBarCtrl.scrollBar.enabled = true;
                _ScrollBarCtrl.SetCollider(false);
            }
            else
            {
                _ScrollBarCtrl.scrollBar.enabled = false;
                this.gameObject.RemoveComponentImmediateSafe<ScrollBarControll>();
            }
        }
    }

    public bool EnabledScrollBar
    {
        get
        {
            return _EnabledScrollBar;
        }

        set
        {
            _EnabledScrollBar = value;
            if(_ScrollBarCtrl != null && _ScrollBarCtrl.scrollBar != null )
            {
                _ScrollBarCtrl.scrollBar.gameObject.SetActive( _EnabledScrollBar );
            }
        }
    }
	public Vector3 ItemFrameSize
	{
		get { return _ItemFrameSize; }
		set { _ItemFrameSize = value; }
	}
	public int MaxPerLine
	{
		get { return _MaxPerLine; }
		set { _MaxPerLine = value; }
	}
	public int MaxPerPage { get { return _MaxPerPage; } set { _MaxPerPage = value; } }

	/// <summary>
	/// Set by SetViewArea; the first UpdateHaving variant moves the camera to posMaxCam only while
	/// this is true, then clears it.
	/// </summary>
	public bool _ChangeViewArea = true;

	public Action<List<TViewItem>> SortAndFilterActionAfter
	{
		set { _SortAndFilterActionAfter = value; }
	}


	public virtual int NowSortType{ get; set; }
	/// <summary>
	/// Returns a new array, so editing it leaves the flags unchanged; use FilterList to change
	/// them.
	/// </summary>
	public virtual bool[] FilterFlag{ get { return _FilterFlag.ToArray(); } }
	
	/// <summary>
	/// Deactivates rather than destroys the rows and returns them last row first. num must not
	/// exceed the row count, or the index becomes -1 and the list access throws.
	/// </summary>
	public TViewItem[] RemoveItemBack( int num )
	{
		List<TViewItem> result = new List<TViewItem>();
		for( int i = 0; i < num; ++i ) 
		{
			int index = _ItemList.Count - 1;
			var item = _ItemList[index];
			item.gameObject.SetActive( false );
			result.Add( item );
			_ItemList.RemoveAt( index );
		}
		return result.ToArray();
	}


	/// <summary>
	/// Uses NGUI's clip layout (center x, center y, width, height), sizes the area widget to match,
	/// zeroes its anchor offsets and refreshes the scroll area; the next first-variant update then
	/// recenters the camera.
	/// </summary>
	public void SetViewArea( Vector4 area )
	{
		if( _uiViewPanel == null )
		{
			return;
		}
        if (_uiPanelArea == null)
        {
            _uiPanelArea = gameObject.GetComponentFromTarget<UIWidget>("area");
        }
		_uiViewPanel.clipping = UIDrawCall.Clipping.SoftClip;
		_uiViewPanel.baseClipRegion = area;
		_uiPanelArea.width = (int)area.z;
		_uiPanelArea.height = (int)area.w;

		ResetAnchor(_uiPanelArea);
		UpdateScrollArea();

		_ChangeViewArea = true;
	}

	public void SetScrollBarArea(UIWidget  barArea, UIPanel panelForAlpha )
    {
        if(barArea)
        {
            // Moves the bar onto barArea, sizes the background to the full area and makes the
            // foreground 30 units shorter at offset (2, 4).
            var _ScrollBar       = GameObjectExtension.FindGameObject(this.gameObject, "ViewRoot/viewport/Scroll Bar");
            _ScrollBar.transform.position      = barArea.gameObject.transform.position;
            var _ScrollBarBack   = GameObjectExtension.FindGameObject(_ScrollBar, "Background");
            _ScrollBarBack.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
            _ScrollBarBack.GetComponent<UISprite>().SetDimensions(barArea.width, barArea.height);
            var _ScrollBarFore   = GameObjectExtension.FindGameObject(_ScrollBar, "Foreground");
            _ScrollBarFore.transform.localPosition = new Vector3(2.0f, 4.0f, 0.0f);
            _ScrollBarFore.GetComponent<UISprite>().SetDimensions(barArea.width, barArea.height-30);
            _ScrollBar.SetActive(true);
        }

        // Alpha is copied only when both panels exist; the bar layout above applies either way.
        if( null == _PanelForAlpha || null == panelForAlpha )
            return ;

        _PanelForAlpha.alpha = panelForAlpha.alpha;
    }

	public void PushFilterFlag( )
	{
		if( null == _FilterFlag || _FilterFlag.Count <= 0 )
			return ;

		// Indexes the backup by position, so the backup must hold at least as many entries as the
		// flags.
		for( int i = 0; i < _FilterFlag.Count; ++ i )
		{
			_FilterFlag_BackUp[ i ] = _FilterFlag[ i ];
		}
	}
	public void PopFilterFlag( )
	{
		if( null == _FilterFlag )
			return ;

		// Restores only the overlapping prefix: with 5 flags and 3 backups, flags 0 to 2 are
		// restored and flags 3 and 4 keep their values.
		var min = _FilterFlag.Count <= _FilterFlag_BackUp.Count ? _FilterFlag.Count : _FilterFlag_BackUp.Count;
		for( int i = 0; i < min; ++ i )
		{
			_FilterFlag[ i ] = _FilterFlag_BackUp[ i ];
		}
	}

	public void UpdateList(GameObject prefab, Action ListGetAction = null, Action<TViewItem, int> ViewItemSetAction = null)
	{
		// Runs the build on the BackGroundFrame instance rather than on this component.
		StopAllCoroutines();
		BackGroundFrame.getInstance().StopCoroutine(UpdateHaving(prefab, ListGetAction, ViewItemSetAction));
		BackGroundFrame.getInstance().StartCoroutine(UpdateHaving(prefab, ListGetAction, ViewItemSetAction));
	}

	public void UpdateList(GameObject prefab, Action onFinish, Action ListGetAction = null, Action<TViewItem, int> ViewItemSetAction = null)
	{
		// Stops the previous run stored in the handle, so only one build of this variant runs per
		// controller at a time.
		if (_UpdateHavingCoroutine != null)
		{
			BackGroundFrame.getInstance().StopCoroutine(_UpdateHavingCoroutine);
		}
		_UpdateHavingCoroutine = BackGroundFrame.getInstance().StartCoroutine(UpdateHaving( prefab, onFinish, ListGetAction, ViewItemSetAction));
	}

	public void FilterList(bool[] flags)
	{
		// Copies only when flags is at least as long as the current flags; extra entries are
		// ignored and a shorter array changes nothing. No rebuild happens here; the next
		// UpdateList sees the difference.
		if (_FilterFlag.Count <= flags.Length)
		{
			for (int i = 0; i < _FilterFlag.Count; i++)
			{
				_FilterFlag[i] = flags[i];
			}
		}
	}

	public virtual void RemoveButtonEnable(bool enable)
	{
		// Affects only the layout of rows that AddItem creates after this call.
		RemoveBtnEnable = enable;
		if (_RemoveBtn)
		{
			_RemoveBtn.gameObject.SetActive(enable);
		}
	}
    //---------------------------------------------------------
    public void ReqGridReposition()
    {
        // The grid lays out on its next update and then calls OnReposition, which recalculates the
        // scroll bounds.
        _uiGrid.repositionNow = true;
    }
	public void SetRemoveButtonSprite(UIAtlas atlas, string spriteName)
	{
		if (null == _RemoveBtnSprite) return;

		_RemoveBtnSprite.atlas = atlas;
		_RemoveBtnSprite.spriteName = spriteName;
	}
	public void SetRemoveButtonLabel(string text)
	{
		if (null == _RemoveBtnLabel) return;

		_RemoveBtnLabel.text = text;
	}
	public void SetNullRemoveBtnDrag()
	{
		UIDragCamera removebtnDragcam = _RemoveBtn.GetComponentInChildren<UIDragCamera>();
		if (removebtnDragcam)
		{
			if (removebtnDragcam.draggableCamera != null)
			{
				// The saved camera lets the onFinish build reconnect the button's drag once the
				// list is built.
				_DraggableTemp = removebtnDragcam.draggableCamera;
			}
			removebtnDragcam.draggableCamera = null;
		}
	}

	protected void InitCameraPosition()
	{
		// Clears momentum and any SpringPosition so the camera does not keep sliding after it is
		// placed.
		if (_DraggableCamera)
		{
			_DraggableCamera.currentMomentum = Vector2.zero;
			_DraggableCamera.RemoveComponentSafe<SpringPosition>();

			// With no cached position, or after a scene change, CameraAspect places both cameras
			// from a key and the result is cached; otherwise the cached position is restored.
			if (_CameraDefaultPosition == Vector3.zero || LabEquipParts.SceneChange == true)
			{
				// A class named MonsterList under a parent named Root gives the key
				// MonsterList_Root; under Lobby_LabEquip, the scene kind and adjust type are
				// appended.
				string key = this.GetType().Name + "_" + base.transform.parent.name;
				if (base.transform.parent.name == "Lobby_LabEquip" )
				{
					key = key +"_" + LabEquipParts.SceneKind + "_" + LabEquipParts.CameraAdjustType;
				}
			    CameraAspect camera = _ViewRoot.FindGameObject("ViewCamera").GetComponentSafe<CameraAspect>();
			    camera.AdaptationOtherPosition(key);
			    CameraAspect dragCamera = _DragRoot.FindGameObject("DragCamera").GetComponentSafe<CameraAspect>();
				dragCamera.AdaptationOtherPositionDrag(key);
				dragCamera.AdaptationOtherPositionFieldofView(key);
				// キャッシュ
				_CameraDefaultPosition = _DraggableCamera.GetComponent<Camera>().transform.localPosition;
			}
			else
			{
				_DraggableCamera.transform.localPosition = _CameraDefaultPosition;
			}
			

			_ScrollBarCtrl.UpdateScrollBar(_uiGridPanel, _DraggableCamera);
        }
	}

	protected void Recalculation()
	{
		_ScrollBarCtrl.Recalculation(_DraggableCamera, ref _uiGridPanel );
	}

    /// <summary>
    /// Registered as the grid's onReposition callback in InitGridObject.
    /// </summary>
    private void OnReposition()
    {
        Debug.LogWarning("OnReposition Run");
        _ScrollBarCtrl.Recalculation(_DraggableCamera, ref _uiGridPanel );
    }

	protected void InitGridObject()
	{
		_DragRoot = gameObject.FindGameObject("DragRoot");
		_ViewRoot = gameObject.FindGameObject("ViewRoot");
		// If either root is missing, every other reference stays unset and later calls that use
		// them fail.
		if (!_DragRoot || !_ViewRoot)
		{
			return;
		}
		_uiGrid = _DragRoot.GetComponentInChildren<UIGrid>(true);
		_uiGridPanel = _DragRoot.GetComponentInChildren<UIPanel>(true);
		_uiViewPanel = _ViewRoot.GetComponentInChildren<UIPanel>(true);

		_ViewCamera = _ViewRoot.GetComponentInChildren<Camera>(true);
		_DraggableCamera = _DragRoot.GetComponentInChildren<UIDraggableCamera>(true);
		_DragCamera = _ViewRoot.GetComponentInChildren<UIDragCamera>(true);
		// Links the view-side drag handler to the drag-side camera, so drags over the visible area
		// scroll the list.
		_DragCamera.draggableCamera = _DraggableCamera;
		_ViewDragCamera = _DragRoot.GetComponentInChildren<Camera>(true);

		_uiGrid.onReposition = new UIGrid.OnReposition(this.OnReposition);

		_ScrollBarCtrl = this.gameObject.AddComponent<ScrollBarControll>();
		_ScrollBarCtrl.scrollBar = _ViewRoot.GetComponentInChildren<UIScrollBar>(true);
		// Starts hidden; Update then sets the alpha from _PanelForAlpha, or to 1 when there is
		// none.
		_ScrollBarCtrl.scrollBar.alpha = 0.0f;
		_ScrollBarCtrl.SetCollider(false);
		_AllowScroll = true;

		_ViewAreaCollider = _ViewRoot.GetComponentFromTarget<BoxCollider>("area",false,true);


		// A value of 0 keeps the grid's own maxPerLine.
		if (MaxPerLine != 0)
		{
			_uiGrid.maxPerLine = MaxPerLine;
		}

		_RemoveBtn = _DragRoot.GetComponentFromTarget<UIButton>("remove_btn", false, true);
		if (_RemoveBtn != null)
		{
			_RemoveBtn.gameObject.AddEventTrigger(this, "OnRemoveClick", "onClick");
			_RemoveBtn.SetActive(RemoveBtnEnable);

			_RemoveBtnSprite = _RemoveBtn.gameObject.GetComponentFromTarget<UISprite>("base", false, true);
			_RemoveBtnLabel = _RemoveBtn.gameObject.GetComponentFromTarget<UILabel>("Label", false, true);
		}

		if( !_EnabledScrollBar )
		{
			_ScrollBarCtrl.scrollBar.gameObject.SetActive( false );
		}
	}

	/// <summary>
	/// Also sets up the grid, then measures the row frame once. It instantiates the prefab, takes
	/// its absolute widget bounds and destroys the copy, and skips this when ItemFrameSize is
	/// already nonzero.
	/// </summary>
	protected void InitListObject(UnityEngine.Object basePrefab)
	{
		InitGridObject();

        // パネルからバウンズ計算
        if (_uiPanelArea != null)
        {
            _BoundsArea = NGUIMath.CalculateRelativeWidgetBounds( _uiPanelArea.transform );
        }
		// スクロールアイテムのフレームを計算だぜ
		if (basePrefab && ItemFrameSize == Vector3.zero)
		{
			var obj = UnityEngine.Object.Instantiate(basePrefab) as GameObject;
			if (obj)
			{
				Bounds testBounds = NGUIMath.CalculateAbsoluteWidgetBounds(obj.transform);
				ItemFrameSize = testBounds.size;
				GameObject.Destroy(obj);
			}
		}
	}

	protected void UpdateScrollArea()
	{
		if (_ScrollBarCtrl != null && _ScrollBarCtrl.scrollBar)
		{
			var bar = _ScrollBarCtrl.scrollBar;
			// OnStart is sent only when the bar is active in the hierarchy.
			if (bar.gameObject.activeInHierarchy)
			{
				bar.SendMessage("OnStart");
			}
		}

		// Needs a non-null _ScrollBarCtrl whenever a panel area exists.
		if (_uiPanelArea != null)
		{
			_ScrollBarCtrl.ChangeScrollArea(_BoundsArea, ref _uiGridPanel);
		}
	}

	protected TViewItem AddItem(int indexNo, Action<ListViewController<TViewItem, TControll, TData>, TViewItem> callback = null)
	{
		// Returns null and creates nothing when the draggable camera or its bounds root is missing
		// or has no children.
		if (_DraggableCamera == null || _DraggableCamera.rootForBounds == null || _DraggableCamera.rootForBounds.childCount == 0)
		{
			return null;
		}

		// Names are zero-padded: index 7 gives "0007", so name order matches index order up to
		// 9999.
		var obj = new GameObject( string.Format( "{0:0000}", indexNo ) );
		var component = obj.AddComponent<TViewItem>();
		NGUITools.SetLayer(obj, _uiGrid.gameObject.layer);
		component.IndexNo = indexNo;
		component.widgetScale = ItemFrameSize;
		component.uiGridPanel = this._uiGridPanel;

		obj.SetParent(_uiGrid.gameObject, false);

		_ItemList.Add(component);

		if (callback != null)
		{
			callback(this, component);
		}


		//ポジションセット処理
		Transform myTransForm = component.gameObject.transform;
		
		int maxNumber = indexNo;
		if( _RemoveBtn && this.RemoveBtnEnable )
		{
			maxNumber += 1;
		}
		
		int lineMax = 0;
		if (_uiGrid.maxPerLine > 0)
		{
			lineMax = maxNumber / _uiGrid.maxPerLine;
			maxNumber = maxNumber % _uiGrid.maxPerLine;
		}
		Vector3 changePos;
		var zpos = myTransForm.localPosition.z;
		if (_uiGrid.arrangement == UIGrid.Arrangement.Horizontal)
		{
			changePos = new Vector3(_uiGrid.cellWidth * maxNumber, -_uiGrid.cellHeight * lineMax, zpos);
		}
		else
			changePos = new Vector3(_uiGrid.cellWidth * lineMax, -_uiGrid.cellHeight * maxNumber, zpos);
		myTransForm.localPosition = changePos;
        
		return component;
	}

	protected void ClearItem()
	{
		// With no grid children, _ItemList is left as it is.
		if( _uiGrid == null || _uiGrid.transform.childCount == 0 )
		{
			return ;
		}

		var children = _uiGrid.transform.GetChildren(false).ToList();
		foreach (var item in children)
		{
			GameObject.DestroyImmediate(item);
		}

		_ItemList.Clear();
	}

	/// <summary>
	/// 全アイテム表示非表示
	/// </summary>
	/// <param name="visible"></param>
	protected void SetVisibleAll(bool visible, Action<bool> action = null)
	{
		_ItemList.ForEach((obj) =>
		{
			obj.baseVisible = visible;
			if (action != null)
			{
				action(visible);
			}
		});
	}
	protected bool EqualsFilterFlag(bool[] flag1, bool[] flag2)
	{
		// Two nulls count as equal, one null as different; otherwise the arrays are compared
		// element by element.
		if (flag1 == null || flag2 == null)
		{
			return (flag1 == null && flag2 == null);
		}
		if (flag1.Length != flag2.Length) return false;

		for (int i = 0; i < flag1.Length; i++)
		{
			if (flag1[i] != flag2[i])
			{
				return false;
			}
		}
		return true;
	}

	protected virtual TViewItem CreateControllAndAddViewItem(GameObject prefabBase, TData data, int request, bool NotDrag = false)
	{
		TViewItem result = null;

		// An existing row is returned without creating a new control; binding is left to
		// SetViewItem.
		if (_ItemList.Count > request)
		{
			result = _ItemList[request];
		}
		else
		{
			result = AddItem(request, null);
			var cnt = CreateControllItem(prefabBase, result, data);
			// NotDrag detaches the new control's drag handler, so dragging a row does not scroll
			// the list.
			if (NotDrag && cnt)
			{
				var cam = cnt.GetComponentInChildren<UIDragCamera>();
				if (cam)
				{
					cam.draggableCamera = null;
				}
			}
		}
		return result;
	}
	protected virtual TControll CreateControllItem(GameObject basePrefab, TViewItem itemBase, TData data)
	{
		// The wiring is done on the prefab itself, so every instance made after it inherits the
		// draggable camera.
		if (_CreatedViewItem == false)
		{
			UIDragCamera cam = basePrefab.GetComponentInChildren<UIDragCamera>();
			if( cam != null )
				cam.draggableCamera = _DraggableCamera;

			_CreatedViewItem = true;
		}
		var item = FactoryPrefab.Create(basePrefab, itemBase.transform, basePrefab.name, true);
		if (_uiGrid)
		{ NGUITools.SetLayer(item, _uiGrid.gameObject.layer); }

		var itemCnt = item.AddComponent<TControll>();

		return itemCnt;
	}

	protected virtual void ViewItemSetting(ref TViewItem viewItem, TControll controll)
	{
	}

	/// <summary>
	/// The default returns null, yet both builds enumerate the result, so derived classes must
	/// override this.
	/// </summary>
	protected virtual IEnumerable<TData> HavingItemAction()
	{
		return null;
	}

	/// <summary>
	/// Sorts without filtering; SortAndFilterAction applies the current flags before sorting.
	/// </summary>
	protected virtual IEnumerable<TData> HavingItemActionSort()
	{
		return SortItem( HavingItemAction(), _CurrentSortType );
	}
	protected virtual IEnumerable<TData> SortAndFilterAction(IEnumerable<TData> datas)
	{
		return SortItem(FilterItem(datas, this.FilterFlag), _CurrentSortType);
	}
	protected virtual void SetViewItem(int request )
	{
	}

	private void ResetAnchor(UIRect rect)
	{
		// Zeroes the absolute offsets so the widget edges sit exactly on their anchor targets.
		rect.topAnchor.absolute = 0;
		rect.bottomAnchor.absolute = 0;
		rect.leftAnchor.absolute = 0;
		rect.rightAnchor.absolute = 0;
	}

	private IEnumerator UpdateHaving(GameObject prefab, Action ListGetAction = null, Action<TViewItem, int> ViewItemSetAction = null)
	{
		// Forces MaxPerLine to at least 1 before building.
		if (this.MaxPerLine <= 0) this.MaxPerLine = 1;

		// A full rebuild happens only with no cached data, a new fetch action, or a changed sort
		// or filter. Existing rows are reused rather than cleared.
		if (this._LastControllData == null || ListGetAction != null ||
			this.NowSortType != _CurrentSortType || !this.EqualsFilterFlag(this._FilterFlag.ToArray(), _CurrentFilterType))
		{
			this.SetVisibleAll(false);

			this.InitCameraPosition();

			_CurrentFilterType = _FilterFlag.ToArray();
			_CurrentSortType = this.NowSortType;

			if (ListGetAction != null)
			{
				ListGetAction();
			}

			// The data is fetched only when the cache is null, so a changed sort or filter
			// re-binds the cached sequence.
			if (this._LastControllData == null)
			{
				this._LastControllData = this.HavingItemAction();
			}

			if (RemoveBtnEnable && _RemoveBtn)
			{
				var wi = _RemoveBtn.GetComponentInChildren<UIWidget>();
				wi.SetRect(0f, 0f, this.ItemFrameSize.x, this.ItemFrameSize.y);
			}
			int wait = 10;
			// Because of the pre-decrement from 10, this waits nine frames before the first
			// recalculation.
			while (--wait > 0)
			{
				yield return true;
			}

			Recalculation();

			var list = _LastControllData.ToArray();
			for (int i = 0; i < list.Length; ++i)
			{
				var data = list[i];
				var view = CreateControllAndAddViewItem(prefab, data, i);
				SetViewItem(i);
				if (ViewItemSetAction != null)
				{
					ViewItemSetAction(view, i);
				}

				// With interval 10 and yieldInterval 5, index 0 yields twice, index 5 once and
				// index 10 twice.
				if (i % RecalculationInterval == 0)
				{
					Recalculation();
					yield return true;
				}

				if (i % yieldInterval == 0)
				{
					yield return true;
				}

			}
		}
		else if (this._ItemList.Count < this._LastControllData.Count())
		{
			int count = this._LastControllData.Count();
			for (int i = 0; i < count; ++i)
			{
				this.SetViewItem(i);
				if (i % SortRecalculationInterval == 0)
				{
					yield return true;
				}
			}
		}

		Recalculation();

		if (_ChangeViewArea)
		{
			if (_uiGrid.arrangement == UIGrid.Arrangement.Horizontal)
			{
				_DraggableCamera.transform.SetLocalPositionX(_ScrollBarCtrl.posMaxCam.x);
				_DraggableCamera.transform.SetLocalPositionY(_ScrollBarCtrl.posMaxCam.y);
			}
			else if (_uiGrid.arrangement == UIGrid.Arrangement.Vertical)
			{
				_DraggableCamera.transform.SetLocalPositionX(_ScrollBarCtrl.posMaxCam.x);
				_DraggableCamera.transform.SetLocalPositionY(_ScrollBarCtrl.posMaxCam.y);
			}
			else
			{
				_DraggableCamera.transform.localPosition = _ScrollBarCtrl.posMaxCam;
			}
			// キャッシュ
			_CameraDefaultPosition = _DraggableCamera.transform.localPosition;

			_ChangeViewArea = false;
		}

		yield break;
	}

	/// <summary>
	/// An enumerator the caller must run as a coroutine. datas only sets the loop length, and when
	/// a callback is given, _ItemList must hold at least that many rows.
	/// </summary>
	public IEnumerator SortAndFileterHaving(IEnumerable<TData> datas, Action<TViewItem, int> ViewItemSetAction = null)
	{
		var list = datas.ToArray();
		for (int i = 0; i < list.Length; ++i)
		{
			var data = list[i];
			this.SetViewItem(i);
			if (ViewItemSetAction != null)
			{
				ViewItemSetAction(_ItemList[i], i);
			}
			if (i % SortRecalculationInterval == 0)
			{
				yield return true;
			}
		}
	}

	/// <summary>
	/// Always does a full rebuild. It masks the screen, disables the area collider and the viewport
	/// camera, destroys the rows and builds from HavingItemActionSort (sorted, not filtered), then
	/// restores the camera, collider and mask.
	/// </summary>
	private IEnumerator UpdateHaving(GameObject prefab, Action onFinish, Action ListGetAction = null, Action<TViewItem, int> ViewItemSetAction = null)
	{
		_IsUpdate = true;

		var maskkey = "MaskKey";
		// If a newer UpdateList stops this run midway, the newer run clears the same mask key when
		// it ends.
		ScreenMaskController.setActive(true, maskkey);

		// コライダーを殺す
		_ViewAreaCollider.enabled = false;
		bool NotDrag = false;

		// 表示物を消す
		this.ClearNumberItem();

		// 先にCamoffしととかんとドローコールのせいで表示が一瞬遅れるだす。
		var viewport = _ViewDragCamera.gameObject.GetComponent<UIViewport>();
		if (viewport != null)
		{
			viewport.enabled = false;
			_ViewDragCamera.enabled = false;
		}

		if (this.MaxPerLine <= 0) this.MaxPerLine = 1;

		this.SetVisibleAll(false);

		this.InitCameraPosition();

		if (ListGetAction != null)
		{
			ListGetAction();
		}

		_LastControllData = this.HavingItemActionSort();


		var lastLine = this._LastControllData.Count() - this.MaxPerLine;
		if (lastLine < 0) lastLine = 0;

		int wait = 10;
		while (--wait > 0)
		{
			yield return null;
		}

		Recalculation();

		var list = _LastControllData.ToArray();
		// With _MaxPerPage 6, five rows build without drag and the list cannot be scrolled
		// afterwards.
		if (list.Count() <= _MaxPerPage)
		{
			NotDrag = true;
		}

		for (int i = 0; i < list.Length; ++i)
		{
			var data = list[i];
			var view = CreateControllAndAddViewItem(prefab, data, i, NotDrag);
			SetViewItem(i);
			if (ViewItemSetAction != null)
			{
				ViewItemSetAction(view, i);
			}

			if (i % RecalculationInterval == 0)
			{
				Recalculation();
				yield return null;
			}

			if (i % yieldInterval == 0)
			{
				yield return null;
			}
		}

		UIDragCamera dragcam = _RemoveBtn ? _RemoveBtn.GetComponentInChildren<UIDragCamera>() : null;
		// Restores a saved button drag camera, or drops the saved one when the button already has
		// a camera; when NotDrag is set, the button stays detached.
		if ( dragcam && !NotDrag)
		{
			if ( dragcam.draggableCamera != null && _DraggableTemp != null)
			{
				_DraggableTemp = null;
			}
			else if ( dragcam.draggableCamera == null && _DraggableTemp != null )
			{
				dragcam.draggableCamera = _DraggableTemp;
			}
		}

		Recalculation();
		if (_uiGrid.arrangement == UIGrid.Arrangement.Horizontal)
		{
			_DraggableCamera.transform.SetLocalPositionX(_ScrollBarCtrl.posMaxCam.x);
			_DraggableCamera.transform.SetLocalPositionY(_ScrollBarCtrl.posMaxCam.y);
		}
		else if (_uiGrid.arrangement == UIGrid.Arrangement.Vertical)
		{
			_DraggableCamera.transform.SetLocalPositionX(_ScrollBarCtrl.posMaxCam.x);
			_DraggableCamera.transform.SetLocalPositionY(_ScrollBarCtrl.posMaxCam.y);
		}
		else
		{
			_DraggableCamera.transform.localPosition = _ScrollBarCtrl.posMaxCam;
		}

		// キャッシュ
		_CameraDefaultPosition = _DraggableCamera.transform.localPosition;

		_ChangeViewArea = false;


		if (NotDrag)
		{
			_DragCamera.draggableCamera = null;
		}

		// onFinish runs before the CameraAspect key is re-applied and before the mask and collider
		// come back.
		if (onFinish != null)
		{
			onFinish();
		}

		var key = this.GetType().Name + "_" + base.transform.parent.name;
		if (base.transform.parent.name == "Lobby_LabEquip")
		{
			key = key + "_" + LabEquipParts.SceneKind + "_" + LabEquipParts.CameraAdjustType;
		}

		CameraAspect DragCamera = this._DragRoot.FindGameObject("DragCamera").GetComponentSafe<CameraAspect>();
		DragCamera.AdaptationOtherPositionDrag(key);
		DragCamera.AdaptationOtherPositionFieldofView(key);


		if (viewport != null)
		{
			_ViewDragCamera.enabled = true;
			viewport.enabled = true;
		}

		// フラグ初期化
		LabEquipParts.SceneChange = false;
		ScreenMaskController.setActive(false, maskkey);

		// 復活
		_ViewAreaCollider.enabled = true;
		_IsUpdate = false;

	}

	/// <summary>
	/// Destroys every row object at once, not only the row holders in the grid.
	/// </summary>
	void ClearNumberItem()
	{
		if (this._ItemList == null || _ItemList.Count == 0)
		{
			return;
		}

		foreach (var item in _ItemList)
		{
			item.gameObject.RemoveSelfImmediate();
		}
		_ItemList.Clear();
	}


	void CheckCamPosLimit()
	{
		if (_IsUpdate)
		{
			return;
		}

		if( null == this._ScrollBarCtrl || null == this._ViewDragCamera )
		{
			return ;
		}

		// Skips clamping when the limits coincide, for example when all content fits with no
		// scroll range.
		if (Vector3.Distance(this._ScrollBarCtrl.posMaxCam, this._ScrollBarCtrl.posMinCam) < 0.0001f )
		{
			return ;
		}

		var maxx = Mathf.Max( this._ScrollBarCtrl.posMaxCam.x, this._ScrollBarCtrl.posMinCam.x );
		var maxy = Mathf.Max( this._ScrollBarCtrl.posMaxCam.y, this._ScrollBarCtrl.posMinCam.y );
		var minx = Mathf.Min( this._ScrollBarCtrl.posMaxCam.x, this._ScrollBarCtrl.posMinCam.x );
		var miny = Mathf.Min( this._ScrollBarCtrl.posMaxCam.y, this._ScrollBarCtrl.posMinCam.y );

		var localpos = this._ViewDragCamera.transform.localPosition;
		// Clamps only y, whichever limit is larger: with posMaxCam y = 0, posMinCam y = -300 and
		// the camera at 20, the camera is moved to 0.
		if (localpos.y >maxy)
		{
			this._ViewDragCamera.transform.SetLocalPositionY(maxy);
		}
		else if( this._ViewDragCamera.transform.localPosition.y < miny )
		{
			this._ViewDragCamera.transform.SetLocalPositionY(miny);
		}


	}
	#region Unity

	/// <summary>
	/// Derived overrides must call this, since the list and flag fields are only created here.
	/// </summary>
	protected virtual void Awake()
	{
		_ItemList = new List<TViewItem>();

		if (_uiPanelArea == null)
		{
			_uiPanelArea = gameObject.GetComponentFromTarget<UIWidget>("area");
		}

		_FilterFlag = new List<bool>();
		_FilterFlag_BackUp = new List<bool>();
	}

	protected virtual void Update()
	{
		if (_ScrollBarCtrl)
		{
			_ScrollBarCtrl.UpdateScrollBar(_uiGridPanel, _DraggableCamera);

			_ScrollBarCtrl.scrollBar.alpha = !_PanelForAlpha ? 1.0f : _PanelForAlpha.alpha;
		}

		CheckCamPosLimit();
	}

	#endregion

}
