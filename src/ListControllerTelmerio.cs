//=============================================================================
// ◆核ZOIDSを集めろ！　よりゾイドカタログ用リストクラス
//=============================================================================
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

//=============================================================================
/// <summary>
/// 所有ゾイドコレクション・カタログ共通リストクラス
/// 任意でソート、フィルター等の機能を拡張しても良いように継承
/// </summary>
//=============================================================================
public class ListControllerTelmerio : ListViewController<CardObjBaseTelmerio, UICardControllTelmerio, MonsterJoin>
{
    /// <summary>
    /// Starts as an empty action, so OnRemoveClick can invoke it without a null check even when no
    /// handler has been assigned.
    /// </summary>
    public System.Action RemoveBtnCallBack = ()=>{};

    //-------------------------------------------------------------------------
    /// <summary>
    /// 初期化メソッド
    /// 継承してユーザー独自の初期化処理を行いたい場合、まずこれを呼び出さないと
    /// _ItemListに値が入らないので、必要な処理よりも前に呼び出す事
    /// </summary>
    //-------------------------------------------------------------------------
    public void Init(GameObject basePrefab)
    {
        // The camera is looked up under the target name "DragCamera", and its field of view is
        // fixed before any cards are built.
        Camera cam = gameObject.GetComponentFromTarget<Camera>("DragCamera");
        // ここの値を大きくすればするほど、ズーム倍率が上がる
        cam.fieldOfView = 30f;

        // InitListObject runs first, so UpdateScrollArea works on the list it has just filled.
        InitListObject(basePrefab);
        UpdateScrollArea();
    }

    //-------------------------------------------------------------------------
    /// <summary>
    /// アイテムのフィルター機能に使う為の仮想関数
    /// 継承した者はフィルターの適用条件をこれに記述すべし
    /// </summary>
    //-------------------------------------------------------------------------
    protected override IEnumerable<MonsterJoin> FilterItem(IEnumerable<MonsterJoin> items, bool[] flags)
    {
        // Every item passes through unchanged and the flags are ignored, so filtering never
        // shortens the list.
        return items;
    }

    // 個々のフィルタリングはもはや不要
    protected override bool FilterItem(MonsterJoin item, bool[] flags)
    {
        // Accepts every item whatever the flags are, which matches the pass-through collection
        // filter above.
        return true;
    }

    //-------------------------------------------------------------------------
    /// <summary>
    /// アイテムのソート機能に使う為の仮想関数
    /// 継承した者はソートの行程をこれに記述すべし
    /// </summary>
    //-------------------------------------------------------------------------
    protected override IEnumerable<MonsterJoin> SortItem(IEnumerable<MonsterJoin> items, int type)
    {
        // Returns the sequence in its incoming order for any type value, so any ordering has to
        // come from HavingItemActionSort.
        return items;
    }

    //-------------------------------------------------------------------------
    /// <summary>
    /// アイテムリストへの登録アイテムデータと、それがUI上に持つIDを関連づける
    /// </summary>
    //-------------------------------------------------------------------------
    protected override IEnumerable<MonsterJoin> HavingItemAction()
    {
        // The unsorted list of owned monsters, taken straight from MonsterManager.
        return MonsterManager.JoinOfHaving();
    }

    //-------------------------------------------------------------------------
    /// <summary>
    /// アイテムリストへの登録アイテムデータと、それがUI上に持つIDを関連づける
    /// </summary>
    //-------------------------------------------------------------------------
    protected override IEnumerable<MonsterJoin> HavingItemActionSort()
    {
        // Without a ZoidCatalogSort instance the owned list is returned in MonsterManager's order,
        // so the list can still be filled before the sort component exists.
        if (!ZoidCatalogSort.HasInstance())
        {
            return MonsterManager.JoinOfHaving();
        }
        // Otherwise ZoidCatalogSort decides the order of the same owned list.
        return ZoidCatalogSort.Instance.SortCatalogList(MonsterManager.JoinOfHaving());
    }

    //-------------------------------------------------------------------------
    /// <summary>
    /// スクロールリストでアイテムビューを作成する際の初期値をとる
    /// </summary>
    //-------------------------------------------------------------------------
    protected override UICardControllTelmerio CreateControllItem(GameObject basePrefab, CardObjBaseTelmerio itemBase, MonsterJoin data)
    {
        // The base class builds the controller, and the card is then given references to both its
        // controller and its monster data so it can reach them later.
        UICardControllTelmerio contoroll = base.CreateControllItem(basePrefab, itemBase, data);
        itemBase.uiCardControll = contoroll;
        itemBase.monsterJoin = data;

        return contoroll;
    }

    //-------------------------------------------------------------------------
    /// <summary>
    /// コントローラーが持つ削除ボタンに登録されたコールバック
    /// </summary>
    //-------------------------------------------------------------------------
    private void OnRemoveClick()
    {
        // Logs the click, then forwards it to whatever RemoveBtnCallBack holds, which by default
        // does nothing.
        Debug.Log("OnRemoveClick()");
        RemoveBtnCallBack();
    }

    //-------------------------------------------------------------------------
    /// <summary>
    /// ビューリストへアイテムを選んで表示させるに当たる仕事を任せられた時の処理
    /// </summary>
    //-------------------------------------------------------------------------
    protected override void ViewItemSetting(ref CardObjBaseTelmerio viewItem, UICardControllTelmerio controll)
    {
        if (controll != null)
        {
        }
    }
    // ビュー情報の変更
    protected override void SetViewItem(int request)
    {
        // Indices at or past the end are ignored; for example, with 5 cards a request of 5 returns
        // without touching anything.
        if (_ItemList.Count <= request)
        {
            return;
        }
        // The card is taken by position with ElementAt, and viewItem starts as the same value as
        // data.
        CardObjBaseTelmerio data = _ItemList.ElementAt(request);
        CardObjBaseTelmerio viewItem = data;

        // データをセット
        viewItem.SetCardView(true);

        // アイテムアクションデリゲート
        viewItem.OnView(viewItem);
        // A null controller is passed here, so the check in ViewItemSetting does not pass for this
        // call.
        ViewItemSetting(ref viewItem, null);
        // The card is flagged visible only after SetCardView, OnView and ViewItemSetting have run.
        data.baseVisible = true;
    }

    /// <summary>
    /// Reuses an existing card for new data by swapping only its monster join; the card's
    /// controller is left as it was.
    /// </summary>
    protected override void SetDataForItem(CardObjBaseTelmerio item, MonsterJoin data)
    {
        item.monsterJoin = data;
    }
}
//-------------------------------------------------------------------------
/// <summary>
/// ゾイド所有コレクションリストクラス
/// アタッチされているオブジェクトの呼び名　"charaList"
/// </summary>
//-------------------------------------------------------------------------
public class ListControllerTelmerioCatalog : ListControllerTelmerio
{
    //-------------------------------------------------------------------------
    /// <summary>
    /// ゾイドカタログ用アイテムリストへの登録アイテムデータと、それがUI上に持つIDを関連づける
    /// </summary>
    //-------------------------------------------------------------------------
    protected override IEnumerable<MonsterJoin> HavingItemAction()
    {
        // Lists catalog entries built from the library data instead of the owned monsters that the
        // base class lists.
        List<MonsterJoin> joinList = CatalogHaving();
        return joinList;
    }

    //-------------------------------------------------------------------------
    /// <summary>
    /// カタログはソートがかかるので、ソート後のリストを返却
    /// </summary>
    //-------------------------------------------------------------------------
    protected override IEnumerable<MonsterJoin> HavingItemActionSort()
    {
        // Always sorts through ZoidCatalogSort.Instance, with no HasInstance fallback like the
        // base class has.
        List<MonsterJoin> joinList = CatalogHaving();
        return ZoidCatalogSort.Instance.SortCatalogList(joinList);
    }

    // カタログ閲覧用の奴
    private List<MonsterJoin> CatalogHaving()
    {
        // Every library entry, keyed by string; the order of this enumeration sets the order of
        // the result.
        Dictionary<string, TrnMonsterLibrary> catalog = ISettingGetter<JsonData_TrnMonsterLibrary, TrnMonsterLibrary>.GetAll();
        // Materialised once, so the inner loop can walk the same joins again for every catalog
        // entry.
        List<MonsterJoin> joinList = MonsterManager.JoinOfLibrary().ToList();
        List<MonsterJoin> subList = new List<MonsterJoin>();
        int count = 1;

        // カタログ登録IDを回す
        foreach (KeyValuePair<string, TrnMonsterLibrary> library in catalog)
        {
            //持ってるゾイドならリストに追加
            foreach (MonsterJoin joinData in joinList)
            {
                // A match compares library_id as text with the entry's index; for example,
                // library_id 12 matches an entry whose index is "12". A join that matches several
                // entries is added once per match.
                if (joinData.mst.library_id.ToString() == library.Value.index)
                {
                    // Each matched join gets a new TrnMonster built from its master data, with
                    // skin 0, fresh dates, and the master's index and library id, replacing
                    // whatever trn it held before.
                    joinData.trn = new TrnMonster();
                    joinData.trn.skinId = 0;
                    joinData.trn.createDate = new MyDateTime();
                    joinData.trn.updateDate = new MyDateTime();
                    joinData.trn.index = joinData.mst.index;
                    joinData.trn.mstId = joinData.mst.library_id;

                    // Matches are appended in order of catalog entry first, then join list order.
                    subList.Add(joinData);
                    count++;
                }
            }
        }

        // サブリストを返却してやる
        return subList;
    }
}

public class ListControllerTelmerioShop : ListViewController<CardObjBaseTelmerioShop, UICardControllTelmerioShop, ShopItemData>
{
    /// <summary>
    /// The shop data source, set by Init or SetShopItemList and returned by both HavingItemAction
    /// and HavingItemActionSort.
    /// </summary>
    private List<ShopItemData> shopItemList;

    //-------------------------------------------------------------------------
    /// <summary>
    /// 初期化メソッド
    /// 継承してユーザー独自の初期化処理を行いたい場合、まずこれを呼び出さないと
    /// _ItemListに値が入らないので、必要な処理よりも前に呼び出す事
    /// </summary>
    //-------------------------------------------------------------------------
    public void Init(GameObject basePrefab, List<ShopItemData> siList)
    {
        // Stored before the list is built below, so the item sources already hold this list.
        shopItemList = siList;

        Camera cam = gameObject.GetComponentFromTarget<Camera>("DragCamera");
        // ここの値を大きくすればするほど、ズーム倍率が上がる
        cam.fieldOfView = 30f;

        InitListObject(basePrefab);
        UpdateScrollArea();
    }

    public void SetShopItemList(List<ShopItemData> siList)
    {
        // Only replaces the stored reference; nothing here rebuilds or refreshes the cards.
        shopItemList = siList;
    }

    /// <summary>
    /// Pass-through filter that ignores the flags.
    /// </summary>
    protected override IEnumerable<ShopItemData> FilterItem(IEnumerable<ShopItemData> items, bool[] flags)
    {
        return items;
    }

    /// <summary>
    /// Accepts every shop item.
    /// </summary>
    protected override bool FilterItem(ShopItemData item, bool[] flags)
    {
        return true;
    }

    /// <summary>
    /// Returns the items in their incoming order for any sort type.
    /// </summary>
    protected override IEnumerable<ShopItemData> SortItem(IEnumerable<ShopItemData> items, int type)
    {
        return items;
    }

    protected override IEnumerable<ShopItemData> HavingItemAction()
    {
        IEnumerable<ShopItemData> siList = shopItemList;
        // The list goes through SortItem with types 0, 1 and then NowSortType; because SortItem
        // returns its input, the result keeps shopItemList's own order.
        siList = SortItem(siList, 0);
        siList = SortItem(siList, 1);
        siList = SortItem(siList, NowSortType);
        return siList;
    }

    protected override IEnumerable<ShopItemData> HavingItemActionSort()
    {
        // Returns the stored list as is, with no sorting step.
        return shopItemList;
    }

    protected override UICardControllTelmerioShop CreateControllItem(GameObject basePrefab, CardObjBaseTelmerioShop itemBase, ShopItemData data)
    {
        // After the base class builds the controller, the card keeps both the controller and its
        // shop data.
        UICardControllTelmerioShop contoroll = base.CreateControllItem(basePrefab, itemBase, data);
        itemBase.uiCardControll = contoroll;
        itemBase.shopItemList = data;

        return contoroll;
    }

    /// <summary>
    /// The body inside the null check is empty, and SetViewItem passes null, so this call has no
    /// effect.
    /// </summary>
    protected override void ViewItemSetting(ref CardObjBaseTelmerioShop viewItem, UICardControllTelmerioShop controll)
    {
        if (controll != null)
        {
        }
    }

    // ビュー情報の変更
    protected override void SetViewItem(int request)
    {
        // Requests at or past the item count return early, as in the monster list.
        if (_ItemList.Count <= request)
        {
            return;
        }
        // The card at the requested position, set up through SetCardView, OnView and
        // ViewItemSetting, then marked visible.
        CardObjBaseTelmerioShop data = _ItemList.ElementAt(request);
        CardObjBaseTelmerioShop viewItem = data;

        // データをセット
        viewItem.SetCardView(true);

        // アイテムアクションデリゲート
        viewItem.OnView(viewItem);
        ViewItemSetting(ref viewItem, null);
        data.baseVisible = true;
    }

    /// <summary>
    /// Reusing a card only swaps its shop data.
    /// </summary>
    protected override void SetDataForItem(CardObjBaseTelmerioShop item, ShopItemData data)
    {
        item.shopItemList = data;
    }

    /// <summary>
    /// Only logs; unlike the other lists, it forwards to no callback.
    /// </summary>
    private void OnRemoveClick()
    {
        Debug.Log("OnRemoveClick()");
    }
}

public class ListControllerTelmerioSkin : ListViewController<CardObjBaseTelmerioSkin, UICardControllTelmerioSkin, MstSkin>
{
    /// <summary>
    /// Null until SetRemoveSelectCallback runs, which is why OnRemoveClick checks it before
    /// calling.
    /// </summary>
    private System.Action RemoveSelectCallback;
    private MstMonster _BaseMonster;                                        // 操作対象とすべきモンスター
    /// <summary>
    /// Skins whose chara_id matches the base monster. It stays null until SetBaseMonster runs, so
    /// that call has to come before the list is built.
    /// </summary>
    private List<MstSkin> _IconData;

    public void SetBaseMonster(MstMonster baseMonster)
    {
        // baseMonster is dereferenced in the query below, so it must not be null.
        _BaseMonster = baseMonster;
        // リストデータ格納
        IEnumerable<KeyValuePair<string, MstSkin>> skin = ILoadJsonUserDefault<MstSkin>.GetInstance().GetAll().Where(p => p.Value.chara_id == _BaseMonster.chara_id);
        // Only the skin values are kept, in the order that GetAll enumerates them.
        _IconData = skin.Select(p => p.Value).ToList();
    }
    //-------------------------------------------------------------------------
    /// <summary>
    /// 初期化メソッド
    /// 継承してユーザー独自の初期化処理を行いたい場合、まずこれを呼び出さないと
    /// _ItemListに値が入らないので、必要な処理よりも前に呼び出す事
    /// </summary>
    //-------------------------------------------------------------------------
    public void Init(GameObject basePrefab)
    {
        Camera cam = gameObject.GetComponentFromTarget<Camera>("DragCamera");
        // ここの値を大きくすればするほど、ズーム倍率が上がる
        cam.fieldOfView = 30f;

        InitListObject(basePrefab);
        UpdateScrollArea();
    }

    //-------------------------------------------------------------------------
    /// <summary>
    /// アイテムのフィルター機能に使う為の仮想関数
    /// 継承した者はフィルターの適用条件をこれに記述すべし
    /// </summary>
    //-------------------------------------------------------------------------
    protected override IEnumerable<MstSkin> FilterItem(IEnumerable<MstSkin> items, bool[] flags)
    {
        return items;
    }

    // 個々のフィルタリングはもはや不要
    protected override bool FilterItem(MstSkin item, bool[] flags)
    {
        return true;
    }

    //-------------------------------------------------------------------------
    /// <summary>
    /// アイテムのソート機能に使う為の仮想関数
    /// 継承した者はソートの行程をこれに記述すべし
    /// </summary>
    //-------------------------------------------------------------------------
    protected override IEnumerable<MstSkin> SortItem(IEnumerable<MstSkin> items, int type)
    {
        return items;
    }

    //-------------------------------------------------------------------------
    /// <summary>
    /// アイテムリストへの登録アイテムデータと、それがUI上に持つIDを関連づける
    /// </summary>
    //-------------------------------------------------------------------------
    protected override IEnumerable<MstSkin> HavingItemAction()
    {
        // Every skin for the character, whether owned or not.
        return _IconData;
    }

    //-------------------------------------------------------------------------
    /// <summary>
    /// アイテムリストへの登録アイテムデータと、それがUI上に持つIDを関連づける
    /// </summary>
    //-------------------------------------------------------------------------
    protected override IEnumerable<MstSkin> HavingItemActionSort()
    {
        // 所持してるものだけ取り出す
        List<string> json = (ILoadJsonUserDefault<TelmerioSkinUserData>.GetInstance().GetAll().Select(p => p.Value.mstId.ToString())).ToList();
        // Owned mstIds are turned into strings and compared with each skin's index text. For
        // example, an owned mstId of 7 keeps the skin with index "7", but it would not keep one
        // written as "07".
        return _IconData.Where(p => json.Contains(p.index));
    }

    //-------------------------------------------------------------------------
    /// <summary>
    /// スクロールリストでアイテムビューを作成する際の初期値をとる
    /// </summary>
    //-------------------------------------------------------------------------
    protected override UICardControllTelmerioSkin CreateControllItem(GameObject basePrefab, CardObjBaseTelmerioSkin itemBase, MstSkin data)
    {
        // The base class builds the controller, and the card then holds it. The controller also
        // gets the skin's model id as its icon name and the skin index as an int.
        UICardControllTelmerioSkin contoroll = base.CreateControllItem(basePrefab, itemBase, data);

        itemBase.uiCardControll = contoroll;
        itemBase.uiCardControll.IconName = data.model_id;
        // Int32.Parse throws a FormatException if a skin's index is not a plain integer.
        itemBase.uiCardControll.SkinId = Int32.Parse(data.index);


        return contoroll;
    }

    //-------------------------------------------------------------------------
    /// <summary>
    /// ビューリストへアイテムを選んで表示させるに当たる仕事を任せられた時の処理
    /// </summary>
    //-------------------------------------------------------------------------
    protected override void ViewItemSetting(ref CardObjBaseTelmerioSkin viewItem, UICardControllTelmerioSkin controll)
    {
        if (controll != null)
        {
        }
    }
    // ビュー情報の変更
    protected override void SetViewItem(int request)
    {
        if (_ItemList.Count <= request)
        {
            return;
        }
        CardObjBaseTelmerioSkin data = _ItemList.ElementAt(request);
        CardObjBaseTelmerioSkin viewItem = data;

        // データをセット
        viewItem.SetCardView(true);

        // アイテムアクションデリゲート
        viewItem.OnView(viewItem);
        ViewItemSetting(ref viewItem, null);
        data.baseVisible = true;
    }

    protected override void SetDataForItem(CardObjBaseTelmerioSkin item, MstSkin data)
    {
        // Reusing a card rewrites its controller's icon and skin id. This relies on uiCardControll
        // having been set when the card was created in CreateControllItem.
        item.uiCardControll.IconName = data.model_id;
        item.uiCardControll.SkinId = Int32.Parse(data.index);
    }

    public void SetRemoveSelectCallback(System.Action callback)
    {
        // Replaces any callback stored earlier; passing null turns the remove click into a
        // log-only action.
        RemoveSelectCallback = callback;
    }



    //-------------------------------------------------------------------------
    /// <summary>
    /// コントローラーが持つ削除ボタンに登録されたコールバック
    /// </summary>
    //-------------------------------------------------------------------------
    private void OnRemoveClick()
    {
        Debug.Log("OnRemoveClick()");
        // The null check guards the case where SetRemoveSelectCallback was never called.
        if (RemoveSelectCallback != null)
            RemoveSelectCallback();
    }
}
