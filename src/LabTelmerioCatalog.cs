//==============================================================
/// <summary>
/// クラス名 : LabTelmerioCatalog
///
/// 概　要 :MONSTERリストのスクロールビューコンポーネント。
///
///         スクロールビューをスクリプトから動作させるのもそうだが、
///         IUIScrollViewControllerface がReset の実装を行うために監視する為に用意した。
///
///
/// </summary>
//==============================================================

using System;
using UnityEngine;

/// <summary>
/// ザコンポーネントが取り付けてあるオブジェクト本体が移動したり
/// リソース設定が後から行われるなどが行せわしないので対応しました。
/// </summary>
public class LabTelmerioCatalog : MonoBehaviour
{
	/// <summary>
	/// The four widgets whose presence IsLoaded checks. Initialize fills them by path when the
	/// inspector left any unset.
	/// </summary>
	[SerializeField]
	private UIWidget  _CollectionArea = null;
	[SerializeField]
	private UIWidget  _BarArea = null;
	[SerializeField]
	private UIButton  _SortButton = null;
	[SerializeField]
	private UIButton  _HoistingButton = null;

	/// <summary>
	/// リスト生成対象となるアイテム
	/// </summary>
	[SerializeField]
	GameObject _TelmerioListView = null;

	/// <summary>
	/// リスト生成対象となるアイテム
	/// </summary>
	[SerializeField]
	GameObject _TelmerioListitemBase = null;

	/// <summary>
	/// リストコントローラー
	/// </summary>
	[SerializeField]
	ListControllerTelmerio ListTelmerio = null;
	// ボタンのコールバック
	Action<UICardControllTelmerio> _TelmerioClickCallback;

	// ボタンの押下判定
	bool _ReverseFlag = false;

	/// <summary>
	/// _DragCamera and _ViewRoot are assigned only when SetUp receives a new list view, and
	/// _TelmerioSortPanel only in SetupSortWindow. SetActiveTelmerioSort dereferences the first
	/// two, so SetUp has to come before any sort action.
	/// </summary>
	UICamera _DragCamera = null;
	GameObject _ViewRoot = null;
	UIPanel _TelmerioSortPanel = null;

	/// <summary>
	/// 現在のゾイドアイコン
	/// 現在選択しているゾイドの編成アイコンのGameObject
	/// </summary>
	GameObject CurrentTelmerioIcon=null;

    /// <summary>
    /// ロックフラグ
    /// 「新着順にしてください」で新着順に入れ替えてるときにロック
    /// ゾイド生成アニメーション中のアイコンクリックとかは許しておいた方がいい
    /// </summary>
    [SerializeField]
    bool _CatalogLocking = false;

	/// <summary>
	/// Read by SetupSortWindow to hand the button's transform to ZoidCatalogSort.
	/// </summary>
	public UIButton HoistingButton
	{
		get { return _HoistingButton; }
	}

	/// <summary>
	/// Write-only. Each assignment replaces the single stored callback.
	/// </summary>
	public Action<UICardControllTelmerio> OnTelmerioClick {
		set { _TelmerioClickCallback = value; }
	}

	public bool IsLoaded {
		get {
			// Uses Unity object truthiness, so an unassigned or destroyed widget makes this false.
			return (_CollectionArea && _BarArea && _SortButton && _HoistingButton);
		}
	}

	/// <summary>
	/// When the inspector already wired all four widgets, the path lookup is skipped.
	/// </summary>
	void Awake()
	{
		if (IsLoaded) {
			return;
		}
		Initialize();
	}

	/// <summary>
	/// Until SetUp assigns a list view, enabling does nothing. Afterwards the list view is shown
	/// with the catalog and refreshed through Resetting.
	/// </summary>
	void OnEnable()
	{
		if (_TelmerioListView == null) {
			return;
		}
		_TelmerioListView.SetActive(true);

		Resetting();
	}

	/// <summary>
	/// Mirrors OnEnable: the list view is hidden whenever the catalog is.
	/// </summary>
	void OnDisable()
	{
		if (_TelmerioListView == null) {
			return;
		}
		_TelmerioListView.SetActive(false);
	}
	/// <summary>
	/// Both buttons stay hidden here, and only SetupSortWindow shows them again.
	/// </summary>
	void Initialize() {
		GameObject content = gameObject.FindGameObject("catalog_window");
		_CollectionArea = content.FindComponent<UIWidget>("collection_area");
		_BarArea        = content.FindComponent<UIWidget>("bar_area");
		_SortButton     = content.FindComponent<UIButton>("btn_sort");
		_HoistingButton = content.FindComponent<UIButton>("btn_hoisting");

		_SortButton.SetActive(false);
		_HoistingButton.SetActive(false);
	}

    /// <summary>
    /// スクロールビューのアイテムが変更されたら呼ばれるコールバックを指定する。
    /// </summary>
    /// <param name="cardObj">アイテム</param>
    /// <param name="val">イテレーター</param>
    void TelmerioListUpCallback(CardObjBaseTelmerio cardObj, int val)
    {
		// The click and long-tap handlers are bound by method name on this object, so
		// TelmerioClick and TelmerioLongTap must keep matching these strings.
		cardObj.uiCardControll.SetButtonMethod(gameObject, "TelmerioClick", "TelmerioLongTap");
		cardObj.uiCardControll.SetIcon();
		cardObj.uiCardControll.SetCost();

        // Selects the card whose trn.mstId equals the shown character's library_id and remembers
        // it as CurrentTelmerioIcon. Every other card is explicitly set unselected.
        if( cardObj.uiCardControll.monsterJoin.trn.mstId == SingletonByMonoBehaviour<LobbyCharacterManager>.Instance.ShowChar.MstData.library_id )
        {
            CurrentTelmerioIcon = cardObj.uiCardControll.gameObject;
            Lobby.SetIconSelect( CurrentTelmerioIcon, true, false );
        }
        else
        {
            Lobby.SetIconSelect( cardObj.uiCardControll.gameObject, false, false );
        }
    }

    /// <summary>
    /// リストのボタンが押されたときのコールバック。
    /// </summary>
    /// <param name="cce"></param>
    void TelmerioClick(UICardControllTelmerio cce)
    {
		// With no callback set, clicks are ignored.
		if (_TelmerioClickCallback == null) {
			return;
		}
		_TelmerioClickCallback(cce);
	}

    /// <summary>
    /// Registered as the long-tap target but does nothing.
    /// </summary>
    void TelmerioLongTap(UICardControllTelmerio cce)
    {
    }

    /// <summary>
    /// 並べ替え ボタンが押されたとき
    /// </summary>
    void TelmerioOrderReverse()
	{
		// A press is ignored while a reverse or any catalog update is running, when no sort
		// singleton exists, or before the list controller exists.
		if (_ReverseFlag) {
			return;
		}

		if (_CatalogLocking) {
			return;
		}
		
		if (!SingletonByMonoBehaviour<ZoidCatalogSort>.HasInstance()) {
			return;
		}
		
		if(ListTelmerio==null){
			return;
		}
		// Set before the update and cleared only in its finish callback, so repeated presses
		// during the refresh are dropped.
		_ReverseFlag = true;

		SingletonByMonoBehaviour<ZoidCatalogSort>.Instance.GetSetting().ReverseIsDescending();
		
		UpdateCatalogList(_TelmerioListitemBase, () =>
		{
			OnFinishTelmerioSort();
			_ReverseFlag = false;
		},null, TelmerioListUpCallback);

		// Runs as soon as UpdateCatalogList returns, which need not be after the finish callback
		// has run.
		SingletonByMonoBehaviour<ZoidCatalogSort>.Instance.GetSetting().StoreToggle();

	}

	/// <summary>
	/// true opens the sort window: the drag camera and view root are turned off so the list behind
	/// it cannot scroll, and the panel is made visible with its toggles reread. false reverses
	/// this.
	/// </summary>
	void SetActiveTelmerioSort(bool flag)
	{
		_DragCamera.enabled = !flag;
		_ViewRoot.SetActive(!flag);

		if (_TelmerioSortPanel != null)
		{
			_TelmerioSortPanel.alpha = flag ? 1 : 0;

			if (flag)
			{
				SingletonByMonoBehaviour<ZoidCatalogSort>.Instance.ReadToggleData();
			}
		}
	}
	void OnFinishTelmerioSort()
	{
		SetActiveTelmerioSort (false);
	}

	void ShowTelmerioSort()
	{
		SetActiveTelmerioSort (true);
	}

	/// <summary>
	/// Returns false without refreshing while the catalog is locked. Otherwise it rebuilds the list
	/// and closes the sort window when the rebuild finishes.
	/// </summary>
	bool OnSortDecision()
	{
		if (_CatalogLocking) {
			return false;
		}
		UpdateCatalogList (_TelmerioListitemBase, OnFinishTelmerioSort, null, TelmerioListUpCallback);
		return true;
	}
	
	/// <summary>
	/// Closes the sort window without rebuilding the list.
	/// </summary>
	bool OnSortCancel()
	{
		SetActiveTelmerioSort(false);
		return true;
	}

    /// <summary>
    /// 再描画もしくは再取得を行う。
    /// </summary>
    /// <param name="prefab">表示するオブジェクトのプレハブ</param>
    /// <param name="onFinish">完了コールバック</param>
    /// <param name="listGetAction">リストの取得方法を記述する関数</param>
    /// <param name="viewItemSetAction">ビューアイテムの設定方法を指定する</param>
    void UpdateCatalogList(GameObject prefab, Action onFinish, Action listGetAction = null, Action <CardObjBaseTelmerio,int> viewItemSetAction = null)
    {
        // Replaced with an empty action so UpdateList never receives null.
        if (listGetAction == null)
        {
            listGetAction = () => { };
        }

        // The lock is released only after onFinish runs, so code inside onFinish still sees the
        // catalog as locked. If UpdateList never calls back, SetUp, Resetting, OnSortDecision and
        // TelmerioOrderReverse keep returning early.
        _CatalogLocking = true;
        ListTelmerio.UpdateList(prefab, () =>
        {
            onFinish();
            _CatalogLocking = false;
        },
        listGetAction,
        viewItemSetAction
        );
    }

    /// <summary>
    /// カタログのセットアップを行う
    /// </summary>
    /// <param name="listView">リストビューオブジェクト</param>
    /// <param name="isUseRemoveBtn">リストアイテム削除ボタンを使用するか</param>
    public void SetUp(GameObject listView, bool isUseRemoveBtn = false)
	{
		// A null list view is ignored, and so is the rest of the setup.
		if (listView == null) {
			return;
		}

		if (!IsLoaded) {
			Initialize();
		}
		 

		// The controller is built only when a different list view arrives. Passing the same view
		// again just updates the remove button and refreshes. Each new view gets its own added
		// ListControllerTelmerio.
		if (_TelmerioListView != listView) 
		{
			_TelmerioListView = listView;
			_TelmerioListitemBase = _TelmerioListView.FindGameObject( "DragRoot/Offset/size_grid/UI_parts_zoid_icon");
			_TelmerioListView.name = "TelmerioListView";
			_TelmerioListView.SetActive(true);
			_TelmerioListitemBase.transform.localPosition = Vector3.zero;
			ListTelmerio = _TelmerioListView.AddComponent<ListControllerTelmerio>();
			
			// Layout: three items per line, seven per page.
			ListTelmerio.MaxPerLine = 3;
			ListTelmerio.MaxPerPage = 7;
			
			_DragCamera = _TelmerioListView.GetComponentFromTarget<UICamera>("DragCamera");
			_ViewRoot = _TelmerioListView.FindDeepest("ViewRoot",10);
			
			ListTelmerio.Init(_TelmerioListitemBase);
			// The visible area has zero offset and the collection area's width and height.
			ListTelmerio.SetViewArea(new Vector4(0.0f, 0.0f, (float)_CollectionArea.width, (float)_CollectionArea.height));
			_TelmerioListView.FindGameObject("ViewRoot/viewport").transform.position = _CollectionArea.gameObject.transform.position;
			// The list view's active state is synced to this catalog's own.
			_TelmerioListView.SetActive(gameObject.GetActive());

			ListTelmerio.SetScrollBarArea(_BarArea, gameObject.GetParent().GetParent().GetComponent<UIPanel>());
		}
		ListTelmerio.RemoveButtonEnable( isUseRemoveBtn );
		
        // On a regular aspect, the viewport position and scroll bar area are reapplied on every
        // SetUp. On an irregular aspect they are set only when a new view arrives.
        if (! CameraAspect.IsIrregularAspect())
        {
			_TelmerioListView.FindGameObject("ViewRoot/viewport").transform.position = _CollectionArea.gameObject.transform.position;
			ListTelmerio.SetScrollBarArea(_BarArea, gameObject.GetParent().GetParent().GetComponent<UIPanel>());
        }

		// Hidden or busy lists are not refreshed here; OnEnable refreshes later through Resetting.
		if (!_TelmerioListView.GetActive()) {
			return;
		}

		if (_CatalogLocking) {
			return;
		}

        var selfObject = gameObject;
        // After the rebuild, the list view is turned off and then set to match the catalog. When
        // the catalog is active, its components therefore receive OnDisable and OnEnable.
        UpdateCatalogList(_TelmerioListitemBase, () =>
        {
            OnFinishTelmerioSort();
			_TelmerioListView.SetActive(false);
			_TelmerioListView.SetActive(selfObject.GetActive());
		},null, TelmerioListUpCallback);
    }

    /// <summary>
    /// ソートのセットアップを行う
    /// </summary>
    /// <param name="sortWindow">ソート用ウィンドウ</param>
    public void SetupSortWindow(GameObject sortWindow)
    {
		if (!sortWindow) {
			return;
		}

        if(!IsLoaded) {
			Initialize();
        }

		// Only the first UIPanel found under the sort window is faded by SetActiveTelmerioSort.
		_TelmerioSortPanel = sortWindow.GetComponentInChildren<UIPanel>();
		
		// The sort singleton lives on this object and calls back into OnSortDecision and
		// OnSortCancel.
		SingletonByMonoBehaviour<ZoidCatalogSort>.AttachToObject(gameObject, true);
		SingletonByMonoBehaviour<ZoidCatalogSort>.Instance.SetParams(sortWindow.transform, HoistingButton.transform);
		SingletonByMonoBehaviour<ZoidCatalogSort>.Instance.OnSortOk = OnSortDecision;
		SingletonByMonoBehaviour<ZoidCatalogSort>.Instance.OnSortCancel = OnSortCancel;

		_HoistingButton.SetActive(true);
		_SortButton.SetActive(true);

		EventDelegate.Add(_HoistingButton.onClick, TelmerioOrderReverse);
		EventDelegate.Add(_SortButton.onClick, ShowTelmerioSort);
    }

    /// <summary>
    /// 一覧を取得し直す
    /// 現状、進化してない仲間を非表示にする場合など
    /// 限られた条件のときしか更新されないので、
    /// それ以外でリストの内容が更新される処理を入れたときなどに呼び出す
    /// </summary>
    public void Resetting()
	{
		// While the list is hidden or an update is running, the request is dropped, not queued.
		if (!_TelmerioListView.GetActive()) {
			return;
		}
		if (_CatalogLocking) {
			return;
		}

		UpdateCatalogList(_TelmerioListitemBase, OnFinishTelmerioSort, null, TelmerioListUpCallback);
	}

	/// <summary>
	/// ゾイドのアイコンの選択状態を変更する
	/// </summary>
	public void ChangeTelmerioIconSelected( GameObject telmerio)
	{
		// The previous icon is unselected before the new one is marked and remembered.
		if (CurrentTelmerioIcon != null) {
			Lobby.SetIconSelect( CurrentTelmerioIcon, false, false);
		}
		CurrentTelmerioIcon=telmerio;
		Lobby.SetIconSelect(	CurrentTelmerioIcon,	true,	false);
	}

    /// <summary>
    /// カタログのアイテム削除ボタンが押されたときのコールバックを登録する
    /// </summary>
    /// <param name="callback"> 登録するコールバック</param>
    public void SetRemoveButtonCallBack(Action callback)
    {
        // Does nothing until SetUp has created ListTelmerio. The same holds for the other
        // remove-button setters.
        if ( null == ListTelmerio ) return;

        // Replaces any earlier callback.
        ListTelmerio.RemoveBtnCallBack = callback;

    }

    /// <summary>
    /// アイテム削除ボタンのスプライトを変更する
    /// </summary>
    /// <param name="atlas">スプライトが含まれるアトラス</param>
    /// <param name="spriteName">スプライトの名前</param>
    public void SetRemoveButtonSprite(UIAtlas atlas, string spriteName)
    {
        // Ignored before SetUp, like the other remove-button setters.
        if (null == ListTelmerio) return;

        ListTelmerio.SetRemoveButtonSprite(atlas, spriteName);
    }
    
    /// <summary>
    /// アイテム削除ボタンのラベルの文字列を変更する
    /// </summary>
    /// <param name="text">変更後の文字列</param>
    public void SetRemoveButtonLabel(string text)
    {
        // Ignored before SetUp has created the controller.
        if (null == ListTelmerio) return;

        ListTelmerio.SetRemoveButtonLabel(text);
    }
    
    /// <summary>
    /// アイテム削除ボタンのドラッグ処理を削除する
    /// </summary>
    public void SetNullRemoveBtnDrag()
    {
        // Ignored before SetUp has created the controller.
        if (null == ListTelmerio) return;
		ListTelmerio.SetNullRemoveBtnDrag();
    }
}
