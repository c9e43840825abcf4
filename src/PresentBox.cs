/*
 * Drives a present-box screen: it fetches present data from the server, builds one list row per
 * entry, filters rows by prize category and rarity, and sends receipt requests for single,
 * filtered or selected presents. updateControll runs a step machine; the fetch, the list build and
 * receipt each set presentBoxStep to hand control to the next stage. SetPresentBox moves the
 * machine from waiting to Init once download finishes, and OnResetList sends it back to
 * ReqGetPresentBox after a receipt. Filtering reads the shared nowFilterFlag list, indexed by
 * FilterFlag, and a coroutine fills the rows one per frame under a screen mask that it releases
 * when done.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PresentBox : UIControllBase, IPanelVertexLimitet
{
    /// <summary>フィルタフラグ.</summary>
    public enum FilterFlag
    {
        /// <summary>
        /// Each value's position doubles as an index into nowFilterFlag, so reordering or inserting
        /// values changes which flag FilterCheck reads for a category.
        /// </summary>
        Card,
        Equip,
        Str1,
        Str2,
        Str3,
        Str4,
        Evol,
        Item,
        Point,
        SkillStr1,
        SkillStr2,
        SkillStr3,
        SkillStr4,
    }

    // ステップ
    public enum PresentBoxStep
    {
        /// <summary>
        /// ReqGetPresentBox starts a download; WaitGetPresentBox and WaitReceiptPresent have no
        /// work in updateControll and are only left when a callback sets a new step.
        /// </summary>
        ReqGetPresentBox,
        WaitGetPresentBox,
        WaitReceiptPresent,
        Init,
        SettingList,
        WaitReposition,
        ListReset,
        ListView
    }

    /// <summary>現在のステップ.</summary>
    [SerializeField]
    private PresentBoxStep presentBoxStep;
    #region original field
    /// <summary>フィルターダイアログ.</summary>
    private GameObject prefabFilterDialog;
    /// <summary>フィルタースクロール.</summary>
    private GameObject prefabFilterScroll;
    /// <summary>フィルターボタン.</summary>
    private GameObject prefabFilterButton;
    /// <summary>カードのプレハブ.</summary>
    private GameObject prefabCard;
    /// <summary>選択表示のプレハブ.</summary>
    private GameObject prefabSelected;
    /// <summary>カード情報表示に使う nguiオブジェクト.</summary>
    private GameObject itemOrigin;
    /// <summary>受取ボタン.</summary>
    private GameObject btn_package;
    /// <summary>履歴ボタン.</summary>
    private GameObject btn_history;
    /// <summary>リストのパネル.</summary>
    private UIPanel listPanel;
    /// <summary>グリッド.</summary>
    private UIGrid listGrid;
    /// <summary>スクロール.</summary>
    private UIScrollView scrollview;
    /// <summary>プレゼント一覧.</summary>
    private List<PresentListItem> items;
    /// <summary>フィルターダイアログ.</summary>
    private PresentFilterDialog filterDialog;
    /// <summary>現在のフィルタ状態.</summary>
    private List<bool> nowFilterFlag;
    /// <summary>タグ 0:受信プレゼント 1:一括受取プレゼント 受信プレゼントの表示中かどうか.</summary>
    private int viewRecieved;
    /// <summary>プレゼントボックス取得.</summary>
    private LoadJsons_GetPresentBox ljGetPresentBox;
    /// <summary>受取失敗.</summary>
    private bool bReceivesFailure;
    /// <summary>サーバーから取得したプレゼントボックスデータ保存先.</summary>
    private Dictionary<string, PresentBoxData> getPresentBoxData;
    /// <summary>受取済みで一覧から削除するID.</summary>
    private List<string> removeIdList = new List<string>();

    /// <summary>プレゼント一覧作成用のコルーチン.</summary>
    private Coroutine _SettingListCoroutine;
    /// <summary>
    /// Key that pairs the ScreenMaskController show and hide calls, so this screen only removes the
    /// mask it turned on.
    /// </summary>
    private static readonly string PresentBoxMasKKey = "PresentBox.SettingList";
    #endregion

    /// <summary>
    /// True only once the dialog, scroll and button prefabs have all been supplied through the
    /// Attach_ handlers.
    /// </summary>
    protected bool IsReadyDialogPrefab
    {
        get
        {
            return this.prefabFilterDialog && this.prefabFilterScroll && this.prefabFilterButton;
        }
    }

    /// <summary>
    /// True only once both the card prefab and the selected-marker prefab have been supplied.
    /// </summary>
    protected bool IsReadyListPrefab
    {
        get
        {
            return this.prefabCard && this.prefabSelected;
        }
    }

    /// <summary>
    /// 受取.
    /// </summary>
    public void ReceiptPresent(PresentBoxData presentBoxData)
    {
        // Receipt is accepted only while the list is idle, so no second request starts while a
        // fetch, rebuild or receipt is still running.
        if (this.presentBoxStep != PresentBoxStep.ListView)
        {
            return;
        }
        // Attaching the component starts the request; its callbacks report the status and then
        // trigger a refetch through OnResetList.
        var ljReceiptPresent = base.gameObject.AddComponent<LoadJsons_ReceiptPresent>();
        // Throws FormatException if the entry's index string is not an integer.
        ljReceiptPresent.present_id = int.Parse(presentBoxData.index);
        ljReceiptPresent.onDataStatus = OnDataStatus;
        ljReceiptPresent.onFinish = OnResetList;
        // Cleared before each request so OnDataStatus decides afresh whether this receipt failed.
        this.bReceivesFailure = false;
        // updateControll has no work for WaitReceiptPresent, so the machine stays here until
        // OnResetList moves it on.
        presentBoxStep = PresentBoxStep.WaitReceiptPresent;
    }

    /// <summary>
    /// 受信プレゼントの表示状態切り替え.
    /// </summary>
    public void ChangeViewRecieved()
    {
        // Toggles between tab 0 (received presents) and tab 1, then restarts the fetch so the new
        // tab's data is loaded.
        this.viewRecieved = this.IsViewRecieved(0) ? 1 : 0;
        this.presentBoxStep = PresentBoxStep.ReqGetPresentBox;
        LLState_Lobby_PresentBox state = LocationEntityBase<BackGroundFrame>.getInstance().getAdditionStateInstance<LLState_Lobby_PresentBox>();
        // Cleared so the ListView step does not see a pending request and start a second fetch.
        state.requestList = false;
    }

    private void OnEnable()
    {
        // Every time the screen is enabled, all category flags are turned back on.
        this.ResetFillter();
    }

    private void OnDisable()
    {
        // If the list coroutine has not finished, its mask would never be released, so the mask
        // and the handle are cleared here.
        if (null != _SettingListCoroutine)
        {
            ScreenMaskController.setActive(false, PresentBoxMasKKey);
            _SettingListCoroutine = null;
        }
    }

    private void OnFilterButton()
    {
        // The dialog is created once, on first use, and reused afterwards; it is handed a copy of
        // the current flags.
        if (this.prefabFilterDialog != null && this.prefabFilterScroll != null)
        {
            if (this.filterDialog == null)
            {
                this.filterDialog = PresentFilterDialog.CreateFilterDialog(this.prefabFilterDialog, this.prefabFilterScroll);
                if (this.filterDialog != null)
                {
                    SetParent(this.filterDialog.gameObject, base.gameObject);
                }
            }
            if (this.filterDialog != null)
            {
                this.filterDialog.OpenDialog(base.gameObject, this.nowFilterFlag.ToArray());
            }
        }
    }
    /// <summary>
    /// 履歴ボタン.
    /// </summary>
    private void OnHistoryButton()
    {
        if (this.presentBoxStep != PresentBoxStep.ListView)
        {
            return;
        }
        // Plays the click sound, switches tabs and then updates the button and title labels for
        // the new tab.
        SystemBase<AudioManager2>.Instance.ReqSE("SYS_CLICK", "UI_Preload");
        this.ChangeViewRecieved();
        this.ChangeTextButtonHistory();
    }

    /// <summary>
    /// 受取ボタン.
    /// </summary>
    private void OnPackageButton()
    {
        if (this.presentBoxStep != PresentBoxStep.ListView)
        {
            return;
        }
        SystemBase<AudioManager2>.Instance.ReqSE("SYS_ENTER", null);


        // Sends every entry that passed the current filter, as gathered by SettingListCoroutine
        // into PresentListItem's filter set; nothing is sent when that set is empty.
        if (0 < PresentListItem.GetFilterPrezentBox().Count)
        {
            LoadJsons_ReceiptPresent ljReceiptPresent = base.gameObject.AddComponent<LoadJsons_ReceiptPresent>();
            foreach (var item in PresentListItem.GetFilterPrezentBox())
            {
                // Throws FormatException if an entry's index string is not an integer.
                ljReceiptPresent.present_ids.Add(int.Parse(item.Value.index));
            }

            ljReceiptPresent.onDataStatus = OnDataStatus;
            ljReceiptPresent.onFinish = OnResetList;
            this.bReceivesFailure = false;
            presentBoxStep = PresentBoxStep.WaitReceiptPresent;
        }
    }

    /// <summary>
    /// 一括取得ボタン.
    /// </summary>
    private void OnMultiButton()
    {
        if (this.presentBoxStep != PresentBoxStep.ListView)
        {
            return;
        }
        
        // Collects the ids of the rows the player has selected and sends them in one receipt
        // request.
        if (0 <= PresentListItem.GetSelectPrezentBox().Count)
        {
            LoadJsons_ReceiptPresent ljReceiptPresent = base.gameObject.AddComponent<LoadJsons_ReceiptPresent>();
            foreach (var item in PresentListItem.GetSelectPrezentBox())
            {
                ljReceiptPresent.present_ids.Add(int.Parse(item.Value.index));
            }

            ljReceiptPresent.onDataStatus = OnDataStatus;
            ljReceiptPresent.onFinish = OnResetList;
            this.bReceivesFailure = false;
            presentBoxStep = PresentBoxStep.WaitReceiptPresent;
        }
    }

    /// <summary>
    /// 受信リストの絞り込み.
    /// </summary>
    private void ListFilter(List<UIToggle> toggles)
    {
        ReleaseSelectedList();

        // Flags are copied by position, so toggle i must belong to FilterFlag value i; a toggle
        // list longer than the flag list is ignored entirely.
        if (toggles.Count <= this.nowFilterFlag.Count)
        {
            for (int i = 0; i < toggles.Count; i++)
            {
                this.nowFilterFlag[i] = toggles[i].value;
            }

            // The list is rebuilt only if at least one entry would stay visible; otherwise an
            // empty-result dialog is shown and its callback reopens the filter dialog so the
            // player can choose again.
            if (this.getPresentBoxData.Any(c => FilterCheck(c.Value) != null))
            {
                this.SettingList();
            }
            else {
                DialogController.Show(LocationEntityBase<Lobby_PresentBox>.getInstance().transform, "ListFilter.Empty",
                    () => { OnFilterButton(); }
                );
            }
        }
    }
    /// <summary>
    /// フィルタをリセットします
    /// </summary>
    private void ResetFillter()
    {
        ReleaseSelectedList();
        // Turns every flag on, so FilterCheck lets every entry through.
        for (int i = 0; i < this.nowFilterFlag.Count; i++)
        {
            this.nowFilterFlag[i] = true;
        }
    }
    /// <summary>
    /// 絞り込み.
    /// </summary>
    /// <returns></returns>
    private PresentData FilterCheck(PresentBoxData pbdata)
    {
        // Returns the first prize in the entry whose category flag is on, or null if none is on or
        // the entry has no prizes; an entry with one item and one equipment prize is kept if
        // either flag is set.
        var flg = false;
        foreach (var item in pbdata.present)
        {
            switch ((PrizeData.prize_type)item.category)
            {
                case PrizeData.prize_type.CATEGORY_INVENTORY:
                    // Both bounds are exclusive: ids strictly between the strengthening limits map
                    // to Str1–Str4, ids strictly between the skill minimum and the strengthening
                    // minimum map to SkillStr1–SkillStr4, and any other inventory id uses the Card
                    // flag.
                    if (item.itemId > Define._minimum_number_on_strengthening_inventory && item.itemId < Define._maximum_number_on_strengthening_inventory)
                    {
                        flg = this.nowFilterFlag[this.GetRarityOfStrength(item.itemId)];
                    }
                    else if (item.itemId > Define._minimum_number_on_skill_strengthening_inventory && item.itemId < Define._minimum_number_on_strengthening_inventory)
                    {
                        flg = this.nowFilterFlag[this.GetRarityOfStrengthSkill(item.itemId)];
                    }
                    else {
                        flg = this.nowFilterFlag[(int)FilterFlag.Card];
                    }

                    break;
                case PrizeData.prize_type.CATEGORY_EQUIPMENT:
                    flg = this.nowFilterFlag[(int)FilterFlag.Equip];
                    break;
                case PrizeData.prize_type.CATEGORY_EVOLUTION_MATERIAL:
                    flg = this.nowFilterFlag[(int)FilterFlag.Evol];
                    break;
                case PrizeData.prize_type.CATEGORY_ITEM:
                    flg = this.nowFilterFlag[(int)FilterFlag.Item];
                    break;
                case PrizeData.prize_type.CATEGORY_PAIDPOINT:
                case PrizeData.prize_type.CATEGORY_MONEY:
                case PrizeData.prize_type.CATEGORY_FRIENDPOINT:
                // Paid points, money, friend points and any category not listed all share the
                // Point flag.
                default:
                    flg = this.nowFilterFlag[(int)FilterFlag.Point];
                    break;
            }
            if (flg)
            {
                return item;
            }
        }

        return null;
    }

    /// <summary>
    /// Reads the seventh digit of the id: for 1234562 Substring(6,1) gives "2", so Str2; digits 1–3
    /// map to Str1–Str3 and any other digit to Str4. Ids with fewer than seven digits make
    /// Substring throw.
    /// </summary>
    private int GetRarityOfStrength(int itemId)
    {
        var ret = (int)FilterFlag.Str1;
        string strRarityOfStrangth = itemId.ToString().Substring(6, 1);
        switch (strRarityOfStrangth)
        {
            case "1":
                ret = (int)FilterFlag.Str1;
                break;
            case "2":
                ret = (int)FilterFlag.Str2;
                break;
            case "3":
                ret = (int)FilterFlag.Str3;
                break;
            default:
                ret = (int)FilterFlag.Str4;
                break;
        }
        return ret;
    }

    /// <summary>
    /// Same seventh-digit rule as GetRarityOfStrength, mapped onto the SkillStr1–SkillStr4 flags
    /// instead.
    /// </summary>
    private int GetRarityOfStrengthSkill(int itemId)
    {
        var ret = (int)FilterFlag.SkillStr1;
        string strRarityOfStrangth = itemId.ToString().Substring(6, 1);
        switch (strRarityOfStrangth)
        {
            case "1":
                ret = (int)FilterFlag.SkillStr1;
                break;
            case "2":
                ret = (int)FilterFlag.SkillStr2;
                break;
            case "3":
                ret = (int)FilterFlag.SkillStr3;
                break;
            default:
                ret = (int)FilterFlag.SkillStr4;
                break;
        }
        return ret;
    }

    private void UIPanelStatic(bool value)
    {
    }

    /// <summary>
    /// Sorting is turned off so rows keep the order the coroutine filled them in, and Reposition
    /// lays them out at once instead of waiting for the next frame.
    /// </summary>
    private void UIGridReposition()
    {
        listGrid.sorting = UIGrid.Sorting.None;
        listGrid.onReposition = OnRepositionGrid;
        listGrid.repositionNow = true;
        listGrid.Reposition();
    }

    private void OnRepositionGrid()
    {
    }

    private void UIScrollviewUpdatescrollbar()
    {
        this.scrollview.UpdateScrollbars(true);
    }

    private void UIScrollviewUpdateposition()
    {
        this.scrollview.UpdatePosition();
    }

    private void UIScrollviewResetposition()
    {
        this.scrollview.ResetPosition();
    }

    private void SetPresentBox()
    {
        // Replaces the whole local copy with everything the fetch stored, then rebuilds the rows
        // to match its count.
        this.getPresentBoxData = ISettingGetter<JsonData_PresentBox, PresentBoxData>.GetAll();
        // Moves the machine out of WaitGetPresentBox; the next updateControll pass clears the
        // selection and starts filling the list.
        this.presentBoxStep = PresentBoxStep.Init;

        this.CreateListItem(this.getPresentBoxData);
    }

    private void OnDataStatus(int status)
    {
        string[] messages = null;
        // no_present, received_present and overflow_cardbox mark the receipt as failed and load a
        // message; time_limit and any other status count as success and show nothing.
        switch ((LoadJsons_ReceiptPresent.DataStatus)status)
        {
            case LoadJsons_ReceiptPresent.DataStatus.no_present:
                // The message text is split on commas: the first two parts are passed as the
                // dialog strings and the third becomes the OK button label, so the text needs at
                // least three comma-separated parts.
                messages = Messages.get(base.transform, "ReceiptPresent.NoPresent").Split(',');
                this.bReceivesFailure = true;
                break;
            case LoadJsons_ReceiptPresent.DataStatus.received_present:
                messages = Messages.get(base.transform, "ReceiptPresent.ReceivedPresent").Split(',');
                this.bReceivesFailure = true;
                break;
            case LoadJsons_ReceiptPresent.DataStatus.time_limit:
            default:
                this.bReceivesFailure = false;
                break;
            case LoadJsons_ReceiptPresent.DataStatus.overflow_cardbox:
                messages = Messages.get(base.transform, "ReceiptPresent.OverflowCardBox").Split(',');
                this.bReceivesFailure = true;
                break;
        }

        if (messages != null && this.bReceivesFailure)
        {
            DialogController.setActive(
            new string[]{ messages[0],messages[1]},
            new Dictionary<DialogController.selector, DialogController.Customize>()
            {
                {
                    DialogController.selector.OK,new DialogController.Customize()
                    {
                        text = messages[2],
                        action = () => DialogController.setActive( false)
                    }
                }
            },
            DialogRequestManager.Request.RequestType.message);
        }
    }

    private void OnResetList(LoadJsons_ReceiptPresent ljReceiptPresent)
    {
        // Ids reported as received are stored as strings so ResettingList can match them against
        // PresentBoxData.index.
        if (ljReceiptPresent.get_present_ids.Count > 0)
        {
            foreach (var item in ljReceiptPresent.get_present_ids)
            {
                this.removeIdList.Add(item.ToString());
            }
        }
        ReleaseSelectedList();
        // Starts a fresh fetch so the list reflects the server after the receipt.
        this.presentBoxStep = PresentBoxStep.ReqGetPresentBox;


        // Profile and monster data are reloaded because received presents can change them.
        OwnerProfileManager.Reload(OwnerProfileManager.reloadtype.ownerprofile_noachive);
        MonsterManager.Reload(false);
    }

    private void ReleaseSelectedList()
    {
    }

    private void CommunicationDialog()
    {
    }

    private void SettingList(PresentBoxData data, PresentListItem item)
    {
        // Fills a single row only when the entry passes the filter and accepts the matched prize
        // through initial.
        var tmp = FilterCheck(data);
        if (tmp == null) return;

        if (!data.initial(tmp)) return;
        {
            item.SetPresetnBoxData(data);
        }

        item.panelVertex.systemWidgetEnabled = true;
    }

    void SettingList()
    {
        // 先にあるのを止める
        if (null != _SettingListCoroutine)
        {
            // Stops any build still running so two coroutines never write into the same rows.
            StopCoroutine(_SettingListCoroutine);
        }
        _SettingListCoroutine = StartCoroutine(SettingListCoroutine());
    }

    IEnumerator SettingListCoroutine()
    {
        // Scrolls back to the top before the rows are refilled.
        UIScrollviewResetposition();

        if (null != this.getPresentBoxData && null != items)
        {
            // The filter set is emptied and refilled below, so OnPackageButton only sends entries
            // visible under the current flags.
            PresentListItem.ReleaseFilterPrezentBox();

            int ii = 0;
            foreach (var data in this.getPresentBoxData)
            {
                // Stops once every row is in use; rows are only as many as entries when
                // CreateListItem last ran.
                if (items.Count <= ii)
                {
                    break;
                }

                // フィルタ
                var tmp = FilterCheck(data.Value);
                if (tmp == null)
                {
                    continue;
                }

                // Entries whose initial call rejects the matched prize are skipped and do not use
                // a row.
                if (!data.Value.initial(tmp))
                {
                    continue;
                }

                // Rows are packed from index 0: with 5 rows and 3 passing entries, rows 0–2 are
                // filled and shown here, and rows 3–4 are hidden by the loop below.
                items[ii].panelVertex.systemWidgetEnabled = true;
                items[ii].SetPresetnBoxData(data.Value);
                PresentListItem.AddFilterPrezentBox(data.Key, data.Value);
                // UIの更新
                UIGridReposition();
                // UIの更新
                UIScrollviewUpdatescrollbar();
                ++ii;
                // Yields after each filled row, so the list grows one row per frame.
                yield return true;
            }

            // Hides rows left over from a previous, larger result.
            for (int jj = ii; jj < items.Count; jj++)
            {
                items[jj].panelVertex.systemWidgetEnabled = false;
            }
        }

        // Releases the mask turned on by the ReqGetPresentBox step and clears the handle so
        // OnDisable does not release it twice.
        ScreenMaskController.setActive(false, PresentBoxMasKKey);
        _SettingListCoroutine = null;
        yield break;
    }

    private void ResettingList()
    {
        // Rebuilds locally, without a new fetch, by dropping entries whose index was reported as
        // received.
        if (0 < removeIdList.Count)
        {
            // Keys are collected first because a Dictionary cannot be changed while it is being
            // enumerated.
            List<string> removeKeyList = new List<string>();
            foreach (var item in getPresentBoxData)
            {
                if (removeIdList.Contains(item.Value.index))
                {
                    removeKeyList.Add(item.Key);
                }
            }
            foreach (var key in removeKeyList)
            {
                getPresentBoxData.Remove(key);
            }
            SettingList();
            // The announcement shows only when the received tab is empty; the receive button shows
            // only when that tab has entries.
            if (null != getPresentBoxData && getPresentBoxData.Count <= 0 && this.IsViewRecieved(0))
            {
                base.gameObject.FindGameObject("popup_window/announce").SetActive(true);
            }
            else
            {
                base.gameObject.FindGameObject("popup_window/announce").SetActive(false);
            }

            if (null != getPresentBoxData && getPresentBoxData.Count > 0 && this.IsViewRecieved(0))
            {
                this.btn_package.SetActive(true);
            }
            else
            {
                this.btn_package.SetActive(false);
            }
        }
    }
    /// <summary>
    /// タグのビュー受信とか
    /// </summary>
    private bool IsViewRecieved(int r)
    {
        // 0 is the received-presents tab and 1 is the other tab.
        return this.viewRecieved == r;
    }
    private void ChangeTextButtonHistory()
    {
        string btnText, glayoutText, labelTitleText;

        // Chooses message keys by the tab now shown; ChangeViewRecieved has already switched tabs
        // when this runs from OnHistoryButton.
        if (this.IsViewRecieved(0))
        {
            //0だと受信ボックスの表示
            btnText = "PresentBox.MaxCountBtnText";
            glayoutText = "PresentBox.AlreadyText";
            labelTitleText = Messages.get(base.transform, "PresentBox.MaxCountTitle");
        }
        else
        {
            //1だと返礼品ボックスの表示
            btnText = "PresentBox.AlreadyBtnText";
            glayoutText = "PresentBox.MaxCountText";
            labelTitleText = Messages.get(base.transform, "PresentBox.AlreadyTitle");
        }

        // Each label is updated only if it exists under the expected path.
        UILabel buttonLabel = this.btn_history.transform.FindChild("Label").GetComponent<UILabel>();
        if (buttonLabel != null)
        {
            string buttonMessage = Messages.get(base.transform, btnText);

            buttonLabel.text = buttonMessage;
        }
        buttonLabel = base.gameObject.FindComponent<UILabel>("popup_window/acquisition");
        if (buttonLabel != null)
        {
            string acquisitionMessage = Messages.get(base.transform, glayoutText);

            buttonLabel.text = acquisitionMessage;
        }
        buttonLabel = base.gameObject.FindComponent<UILabel>("popup_window/label_title");
        if (buttonLabel != null)
        {
            buttonLabel.text = labelTitleText;
        }
    }    
    
    

    /// <summary>
    /// Attach_ handlers receive prefabs sent as messages and store them for the dialog and the
    /// list.
    /// </summary>
    protected void Attach_CardPrefab(VALVORIASendMessageTelegram arg)
    {
        this.prefabCard = arg.gameObject;
    }

    protected void Attach_FilterDialog(VALVORIASendMessageTelegram arg)
    {
        this.prefabFilterDialog = arg.gameObject;
    }

    protected void Attach_FilterScroll(VALVORIASendMessageTelegram arg)
    {
        this.prefabFilterScroll = arg.gameObject;
    }

    protected void Attach_FilterButton(VALVORIASendMessageTelegram arg)
    {
        this.prefabFilterButton = arg.gameObject;
    }

    protected void Attach_SelectPrefab(VALVORIASendMessageTelegram arg)
    {
        // Needs itemOrigin, set in awakeControll, and a child named "icon" under it; its UISprite
        // is removed so the new selected prefab is built around that icon object.
        Transform[] target = this.itemOrigin.GetComponentsInChildren<Transform>();

        // 中から「icon」を探してサムネイルを取得し、同コンポーネントを削除する.
        Transform found = Array.Find(target, (obj) => obj.name == "icon");
        GameObject iconObject = found.gameObject;
        GameObject.DestroyImmediate(iconObject.GetComponent<UISprite>());
        arg.gameObject.name = "selected";

        this.prefabSelected = FactoryPrefab.Create(arg.gameObject, iconObject);
        // Kept inactive so it works only as a template.
        this.prefabSelected.SetActive(false);
    }

    protected void CreateListItem(Dictionary<string, PresentBoxData> list)
    {
        // Items is null only before awakeControll has run.
        if (this.items == null)
        {
            return;
        }

        // Rows are destroyed immediately, not at frame end, so the new rows built below do not sit
        // beside the old ones in the grid.
        this.items.ForEach((c) =>
        {
            if (c == null || c.panelVertex == null || c.panelVertex.gameObject == null) return;

            DestroyImmediate(c.panelVertex.gameObject);
        });

        this.items.Clear();

        // Without the row template or the grid, the list stays empty.
        if (
          this.itemOrigin == null || this.listGrid == null || this.listGrid.gameObject == null
        ) return;

        // One hidden row per entry; SettingListCoroutine later shows only those that pass the
        // filter.
        for (var i = 0; i < list.Count; i++)
        {
            PanelVertexLimitet parent = PanelVertexLimitet.Create(this, this.itemOrigin, this.listGrid.gameObject, i);
            PresentListItem item = parent.item.gameObject.AddComponent<PresentListItem>();
            item.panelVertex = parent;
            item.panelVertex.systemWidgetEnabled = false;
            // Each row records which tab it was built for.
            item.viewRecieved = this.viewRecieved;
            this.items.Add(item);
        }

        // Same announcement and button rule as ResettingList: the announcement shows only on an
        // empty received tab, the button only on a non-empty one.
        if (null != getPresentBoxData && getPresentBoxData.Count <= 0 && this.IsViewRecieved(0))
        {
            base.gameObject.FindGameObject("popup_window/announce").SetActive(true);
        }
        else
        {
            base.gameObject.FindGameObject("popup_window/announce").SetActive(false);
        }
        if (null != getPresentBoxData && getPresentBoxData.Count > 0 && this.IsViewRecieved(0))
        {
            this.btn_package.SetActive(true);
        }
        else
        {
            this.btn_package.SetActive(false);
        }
    }

    public UIPanel GetUiPanel()
    {
        return this.listPanel;
    }

    protected void ClearItemAll()
    {
        // Destroys the rows' own objects but leaves the list of references unchanged.
        this.items.ForEach((obj) => GameObject.Destroy(obj.gameObject));
    }

    protected override void awakeControll()
    {
        // リスト行要素初期化.
        this.items = new List<PresentListItem>();

        // 履歴ボタン.
        Transform found = base.getWidgetContainerTransform<UIButton>("btn_history");
        // Each button is wired to its handler by name only if it is found under the widget
        // container.
        if (found)
        {
            btn_history = found.gameObject;
            this.AddEventTrigger(btn_history, this, "OnHistoryButton", "onClick");
        }
        // 受取ボタン.
        found = base.getWidgetContainerTransform<UIButton>("btn_package");
        if (found)
        {
            btn_package = found.gameObject;
            this.AddEventTrigger(btn_package, this, "OnPackageButton", "onClick");
        }

        UILabel buttonLabel = base.gameObject.FindComponent<UILabel>("popup_window/acquisition");
        if (buttonLabel != null)
        {
            string glayoutTitleText = "PresentBox.AlreadyText";

            string acquisitionMessage = Messages.get(base.transform, glayoutTitleText);

            buttonLabel.text = acquisitionMessage;
        }

        // The first row in the scene is renamed and hidden to serve as the template that
        // CreateListItem copies.
        found = base.gameObject.GetComponentFromTarget<Transform>("item_00", false, false);
        if (found)
        {
            this.itemOrigin = found.gameObject;
            this.itemOrigin.name = "origin";
            NGUITools.SetActive(this.itemOrigin, false);
        }

        // Panel, grid and scroll view are all taken from the same scroll_view object.
        found = base.gameObject.GetComponentFromTarget<Transform>("scroll_view", false, false);
        if (found)
        {
            this.listPanel = found.GetComponentInChildren<UIPanel>();
            this.listGrid = found.GetComponentInChildren<UIGrid>();
            this.scrollview = found.GetComponentInChildren<UIScrollView>();
        }

        // 最初のステップ.
        this.presentBoxStep = PresentBoxStep.ListView;

        // One flag per FilterFlag value, all on, so the list starts unfiltered.
        this.nowFilterFlag = new List<bool>();
        foreach (var frag in Enum.GetValues(typeof(FilterFlag)))
        {
            this.nowFilterFlag.Add(true);
        }
        this.viewRecieved = 0;
    }
    protected override void updateControll()
    {
        switch (this.presentBoxStep)
        {
            // 送信前まで.
            case PresentBoxStep.ReqGetPresentBox:
                {
                    // Any earlier download component is removed before a new one is attached, so
                    // only one callback remains wired to SetPresentBox.
                    if (this.ljGetPresentBox != null)
                    {
                        Destroy(this.ljGetPresentBox);
                    }
                    // データDLコンポーネントの付加.
                    this.ljGetPresentBox = base.gameObject.AddComponent<LoadJsons_GetPresentBox>();
                    // DL終了後のアクションの設定.
                    this.ljGetPresentBox.onFinish = this.SetPresentBox;
                    // 受信プレゼントと返礼品ボックスの表示管理 0:受信 1:返礼
                    this.ljGetPresentBox.received = viewRecieved;

                    // ダイアログの表示.
                    this.CommunicationDialog();

                    // 状態を進める.
                    this.presentBoxStep = PresentBoxStep.WaitGetPresentBox;

                    // The mask stays up until SettingListCoroutine finishes or the screen is
                    // disabled.
                    ScreenMaskController.setActive(true, PresentBoxMasKKey);
                }
                break;
            // ダウンロード作業中.
            case PresentBoxStep.WaitGetPresentBox:
                break;
            // リストを作る前に.
            case PresentBoxStep.Init:
                {
                    //選択しているリストを解除
                    PresentListItem.ReleaseSelectPrezentBox();
                    // 状態を進める.
                    this.presentBoxStep = PresentBoxStep.SettingList;
                }
                break;
            case PresentBoxStep.SettingList:
                {

                    // Starts the row-filling coroutine; the machine moves on without waiting for
                    // it to finish.
                    this.SettingList();

                    // 状態を進める.
                    this.presentBoxStep = PresentBoxStep.WaitReposition;
                }
                break;
            case PresentBoxStep.WaitReposition:
                {
                    // 状態を進める.
                    this.presentBoxStep = PresentBoxStep.ListView;
                }
                break;
            case PresentBoxStep.ListReset:
                {
                    // Rebuilds without a fetch, using the ids stored in removeIdList.
                    this.ResettingList();

                    // 状態を進める.
                    this.presentBoxStep = PresentBoxStep.ListView;
                }
                break;
            case PresentBoxStep.ListView:
                {
                    // Polls the shared lobby state every frame; a set requestList flag triggers a
                    // refetch and is cleared so it fires only once.
                    var state = LocationEntityBase<BackGroundFrame>.getInstance().getAdditionStateInstance<LLState_Lobby_PresentBox>();
                    if (state != null && state.requestList)
                    {
                        //viewRecievedを使用出来なかったので状態の再遷移で対応。
                        this.presentBoxStep = PresentBoxStep.ReqGetPresentBox;
                        state.requestList = false;
                    }
                }
                break;

            default: break;
        }
    }
}
