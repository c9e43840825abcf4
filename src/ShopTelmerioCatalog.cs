/*
 * Builds and drives a shop catalog screen whose list of shop items is shown as cards, plus a
 * detail view for one MstMonster record. SetUp binds an external list view, adds a list controller
 * component to it and sizes it to the collection area. Each card is then configured by
 * TelmerioListUpCallback as the controller builds it. SetupSortWindow connects the sort and
 * reverse buttons to the ZoidCatalogSort instance; sort OK, reverse and Resetting rebuild the
 * list, and the sort panel's view state is restored when a rebuild finishes. SetUp must run before
 * the sort panel opens, and ShopTelmerioDetail's Awake must bind its labels before MstData is set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;



public class ShopTelmerioCatalog : MonoBehaviour
{
    /// <summary>一覧配置領域</summary>
    [SerializeField]
    private UIWidget _CollectionArea = null;

    /// <summary>スクロールバー領域</summary>
    [SerializeField]
    private UIWidget _BarArea = null;

    /// <summary>並び替えボタン</summary>
    [SerializeField]
    private UIButton _SortButton = null;

    /// <summary>逆順ボタン</summary>
    [SerializeField]
    private UIButton _HoistingButton = null;


    /// <summary>リストオブジェクト</summary>
    [SerializeField]
    private GameObject _TelmerioListView = null;

    /// <summary>リスト一つのオブジェクト</summary>
    [SerializeField]
    private GameObject _TelmerioListitemBase = null;

    /// <summary>リスト制御コンポーネント</summary>
    [SerializeField]
    private ListControllerTelmerioShop ListTelmerio = null;

    /// <summary>ゾイドアイコンがクリックされた時に呼ばれるコールバック</summary>
    public Action<UICardControllTelmerioShop> OnTelmerioClick { set { _TelmerioClickCallback = value; } }
    /// <summary>ゾイドアイコンがクリックされた時に呼ばれるコールバック</summary>
    private Action<UICardControllTelmerioShop> _TelmerioClickCallback;

    /// <summary>並び順反転フラグ</summary>
    private bool _ReverseFlag = false;

    /// <summary>
    /// Set by SetUp only when a new list view is given. SetActiveTelmerioSort uses these, so SetUp
    /// must run before the sort panel opens.
    /// </summary>
    private UICamera _DragCamera = null;
       
    /// <summary>
    /// Found under the list view's "ViewRoot" in SetUp; hidden while the sort panel is shown and
    /// shown again when it closes.
    /// </summary>
    private GameObject _ViewRoot = null;
    /// <summary>
    /// Set by SetupSortWindow; if it stays null, opening or closing the sort panel only toggles the
    /// drag camera and view root.
    /// </summary>
    private UIPanel _TelmerioSortPanel = null;


    /// <summary>選択中ゾイドアイコンオブジェクト</summary>
    private GameObject CurrentTelmerioIcon;

    /// <summary>選択中のゾイドプレハブデータ</summary>
    [SerializeField]
    private ShopItemData _CurrentShopItem = null;

    /// <summary>
    /// Only ListUpdate raises and clears this; the rebuilds started by sort, reverse and Resetting
    /// leave it unchanged.
    /// </summary>
    [SerializeField]
    private bool _IsListUpdating = false;
    /// <summary>
    /// Copied from SetUp's isSet; it decides each card's icon and frame mode and whether the card
    /// shows the bundle price or -1.
    /// </summary>
    [SerializeField]
    private bool _IsSet = false;

    /// <summary>HoistingButton</summary>
    public UIButton HoistingButton { get { return _HoistingButton; } }

    /// <summary>ロード済みチェック。</summary>
    public bool IsLoaded
    {
        get
        {
            // Uses Unity's bool conversion, so an unassigned or destroyed component counts as
            // false; SetUp and SetupSortWindow call Initialize while this is false.
            return _CollectionArea
                && _BarArea
                && _SortButton
                && _HoistingButton;
        }
    }

    public bool IsListUpdateing
    {
        get { return _IsListUpdating; }
    }


    void Awake()
    {
        if (IsLoaded)
            return;
    }

    private void OnEnable()
    {
        // The list view is a separate object given to SetUp, so it is switched on and off with
        // this component; before SetUp it is null and nothing happens.
        if (_TelmerioListView == null)
            return;

        _TelmerioListView.SetActive(true);
    }

    private void OnDisable()
    {
        if (_TelmerioListView == null)
            return;

        _TelmerioListView.SetActive(false);
    }

    /// <summary>
    /// スクロールアイテムが更新されたらコールバック関数を呼ぶ
    /// </summary>
    private void ListUpdate(Action onFinish, Action listGetAction, Action<CardObjBaseTelmerioShop, int> viewItemSetAction)
    {
        // Swapping a null callback for an empty delegate lets the completion lambda call onFinish
        // without a null check.
        if (onFinish == null)
        {
            onFinish = delegate { };
        }

        _IsListUpdating = true;

        ListTelmerio.UpdateList(_TelmerioListitemBase, () =>
        {
            // Cleared before onFinish runs, so code inside onFinish already sees IsListUpdateing
            // as false.
            _IsListUpdating = false;

            // 待機解除コールバック
            onFinish();
        }
        , listGetAction
        , viewItemSetAction
        );

    }

    /// <summary>
    /// 各UIパーツを取得
    /// </summary>
    private void Initialize()
    {
        
        // All four references come from children of "catalog_window"; the sort and reverse buttons
        // stay hidden until SetupSortWindow shows them.
        GameObject catalogWindow = gameObject.FindGameObject("catalog_window");

        _CollectionArea = catalogWindow.FindComponent<UIWidget>("collection_area");
        _BarArea = catalogWindow.FindComponent<UIWidget>("bar_area");
        _SortButton = catalogWindow.FindComponent<UIButton>("btn_sort");
        _HoistingButton = catalogWindow.FindComponent<UIButton>("btn_hoisting");

        _SortButton.SetActive(false);
        _HoistingButton.SetActive(false);
    }

    /// <summary>
    /// ゾイドカード生成時に実行することでいろいろ初期化するためのコールバック。
    /// </summary>
    private void TelmerioListUpCallback(CardObjBaseTelmerioShop cardObj, int val)
    {
        // アイコンを触れた時にコントローラーの関数を呼び出してゾイドカード自体を引数に持てるように準備。
        cardObj.uiCardControll.SetButtonMethod(this.gameObject, "TelmerioClick", "TelmerioLongTap");

        // Icon and frame both follow the _IsSet mode chosen in SetUp.
        cardObj.uiCardControll.SetIcon(_IsSet);

        if (_IsSet)
        {
            // In set mode the card shows its bundle price; otherwise it is given -1.
            cardObj.uiCardControll.SetCost(cardObj.shopItemList.bundleData.price);
        }
        else
        {
            cardObj.uiCardControll.SetCost(-1);
        }


        cardObj.uiCardControll.SetIconFrame(_IsSet);


        // 選択中の装備を選択状態にしておく.
        if (cardObj.uiCardControll.MstData.index == _CurrentShopItem.itemId.ToString())
        {
            // The card's index string is matched against itemId.ToString(), so itemId 42 matches
            // index "42"; the card is remembered so ChangeTelmerioIconSelected can clear its
            // highlight later.
            CurrentTelmerioIcon = cardObj.uiCardControll.gameObject;
            Lobby.SetIconSelect(CurrentTelmerioIcon, true);
        }
        else
        {
            // Non-matching cards are set unselected on each build, clearing any highlight they
            // carried.
            Lobby.SetIconSelect(cardObj.uiCardControll.gameObject, false);
        }
    }
    /// <summary>
    /// ゾイドアイコン選択時の挙動
    /// </summary>
    /// <param name="cce">アイコン</param>
    private void TelmerioClick(UICardControllTelmerioShop cce)
    {
        // OnTelmerioClick has only a setter; a click before one is assigned is ignored.
        if (_TelmerioClickCallback == null)
            return;

        _TelmerioClickCallback(cce);
    }

    /// <summary>
    /// ゾイドアイコン長押し時の挙動
    /// </summary>
    /// <param name="cce">cce</param>
    private void TelmerioLongTap(UICardControllTelmerioShop cce)
    {

    }

    /// <summary>
    /// 並び順反転（昇順、降順）
    /// </summary>
    private void TelmerioOrderReverse()
    {
        // Blocks a second reversal while the previous rebuild is pending; the flag is cleared in
        // that rebuild's completion callback.
        if (_ReverseFlag)
            return;
        if (!ZoidCatalogSort.HasInstance())
            return;
        if (ListTelmerio == null)
            return;

        _ReverseFlag = true;

        // The order is flipped before the rebuild, so the rebuild uses the new direction;
        // StoreToggle runs as soon as UpdateList returns, not in the completion callback.
        ZoidCatalogSort.Instance.GetSetting().ReverseIsDescending();
        ListTelmerio.UpdateList(_TelmerioListitemBase, () =>
        {
            // 逆順処理完了時に呼ばれるコールバック
            OnFinishTelmerioSort();
            // Completion also runs OnFinishTelmerioSort, which re-enables the drag camera and
            // shows the view root even though the reversal came from the hoisting button.
            _ReverseFlag = false;

        }, null, TelmerioListUpCallback);

        ZoidCatalogSort.Instance.GetSetting().StoreToggle();
    }

    private void SetActiveTelmerioSort(bool flag)
    {
        // Relies on _DragCamera and _ViewRoot from SetUp; while flag is true the list's drag
        // camera is off and its view root is hidden.
        _DragCamera.enabled = !flag;
        _ViewRoot.SetActive(!flag);

        if (_TelmerioSortPanel != null)
        {
            // The panel stays active and is only faded: alpha 1 shows it, 0 hides it.
            _TelmerioSortPanel.alpha = flag ? 1 : 0;
        }
    }

    private void OnFinishTelmerioSort()
    {
        SetActiveTelmerioSort(false);
    }

    private void ShowTelmerioSort()
    {
        SetActiveTelmerioSort(true);

    }

    /// <summary>
    /// 決定ボタンが押されたとき
    /// </summary>
    private bool OnSortDecision()
    {
        // The sort panel stays open until the rebuild finishes and OnFinishTelmerioSort closes it.
        ListTelmerio.UpdateList(_TelmerioListitemBase, OnFinishTelmerioSort, null, TelmerioListUpCallback);

        // Returns true at once, before the rebuild has finished.
        return true;
    }

    private bool OnSortCancel()
    {
        // Cancel closes the panel without rebuilding the list.
        SetActiveTelmerioSort(false);

        return true;
    }


    /// <summary>
    /// 前のデータを初期化して新たにゾイドカタログの生成、設定
    /// </summary>
    /// <param name="itemList">生成するゾイドのデータ</param>
    public void SetUp(GameObject listView, List<ShopItemData> itemList, GameObject baseObj, bool isSet)
    {
        // A null list view leaves everything unchanged, including _IsSet.
        if (listView == null)
            return;

        _IsSet = isSet;

        if (!IsLoaded)
        {
            Initialize();
        }

        // 初期化。
        if (_TelmerioListView != listView)
        {
            // This branch runs only when a different list view is passed; calling again with the
            // same view keeps the existing controller and ignores baseObj and itemList.
            _TelmerioListView = listView;
            _TelmerioListitemBase = baseObj;
            _TelmerioListView.SetActive(true);
            _TelmerioListitemBase.transform.localPosition = UnityEngine.Vector3.zero;
            // A new controller component is added each time a new list view is bound.
            ListTelmerio = (ListControllerTelmerioShop)_TelmerioListView.AddComponent<ListControllerTelmerioShop>();
            // Cards are laid out three per line and seven per page.
            ListTelmerio.MaxPerLine = 3;
            ListTelmerio.MaxPerPage = 7;
            _DragCamera = _TelmerioListView.GetComponentFromTarget<UICamera>("DragCamera");
            _ViewRoot = _TelmerioListView.FindDeepest("ViewRoot", 10, true);

            ListTelmerio.Init(_TelmerioListitemBase, itemList);
            // The view area is the collection area's size at origin, so a 600 by 400 area gives
            // (0, 0, 600, 400).
            ListTelmerio.SetViewArea(new Vector4(0, 0, _CollectionArea.width, _CollectionArea.height));

            // After building, the list view's active state matches this object's.
            _TelmerioListView.SetActive(this.gameObject.GetActive());
        }

        // These steps run on every SetUp: the viewport is moved to the collection area's world
        // position and the scroll bar uses the UIPanel on this object's grandparent.
        ListTelmerio.RemoveButtonEnable(false);
        _TelmerioListView.FindGameObject("ViewRoot/viewport").transform.position = _CollectionArea.gameObject.transform.position;

        ListTelmerio.SetScrollBarArea(_BarArea, this.gameObject.GetParent().GetParent().GetComponent<UIPanel>());
    }

    public void SetupSortWindow(GameObject sortWindow)
    {
        // Unity's bool check, so a destroyed window also returns early.
        if (!sortWindow)
            return;

        if (!IsLoaded)
        {
            Initialize();
        }

        _TelmerioSortPanel = sortWindow.GetComponentInChildren<UIPanel>();

        // ZoidCatalogSort.Instance is used right after attaching, for the popup layout and for its
        // OK and cancel callbacks.
        ZoidCatalogSort.AttachToObject(this.gameObject, true);
        ZoidCatalogSort.Instance.SetParams(sortWindow.transform, HoistingButton.transform);

        ZoidCatalogSort.Instance.OnSortOk = OnSortDecision;
        ZoidCatalogSort.Instance.OnSortCancel = OnSortCancel;

        _HoistingButton.SetActive(true);
        _SortButton.SetActive(true);

        // Buttons are revealed and their click handlers added only once a sort window is
        // configured.
        EventDelegate.Add(_HoistingButton.onClick, TelmerioOrderReverse);
        EventDelegate.Add(_SortButton.onClick, ShowTelmerioSort);
    }


    public void Resetting(List<ShopItemData> itemList)
    {
        if (ListTelmerio == null)
            return;

        // Nothing is stored while the list view is inactive, so the given item list is dropped in
        // that case.
        if (!_TelmerioListView.GetActive())
            return;

        ListTelmerio.SetShopItemList(itemList);
        // The rebuild's completion also closes the sort panel view state.
        ListTelmerio.UpdateList(_TelmerioListitemBase, OnFinishTelmerioSort, null, TelmerioListUpCallback);
    }

    /// <summary>
    /// 選択中のゾイドデータの変更
    /// </summary>
    /// <param name="item">ゾイドデータ</param>
    public void ChangeShopItem(ShopItemData item)
    {
        // Only stores the item; the highlight follows on the next card build in
        // TelmerioListUpCallback.
        _CurrentShopItem = item;
    }

    public void ChangeTelmerioIconSelected(GameObject telmerio)
    {
        // 前のゾイドのオブジェクトが入ってたら選択されていない状態にする
        if (CurrentTelmerioIcon != null)
            Lobby.SetIconSelect(CurrentTelmerioIcon, false);

        // ゾイドのオブジェクトを入れて選択状態にしておく
        CurrentTelmerioIcon = telmerio;
        Lobby.SetIconSelect(CurrentTelmerioIcon, true);
    }

}



/// <summary>
/// ゾイド詳細群界
/// （全ゾイド詳細の親となる）
/// </summary>
public class ShopTelmerioDetail : MonoBehaviour
{
    /// <summary>ゾイドマスター</summary>
    [SerializeField]
    private MstMonster _CurrentTelmerioData = null;

    /// <summary>ネーム</summary>
    [SerializeField]
    private UILabel _Name = null;

    /// <summary>レベル</summary>
    [SerializeField]
    private UILabel _Level = null;

    /// <summary>タイプ名</summary>
    [SerializeField]
    private UILabel _TypeName = null;

    /// <summary>HP</summary>
    [SerializeField]
    private UILabel _HitPoint = null;

    /// <summary>EN</summary>
    [SerializeField]
    private UILabel _Energy = null;

    /// <summary>属性名</summary>
    [SerializeField]
    private UILabel _AttributeName = null;

    /// <summary>属性アイコン</summary>
    [SerializeField]
    private UISprite _AttributeIcon = null;

    /// <summary>攻撃力</summary>
    [SerializeField]
    private UILabel _AttackValue = null;

    /// <summary>防御力</summary>
    [SerializeField]
    private UILabel _DefenseValue = null;

    /// <summary>移動速度</summary>
    [SerializeField]
    private UILabel _MovingSpeed = null;

    /// <summary>索敵範囲</summary>
    [SerializeField]
    private UILabel _SearchValue = null;

    /// <summary>ゾイド装備コスト</summary>
    [SerializeField]
    private UILabel _EquipCost = null;






    /// <summary>
    /// ゾイドマスター取得（設定）
    /// </summary>
    public MstMonster MstData
    {
        // Reads the stored record; the setter does not assign directly but goes through
        // UpdateTelmerioUI.
        get { return _CurrentTelmerioData; }
        set { UpdateTelmerioUI(value); }
    }

    /// <summary>
    /// このゾイド詳細のUIを更新
    /// </summary>
    /// <param name="telmerio">ゾイドのデータ</param>
    protected virtual void UpdateTelmerioUI(MstMonster telmerio)
    {
        // Null with a stored record re-renders that record; null with none does nothing; the same
        // reference as stored is skipped without refreshing labels.
        if (telmerio == null)
        {
            if (_CurrentTelmerioData == null)
                return;
        }
        else
        {
            if (telmerio == _CurrentTelmerioData)
                return;

            _CurrentTelmerioData = telmerio;
        }

        _Name.text = _CurrentTelmerioData.disp_name;
        _TypeName.text = _CurrentTelmerioData.type_name;
        _AttributeName.text = UtilityGame.GetChrRollText(_CurrentTelmerioData.main_roll);
        // The sprite name is built with Replacement from the lower-cased main_roll name.
        _AttributeIcon.spriteName = "icon_{0}_00".Replacement(_CurrentTelmerioData.main_roll.ToString().ToLower());
        _EquipCost.text = _CurrentTelmerioData.cost.ToString();

        // Every stat below is computed at level 1, matching the level label.
        _Level.text = "1";
        _HitPoint.text = StatusCalculation.CalcStatus(StatusCalculation.StatusKind.HP, 1, _CurrentTelmerioData).ToString();
        _Energy.text = StatusCalculation.CalcStatus(StatusCalculation.StatusKind.EN, 1, _CurrentTelmerioData).ToString();
        _AttackValue.text = StatusCalculation.CalcStatus(StatusCalculation.StatusKind.Attack, 1, _CurrentTelmerioData).ToString();
        _DefenseValue.text = StatusCalculation.CalcStatus(StatusCalculation.StatusKind.Defense, 1, _CurrentTelmerioData).ToString();
        // Speed and search use CalcStatusF; the other stats use CalcStatus.
        _MovingSpeed.text = StatusCalculation.CalcStatusF(StatusCalculation.StatusKind.Speed, 1, _CurrentTelmerioData).ToString();
        _SearchValue.text = StatusCalculation.CalcStatusF(StatusCalculation.StatusKind.Search, 1, _CurrentTelmerioData).ToString();
    }

    /// <summary>
    /// このゾイド詳細のUIの初期化処理
    /// </summary>
    protected void Initialize(GameObject obj)
    {
        // Paths are relative to obj; the attribute name label and its icon both sit under
        // "attribute_icon".
        _Name = obj.FindComponent<UILabel>("zoid_name");
        _Level = obj.FindComponent<UILabel>("Lv./num");

        _TypeName = obj.FindComponent<UILabel>("type_name");
        _AttributeName = obj.FindComponent<UILabel>("attribute_icon");
        _AttributeIcon = obj.FindComponent<UISprite>("attribute_icon/icon");
        _EquipCost = obj.FindComponent<UILabel>("cost/num");

        _HitPoint = obj.FindComponent<UILabel>("HP/num");
        _Energy = obj.FindComponent<UILabel>("EN/num");
        _AttackValue = obj.FindComponent<UILabel>("attack/num");
        _DefenseValue = obj.FindComponent<UILabel>("defense/num");
        _MovingSpeed = obj.FindComponent<UILabel>("moving_speed/num");
        _SearchValue = obj.FindComponent<UILabel>("search/num");
    }

    /// <summary>
    /// Binds the labels under detail_window. UpdateTelmerioUI writes to them, so this must run first.
    /// </summary>
    protected virtual void Awake()
    {
        // Expects a "detail_window" child under this object.
        var detail = this.FindGameObject("detail_window");
        Initialize(detail);
    }
}
