//=============================================================================
// ◆核ZOIDSを集めろ！　カードスキンリストダイアログ
//=============================================================================
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//-------------------------------------------------------------------------
/// <summary>
/// スキン選択ダイアログクラス
/// </summary>
//-------------------------------------------------------------------------
public class ListDialog<T> : DialogController where T : ListDialog<T>
{
    /// <summary>
    /// Attach matches these names against the first comma-separated part of a message parameter.
    /// Prefab has no case in the switch, so a message naming it does nothing.
    /// </summary>
    private enum ObjectType
    {
        Window,                     // Windowオブジェクト
        Close,                      // Closeオブジェクト
        Prefab,                     // 基礎プレハブ群のもの
        Collection,                 // コレクションゾーン
    };

    [SerializeField]
    protected GameObject closeButton;       // ダイアログを消すボタンオブジェクト
    /// <summary>
    /// The card prefab passed to the list's Init and UpdateList; the BasePrefab setter can replace
    /// it before either of those runs.
    /// </summary>
    [SerializeField]
    protected GameObject _BasePrefab;              // スキンビュー用プレハブ
    /// <summary>
    /// Created at runtime by Attach when the Collection message arrives.
    /// </summary>
    [SerializeField]
    protected ListController _ItemList;             // スキンのリスト
    [SerializeField]
    protected UIWidget _CollectionArea;             // スキンリスト表示領域
    [SerializeField]
    protected UILabel _Title;                       // ダイアログタイトル

    // シングルトン要素
    private static T instance;

    /// <summary>
    /// Starts as an empty action so that a close click before SetActive(true) does nothing.
    /// SetActive(true) replaces it with OnClose_CardsSelectDialog.
    /// </summary>
    [SerializeField]
    private System.Action _Callback = () => { };

    // ダイアログプレハブをセット
    public GameObject BasePrefab
    {
        set { _BasePrefab = value; }
    }

    // サブクラスで追加のオブジェクトを読み込みたい場合、オーバーライドして条件を変えてやる事
    public virtual bool IsAttachWiat
    {
        // True while any of the panel, collection area, close button or list is still missing;
        // InitCollectionCoroutine waits until this becomes false.
        get { return (this.panel == null || _CollectionArea == null || closeButton == null || _ItemList == null); }
    }

    // インスタンス取得プロパティ
    public static T Instance
    {
        // Null until a dialog of type T has run Awake; after that it holds the dialog that ran
        // Awake most recently.
        get { return instance; }
    }

    //-------------------------------------------------------------------------
    /// <summary>
    /// MonoBehavior.Awakeメソッド
    /// </summary>
    //-------------------------------------------------------------------------
    void Awake()
    {
        // The cast always succeeds because T is constrained to ListDialog<T>.
        instance = (T)this;
    }

    //-------------------------------------------------------------------------
    /// <summary>
    /// ダイアログ内オブジェクト取得完了通知メソッド
    /// </summary>
    //-------------------------------------------------------------------------
    protected virtual void AttachedWindow()
    {
    }

    //-------------------------------------------------------------------------
    /// <summary>
    /// ダイアログ内初期化完了での通知メソッド
    /// </summary>
    //-------------------------------------------------------------------------
    protected virtual void Initialized()
    {
    }

    //-------------------------------------------------------------------------
    /// <summary>
    /// 閉じるボタン押下時のコールバックメソッド
    /// </summary>
    //-------------------------------------------------------------------------
    private void Event_Select_Close()
    {
        // Runs whatever _Callback holds at the moment of the click.
        _Callback();
    }

    // アタッチメソッド
    private void Attach(VALVORIASendMessageTelegram args)
    {
        // Only the first comma-separated field is used, after trimming; for example " Close ,x"
        // gives "Close". Enum.Parse throws an ArgumentException for a name that is not in
        // ObjectType.
        string[] strArray = args.Parameter.Trim().Split(new char[] { ',' });
        ObjectType howType = (ObjectType)Enum.Parse(typeof(ObjectType), strArray[0].Trim());
        switch (howType)
        {
            case ObjectType.Close:
                {
                    closeButton = args.gameObject;
                    // The close handler is registered by its method name for the onClick event.
                    LPDNGUI.AddEventTrigger(closeButton, this, "Event_Select_Close", "onClick");
                    return;
                }
            case ObjectType.Collection:
                {
                    // The list component is added to the collection object, but its setup is
                    // deferred to the coroutine until the other parts have been attached.
                    _ItemList = args.gameObject.AddComponent<ListController>();
                    StartCoroutine(InitCollectionCoroutine());
                    return;
                }
            case ObjectType.Window:
                {
                    // Panel, collection area and title label are all found under the window
                    // object, and AttachedWindow is then called so subclasses can fetch their own
                    // extra parts.
                    this.panel = args.gameObject.GetComponentInChildren<UIPanel>();
                    _CollectionArea = args.gameObject.GetComponentFromTarget<UIWidget>("collection_area");
                    GameObject title = args.gameObject.FindDeepest("Label_title", 2);
                    _Title = title.GetComponent<UILabel>();

                    setBool(BRINENEX_Animator_Controll.types.STOP);
                    AttachedWindow();
                    return;
                }
        }
    }

    //-------------------------------------------------------------------------
    /// <summary>
    /// スクロールリスト制御メソッド
    /// </summary>
    //-------------------------------------------------------------------------
    IEnumerator InitCollectionCoroutine()
    {
        // Yields one frame at a time until every required part has been attached.
        while (IsAttachWiat)
        {
            yield return 0; // まだ準備が出来てないなら待つ
        }

        // ダイアログ内の初期化処理
        Initialized();

        // The list is initialised, and its view area then runs from the origin to the collection
        // widget's size; for example, a 600 by 400 area gives (0, 0, 600, 400).
        _ItemList.Init(_BasePrefab);
        _ItemList.SetViewArea(new Vector4(0.0f, 0.0f, _CollectionArea.width, _CollectionArea.height));
        // Both the list and the dialog are hidden once setup ends, and they stay hidden until
        // SetActive(true).
        _ItemList.gameObject.SetActive(false);

        gameObject.SetActive(false);
        yield break;
    }


    //-------------------------------------------------------------------------
    /// <summary>
    /// UIを新規取得情報に更新する、主にスクロールウイジェットの事
    /// </summary>
    //-------------------------------------------------------------------------
    public virtual void UpdateUI()
    {
        // The list object is re-enabled before UpdateList, because the setup coroutine left it
        // inactive.
        _ItemList.gameObject.SetActive(true);
        _ItemList.UpdateList(_BasePrefab);
    }

    //-------------------------------------------------------------------------
    /// <summary>
    /// ダイアログの表示切り替え
    /// </summary>
    //-------------------------------------------------------------------------
    public static void SetActive(bool active)
    {
        // Does nothing until a dialog of this type has run Awake.
        if (instance == null)
        {
            return;
        }

        if (active)
        {
            // The close button hides the dialog again.
            instance._Callback = instance.OnClose_CardsSelectDialog;
            // The dialog object is activated first, and UpdateUI then re-enables and refreshes the
            // list.
            instance.gameObject.SetActive(true);
            instance.UpdateUI();
        }
        else
        {
            // Hiding goes through the same virtual close handler that the close button uses.
            instance.OnClose_CardsSelectDialog();
        }
    }

    //-------------------------------------------------------------------------
    /// <summary>
    /// ダイアログを閉じる時の処理
    /// </summary>
    //-------------------------------------------------------------------------
    protected virtual void OnClose_CardsSelectDialog()
    {
        // Deactivates the static Instance rather than this object.
        Instance.gameObject.SetActive(false);
    }
}
