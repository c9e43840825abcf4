/*
 * SkillController lists the owned units sorted by rarity, highest first. SkillListDialog<T> is a
 * dialog base that collects its window, close button and collection parts through Attach. A
 * coroutine waits until all of them are present, then runs the subclass's Initialized hook, sizes
 * the list to the collection area and hides the dialog. UpdateUI later shows the list and rebuilds
 * it.
 */
using UnityEngine;
using System.Collections;
using System.Linq;

public class SkillController : ListViewController<CardObjBase, UICardControll, MonsterJoin>
{
    /// <summary>
    /// Must run before any UpdateList call, because it creates the list objects from the prefab and
    /// then recomputes the scroll area.
    /// </summary>
    public void Init(GameObject basePrefab)
    {
        InitListObject(basePrefab);
        this.UpdateScrollArea();
    }

    /// <summary>
    /// Both overloads let every item through, so FilterFlag has no effect on this list.
    /// </summary>
    protected override System.Collections.Generic.IEnumerable<MonsterJoin> FilterItem(System.Collections.Generic.IEnumerable<MonsterJoin> items, bool[] flags)
    {
        return items;
    }

    protected override bool FilterItem(MonsterJoin item, bool[] flags)
    {
        return true;
    }

    /// <summary>
    /// The type argument is ignored and every call orders by rarity, highest first.
    /// OrderByDescending is stable, so items of equal rarity keep the order they came in.
    /// </summary>
    protected override System.Collections.Generic.IEnumerable<MonsterJoin> SortItem(System.Collections.Generic.IEnumerable<MonsterJoin> items, int type)
    {
        return items.OrderByDescending(c => c.mst.rare);
    }

    protected override System.Collections.Generic.IEnumerable<MonsterJoin> HavingItemAction()
    {

        // Because SortItem ignores its type, all three calls below sort by rarity. The result is
        // every owned unit by rarity, highest first, with ties in the order JoinOfHaving returns
        // them.
        var list = MonsterManager.JoinOfHaving()
            .Where(c => FilterItem(c, FilterFlag));

        list = SortItem(list, (int)SORT_TYPE.SORT_ID);
        list = SortItem(list, (int)SORT_TYPE.SORT_RARE);
        list = SortItem(list, this.NowSortType);// それぞれのソートタイプの分岐はここで行う

        return list;
    }

    protected override UICardControll CreateControllItem(GameObject basePrefab, CardObjBase itemBase, MonsterJoin data)
    {
        UICardControll controll = base.CreateControllItem(basePrefab, itemBase, data);
        // The card keeps both its controller and its data, which later code reads back from the
        // card.
        itemBase.uiCardControll = controll;
        itemBase.monsterJoin = data;

        return controll;
    }

    protected override void ViewItemSetting(ref CardObjBase viewItem, UICardControll controll)
    {
        if (controll != null)
        {
            controll.UpdateMark();
        }
    }

    
    /// <summary>
    /// Out-of-range requests are ignored. ViewItemSetting gets a null controller here, so
    /// UpdateMark does not run on this path.
    /// </summary>
    protected override void SetViewItem(int request)
    {
        if (this._ItemList.Count <= request)
        {
            return;
        }

        CardObjBase viewItem = this._ItemList.ElementAt(request);

        CardObjBase chObj = viewItem;
        chObj.SetCardView(true);
        chObj.OnView(chObj);
        this.ViewItemSetting(ref chObj, null);

        viewItem.baseVisible = true;
    }

    protected override void SetDataForItem(CardObjBase item, MonsterJoin data)
    {
        item.monsterJoin = data;
    }
}
/*	instructions for use

    コレクション表示のダイアログのベース
*/

/// <summary>
/// コレクションを持っているダイアログのベース
/// </summary>
public class SkillListDialog<T> : DialogController where T : SkillListDialog<T>
{
    /// <summary>
    /// The names must match the first comma-separated field of the Attach parameter exactly,
    /// because Enum.Parse throws on any other name. Prefab has no case in Attach.
    /// </summary>
    private enum ObjectType
    {
        Window,
        Close,
        Prefab,
        Collection,
    }

    public GameObject BasePrefab { set { this._BasePrefab = value; } }

    [SerializeField]
    protected GameObject closeButton;
    [SerializeField]
    private System.Action _Callback = new System.Action(() => { });
    [SerializeField]
    protected GameObject _BasePrefab;
    [SerializeField]
    protected SkillController _SkillList;
    [SerializeField]
    protected UIWidget _CollectionArea;
    [SerializeField]
    protected UILabel _Title;

    /// <summary>
    /// True while any of the four parts is missing. InitCollectionCoroutine waits on it, and
    /// subclasses may require more parts.
    /// </summary>
    public virtual bool IsAttachWiat
    {
        get { return this.panel == null || this._CollectionArea == null || this.closeButton == null || this._SkillList == null; }
    }

    /// <summary>
    /// A static field in a generic class exists once per closed type, so each subclass T has its
    /// own instance.
    /// </summary>
    private static T instance;

    public static T Instance
    {
        get
        {
            return instance;
        }
    }

    void Awake()
    {
        instance = (T)this;
    }

    protected virtual void AttachedWindow()
    {
    }

    protected virtual void Initialized()
    {
    }


    /// @brief    選択（閉じる）
    private void Event_Select_Close()
    {
        this._Callback();
    }


    void Attach(VALVORIASendMessageTelegram args)
    {
        // The parameter is trimmed and split on commas, and only the first field selects the case.
        string[] param = args.Parameter.Trim().Split(',');
        var type = (ObjectType)System.Enum.Parse(typeof(ObjectType), param[0].Trim());
        switch (type)
        {
        case ObjectType.Window:
            this.panel = args.gameObject.GetComponentInChildren<UIPanel>();
            this._CollectionArea = args.gameObject.GetComponentFromTarget<UIWidget>("collection_area");
            this._Title = args.gameObject.FindDeepest("Label_title").GetComponent<UILabel>();
            this.setBool(types.STOP);
            this.AttachedWindow();

                break;

        case ObjectType.Close:
            this.closeButton = args.gameObject;
            LPDNGUI.AddEventTrigger(this.closeButton, this, "Event_Select_Close");
            break;

        case ObjectType.Collection:
            // The list component is added at once, but its setup waits in the coroutine until the
            // other parts are attached.
            this._SkillList = args.gameObject.AddComponent<SkillController>();
            StartCoroutine(this.InitCollectionCoroutine());

            break;
        }
    }

    /// <summary>
    /// Polls once per frame. Initialized runs before Init, so subclass settings apply when the list
    /// objects are built. The view area spans the collection area's width and height from the
    /// origin.
    /// </summary>
    IEnumerator InitCollectionCoroutine()
    {
        while (this.IsAttachWiat)
        {
            yield return 0;
        }

        this.Initialized();

        this._SkillList.Init(this._BasePrefab);
        this._SkillList.SetViewArea(new Vector4(0, 0, this._CollectionArea.width, this._CollectionArea.height));
        this._SkillList.gameObject.SetActive(false);

        //----------------------------------------------
        // 初期化はすべてここで終わるので電源を切っておきます。
        //----------------------------------------------
        this.gameObject.SetActive(false);
    }


    /// <summary>
    /// Expects InitCollectionCoroutine to have finished, since it reactivates the list that step
    /// hid and rebuilds it from the base prefab.
    /// </summary>
    public virtual void UpdateUI()
    {
        this._SkillList.gameObject.SetActive(true);
        this._SkillList.UpdateList(this._BasePrefab);
    }
}
