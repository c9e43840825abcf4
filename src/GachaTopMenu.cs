/*
 * Drives the gacha top screen: a side list of banners, one per paid enclosure, and a main
 * GachaTopMain panel for the selected one. Update advances a ProcessStep machine through master
 * load, list request, list rebuild, main-panel setup, scroll placement and View. Tapping a side
 * banner runs the change animation, swaps the main data and waits for the new banner. Purchases
 * check the balance and either show a shortage dialog or hand off to GachaExecutor.
 * GachaTopMenuMask keys the screen mask held during these waits.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class GachaTopMenu : SingletonByMonoBehaviour<GachaTopMenu>
{
	/// <summary>
	/// Number of side banners visible without scrolling; both scroll helpers move the list only
	/// when more banners than this exist.
	/// </summary>
	const int NumberOfGachaInScreen=4;

    enum ProcessStep
    {
        None,

        LoadingMaster,
        LoadingWait,
        ReLoad,

        RequestGachaListAPI,
        PendingResponse,

        InitializeMainGacha,
        Initialized,

        View,

        ChangingMainGacha,
        ChangedMainGacha,
        WaitLoadingMainGacha,
    }

    public static  readonly string  GachaTopMenuMask = "GachaTopMenuMaskKey";
    /// <summary>
    /// Starts at None. OnEnable uses None to tell a first enable (LoadingMaster) from later ones
    /// (ReLoad), and UpdateGachaList returns to None when no paid gacha exists.
    /// </summary>
    ProcessStep                     _Step;

    [SerializeField] GameObject         _MainGachaObj;
    [SerializeField] GachaTopMain       _MainGachaList;
    [SerializeField] List<GachaTopSide> _SideGachaList          = new List<GachaTopSide>();

    /// <summary>
    /// Enclosure to select on the next initialization. It is read in InitializeMainGacha and in the
    /// Initialized step, then reset to 0, so a value set from outside applies to one display only.
    /// </summary>
    public static    int                AwakeEnclosureId = 0;

    /// <summary>
    /// Banner category of the gacha screen; the reload check compares only these banners.
    /// </summary>
    public static  readonly string  categoryStr = BannerList.CategoryEnum.GachaWVB.ToString();

    /// <summary>
    /// Page whose draws the result screen's draw-again buttons repeat.
    /// </summary>
    public static    PageData           NowPageData;

    [SerializeField] GameObject         _SideGachaOriginObj;
    [SerializeField] UIGrid             _SideGachaListRoot;

    [SerializeField] Animator           _Animator;

    [SerializeField] UIScrollView       _SideScrollView;

    [SerializeField] UILabel            _EnclouserNumLabel;
    /// <summary>
    /// Enclosure tapped in the side list, kept until the ChangedMainGacha step hands it to the main
    /// panel.
    /// </summary>
    [SerializeField] GachaEnclosureData _SelectedGachaData;

    /// <summary>
    /// One gacha page: its single and multi draw settings (either may be null), the text shown
    /// under them and the prize list, fetched for gachaId when first shown.
    /// </summary>
    public class PageData
    {
        public int                  gachaId;
        public string               description;
        public GachaSettingData     onceGacha;
        public GachaSettingData     moreGacha;
        public GetGachaPrizeList    gachaPrizeList;
    }


    void RequestGachaListAPI()
    {
        // onFinish feeds the response to UpdateGachaList. PendingResponse has no case in Update,
        // so the machine idles there until the callback fires, with the mask on.
        LoadJsons_GetGachaList          api = gameObject.ReAddingComponent<LoadJsons_GetGachaList>();
        api.onFinish = (List<GachaSettingData> list) =>
        {
            UpdateGachaList(list);
        };

        ScreenMaskController.setActive(true, GachaTopMenuMask);
        _Step                           = ProcessStep.PendingResponse;
    }

    /// <summary>
    /// Rebuilds the side list from scratch. Old banners are destroyed first; then each paid entry
    /// either updates a banner already created in this pass with the same enclosureId or creates a
    /// new one. For example, entries with ids 3, 3 and 7 give two banners, the second id-3 entry
    /// updating the first. An empty result drops the mask and returns to None.
    /// </summary>
    void UpdateGachaList(List<GachaSettingData> dataList)
    {
        if (_SideGachaListRoot == null || _SideScrollView == null)
        {
            return;
        }

        GachaListClear();

        foreach (var data in dataList)
        {
            if (data == null || !IsPaidGacha( data.type ) )
            {
                continue;
            }

            GachaTopSide side = FindSideGacha(data.enclosureId);

            if (side != null)
            {
                side.Data.SetGachaSetting(data);
            }
            else
            {                
                _SideGachaList.Add(CreateSideGacha(data));
            }
        }

        if (!_SideGachaList.Any())
        {
            ScreenMaskController.setActive(false, GachaTopMenuMask);
            _Step = ProcessStep.None;
            return;
        }

        _EnclouserNumLabel.text = Messages.get(LocationEntityBase<Lobby_Gasha>.getInstance().transform, "EnclouserNum", _SideGachaList.Count());
        // The animator receives the banner count as its NUM parameter.
        _Animator.SetInteger("NUM", _SideGachaList.Count);
        _Step               = ProcessStep.InitializeMainGacha;
    }

    /// <summary>
    /// Objects are removed immediately rather than at frame end, so the rebuild that follows sees
    /// only new entries.
    /// </summary>
    void GachaListClear()
    {
        for (int i = 0; i < _SideGachaList.Count; i++)
        {
            if (_SideGachaList[i] == null)
            {
                continue;
            }

            _SideGachaList[i].gameObject.RemoveSelfImmediate();
        }

        _SideGachaList.Clear();
    }

    /// <summary>
    /// Clones the template banner under the grid, naming the object after the enclosure id, and
    /// attaches a new GachaTopSide bound to this menu and its data.
    /// </summary>
    GachaTopSide CreateSideGacha(GachaSettingData data)
    {
        GachaEnclosureData  enclosureData   = new GachaEnclosureData();
        enclosureData.SetGachaSetting(data);

        GameObject          sideLayer       = FactoryPrefab.Create(_SideGachaOriginObj, _SideGachaListRoot.transform, "SideGacha:" + enclosureData.EnclosureId);
        GachaTopSide        side            = sideLayer.AddComponent<GachaTopSide>();

        side.TopMenu                        = this;
        side.Data                           = enclosureData;

        side.Initialize();

        return side;
    }

    GachaTopSide FindSideGacha(int enclosureId)
    {
        for (int i = 0; i < _SideGachaList.Count; i++)
        {
            if (_SideGachaList[i] == null)
            {
                continue;
            }

            if (_SideGachaList[i].Data.EnclosureId == enclosureId)
            {
                return _SideGachaList[i];
            }
        }

        return null;
    }

    void InitializeMainGacha()
    {
        // Example: with three banners and AwakeEnclosureId matching none of them, the index is -1
        // and the first banner is chosen. UpdateGachaList only reaches this step with at least one
        // banner, so index 0 exists.
        int     targetId    = IndexOfGachaEnclosure(AwakeEnclosureId);

        // TargetIdが-1 ･･･ 前のバナーが被った時は、最初のバナーを指定
        if (_SideGachaList.Count <= targetId || targetId < 0)
        {
            targetId = 0;
        }

        GachaTopSide        side        = _SideGachaList[targetId];

        // The GachaTopMain component is created once on the detail object; later initializations
        // reuse it.
        if (_MainGachaList == null)
        {
            if (_MainGachaObj == null)
            {
                return;
            }
            
            switch (side.Data.EnclosureType)
            {
            case GachaEnclosureData.GachaEnclosureType.Normal:
                _MainGachaList      = _MainGachaObj.ReAddingComponent<GachaTopMain>();
                break;
            case GachaEnclosureData.GachaEnclosureType.StepUp:
                _MainGachaList      = _MainGachaObj.ReAddingComponent<GachaTopMain>();
                break;
            default:
                _MainGachaList      = _MainGachaObj.ReAddingComponent<GachaTopMain>();
                break;
            }
            
            _MainGachaList.TopMenu  = this;
        }

        side.Selected               = true;
        // Assigning Data makes the main panel start loading this banner.
        _MainGachaList.Data         = side.Data;

        ScreenMaskController.setActive(false, GachaTopMenuMask);
        _Animator.SetTrigger("IN");
        _Step                       = ProcessStep.Initialized;
    }

    /// <summary>
    /// 4以上after
    /// </summary>
    /// <param name="index"></param>
    void CalcSideScrollView(int index)
    {
        // Jumps the list, without animation, so the banner at index is at the top, clamped so the
        // last screen stays full. Example: 7 banners and index 5 give re = 3 and max = 3, so the
        // view moves three banner heights. Nothing moves when everything fits on one screen or the
        // index is among the first four.
        if (index < 0 || _SideGachaList.Count <= index)
        {
            return;
        }
        if (_SideGachaList.Count<=NumberOfGachaInScreen)
		{ 
			return;
		}
        if ((index+1) <= NumberOfGachaInScreen)
        {
            return;
        }

        int     re      = _SideGachaList.Count - NumberOfGachaInScreen;
        int     max     = re < index ? re : index;

        Vector2     size    = _SideGachaList[index].Size;

        UIPanel panel   = _SideScrollView.GetComponent<UIPanel>();

        // The transform moves up by the same amount the clip offset moves down, so the clipping
        // window stays fixed while the content scrolls.
        _SideScrollView.transform.SetLocalPositionY(size.y * max);
        panel.clipOffset = new Vector2(0.0f, -size.y * max);
    }

    /// <summary>
    /// 切っているかのチェック演算
    /// </summary>
    /// <param name="index"></param>
    void CalcPositionBySideBanner(int index)
    {

        // Brings the selected banner into view after a side selection. preIndex is the first
        // visible banner, taken from the panel's y. If the index lies after it and inside the
        // four-banner window, nothing moves. Example: 6 banners of height 100, panel at y 0, index
        // 5: preIndex is 0 and 5 is outside 1..3, so the target is y 200 (min of 5 and 6 − 4).
        if (index < 0 || _SideGachaList.Count <= index)
        {
            return;
        }

        if (_SideGachaList.Count <= NumberOfGachaInScreen)
        {
            return;
        }

        UIPanel   panel      = _SideScrollView.GetComponent<UIPanel>();

        int       displayNum = _SideGachaList.Count - NumberOfGachaInScreen;
        Vector2   size       = _SideGachaList[index].Size;

        int       preIndex   = Mathf.FloorToInt(panel.transform.localPosition.y / size.y);
                  preIndex   = panel.transform.localPosition.y % size.y != 0 ? preIndex : preIndex;
        int       nextIndex  = displayNum < index ? displayNum : index;

        if (index > preIndex && index < preIndex + NumberOfGachaInScreen)
        {
            return;
        }

        // SpringPanel eases toward the target with strength 8 instead of jumping like
        // CalcSideScrollView.
        SpringPanel.Begin(panel.gameObject, new Vector3(panel.transform.localPosition.x, size.y * nextIndex, panel.transform.localPosition.z), 8.0f);
    }

    /// <summary>
    /// 石が足らない時に出す
    /// </summary>
    void NotEnoughStone()
    {
        // The message must split on commas into at least four parts: two dialog text lines, then
        // the labels for selector 0 and 1. Selector 0 unlocks the footer and, once the dialog has
        // closed, drops the mask and opens the purchase screen. Selector 1 drops the mask, unlocks
        // the footer and closes. Both release the footer lock taken in EventSelectBuyGacha.
        ScreenMaskController.setActive(true, GachaTopMenuMask);

        string[]    jsonArray   = Messages.get(transform, "Event_NotEnough_Stone").Split(',');

        DialogController.setActive(
                    new string[]
                    {
                        jsonArray[0],
                        jsonArray[1]
                    },
                    new Dictionary<DialogController.selector, DialogController.Customize>()
                    {
                        {
                            (DialogController.selector)0, new DialogController.Customize()
                            {
                                text    = jsonArray[2],
                                action  = () =>
                                          {
                                              SystemBase<LobbyFooterController>.Instance.ExecuteUnLock();

                                              DialogController.setActive(
                                                  false,
                                                  () =>
                                                  {
                                                      ScreenMaskController.setActive(false, GachaTopMenuMask);
                                                      APEvent_Lobby.Static_Event_Select_Purchese();
                                                  });
                                          }
                            }
                        },

                        {
                            (DialogController.selector)1, new DialogController.Customize()
                            {
                                text = jsonArray[3],
                                action = () =>
                                         {
                                             ScreenMaskController.setActive(false, GachaTopMenuMask);
                                             SystemBase<LobbyFooterController>.Instance.ExecuteUnLock();

                                             DialogController.setActive(
                                                 false, null);
                                         }
                            }
                        }
                    },
                    DialogRequestManager.Request.RequestType.message);
    }

    /// <summary>
    /// 課金石が足らない時に処理
    /// </summary>
    void NotEnoughPaidStone()
    {
        // Same dialog flow as NotEnoughStone with text from "Event_NotEnough_PaidStone". It is
        // reached only for the compensation group, whose cost is checked against paidPoint.
        ScreenMaskController.setActive(true, GachaTopMenuMask);

        string[]    jsonArray   = Messages.get(transform, "Event_NotEnough_PaidStone").Split(',');

        DialogController.setActive(
                    new string[]
                    {
                        jsonArray[0],
                        jsonArray[1]
                    },
                    new Dictionary<DialogController.selector, DialogController.Customize>()
                    {
                        {
                            (DialogController.selector)0, new DialogController.Customize()
                            {
                                text    = jsonArray[2],
                                action  = () =>
                                          {
                                              SystemBase<LobbyFooterController>.Instance.ExecuteUnLock();

                                              DialogController.setActive(
                                                  false,
                                                  () =>
                                                  {
                                                      ScreenMaskController.setActive(false, GachaTopMenuMask);
                                                      APEvent_Lobby.Static_Event_Select_Purchese();
                                                  });
                                          }
                            }
                        },

                        {
                            (DialogController.selector)1, new DialogController.Customize()
                            {
                                text = jsonArray[3],
                                action = () =>
                                         {
                                             ScreenMaskController.setActive(false, GachaTopMenuMask);
                                             SystemBase<LobbyFooterController>.Instance.ExecuteUnLock();

                                             DialogController.setActive(
                                                 false, null);
                                         }
                            }
                        }
                    },
                    DialogRequestManager.Request.RequestType.message);

    }

    /// <summary>
    /// Linear search by enclosure id returning -1 when absent; InitializeMainGacha clamps that to
    /// 0, and both scroll helpers return early on it.
    /// </summary>
    int IndexOfGachaEnclosure(int enclosureId)
    {
        for (int i = 0; i < _SideGachaList.Count; i++)
        {
            if (_SideGachaList[i].Data.EnclosureId == enclosureId)
            {
                return i;
            }
        }

        return -1;
    }

    bool IsPaidGacha(int type)
    {
        // Only types 1 and 5 count; entries of any other type are left out of the side list.
        switch (type)
        {
        case 1: 
        case 5: 
            return true;
        }

        return false;
    }

    /// <summary>
    /// If the scroll view is not found, the template, grid and count label stay unassigned. The
    /// template banner is hidden and serves only as the source that CreateSideGacha clones.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        if (this == null || gameObject == null)
        {
            return;
        }

        _Animator           = gameObject.GetComponent<Animator>();

        GameObject          singleTapLayer      = null;

        _MainGachaObj       = gameObject.FindGameObject("detail");

        _SideScrollView     = gameObject.FindComponent<UIScrollView>("list/window/scroll_view");
        if (_SideScrollView == null)
        {
            return;
        }

        _SideGachaOriginObj = _SideScrollView.FindGameObject("button_01");
        if (_SideGachaOriginObj)
        {
            _SideGachaOriginObj.SetActive(false);
        }

        _SideGachaListRoot  = _SideScrollView.FindComponent<UIGrid>("grid");

        _EnclouserNumLabel  = gameObject.FindComponent<UILabel>("list/window/Label");

    }

    void Update()
    {
        // Without the detail object the machine never advances.
        if (_MainGachaObj == null)
        {
            return;
        }

        switch (_Step)
        {
        // A reload skips the master-data step, which only the first enable runs.
        case ProcessStep.ReLoad:
            _Step = ProcessStep.RequestGachaListAPI;
            break;
        case ProcessStep.LoadingMaster:
            gameObject.ReAddingComponent<LoadJsons_MstGacha>();
            _Step = ProcessStep.LoadingWait;
            break;
        case ProcessStep.LoadingWait:
            // Waits until the MstGacha master both exists and reports loaded.
            if (ILoadJsonUserDefault<MstGacha>.GetInstance() == null || !ILoadJsonUserDefault<MstGacha>.GetInstance().isLoaded())
            {
                break;
            }
            _Step   = ProcessStep.RequestGachaListAPI;
            break;
        case ProcessStep.RequestGachaListAPI:
            RequestGachaListAPI();
            break;

        case ProcessStep.InitializeMainGacha:
            InitializeMainGacha();
            break;
        case ProcessStep.Initialized:

            // The grid is laid out and the scroll reset before CalcSideScrollView, so its offset
            // is measured from the start of the list.
            _SideGachaListRoot.Reposition();
            _SideScrollView.ResetPosition();

            CalcSideScrollView(IndexOfGachaEnclosure(AwakeEnclosureId));
            AwakeEnclosureId    = 0;

            _Step   = ProcessStep.View;
            break;


        case ProcessStep.ChangingMainGacha:
            // Three conditions must hold before the swap: the current banner has finished loading,
            // the animator is in the change state, and that state has played through once
            // (normalizedTime at least 1).
            if (!_MainGachaList.IsLoadedBanner)
            {
                break;
            }

            AnimatorStateInfo   state   = _Animator.GetCurrentAnimatorStateInfo(0);
            if (state.fullPathHash != Animator.StringToHash("Base Layer.UI_layout_lottery@change"))
            {
                return;
            }
            if (state.normalizedTime < 1.0f)
            {
                return;
            }

            _Step   = ProcessStep.ChangedMainGacha;
            break;

        case ProcessStep.ChangedMainGacha:
            // This assignment starts the new banner load. WaitLoadingMainGacha then waits for it
            // before ending the change animation and releasing the mask.
            _MainGachaList.Data = _SelectedGachaData;

            _Step               = ProcessStep.WaitLoadingMainGacha;
            CalcPositionBySideBanner(IndexOfGachaEnclosure(_SelectedGachaData.EnclosureId));
             
            break;

        case ProcessStep.WaitLoadingMainGacha:
            if (!_MainGachaList.IsLoadedBanner)
            {
                return;
            }
           

            _Animator.SetBool("CHANGE", false);
            ScreenMaskController.setActive(false, GachaTopMenuMask);
            _Step           = ProcessStep.View;
            break;
        }
    }

    void OnEnable()
    {
        // The first enable loads master data; later enables only request the list again.
        if (_Step == ProcessStep.None)
        {
            _Step = ProcessStep.LoadingMaster;
        }
        else
        {
            _Step = ProcessStep.ReLoad;
        }
    }

    public void OnClickSideGacha(GachaEnclosureData data)
    {
        // Another tap during a switch overwrites the selection and restarts at ChangingMainGacha;
        // the mask stays on until WaitLoadingMainGacha ends.
        _SelectedGachaData      = data;
        
        ScreenMaskController.setActive(true, GachaTopMenuMask);

        _Animator.SetBool("CHANGE", true);
        _Step                   = ProcessStep.ChangingMainGacha;

    }

    public void EventSelectBuyGacha(GachaEnclosureData data, GachaEnclosureData.GachaGroupIdType type)
    {


        // __UI操作のロック
        SystemBase<LobbyFooterController>.Instance.ExecuteLock();

        // 残高不足チェック
        switch (type)
        {
        case GachaEnclosureData.GachaGroupIdType.Normal:

            if (ParameterUserProfile.OwnerProfile.totalPaidPoint < data.Normal.cost)
            {
                NotEnoughStone();
                return;
            }
            break;

        case GachaEnclosureData.GachaGroupIdType.Continuous:

            if (ParameterUserProfile.OwnerProfile.totalPaidPoint < data.Continuous.cost)
            {
                NotEnoughStone();
                return;
            }
            break;

        case GachaEnclosureData.GachaGroupIdType.Compensation:

            if (ParameterUserProfile.OwnerProfile.paidPoint < data.Compensation.cost)
            {
                NotEnoughPaidStone();
                return;
            }
            break;
        }

        // The executor gets this menu as TopMenu before Execute runs the draw for the chosen
        // group.
        GachaExecutor gachaExecutor = gameObject.ReAddingComponent<GachaExecutor>();
        gachaExecutor.TopMenu = this;
        gachaExecutor.Execute(data, type);
    }

    public void GachaReload()
    {
        // On the next Update the machine requests the list again and the side banners and main
        // panel are rebuilt.
        _Step = ProcessStep.ReLoad;
    }

    /// <summary>
    /// Restarts the recommended-banner rotation of every item under the menu from its first banner.
    /// </summary>
    public void ResetRecommendInfo()
    {
        // Only GachaTopItem components under this object are reset.
        foreach (GachaTopItem item in GetComponentsInChildren<GachaTopItem>())
        {
            item.initRecommendData();
        }
    }

    public static GachaTopMenu getInstance()
    {
        return Instance;
    }

    public void Close()
    {
        // Close only fires the OUT trigger and does nothing when no animator was found.
        if (_Animator == null)
        {
            return;
        }

        _Animator.SetTrigger("OUT");
    }
}
