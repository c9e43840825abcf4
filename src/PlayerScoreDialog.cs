/*
 * Shows a player's top-three scores in six categories, either for one selected unit or as an
 * overall total when nothing is selected. Awake registers the single instance and builds one row
 * of score labels per rank place. Attach collects the buttons, catalog, sort anchor and list view;
 * once all five are present, Setup wires the catalog callbacks and hides the dialog. The static
 * SetActive opens or closes the dialog behind a screen mask, and opening starts UpdateUICoroutine.
 * That coroutine fills the header from the selected ID, waits for the score loader, then writes
 * each rank list into the rows.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class PlayerScoreDialog : DialogController 
{
    /// <summary>
    /// One rank place across the six categories; its index in m_ScoreLabelList is the place, so
    /// index 0 is 1st.
    /// </summary>
    [System.Serializable]
    public class ScoreLabel
    {
        public UILabel m_Kill;
        public UILabel m_Death;
        public UILabel m_Damage;
        public UILabel m_SmallKill;
        public UILabel m_SmallSupport;
        public UILabel m_FriendSupport;
    }

    // ランキングのラベルリスト
    private List<ScoreLabel> m_ScoreLabelList = new List<ScoreLabel>();

    // ゾイドアイコンスプライト
    private UISprite m_TelmerioIcon = null;

    // ゾイド名ラベル
    private UILabel m_TelmerioNameLabel = null;

    // ゾイドサブラベル
    private UILabel m_TelmerioSubLabel = null;


    // 閉じるボタン
    private GameObject m_CloseButton = null;

    // ゾイド選択ボタン
    private GameObject m_TelmerioSelectButton = null;

    // カタログ
    private LabTelmerioCatalog m_TelmerioCatalog = null;

    // ゾイドソートウィンドウ接続位置
    private GameObject m_TelmerioSort = null;

    // ゾイドリストビュー接続位置
    private GameObject m_TelmerioListView = null;


    // シングルトンインスタンス
    private static PlayerScoreDialog instance = null;

    // マスクキー
    private static readonly string MaskKey = "PlayerScoreMask";

    // AllResultSprite名
    private static readonly string AllResultSpriteName = "ALLR_0000";

    // 閉じるコールバック
    public System.Action callback = new System.Action(() => {});

    // 選択ゾイドID
    private string m_SelectTelmerioId = "0";

    // 選択ゾイドインベントリID
    private string m_SelectTelmerioInventryId = "0";

    /// <summary>
    /// Null until Awake has run, so callers such as SetActive must check it.
    /// </summary>
    public static PlayerScoreDialog getInstance()
    {
        return instance;
    }

    void Awake()
    {
        instance = this;
        AwakeType = types.OUT;

        string[] dirs = new string[]
        {
            "1st/",
            "2nd/",
            "3rd/",
        };

        // Builds exactly three rows, one per entry in dirs. Each found label starts at "-", the
        // same text InitLabel writes.
        for (int i = 0; i < 3; ++i)
        {
            if (i >= dirs.Length)
            {
                continue;
            }

            ScoreLabel label = new ScoreLabel();
            // A missing child gives a null label here, and every later write checks for null
            // before using it.
            label.m_Kill = GetLabel("popup_window/kill/" + dirs[i] + "label_score", "-");
            label.m_Death = GetLabel("popup_window/death/" + dirs[i] + "label_score", "-");
            label.m_Damage = GetLabel("popup_window/damage/" + dirs[i] + "label_score", "-");
            label.m_SmallKill = GetLabel("popup_window/small_kill/" + dirs[i] + "label_score", "-");
            label.m_SmallSupport = GetLabel("popup_window/small_support/" + dirs[i] + "label_score", "-");
            label.m_FriendSupport = GetLabel("popup_window/friend_support/" + dirs[i] + "label_score", "-");
            m_ScoreLabelList.Add(label);
        }

        //============================================
        // アイコンスプライト設定
        //============================================
        Transform charaIconTrans = this.transform.Find("popup_window/telmerio/chara_icon");
        if (null != charaIconTrans)
        {
            m_TelmerioIcon = charaIconTrans.GetComponent<UISprite>();
        }

        //============================================
        // 名前ラベル設定
        //============================================
        m_TelmerioNameLabel = GetLabel("popup_window/telmerio/label_title", string.Empty);

        //============================================
        // サブラベル設定
        //============================================
        m_TelmerioSubLabel = GetLabel("popup_window/telmerio/label_title_sub", string.Empty);
    }

    /// <summary>
    /// Looks up a child by a path relative to this transform and returns its UILabel, or null if
    /// the child or component is missing. Text is written only for a non-empty initText, so the ""
    /// default just finds the label.
    /// </summary>
    private UILabel GetLabel(string path, string initText = "")
    {
        Transform trans = this.transform.Find(path);
        if (null != trans)
        {
            UILabel label = trans.GetComponent<UILabel>();
            if (null != label && !string.IsNullOrEmpty(initText))
            {
                label.text = initText;
            }

            return label;
        }

        return null;
    }

    /// <summary>
    /// Called once per part, in any order, with a parameter naming the part. An unknown parameter
    /// changes nothing but still repeats the completeness check at the end.
    /// </summary>
    void Attach( VALVORIASendMessageTelegram args )
    {
        string param = args.Parameter;
        switch (param) {
        case "Close": {
             m_CloseButton = args.gameObject;
             LPDNGUI.AddEventTrigger(m_CloseButton, this, "OnCloseButton", "onClick");
             }break;
        case "Select": {
             m_TelmerioSelectButton = args.gameObject;
             LPDNGUI.AddEventTrigger(m_TelmerioSelectButton, this, "OnTelmerioSelectButton", "onClick");
             }break;
        case "TelmerioCatalog": {
             // Hidden until the select button opens it.
             m_TelmerioCatalog = args.gameObject.GetComponentSafe<LabTelmerioCatalog>();
             m_TelmerioCatalog.SetActive(false);
             }break;
        case "TelmerioSort": {
             m_TelmerioSort = args.gameObject;
             }break;
        case "ListView": {
             // The walk reads parent before the break, so trans ends on the UIRoot's parent, not
             // on the UIRoot itself. A UIRoot at the top of the scene leaves trans null, and the
             // list view is then made at the top of the scene.
             Transform trans = base.gameObject.transform.parent;
             while (null != trans)
             {
                 UIRoot root = trans.GetComponent<UIRoot>();

                 trans = trans.parent;

                 if (null != root)
                 {
                     break;
                 }
             }

             m_TelmerioListView = FactoryPrefab.Create(args.gameObject, null != trans ? trans.gameObject : null);

             var dragCam = m_TelmerioListView.GetComponentFromTarget<Camera>("DragCamera");
             if (null != dragCam)
             {
                 // In Unity a camera with higher depth renders later, so the drag camera at 120
                 // draws over the view camera at 110.
                 dragCam.depth = 120f;
             }

             var viewCam = m_TelmerioListView.GetComponentFromTarget<Camera>("ViewCamera");
             if (null != viewCam)
             {
                 viewCam.depth = 110f;
             }

             // Kept inactive here; it is handed to the catalog in Setup.
             m_TelmerioListView.SetActive(false);
             }break;
        }

        // Setup needs all five parts; until the last one arrives, each Attach only stores its
        // part.
        if ((null != m_CloseButton) && (null != m_TelmerioSelectButton) && (null != m_TelmerioCatalog) && (null != m_TelmerioSort) && (null != m_TelmerioListView))
        {
            Setup();
        }
    }

    /// <summary>
    /// Links the catalog to the list view and gives it two ways to close. The remove button clears
    /// the selection back to "0", and clicking a unit stores its IDs. Both paths hide the catalog
    /// and refresh the UI.
    /// </summary>
    private void Setup()
    {
        m_TelmerioCatalog.SetUp(m_TelmerioListView, true);

        // ゾイド解除セルの設定
        UIAtlas atlas = SystemBase<IconResManager>.Instance.GetIconAtlas(UtilityGame.GetChrIconAtlas());
        // The remove cell uses the same atlas and sprite as the unselected icon in
        // UpdateUICoroutine, so clearing shows the same picture as the overall view.
        m_TelmerioCatalog.SetRemoveButtonSprite(atlas, AllResultSpriteName);
        m_TelmerioCatalog.SetRemoveButtonLabel(string.Empty);
        System.Action act = () =>
        {
            m_SelectTelmerioId = "0";
            m_SelectTelmerioInventryId = "0";
            m_TelmerioCatalog.SetActive(false);
            this.UpdateUI();
        };
        m_TelmerioCatalog.SetRemoveButtonCallBack(act);

        // ゾイドがクリックされた時の設定
        m_TelmerioCatalog.OnTelmerioClick = (telmerio) =>
        {
            // The master index drives the icon and text lookups, and the inventory ID, kept as a
            // string, is what the score loader receives. "0" in both fields means no selection.
            m_SelectTelmerioId = telmerio.monsterJoin.mst.index;
            m_SelectTelmerioInventryId = telmerio.monsterJoin.trn.userInventoryId.ToString();

            m_TelmerioCatalog.SetActive(false);
            this.UpdateUI();
        };

        // 初期化はすべてここで終わるので電源を切っておきます。
        instance.gameObject.SetActive(false);
    }

    /// <summary>
    /// Resetting to "0" makes the next opening start from the overall view. The callback then runs
    /// the caller's action followed by the hide that SetActive chained onto it.
    /// </summary>
    void OnCloseButton()
    {
        // 初期化
        m_SelectTelmerioId = "0";
        m_SelectTelmerioInventryId = "0";

        this.callback();
    }

    void OnTelmerioSelectButton()
    {
        m_TelmerioCatalog.SetNullRemoveBtnDrag();
        // Shows the catalog over the dialog; picking or removing a unit hides it again through the
        // callbacks set in Setup.
        m_TelmerioCatalog.SetActive(true);
    }

    /// <summary>
    /// 有効化設定
    /// </summary>
    /// <param name="active">アクティブ状態</param>
    public static void SetActive(bool active, System.Action act = null)
    {
        //============================================
        // 接続していなければ何もしない
        //============================================
        if (null == instance)
        {
            // Without a registered instance, nothing happens, not even the screen mask.
            return;
        }

        // マスクをかける
        ScreenMaskController.setActive(true, PlayerScoreDialog.MaskKey);

        //============================================
        // アクション設定
        //============================================
        instance.callback = act;
        // The callback is replaced on every call. When act is null, combining with += leaves only
        // this hide call, because adding to a null delegate yields the added one.
        instance.callback += () => {
            PlayerScoreDialog.SetActive(false);
        };

        //============================================
        // アクティブ設定
        //============================================
        instance.gameObject.SetActive(true);
        // The object was activated just above in both branches, so the OUT transition below also
        // runs on an active object.
        if (active)
        {
            // The sort window is attached on every opening and removed on every closing.
            instance.SetupTelmerioCatalogSortWindow();
            instance.UpdateUI();
            instance.setBool(types.IN);
        }
        else
        {
            instance.RemoveTelmerioCatalogSortWindow();
            // The mask turned on above stays until the OUT transition finishes. Only then do the
            // completion action release it and deactivate the object.
            instance.setBool(types.OUT, () =>
                {
                    ScreenMaskController.setActive(false, PlayerScoreDialog.MaskKey);
                    instance.gameObject.SetActive(false);
                }, true);
        }
    }

    /// <summary>
    /// UI初期化
    /// </summary>
    private void UpdateUI()
    {
        // Each call starts a new coroutine, and earlier ones that are still waiting on a load are
        // not stopped.
        StartCoroutine(UpdateUICoroutine());
    }

    /// <summary>
    /// UIコルーチン
    /// </summary>
    private IEnumerator UpdateUICoroutine()
    {
        //============================================
        // アイコン設定
        //============================================
        if (null != m_TelmerioIcon)
        {
            // An ID with no master record leaves the icon as it was. The name and sub label below
            // behave the same way.
            if (m_SelectTelmerioId != "0")
            {
                MstMonster mst = MonsterManager.getMonster(m_SelectTelmerioId);
                if (mst != null)
                {
                    UtilityUI.SetMstMonsterIcon(m_TelmerioIcon, mst.index);
                }
            }
            else
            {
                // 未選択の場合は初期表示にする
                // アトラスを設定
                UIAtlas atlas = SystemBase<IconResManager>.Instance.GetIconAtlas(UtilityGame.GetChrIconAtlas());
                // The unselected view needs the atlas set explicitly, because a chosen unit's icon
                // may have left a different one.
                m_TelmerioIcon.atlas = atlas;

                // スプライト設定
                m_TelmerioIcon.spriteName = AllResultSpriteName;
            }
        }

        //============================================
        // 名前ラベル設定
        //============================================
        if (null != m_TelmerioNameLabel)
        {
            if (m_SelectTelmerioId != "0")
            {
                MstMonster mst = MonsterManager.getMonster(m_SelectTelmerioId);
                if (mst != null)
                {
                    m_TelmerioNameLabel.text = mst.disp_name;
                }
            }
            else
            {
                // 未選択の場合は初期表示にする
                m_TelmerioNameLabel.text = "総合戦績";
            }
        }

        //============================================
        // サブラベル設定
        //============================================
        if (null != m_TelmerioSubLabel)
        {
            if (m_SelectTelmerioId != "0")
            {
                MstMonster mst = MonsterManager.getMonster(m_SelectTelmerioId);
                if (mst != null)
                {
                    m_TelmerioSubLabel.text = mst.type_name;
                }
            }
            else
            {
                // 未選択の場合は初期表示にする
                m_TelmerioSubLabel.text = "上位入賞獲得回数の累計です";
            }
        }

        //============================================
        // スコアラベル設定
        //============================================
        LoadJsons_GetPlayerScore loadJson = gameObject.ReAddingComponent<LoadJsons_GetPlayerScore>();
        // Without a selection, "0" is passed, which is the value used for the overall scores.
        loadJson.TelmerioId = this.m_SelectTelmerioInventryId;
        // Polls once per frame until the loader reports that it has finished.
        while (!loadJson.isLoaded())
        {
            yield return 0;
        }

        // ゲーム中用はユーザーインベントリをつかまないでロードをスキップするようにしておく
        if (loadJson.IsSkip)
        {
            // In this case every row shows "-" and the rank lists are not read.
            InitLabel();
            yield break;
        }

        //============================================
        // 結果データ設定
        //============================================
        var data = loadJson.GetAll().First().Value;
        // Only the first loaded entry is read. A null value returns before InitLabel, so the rows
        // keep whatever text they had.
        if (data == null)
        {
            yield break;
        }

        // A rank list shorter than three leaves the remaining rows at "-". For example, two
        // kill entries fill 1st and 2nd, and 3rd shows "-".
        InitLabel();
        // Row i takes the num of entry i in each of the six rank lists. For example, with i = 0,
        // the kill label shows killRankList[0].num.
        for (int i = 0; i < m_ScoreLabelList.Count; ++i)
        {
            ScoreLabel label = m_ScoreLabelList[i];
            if (label == null)
            {
                continue;
            }

            // 表示するラベルのみ更新
            if (null != label.m_Kill)
            {
                if (i < data.killRankList.Count)
                {
                    label.m_Kill.text = data.killRankList[i].num.ToString();
                }
            }

            if (null != label.m_Death)
            {
                if (i < data.deathRankList.Count)
                {
                    label.m_Death.text = data.deathRankList[i].num.ToString();
                }
            }

            if (null != label.m_Damage)
            {
                if (i < data.damageRankList.Count)
                {
                    label.m_Damage.text = data.damageRankList[i].num.ToString();
                }
            }

            if (null != label.m_SmallKill)
            {
                if (i < data.sKillRankList.Count)
                {
                    label.m_SmallKill.text = data.sKillRankList[i].num.ToString();
                }
            }

            if (null != label.m_SmallSupport)
            {
                if (i < data.sSupportRankList.Count)
                {
                    label.m_SmallSupport.text = data.sSupportRankList[i].num.ToString();
                }
            }

            if (null != label.m_FriendSupport)
            {
                if (i < data.pSupportRankList.Count)
                {
                    label.m_FriendSupport.text = data.pSupportRankList[i].num.ToString();
                }
            }
        }
    }

    /// <summary>
    /// ラベル初期化
    /// </summary>
    private void InitLabel()
    {
        // Sets every found label in every row to "-". It runs before the rows are filled, and
        // alone on the skip path.
        for (int i = 0; i < m_ScoreLabelList.Count; ++i)
        {
            ScoreLabel label = m_ScoreLabelList[i];
            if (label == null)
            {
                continue;
            }

            // 初期化
            if (null != label.m_Kill)
            {
                label.m_Kill.text = "-";
            }

            if (null != label.m_Death)
            {
                label.m_Death.text = "-";
            }

            if (null != label.m_Damage)
            {
                label.m_Damage.text = "-";
            }

            if (null != label.m_SmallKill)
            {
                label.m_SmallKill.text = "-";
            }

            if (null != label.m_SmallSupport)
            {
                label.m_SmallSupport.text = "-";
            }

            if (null != label.m_FriendSupport)
            {
                label.m_FriendSupport.text = "-";
            }
        }
    }

    /// <summary>
    /// ゾイドカタログソートウィンドウ設定
    /// </summary>
    private void SetupTelmerioCatalogSortWindow()
    {
        // The sort window is placed at the anchor collected in Attach under "TelmerioSort".
        m_TelmerioCatalog.SetupSortWindow(m_TelmerioSort);
    }

    /// <summary>
    /// ゾイドカタログソートウィンドウ解除
    /// </summary>
    private void RemoveTelmerioCatalogSortWindow()
    {
        // すでにあれば片付ける
        if (SingletonByMonoBehaviour<ZoidCatalogSort>.HasInstance())
        {
            // Destroys the existing sort-window singleton at once, if there is one; with no
            // instance, nothing happens.
            SingletonByMonoBehaviour<ZoidCatalogSort>.RemoveSelfImmediate();
        }
    }
}
