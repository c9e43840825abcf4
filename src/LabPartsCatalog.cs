/*
 * Shows the lab's parts catalog as a scrolling grid, driven by a ListControllerEquip that SetUp
 * attaches to a supplied list view object. SetUp and SetupSortWindow must run before sorting or
 * resetting, because they supply the list controller, drag camera, view root and sort panel those
 * paths use. Every rebuild goes through UpdateCatalogList, which holds _CatalogLocking until the
 * list reports completion, and the sort, reverse and reset entry points will not start while the
 * lock is held. Tapping an icon highlights it, records its master ID so rebuilt items can restore
 * the highlight, and forwards the icon to the OnPartsClick callback.
 */
using System;
using UnityEngine;

/// <summary>
/// ラボ->パーツ筐体->パーツ図鑑 の処理
/// シーン破棄も非アクティブも行わないシーン
/// </summary>
public class LabPartsCatalog : MonoBehaviour
{
    /// <summary>
    /// Looked up again in Awake under catalog_window. Its width and height set the list view area
    /// in SetUp, and its position places the viewport.
    /// </summary>
    [SerializeField]
    private UIWidget _CollectionArea;
    [SerializeField]
    private UIWidget _BarArea;
    /// <summary>
    /// 並び替えボタン
    /// </summary>
    [SerializeField]
    private UIButton _SortButton;

    /// <summary>
    /// 逆順ボタン
    /// </summary>
    [SerializeField]
    private UIButton _HoistingButton;

    /// <summary>
    /// パーツリスト表示用のリストオブジェクト
    /// </summary>
    [SerializeField]
    private GameObject _PartsListView;

    /// <summary>
    /// リストビュー用のアイテムBase
    /// </summary>
    [SerializeField]
    private GameObject _PartsListitemBase;

    /// <summary>
    /// SetUp adds this to the list view; until then it is null, so the DedicatedFilter setter has
    /// no effect.
    /// </summary>
    [SerializeField]
    private ListControllerEquip ListEquip;

    /// <summary>
    /// パーツアイコンクリック時コールバック
    /// </summary>
    private Action<UICardControllEquip> _PartsClickCallback;

    /// <summary>
    /// ソートパーツ逆順フラグ
    /// </summary>
    private bool _ReverseFlag = false;

    /// <summary>
    /// パーツ一覧のスワイプ用カメラ
    /// </summary>
    private UICamera _DragCamera;

    /// <summary>
    /// ビューのルートグループ
    /// </summary>
    private GameObject _ViewRoot;

    /// <summary>
    /// 種別ソートパネル
    /// </summary>
    private UIPanel _PartsSortPanel;

    /// <summary>
    /// 無効フラグ
    /// </summary>
    [SerializeField]
    private bool _IsDisabled = false;

    /// <summary>
    /// アイコンフレーム変更タイプ
    /// </summary>
    [SerializeField]
    private UICardControllEquip.IconFrameChangeType _FrameChangeType;

    /// <summary>
    /// 選択パーツ
    /// </summary>
    [SerializeField]
    private UICardControllEquip _SelectedPartsIcon = null;

    /// <summary>
    /// 選択パーツマスターID
    /// </summary>
    [SerializeField]
    private int _SelectedPartsMstID = 0;

    /// <summary>
    /// カタログロック(ソート、リスト再構築中に進入すると無限ループになるため)
    /// </summary>
    [SerializeField]
    private bool _CatalogLocking = false;

    /// <summary>
    /// パーツ逆順ソートボタンプロパティ
    /// </summary>
    public UIButton HoistingButton { get { return _HoistingButton; } }

    /// <summary>
    /// パーツクリック時のコールバック
    /// </summary>
    public Action<UICardControllEquip> OnPartsClick { set { _PartsClickCallback = value; } }

    /// <summary>
    /// パーツを専用パーツにフィルタするかどうか
    /// </summary>
    public bool DedicatedFilter
    {
        set
        {
            // Before SetUp the value is dropped. SetUp also sets DedicatedFilter from its
            // dedicated argument, so a value set here is overwritten on every SetUp call.
            if (ListEquip == null) return;
            ListEquip.DedicatedFilter = value;
        }
    }

    /// <summary>
    /// アイコン変更タイププロパティ
    /// </summary>
    public UICardControllEquip.IconFrameChangeType FrameChangeType
    {
        get { return _FrameChangeType; }
        set { _FrameChangeType = value; }
    }

    /// <summary>
    /// 選択アイコン
    /// </summary>
    public UICardControllEquip SelectedParts
    {
        get { return _SelectedPartsIcon; }
        set { _SelectedPartsIcon = value; }
    }

    /// <summary>
    /// アウェイク
    /// </summary>
    private void Awake()
    {
        var lc = GameObjectExtension.FindGameObject(gameObject, "catalog_window");
        _CollectionArea = GameObjectExtension.FindComponent<UIWidget>(lc, "collection_area");
        _BarArea = GameObjectExtension.FindComponent<UIWidget>(lc, "bar_area");
        _SortButton = GameObjectExtension.FindComponent<UIButton>(lc, "btn_sort");
        _HoistingButton = GameObjectExtension.FindComponent<UIButton>(lc, "btn_hoisting");
        // The sort and reverse buttons start hidden and are shown only by SetupSortWindow.
        _SortButton.SetActive(false);
        _HoistingButton.SetActive(false);
    }

    /// <summary>
    /// アクティビティ有効化
    /// </summary>
    private void OnEnable()
    {
        // There is nothing to show until SetUp has supplied a list view.
        if (_PartsListView == null) return;

        _PartsListView.SetActive(true);
        // Only an enable that follows an OnDisable rebuilds the list. Resetting needs the list
        // view to be active, which the line above ensures.
        if (!_IsDisabled) return;

        Resetting();
    }

    /// <summary>
    /// アクティビティ無効化
    /// </summary>
    private void OnDisable()
    {
        if (_PartsListView == null) return;

        // With the master ID cleared, the next rebuild finds no matching item, so the old
        // selection is not highlighted again; _SelectedPartsIcon itself is kept.
        _SelectedPartsMstID = 0;

        _IsDisabled = true;
        _PartsListView.SetActive(false);
    }

    private void PartsListUpCallback(CardObjBaseEquip cardObj, int val)
    {
        // The strings are the names of this class's PartsClick and PartsLongTap handlers, so keep
        // them in step if those methods are renamed.
        cardObj.uiCardControll.SetButtonMethod(gameObject, "PartsClick", "PartsLongTap");

        // An item whose frame type already equals _FrameChangeType returns here, so its highlight
        // is left as it was and not recomputed.
        if (cardObj.uiCardControll.FrameChangeType == _FrameChangeType) { return; }

        cardObj.uiCardControll.FrameChangeType = _FrameChangeType;

        // Matching is by master ID, so several items with the same part all call
        // ChangeTelmerioIconSelected. Each call clears the previous one, and the last item set up
        // keeps the highlight.
        if (_SelectedPartsMstID == cardObj.uiCardControll.equipJoin.trn.mstId)
            ChangeTelmerioIconSelected(cardObj.uiCardControll);
        else
            Lobby.SetIconSelect(cardObj.uiCardControll.gameObject, false);
    }

    /// <summary>
    /// パーツ選択イベント
    /// </summary>
    /// <param name="cce">選択したパーツボタン</param>
    private void PartsClick(UICardControllEquip cce)
    {
        //そのボタンをハイライトさせる
        ChangeTelmerioIconSelected(cce);

        // The highlight is applied even when no callback has been set.
        if (_PartsClickCallback == null) { return; }
        _PartsClickCallback(cce);
    }

    /// <summary>
    /// パーツ長押しイベント
    /// </summary>
    /// <param name="cce">パーツボタン</param>
    private void PartsLongTap(UICardControllEquip cce)
    {
        return;
    }

    #region <ソート処理>

    /// <summary>
    /// 逆順ソートイベント
    /// </summary>
    private void PartsOrderReverse()
    {
        // 一連動作中か
        if (_ReverseFlag) { return; }
        // カタログがロック中か
        if (_CatalogLocking) { return; }

        // Stays set until the update's finish callback clears it, so repeated taps during one
        // rebuild are ignored. StoreToggle runs right after the update starts, not in its finish
        // callback.
        _ReverseFlag = true;

        // ソート順反転
        SingletonByMonoBehaviour<ZoidPartsSort>.Instance.GetSetting().ReverseIsDescending();
        // パーツリスト更新
        UpdateCatalogList(_PartsListitemBase, () => { OnFinishPartsSort(); _ReverseFlag = false; return; }, null, PartsListUpCallback);
        // フィルタ状態保存
        SingletonByMonoBehaviour<ZoidPartsSort>.Instance.GetSetting().StoreToggle();
    }

    /// <summary>
    /// ソート項目表示切替
    /// </summary>
    /// <param name="flag">true：表示、false：非表示</param>
    private void SetActivePartsSort(bool flag)
    {
        // カメラ切り替え
        _DragCamera.enabled = !flag;
        // ビュールート表示切替
        _ViewRoot.SetActive(!flag);
        // パーツ種別ソート切り替え
        if (_PartsSortPanel != null)
        {
            // The panel is faded with alpha instead of being deactivated, while the drag camera
            // and view root are switched off so the list behind cannot be swiped or seen during
            // sorting.
            _PartsSortPanel.alpha = flag ? 1 : 0;
            // 表示のたびにトグル情報を設定する。
            if (flag)
                SingletonByMonoBehaviour<ZoidPartsSort>.Instance.ReadToggleData();
        }
    }

    /// <summary>
    /// ソート後呼ばれるコールバック
    /// </summary>
    private void OnFinishPartsSort()
    {
        // Every rebuild started from the sort paths ends here, so the sort window is always closed
        // once the list is ready.
        SetActivePartsSort(false);
    }

    /// <summary>
    /// ソートウィンドウの表示
    /// </summary>
    private void ShowPartsSort()
    {
        // Opening the sort window is refused while a rebuild holds the lock.
        if (_CatalogLocking) { return; }

        SetActivePartsSort(true);
    }

    /// <summary>
    /// ソート決定イベント
    /// </summary>
    /// <returns></returns>
    private bool OnSortDecision()
    {
        // Returns false and leaves the window open while a rebuild holds the lock; otherwise the
        // window closes only once the new list is built.
        if (_CatalogLocking) { return false; }

        UpdateCatalogList(_PartsListitemBase, OnFinishPartsSort, null, PartsListUpCallback);

        return true;
    }

    /// <summary>
    /// ソートキャンセルイベント
    /// </summary>
    /// <returns></returns>
    private bool OnSortCancel()
    {
        // Cancel closes the window without a rebuild, so the current list order stays.
        SetActivePartsSort(false);
        return true;
    }
    #endregion

    /// <summary>
    /// パーツリストの更新
    /// </summary>
    private void UpdateCatalogList(GameObject prefab, System.Action onFinish, System.Action listGetAction = null, Action<CardObjBaseEquip, int> viewItemSetAction = null)
    {
        // A null listGetAction becomes a no-op, but onFinish is called as given and so must not be
        // null.
        if (listGetAction == null) { listGetAction = () => { }; }
        // Set before UpdateList, so any entry point reached during the rebuild sees the lock. The
        // wrapped finish runs the caller's onFinish first and only then releases the lock.
        _CatalogLocking = true;
        ListEquip.UpdateList(prefab, () => { onFinish(); _CatalogLocking = false; }, listGetAction, viewItemSetAction);
    }

    #region <パブリッククラス>

    /// <summary>
    /// カタログセットアップメソッド
    /// </summary>
    public void SetUp(GameObject listView, bool dedicated, bool removeButton = true)
    {
        if (listView == null)
            return;

        // During the home tutorial the remove button is forced off, whatever the caller asked.
        if (APEvent_PlayerGuide.IsHomeTutorial())
            removeButton = false;

        // Initialization runs only on the first call or when a different list view is passed;
        // later calls with the same object reuse the controller and only refresh the button,
        // filter and list.
        if (_PartsListView != listView)
        {
            _PartsListView = listView;

            // リストビューの初期化
            _PartsListitemBase = GameObjectExtension.FindGameObject(_PartsListView, "DragRoot/Offset/size_grid/UI_parts_parts_icon");
            _PartsListView.name = "PartsListView";
            _PartsListitemBase.transform.localPosition = Vector3.zero;

            // リストコントローラ追加
            ListEquip = _PartsListView.AddComponent<ListControllerEquip>();
            // Layout limits handed to the controller: 3 per line and 7 per page.
            ListEquip.MaxPerLine = 3;
            ListEquip.MaxPerPage = 7;
            _DragCamera = GameObjectExtension.GetComponentFromTarget<UICamera>(_PartsListView, "DragCamera", true);
            _ViewRoot = GameObjectExtension.FindDeepest(_PartsListView, "ViewRoot", 10, true);

            _PartsListView.SetActive(true);

            ListEquip.Init(_PartsListitemBase);
            // The view area is the collection widget's size measured from the origin; e.g. a 600
            // by 400 widget gives Vector4(0, 0, 600, 400).
            ListEquip.SetViewArea(new Vector4(0, 0, _CollectionArea.width, _CollectionArea.height));
            GameObjectExtension.FindGameObject(_PartsListView, "ViewRoot/viewport").transform.position = _CollectionArea.gameObject.transform.position;
            // The scroll bar is tied to the UIPanel on this object's grandparent.
            ListEquip.SetScrollBarArea(_BarArea, gameObject.GetParent().GetParent().GetComponent<UIPanel>());
        }

        ListEquip.RemoveButtonEnable(removeButton);

        // Outside irregular aspects, the viewport position and scroll bar area are synced again on
        // every call, not only during first setup.
        if (!CameraAspect.IsIrregularAspect())
        {
            GameObjectExtension.FindGameObject(_PartsListView, "ViewRoot/viewport").transform.position = _CollectionArea.gameObject.transform.position;
            ListEquip.SetScrollBarArea(_BarArea, gameObject.GetParent().GetParent().GetComponent<UIPanel>());
        }

        // The remove callback is registered only when the button is enabled; it asks the
        // LabEquipParts singleton to remove the equipped part.
        if (removeButton)
        {
            // セットパーツ解除ボタンイベント
            ListEquip.SetRemoveSelectCallback(() =>
            {
                SingletonByMonoBehaviour<LabEquipParts>.Instance.RemoveEquipmentParts();
            });
        }

        ListEquip.DedicatedFilter = dedicated;

        // Captured so the finish callback, which may run after SetUp returns, reads this object's
        // active state at that time.
        GameObject selfObject = gameObject;

        UpdateCatalogList(_PartsListitemBase, () =>
        {
            OnFinishPartsSort();
            // Deactivating first and then matching this object's state hides the list when the
            // catalog is inactive. When the catalog is active, it makes Unity run the list view's
            // disable and enable handlers again.
            _PartsListView.SetActive(false);
            _PartsListView.SetActive(selfObject.GetActive());
        }, null, PartsListUpCallback);
    }

    /// <summary>
    /// ソートウィンドウ初期化メソッド
    /// </summary>
    public void SetupSortWindow(GameObject sortWindow)
    {
        // The first UIPanel found under the sort window is the one SetActivePartsSort fades.
        _PartsSortPanel = sortWindow.GetComponentInChildren<UIPanel>();

        // The sort component is attached to this object before it is configured. Its OK callback
        // discards OnSortDecision's result, while the cancel callback is passed as is.
        SingletonByMonoBehaviour<ZoidPartsSort>.AttachToObject(this.gameObject);
        SingletonByMonoBehaviour<ZoidPartsSort>.Instance.SetParams(sortWindow, HoistingButton.transform);
        SingletonByMonoBehaviour<ZoidPartsSort>.Instance.OnSortOk = () => OnSortDecision();
        SingletonByMonoBehaviour<ZoidPartsSort>.Instance.OnSortCancel = OnSortCancel;

        _HoistingButton.SetActive(true);
        _SortButton.SetActive(true);

        EventDelegate.Add(_HoistingButton.onClick, PartsOrderReverse);
        EventDelegate.Add(_SortButton.onClick, ShowPartsSort);
    }

    /// <summary>
    /// リセットメソッド
    /// </summary>
    public void Resetting()
    {
        // Skips when the list is hidden or a rebuild is running, so a call made then does not
        // start a second rebuild; it also expects SetUp to have supplied the list view.
        if (!_PartsListView.GetActive()) { return; }
        if (_CatalogLocking) { return; }

        UpdateCatalogList(_PartsListitemBase, OnFinishPartsSort, null, PartsListUpCallback);
    }

    /// <summary>
    /// パーツ選択切り替え
    /// </summary>
    /// <param name="eq">選択アイコン</param>
    public void ChangeTelmerioIconSelected(UICardControllEquip eq)
    {
        //以前に選択されていたアイコンの処理
        if (_SelectedPartsIcon != null)
            Lobby.SetIconSelect(_SelectedPartsIcon.gameObject, false);

        // eq must not be null, because its master ID is read right away. PartsListUpCallback
        // compares rebuilt items against this stored ID.
        _SelectedPartsIcon = eq;
        _SelectedPartsMstID = eq.equipJoin.trn.mstId;
        Lobby.SetIconSelect(_SelectedPartsIcon.gameObject);
    }
    #endregion
}
