/*
 * Shows the owned support characters as a catalog list beside a detail pane, with the character's
 * portrait faded in. The owned set comes from master entries that match the user records.
 * TelmerioSelectSetup rebuilds that set and then hands off to TelmerioCatalogSetup, which builds
 * the list view on its first call and fills both detail panels. Cards call CardClick to change the
 * selection. Horizontal swipes on the full-screen arrow area step through the set and rerun the
 * whole setup. m_PilotList, m_PilotIndex and m_subPilot are shared by all of these paths. The
 * touch positions and the portrait coroutine handle are static, so every instance shares them.
 */
using UnityEngine;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Lobby screen for owned support characters. Nothing runs until SetLabSelectTelmerioInit moves the
/// step out of None; updateControll then waits for the prefabs and builds the screen once.
/// </summary>
public class OtherCatalog_CaracterSelect : LabMenuRoot
{
    #region public static変数

    #endregion



    #region public プロパティ

	/// <summary>
	/// True only when all six scene and prefab references are set; the WaitPrefabLoad step polls
	/// this once per frame. TelmerioCatalogDetail is not checked because TelmerioCatalogSetup
	/// assigns it from prefabTelmerioCatalogDetail.
	/// </summary>
	protected bool IsReadyPrefab
    {
        get
        {
            return
                TelmerioCatalog != null  &&
                TelmerioDetail != null  &&
                TelmerioSelect != null  &&
                prefabListView != null  &&
                prefabTelmerioCatalogDetail != null  &&
                prefabTelmerioCatalogSort != null
                ;
        }
    }
    #endregion

    #region public static関数
    #region コールバック

    #endregion
    #endregion

    #region public関数

    #region コールバック
    #endregion

    #endregion

    #region public enum

    /// <summary>
    /// After ListInit, the last three values only record which setup method ran last;
    /// updateControll does nothing in them.
    /// </summary>
    public enum LabTelmerioSelectStep
    {
        None = 0,

        WaitPrefabLoad, // 初期化はプレハブの読み込みが終わってから行う
        ListInit,       // リストの作成中

        TelmerioSelect,
        TelmerioDetail,
        TelmerioCatalog,
    }


    #endregion

    #region public フィールド
    #endregion

    #region protected,private プロパティ
    #endregion

    #region private static関数
    #endregion
    #region private関数
    #endregion
    #region  protected メンバー変数

    /// <summary>
    /// awakeControll sets this to None, SetLabSelectTelmerioInit sets it to WaitPrefabLoad, and
    /// each setup method writes its own value.
    /// </summary>
    protected LabTelmerioSelectStep step;
    
    /// <summary>
    /// Each flag guards the one-time work inside its setup method, so repeated calls do not add
    /// components or instantiate the list again.
    /// </summary>
    protected bool TelmerioSelectSetuped;
    protected bool TelmerioDetailSetuped;
    protected bool TelmerioCatalogSetuped;

    protected ListControllerCharacterCatalog ItemListTelmerio;
    protected GameObject TelmerioListItemBase;
    protected GameObject TelmerioListView;

    /// <summary>
    /// Position of m_subPilot in m_PilotList; the flicks wrap it at both ends and
    /// TelmerioSelectSetup resets it to 0 when it is out of range.
    /// </summary>
    protected int m_PilotIndex = 0;
    /// <summary>
    /// Built fresh on every TelmerioSelectSetup call, in master data order.
    /// </summary>
    protected List<MstSubPilot> m_PilotList;     // ゾイド一覧
    public MstSubPilot m_subPilot { get; private set; }     // 現在選ばれている副官ゾイド情報
    protected GameObject CurrentTelmerioIcon;      // 現在選ばれているアイコン
    public GameObject m_CatalogWindow { get; private set; }          //!< ウインドウ
    /// <summary>
    /// Entry whose portrait getPilotSprite last started; it is set before the atlas finishes
    /// loading.
    /// </summary>
    public MstSubPilot m_revMsp { get; private set; }
    private GameObject m_CatalogDetailWindow { get; set; }          //!< ウインドウ


	private bool ReverseFlag = false;
    #endregion

    #region  private メンバー変数

    public GameObject m_TelmerioDetail_window { get; private set; }          //!< ゾイド詳細ウィンドウ
    
    /// <summary>
    /// Static, so it is shared across instances; PilotDetailCatalogInfoSetup stops the stored
    /// coroutine before it starts a new one.
    /// </summary>
    private static UnityEngine.Coroutine mCorutine_CharaBody = null;
    
    /// <summary>
    /// posOrg is captured on press, posLast follows the first touch every frame, and move is their
    /// difference, worked out on release.
    /// </summary>
    private static Vector2 posOrg = Vector2.zero;
    private static Vector2 posLast = Vector2.zero;
    private static Vector2 move = Vector2.zero;
    #endregion

    /// <summary>
    /// Hiding plays the child TweenAlpha in reverse and deactivates the window from a one-shot
    /// finished handler. Showing only activates the window and plays no tween.
    /// </summary>
    internal void ZoidDetailWindowOn_Off()
    {
        //ウインドウを操作
        TweenAlpha tweenAlpha = TelmerioCatalogDetail.GetComponentInChildren<TweenAlpha>();

        if (TelmerioCatalogDetail.GetActive())
        {
            tweenAlpha.PlayReverse();
            EventDelegate.Add(tweenAlpha.onFinished, () =>
            {
                TelmerioCatalogDetail.SetActive(false);
            }, true);
        }
        else
        {
            TelmerioCatalogDetail.SetActive(true);
        }
    }

    /// <summary>
    /// Same fade-out as the toggle, but it does nothing when the window is already inactive.
    /// </summary>
    internal void ZoidDetailWindowClose()
    {
        TweenAlpha tweenAlpha = TelmerioCatalogDetail.GetComponentInChildren<TweenAlpha>();

        if(TelmerioCatalogDetail.GetActive())
        {
            tweenAlpha.PlayReverse();
            EventDelegate.Add(tweenAlpha.onFinished, () =>
            {
                TelmerioCatalogDetail.SetActive(false);
            }, true);
        }
    }

    #region protected関数 LabMenuRootの派生クラスの作法
    /// <summary>
    /// Every call rebuilds the owned list from master and user data and keeps the current entry,
    /// or the first one when the index is out of range. The call then ends in TelmerioCatalogSetup,
    /// which leaves the step at TelmerioCatalog and hides TelmerioSelect again.
    /// </summary>
    public void TelmerioSelectSetup()
    {
        // This is overwritten with TelmerioCatalog by the TelmerioCatalogSetup call at the end.
        step = LabTelmerioSelectStep.TelmerioSelect;
        
        // リストの操作を制限
        if (ItemListTelmerio  != null)
        {
            // Hidden while the set is rebuilt; TelmerioCatalogSetup activates it again before
            // refreshing it.
            ItemListTelmerio.gameObject.SetActive(false);
        }

        // 副官一覧
        var mpm = ISettingGetter<LitJson.JsonData, MstSubPilot>.GetAll();       // マスタデータ全パーツ検索
        var up = ILoadJsonUserDefault<SubPilotUserData>.GetInstance().GetAll(); // ユーザーデータ全パーツ検索

        m_PilotList = new List<MstSubPilot>();

        // A master entry is added once per user record whose mstId, as a string, equals its index.
        // For example, mstId 12 matches index "12", and two user records for the same id add that
        // entry twice.
        foreach (var mp in mpm)
        {
            foreach (var userData in up)
            {
                if (mp.Value.index == userData.Value.mstId.ToString())
                {
                    m_PilotList.Add(mp.Value);
                }
            }
        }

        // Example: index 5 with a rebuilt set of 3 entries falls back to 0; an index of 2 would be
        // kept.
        if (m_PilotIndex >= m_PilotList.Count)
        {
            m_PilotIndex = 0;
        }
        // With no owned entry there is none to show.
        m_subPilot = m_PilotList.ElementAtOrDefault(m_PilotIndex);

        // キャラクター非表示
        LobbyCharacterManager.Instance.HideCharacter();

        // The arrow child is set up only on the first call; later calls reuse its widget, collider
        // and trigger.
        if (!TelmerioSelectSetuped)
        {
            TelmerioSelectSetuped = true;

            // 矢印のタッチ判定
            var arrow = TelmerioSelect.transform.FindChild("arrow");
            var wt = arrow.gameObject.GetComponent<UIWidget>();		// ウィジェット

            if (wt != null)
            {
                // The widget is sized to 1280x720 so the whole screen area receives the press and
                // release events.
                wt.width = 1280;
                wt.height = 720;
                wt.depth = 19;
            }

            var bc = arrow.gameObject.GetComponent<BoxCollider>();		// 左タッチエリア
            // A collider is created only when missing and is then sized to match the widget; an
            // existing collider keeps its own size.
            if (bc == null)
            {
                bc = arrow.gameObject.AddComponent<BoxCollider>();
                bc.size = new Vector3(1280.0f, 720.0f, 0);
            }

            var et = arrow.gameObject.GetComponent<UIEventTrigger>();		// 左イベントトリガー
            // The handlers are attached only when the trigger is created here, so OnPress and
            // OnRelease are never registered twice.
            if (et == null)
            {
                // コンポーネントを追加
                et = arrow.gameObject.AddComponent<UIEventTrigger>();

                // 左Collider
                EventDelegate.Add(et.onPress, OnPress);
                EventDelegate.Add(et.onRelease, OnRelease);
            }
        }

        // ゾイド選択表示
		UserProfile prof = ParameterUserProfile.OwnerProfile;
    	// When the current entry is the profile's useSubPilotId, the popup button is hidden and
    	// the popup disabled; otherwise both are enabled. The value is cleared in both branches.
    	if (prof != null && m_subPilot != null && m_subPilot.index == prof.useSubPilotId.ToString())
    	{
    		TelmerioSelect.FindGameObject("main_btn/popolist_btn").SetActive(false);
		    TelmerioSelect.FindComponent<UIPopupList>("main_btn").value = string.Empty;
		    TelmerioSelect.FindComponent<UIPopupList>("main_btn").enabled = false;
    	}else{
    		TelmerioSelect.FindGameObject("main_btn/popolist_btn").SetActive(true);
		    TelmerioSelect.FindComponent<UIPopupList>("main_btn").enabled = true;
		    TelmerioSelect.FindComponent<UIPopupList>("main_btn").value = string.Empty;
    	}

        // The select view shown here is hidden again by TelmerioCatalogSetup later in this same
        // call.
        TelmerioDetail.SetActive(true);
        m_TelmerioDetail_window = TelmerioDetail.FindGameObject("detail_window");
        m_TelmerioDetail_window.SetActive(false);
        TelmerioSelect.SetActive(true);

        //ゾイドカタログを開く処理に移行するように変更
        TelmerioCatalogSetup();

        // ボタン処理
        APEvent_Lobby_ChildBase.SetBackButtonAction(() =>
        {
            // ロビーメニューに遷移
            LobbyCharacterManager.Instance.ShowCharacter();
            // The first back press shows the lobby character, sends "OUT" to the profile and
            // footer, moves to LLState_Lobby_OtherCatalog, and replaces itself with a second
            // handler.
            ParameterUserProfile.instance.ChangeParametor("OUT");

			SystemBase<LobbyFooterController>.Instance.ChangeParametor("OUT");
			APEvent_Lobby_ChildBase.changeState(typeof(LLState_Lobby_OtherCatalog), true);

            // The second back press sends "IN" to both and returns to LLState_Lobby_Other.
            APEvent_Lobby_ChildBase.SetBackButtonAction(() =>
            {
				ParameterUserProfile.instance.ChangeParametor("IN");
				SystemBase<LobbyFooterController>.Instance.ChangeParametor("IN");
				APEvent_Lobby_ChildBase.changeState(typeof(LLState_Lobby_Other), true);
            }, true);
        }, true);
    }

    /// <summary>
    /// On its first call this creates the list view and adopts the detail prefab. Every call
    /// refreshes the list, sets the visibility of the views and fills both detail panels from
    /// m_subPilot.
    /// </summary>
    public void TelmerioCatalogSetup()
    {
        step = LabTelmerioSelectStep.TelmerioCatalog;

        if (!TelmerioCatalogSetuped)
        {
            TelmerioCatalogSetuped = true;

            //リスト周りの初期化処理
            Transform itemSelect = TelmerioCatalog.transform;
            GameObject pColletionArea = itemSelect.gameObject;

            UIWidget collectionAreaUIWidget = pColletionArea.GetComponentFromTarget<UIWidget>("collection_area");
            UIWidget barAreaUIWidget = pColletionArea.GetComponentFromTarget<UIWidget>("bar_area");

            //スワップ型リストの作成
            TelmerioListView = Instantiate(prefabListView) as GameObject;
            // This name is required: the viewport lookup below uses GameObject.Find by name, and
            // CatalogSortShow finds the list under the root by the same path.
            TelmerioListView.name = "TelmerioListView";
            TelmerioListView.transform.parent = gameObject.transform.root;

            // The item template is found by its path inside the prefab and reset to the local
            // origin before the controller clones it.
            TelmerioListItemBase = TelmerioListView.FindGameObject("DragRoot/Offset/size_grid/UI_parts_item_icon");
            TelmerioListItemBase.transform.localPosition = new Vector3(0, 0, 0);

            ItemListTelmerio = TelmerioListView.AddComponent<ListControllerCharacterCatalog>();
            // With 3 cards per line and 12 per page, each page holds 4 rows.
            ItemListTelmerio.MaxPerLine = 3;
            ItemListTelmerio.MaxPerPage = 12;
            ItemListTelmerio.Init(TelmerioListItemBase);
            ItemListTelmerio.SetViewArea(new Vector4(
                                                0f,
                                                0f,
                                                collectionAreaUIWidget.width,
                                                collectionAreaUIWidget.height
                                            ));
            //Viewポート位置を合せに行く
            GameObject.Find("TelmerioListView/ViewRoot/viewport").transform.position = collectionAreaUIWidget.gameObject.transform.position;
            ItemListTelmerio.SetScrollBarArea(barAreaUIWidget, TelmerioCatalog.GetComponent<UIPanel>());

            //詳細窓の取得
            TelmerioCatalogDetail = prefabTelmerioCatalogDetail;
            TelmerioCatalogDetail.transform.parent = TelmerioCatalog.transform.Find("chara_detail_window");
            TelmerioCatalogDetail.transform.localScale = Vector3.one;
            TelmerioCatalogDetail.transform.localPosition = Vector3.zero;
        }

        ItemListTelmerio.gameObject.SetActive(true);
        // The finish callback hides the sort panel and then toggles the list view off and on; each
        // built card goes through TelmerioListUpCallback.
        ItemListTelmerio.UpdateList(TelmerioListItemBase, () =>
        {
            OnFinishTelmerioSort();
            TelmerioListView.SetActive(false);
            TelmerioListView.SetActive(true);
        }, null, (cardObj, val) =>
        {
            TelmerioListUpCallback(cardObj, val);
        });

        // The end state is select hidden, with the detail, catalog and catalog detail windows
        // shown.
        TelmerioSelect.SetActive(false);
        TelmerioDetail.SetActive(true);
        TelmerioCatalog.SetActive(true);
        
        m_CatalogDetailWindow = TelmerioCatalogDetail.FindGameObject("detail_window");
        m_CatalogDetailWindow.SetActive(true);
        TelmerioCatalogDetail.SetActive(true);

        // Both panels show the same entry; when m_subPilot is null each call only logs a warning.
        PilotDetailCatalogInfoSetup(TelmerioDetail, m_subPilot);
        PilotDetailCatalogInfoSetup(TelmerioCatalogDetail, m_subPilot);

        //カタログ詳細窓の有効化
        m_CatalogWindow = TelmerioCatalog.FindGameObject("catalog_window");
        m_CatalogWindow.SetActive(true);



        //ソートと昇順・降順のボタンを非表示にしている
        m_CatalogWindow.FindGameObject("btn_sort").SetActive(false);
        m_CatalogWindow.FindGameObject("btn_hoisting").SetActive(false);

    }

    /// <summary>
    /// Runs for each card the list builds. The handlers are bound by method name, so renaming
    /// CardClick or TelmerioCardLongTap breaks the cards. Only the card of the current entry is
    /// highlighted.
    /// </summary>
    protected void TelmerioListUpCallback(CardObjBaseCaracter cardObj, int val)
    {
        cardObj.uiCardControll.SetButtonMethod(this.gameObject, "CardClick", "TelmerioCardLongTap");
        cardObj.uiCardControll.SetIcon();

        if (cardObj.uiCardControll.m_SubPilot_Join.index == m_subPilot.index.ToString())
        {
            // Remembered so that CardClick can clear this highlight before it marks the new card.
            CurrentTelmerioIcon = cardObj.uiCardControll.gameObject;
            Lobby.SetIconSelect(CurrentTelmerioIcon, true, true);
        }
    }

    /// <summary>
    /// Changes the selection without rebuilding the list or changing the step. It moves the
    /// highlight and refills both detail panels.
    /// </summary>
    protected void CardClick(UICardControllCaracter cce)
    {
        Debug.Log("TelmerioCardClick() idx:" + cce.m_SubPilot_Join.index + " name:" + cce.m_SubPilot_Join.name);

        m_subPilot = cce.m_SubPilot_Join;

        // The match is by reference, so duplicates resolve to the first one. If there is no match,
        // m_PilotIndex keeps its old value.
        var i = 0;
        foreach (var pilot in m_PilotList)
        {
            if (pilot == m_subPilot)
            {
                m_PilotIndex = i;
                break;
            }
            i++;
        }

        // アイコンの設定の変更
        Lobby.SetIconSelect(CurrentTelmerioIcon, false, true);
        CurrentTelmerioIcon = cce.gameObject;
        Lobby.SetIconSelect(CurrentTelmerioIcon, true, true);

        PilotDetailCatalogInfoSetup(TelmerioDetail, m_subPilot);
        PilotDetailCatalogInfoSetup(TelmerioCatalogDetail, m_subPilot);

        
    }

    /// <summary>
    /// Needs m_PilotList and ItemListTelmerio from an earlier TelmerioSelectSetup. It restarts at the
    /// first entry and hides both the select and detail views.
    /// </summary>
    public void ZoidDetailSetup()
    {
        // ゾイド一覧
        step = LabTelmerioSelectStep.TelmerioDetail;

        // The flag is only set here; there is no one-time work behind it.
        if (!TelmerioDetailSetuped)
        {
            TelmerioDetailSetuped = true;
        }
        
        // The selection always restarts at the first entry, and the previous index is discarded.
        m_PilotIndex = 0;
        m_subPilot = m_PilotList.ElementAtOrDefault(m_PilotIndex);

        // キャラクター非表示
        LobbyCharacterManager.Instance.HideCharacter();

        ItemListTelmerio.gameObject.SetActive(true);

        // Unlike TelmerioCatalogSetup, the finish callback here only hides the sort panel and does
        // not toggle the list view.
        ItemListTelmerio.UpdateList(TelmerioListItemBase, () => OnFinishTelmerioSort(), null, (cardObj, val) =>
        {
            TelmerioListUpCallback(cardObj, val);
        });

        PilotDetailCatalogInfoSetup(TelmerioDetail, m_subPilot);
        PilotDetailCatalogInfoSetup(TelmerioCatalogDetail, m_subPilot);
        
        TelmerioSelect.SetActive(false);
        TelmerioDetail.SetActive(false);
    }
    #endregion

    #region ボタンイベント
    #region パイロットプロフィールの表示
    /// <summary>
    /// パイロットプロフィールの表示
    /// </summary>
    /// <param name="_Object">表示ウィンドウオブジェクト</param>
    /// <param name="pilot">副官ゾイド情報</param>
    private void PilotDetailCatalogInfoSetup(GameObject _Object, MstSubPilot pilot)
    {
        // Each of the three guards logs and returns before any label is written, so the panel
        // keeps its previous contents.
        if (_Object == null)
        {
            UnityEngine.Debug.LogWarning("PilotDetailCatalogInfoSetup() _Object == null");
            return;
        }
        if (pilot == null)
        {
            UnityEngine.Debug.LogWarning("PilotDetailCatalogInfoSetup() pilot == null");
            return;
        }

        GameObject win = _Object.transform.FindGameObject("detail_window");
        if (win == null)
        {
            UnityEngine.Debug.LogWarning("PilotDetailCatalogInfoSetup() NotFind detail_window");
            return;
        }

        win.FindComponent<UILabel>("chara_name").text = pilot.name;
        win.FindComponent<UILabel>("chara_name_english").text = pilot.name_eng;
        win.FindComponent<UILabel>("class/text").text = pilot.job;
        win.FindComponent<UILabel>("age/num").text = pilot.age;
        win.FindComponent<UILabel>("sex/text").text = pilot.sex;
        win.FindComponent<UILabel>("chara_description").text = pilot.discription;

        //アクティブスキルを操作

        ActiveSkill act_skill = ILoadJsonUserDefault<ActiveSkill>.GetInstance().Get("{0}_01".Replacement(pilot.active_skill_id));
        // The key is the skill id formatted into "{0}_01". When no skill is found, the skill icon
        // and texts keep whatever the last entry set.
        if (act_skill != null)
        {
            win.FindComponent<UISprite>("active_skill/skill_icon").spriteName = act_skill.img;
            win.FindComponent<UILabel>("active_skill/skill_name").text = act_skill.name;
            win.FindComponent<UILabel>("active_skill/description").text = act_skill.description;
        }

        //パッシブスキルを操作

        PassiveSkill pas_skill = ILoadJsonUserDefault<PassiveSkill>.GetInstance().Get("{0}_01".Replacement(pilot.passive_skill_id));
        if (pas_skill != null)
        {
            win.FindComponent<UISprite>("passive_skill/skill_icon").spriteName = pas_skill.img;
            win.FindComponent<UILabel>("passive_skill/skill_name").text = pas_skill.name;
            win.FindComponent<UILabel>("passive_skill/description").text = pas_skill.description;
        }

        // The portrait is loaded only when the panel has a "chara" child, and any earlier load
        // coroutine is stopped first.
        var chara = ComponentExtension.FindGameObject(_Object.transform, "chara");
        if (chara != null)
        {
            if (mCorutine_CharaBody != null)
            {
                StopCoroutine(mCorutine_CharaBody);
                mCorutine_CharaBody = null;
            }
            mCorutine_CharaBody = StartCoroutine(getPilotSprite(pilot, _Object));
        }
        else
        {
            Debug.Log("SetPilotProfile CharaBody non ---------------------------------- ");
        }
    }
    #endregion

    #region 画像の詳細アイコンのフェードアニメーション
    /// <summary>
    /// ゾイド画像の詳細アイコンのフェードアニメーション
    /// </summary>
    /// <returns></returns>
    public IEnumerator getPilotSprite(MstSubPilot msp, GameObject _Object)
    {
        // A repeat request for the same entry ends at once. When both panels are filled for one
        // entry, only the first call reaches the sprite code.
        if (m_revMsp == msp)
        {
            yield break;
        }
            
        GameObject _spriteObj = _Object.transform.FindGameObject("chara");

        m_revMsp = msp;
        var _sprite = _spriteObj.GetComponent<UISprite>();
        if( _sprite == null )
        {
            _sprite = _spriteObj.gameObject.AddComponent<UISprite>();
        }

		// The cached atlas is tried first. Otherwise the bundle load runs as a coroutine on the
		// Lobby instance, so stopping this coroutine does not cancel it. This loop then yields
		// once per frame until loader.isLoaded is true.
		UIAtlas atlas = IconResManager.Instance.GetSubPilotAtlas( msp.img );
        if (atlas == null)
        {
            FactoryAssetFromAssetBundle<UIAtlas> loader = new FactoryAssetFromAssetBundle<UIAtlas>();

            LocationEntityBase<Lobby>.getInstance().StartCoroutine(loader.loadAsyncIfExists("CommonIcon", msp.img));

            var wait = new TryLoop();

            #region 処理を止める
            var loop = wait
                .setMethod(() => !loader.isLoaded)
                ;
            while (loop.Next()) yield return true;
            #endregion

            atlas = PrefabCollection.Instantiate<UIAtlas>(loader.LoadAsyncResult, _sprite);
        }        
        
        // With no TweenAlpha on the panel, the sprite is swapped at once and the "parts" child is
        // left untouched.
        TweenAlpha tween = _Object.GetComponent<TweenAlpha>();

        if (tween == null)
        {
            _sprite.atlas = atlas;
            _sprite.spriteName = msp.img;
            yield break;
        }

        tween.PlayReverse();
        // The swap happens in a one-shot handler once the fade-out ends. The optional "parts"
        // child gets the same atlas, and the panel then fades back in.
        EventDelegate.Add(tween.onFinished, () =>
        {
            _sprite.atlas = atlas;
            _sprite.spriteName = msp.img;

            var parts = _spriteObj.FindGameObject("parts");
            if( parts != null )
            {
                var _parts = parts.GetComponent<UISprite>();
                if( _parts == null )
                {
                    _parts = parts.AddComponent<UISprite>();
                }
                _parts.atlas = atlas;
            }

            tween.PlayForward();
        }, true);
        yield break;
    }
    #endregion
    #endregion

    #region unity message
    protected override void awakeControll()
    {
        // The screen stays idle until SetLabSelectTelmerioInit is called.
        step = LabTelmerioSelectStep.None;
    }

    //! executed once a every frame.
	protected override void updateControll()
    {
        switch (step)
        {
            case LabTelmerioSelectStep.None:
                break;
            case LabTelmerioSelectStep.WaitPrefabLoad:
                // 初期化はプレハブの読み込みが終わってから行う
                if( IsReadyPrefab )
                {
                    step = LabTelmerioSelectStep.ListInit;
                }
                break;
            // TelmerioSelectSetup moves the step on to TelmerioCatalog, so this branch runs once.
            case LabTelmerioSelectStep.ListInit:
                // リストの作成中
                TelmerioDetail.SetActive(false);
                TelmerioCatalog.SetActive(false);
                TelmerioSelectSetup();
                break;

            case LabTelmerioSelectStep.TelmerioSelect:
                break;
            case LabTelmerioSelectStep.TelmerioDetail:
                break;
            case LabTelmerioSelectStep.TelmerioCatalog:
                break;
        }

        // Runs every frame after the switch. With no touches, posLast is zero, so in that case
        // OnPress also records zero and a release produces no flick.
        posLast = (Input.touchCount == 0) ? Vector2.zero : Input.touches[0].position;
    }
    #endregion

    /// <summary>
    /// Intentionally empty; this screen has no detail modes.
    /// </summary>
    protected override void SetDetailView(DetailMode mode)
    {
        // 詳細は包含が違うので実装しない。
    }

    public void SetLabSelectTelmerioInit()
    {
        // The index is reset before waiting, so the first build starts at the first owned entry.
        m_PilotIndex = 0;
        step = LabTelmerioSelectStep.WaitPrefabLoad;
    }

    public void OnPress()
    {
        var pos = (Input.touchCount == 0) ? Vector2.zero : Input.touches[0].position;
        posLast = pos;
        posOrg = pos;
    }

    /// <summary>
    /// A flick needs horizontal movement larger than vertical and more than 10 pixels. Example:
    /// press at (100,300) and last at (40,310) give move (-60,10), which calls OnFlickLeft. Ties
    /// and short moves are ignored.
    /// </summary>
    public void OnRelease()
    {
        move = posLast - posOrg;

        if (Mathf.Abs(move.x) > Mathf.Abs(move.y))
        {
            // 横にスワイプ
            if (Mathf.Abs(move.x) > 10.0f)
            {
                if (move.x < 0)
                {
                    // 左
                    OnFlickLeft();
                }
                else
                {
                    // 右
                    OnFlickRight();
                }
            }
        }
    }

    public void OnFlickLeft()
    {
        Debug.Log("OnFlickLeft()");
        AudioManager2.Instance.ReqSE("SYS_CLICK", "UI_Preload");


        // Moves forward and wraps from the last entry to 0; with 3 entries, 2 becomes 0.
        m_PilotIndex = (m_PilotIndex < m_PilotList.Count() - 1) ? (m_PilotIndex + 1) : 0;

        m_subPilot = m_PilotList[m_PilotIndex];

        // The whole screen is rebuilt, and the new index is kept because it is in range.
        TelmerioSelectSetup();
    }

    public void OnFlickRight()
    {
        Debug.Log("OnFlickRight()");
        AudioManager2.Instance.ReqSE("SYS_CLICK", "UI_Preload");


        // Moves back and wraps from 0 to the last entry; with 3 entries, 0 becomes 2.
        m_PilotIndex = (m_PilotIndex > 0) ? (m_PilotIndex - 1) : (m_PilotList.Count() - 1);

        m_subPilot = m_PilotList[m_PilotIndex];

        TelmerioSelectSetup();
    }



    /// <summary>
    /// Starts a skin change request only after any earlier one finishes, shows the loading wait
    /// while it runs, then invokes the optional callback.
    /// </summary>
    private IEnumerator TelmerioSkinCommCoroutine(int userInventoryId, int skinId, System.Action callback)
    {
        //通信を無理矢理実行するとエラー通信帯域の関係で
        //通信要求が積まれたらそれを破棄して再度実行する処理を作らないとならないので
        //一回前の通信が終わるまで待つ
        LoadJsons_ChangeInventorySkin lastLoad = gameObject.GetComponent<LoadJsons_ChangeInventorySkin>();

        // When there is no earlier request component, this wait is skipped.
        while (lastLoad != null
                    && (lastLoad.isLoaded() == false)
                )
        {
            yield return 0;
        }

        // The request component is added fresh, and the loading wait is turned on before the ids
        // are assigned.
        var loadJson = gameObject.ReAddingComponent<LoadJsons_ChangeInventorySkin>();

        //メイン画面の通信中ウェイトをオンにする
        LoadBase.isLoading(true, loadJson);

        loadJson.UserInventoryId = userInventoryId;
        loadJson.SkinId = skinId;

        while (loadJson.isLoaded() == false) yield return 0;

        //メイン画面の通信中ウェイトをオフにする
        LoadBase.isLoading(false, loadJson);
        
        if (callback != null)
        {
            callback();
        }
    }

    /// <summary>
    /// Long taps only log.
    /// </summary>
    private void TelmerioCardLongTap(UICardControllCaracter cce)
    {
        Debug.Log("TelmerioCardLongTap()");
    }

    public void OnTelmerioCatalogSort()
    {
        //ソート窓を表示
        Debug.Log("OnZoidCalatlogSort");
        CatalogSortShow(true);
    }

    /// <summary>
    /// When WeaponStatus has not been loaded, this adds its loader and returns before rebuilding
    /// the list or storing the sort toggles.
    /// </summary>
    public void OnTelmerioCatalogSortOK()
    {
        //ソート窓を非表示
        Debug.Log("OnZoidCalatlogSortOK");
        CatalogSortShow(false);

        //武器設定が取得できていなかった場合取得を試みる
        if (ILoadJsonUserDefault<WeaponStatus>.GetInstance() == null)
        {
            gameObject.AddComponent<LoadJsons_WeaponSetting>();
            return;
        }
        else
        {
            //一覧を再構築
            ItemListTelmerio.UpdateList(TelmerioListItemBase, () => OnFinishTelmerioSort(), null, (cardObj, val) => {
                TelmerioListUpCallback(cardObj, val);
            });
        }
        //ソートの情報を切り替える
        ZoidCatalogSort.Instance.GetSetting().StoreToggle();
    }

    /// <summary>
    /// Hides the panel and restores the stored toggles, so unsaved choices are discarded.
    /// </summary>
    public void OnTelmerioCatalogSortCancel()
    {
        //ソート窓を非表示
        Debug.Log("OnZoidCalatlogSortCancel");
        CatalogSortShow(false);

        //ソートの情報をもどす
        ZoidCatalogSort.Instance.GetSetting().ReadToggle();
    }

    /// <summary>
    /// ReverseFlag blocks repeat presses until the rebuild's finish callback clears it. The toggles
    /// are stored right after the rebuild starts, not after it finishes.
    /// </summary>
    public void OnTelmerioCatalogSortReverse()
    {
        //連打対策
        if (ReverseFlag == true)
        {
            return;
        }

        ReverseFlag = true;

        //今表示しているソートの情報でリストを再構成

        //逆順フラグを切り替える　これはソートの情報とは独立した情報

        ZoidCatalogSort.Instance.GetSetting().ReverseIsDescending();
        
        //一覧を再構築
        ItemListTelmerio.UpdateList(TelmerioListItemBase, () => 
        {
            OnFinishTelmerioSort();
            ReverseFlag = false; //逆順の連打対策終了
        }, null, (cardObj, val) =>
        {
            TelmerioListUpCallback(cardObj, val);
        });

        //ソートの情報を切り替える
        ZoidCatalogSort.Instance.GetSetting().StoreToggle();
    }

    /// <summary>
    /// Expects TelmerioListView directly under the root. While the sort panel shows, the list is
    /// hidden and its camera takes no taps. The panel itself is only faded by alpha, never
    /// deactivated.
    /// </summary>
    private void CatalogSortShow(bool flag)
    {
        Transform root = GameObjectExtension.GetRoot(gameObject).transform;

        // トランスフォーム
        Transform viewRoot = root.FindChild("TelmerioListView/ViewRoot");
        Transform camera = root.FindChild("TelmerioListView/DragRoot/DragCamera");

        //リストの操作とソート窓の処理
        viewRoot.gameObject.SetActive(!flag);//ソートが表示中の場合はリストは操作不可

        camera.gameObject.GetComponent<UICamera>().enabled = !flag;//ソートが表示中の場合はリストのタップ判定を切る

        // The panel is shown at alpha 1 when the flag is set and 0 otherwise.
        prefabTelmerioCatalogSort.GetComponent<UIPanel>().alpha = flag != false ? 1 : 0;
    }

    /// <summary>
    /// Every list rebuild ends here, which hides the sort panel and gives input back to the list.
    /// </summary>
    protected void OnFinishTelmerioSort()
    {
        CatalogSortShow(false);
    }

    /// <summary>
    /// Returns to the select view. The new back handler sends "IN" to the footer only in its
    /// back-and-home-only mode, then moves to LLState_Lobby_OtherCatalog.
    /// </summary>
    public void ZoidDetailClose()
    {
        // ゾイド/一覧画面へ戻る
        if (TelmerioDetail)
        {
            TelmerioDetail.SetActive(false);
        }
        TelmerioSelect.SetActive(true);
        
        // 戻るボタン処理
        APEvent_Lobby_ChildBase.SetBackButtonAction(() =>
        {
            if(LobbyFooterController.IsFooterBackAndHomeOnly())
            {
                SystemBase<LobbyFooterController>.Instance.ChangeParametor("IN");
            }
			APEvent_Lobby_ChildBase.changeState(typeof(LLState_Lobby_OtherCatalog), true);
        }, true);
    }

}
