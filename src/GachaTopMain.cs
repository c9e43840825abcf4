/*
 * Shows one gacha enclosure in the main panel: its banner image and up to three purchase buttons
 * (normal, continuous, compensation), each with a cost label. awakeControll finds the child
 * widgets, attaches click triggers and marks the panel ready. After that, assigning Data runs
 * UpdateUI, which starts an asset-bundle load for the banner and fills the buttons. IsLoadedBanner
 * lets the owning menu wait for that load, and updateControll re-applies the button states every
 * frame. Clicks go to GachaTopMenu.EventSelectBuyGacha with the current enclosure and the matching
 * group type.
 */
using UnityEngine;

public class GachaTopMain : UIControllBase
{

    GachaTopMenu        _TopMenu;
    GachaEnclosureData  _Data;

    UISprite _MainBanner;

    BRINENEX_UIButtonController _CompensationButton;
    BRINENEX_UIButtonController _NormalButton;
    BRINENEX_UIButtonController _ContinuousButton;

    GameObject _NormalRoot;
    GameObject _ContinuousRoot;
    GameObject _CompensationRoot;

    UILabel _HaveCompensation;


    UILabel _NormalCost;
    UILabel _ContinuousCost;
    UILabel _CompensationCost;

    UILabel _NormalButtonLabel;
    UILabel _ContinuousButtonLabel;
    UILabel _CompensationButtonLabel;


    /// <summary>
    /// Set only at the end of awakeControll. Until then UpdateUI returns at once, so Data assigned
    /// before awake takes effect only through the UpdateUI call that awakeControll makes.
    /// </summary>
    bool _Initiliazed = false;
    /// <summary>
    /// False from the moment UpdateUI starts a banner load until SetBannerCoroutine has assigned
    /// atlas and sprite; GachaTopMenu polls it through IsLoadedBanner before it finishes a switch.
    /// </summary>
    bool _IsLoadedBanner = false;


    public GachaTopMenu TopMenu { set { _TopMenu = value; } }
    /// <summary>
    /// The setter refreshes at once, so the menu reuses one instance and swaps enclosures just by
    /// assigning a new value.
    /// </summary>
    public GachaEnclosureData Data
    {
        set
        {
            _Data = value;
            UpdateUI();
        }
    }

    public bool IsLoadedBanner { get { return _IsLoadedBanner; } }


    protected virtual void UpdateUI()
    {
        if (_Data == null || !_Initiliazed)
        {
            return;
        }

        if (_MainBanner == null)
        {
            return;
        }

        // When the sprite already shown carries this enclosure's SideBannerImage name, the whole
        // refresh is skipped, button setup included.
        if(_MainBanner.spriteName == _Data.SideBannerImage)
        {
            return;
        }

        // Cleared before the coroutine starts, so a caller polling IsLoadedBanner waits for this
        // load and not an earlier finished one.
        _IsLoadedBanner         = false;

        LocationEntityBase<Lobby_Gasha>.getInstance().StartCoroutine(SetBannerCoroutine());

        // Buttons are filled right away without waiting for the banner; updateControll repeats
        // these same three calls each frame.
        SetGachaCompensationButtonData  (_CompensationButton, _CompensationCost, _Data.Compensation);
        SetGachaNormalButtonData        (_NormalButton,       _NormalCost,       _Data.Normal);
        SetGachaContinuousButtonData    (_ContinuousButton,   _ContinuousCost,   _Data.Continuous);
    }

    /// <summary>
    /// Shows the single-draw button with its cost and a "ButtonLabel" message formatted with
    /// dischargeNumber. A null setting hides the button and the cost label's parent object. Nothing
    /// changes when awakeControll found no button or cost label.
    /// </summary>
    private void SetGachaNormalButtonData(BRINENEX_UIButtonController button, UILabel costLabel, GachaSettingData data)
    {
        if (button == null || costLabel == null)
        {
            return;
        }

        if (data != null)
        {
            button.SetActive(true);
            button.Enable();
            costLabel.GetParent().SetActive(true);
            costLabel.text = data.cost.ToString();
            _NormalButtonLabel.text = Messages.get(LocationEntityBase<Lobby_Gasha>.getInstance().transform, "ButtonLabel", data.dischargeNumber);
            
        }
        else
        {
            button.SetActive(false);
            costLabel.GetParent().SetActive(false);
        }
    }

    /// <summary>
    /// Same steps as SetGachaNormalButtonData, but the formatted text goes to
    /// _ContinuousButtonLabel.
    /// </summary>
    private void SetGachaContinuousButtonData(BRINENEX_UIButtonController button, UILabel costLabel, GachaSettingData data)
    {
        if (button == null || costLabel == null)
        {
            return;
        }

        if (data != null)
        {
            button.SetActive(true);
            button.Enable();
            costLabel.GetParent().SetActive(true);
            costLabel.text = data.cost.ToString();
            _ContinuousButtonLabel.text = Messages.get(LocationEntityBase<Lobby_Gasha>.getInstance().transform, "ButtonLabel", data.dischargeNumber);
        }
        else
        {
            button.SetActive(false);
            costLabel.GetParent().SetActive(false);
        }
    }

    /// <summary>
    /// There are three states. With no setting, the button, its cost and the held-points display
    /// are hidden. With isDailyLimit, the button stays visible but disabled, the cost is hidden and
    /// held points still show. Otherwise everything is shown and enabled, and the cost and label
    /// are written. The held-points text is refreshed first from the owner profile's paidPoint.
    /// </summary>
    private void SetGachaCompensationButtonData(BRINENEX_UIButtonController button, UILabel costLabel, GachaSettingData data)
    {
        if (button == null || costLabel == null)
        {
            return;
        }

        if(ParameterUserProfile.OwnerProfile != null && _HaveCompensation != null)
        {
            _HaveCompensation.text = ParameterUserProfile.OwnerProfile.paidPoint.ToString();
        }

        if (data == null)
        {
            button.SetActive(false);
            costLabel.GetParent().SetActive(false);
            _HaveCompensation.GetParent().SetActive(false);
        }
        else if(data.isDailyLimit)
        {
            button.SetActive(true);
            button.Disable();
            costLabel.GetParent().SetActive(false);
            _HaveCompensation.GetParent().SetActive(true);
        }
        else
        {
            button.Enable();
            button.SetActive(true);
            costLabel.GetParent().SetActive(true);
            _HaveCompensation.GetParent().SetActive(true);
            costLabel.text = data.cost.ToString();
            _CompensationButtonLabel.text = Messages.get(LocationEntityBase<Lobby_Gasha>.getInstance().transform, "ButtonLabel", data.dischargeNumber);
        }
    }

    /// <summary>
    /// Loads MainBannerAtlas from the enclosure's asset bundle with a loader run on the
    /// BackGroundFrame entity, checking isLoaded once per frame.
    /// </summary>
    private System.Collections.IEnumerator SetBannerCoroutine()
    {
        FactoryAssetFromAssetBundle<UIAtlas> loader     = new FactoryAssetFromAssetBundle<UIAtlas>();
        
        LocationEntityBase<BackGroundFrame>.getInstance().
        StartCoroutine(loader.loadAsync(_Data.AssetBundleName,
                                        _Data.MainBannerAtlas,
                                        false,
                                        false));

        while (!loader.isLoaded)
        {
            yield return 0;
        }

        // Unity's overloaded == reports a destroyed component as null, so this ends the coroutine
        // when the panel was destroyed during the load.
        if (this == null || gameObject == null)
        {
            yield break;
        }

        _MainBanner.atlas           = loader.LoadAsyncResult;
        _MainBanner.spriteName      = _Data.MainBannerImage;
        
        // Set only after both atlas and sprite name are in place, so pollers never see a
        // half-applied banner.
        _IsLoadedBanner = true;
    }

    /// <summary>
    /// Bound in awakeControll through UIEventTrigger.onClick; TopMenu must have been assigned
    /// before any click arrives.
    /// </summary>
    void OnClickNormal()
    {
        _TopMenu.EventSelectBuyGacha(_Data, GachaEnclosureData.GachaGroupIdType.Normal);
    }

    void OnClickContinuous()
    {
        _TopMenu.EventSelectBuyGacha(_Data, GachaEnclosureData.GachaGroupIdType.Continuous);
    }

    void OnClickCompensation()
    {
        _TopMenu.EventSelectBuyGacha(_Data, GachaEnclosureData.GachaGroupIdType.Compensation);
    }

    void OnClickURL()
    {
        // A new web-page banner state for _Data.URL is queued through
        // BackGroundFrame.additive_state only when no such state is already present, so repeated
        // taps do not open a second page.
        LLState_WebPageBanner   webpage = LocationEntityBase<BackGroundFrame>.getInstance().getAdditionStateInstance<LLState_WebPageBanner>();

        if (webpage == null)
        {
            BannerList                          bannerListElme = new BannerList();
            bannerListElme.SubCategory          = _Data.URL;
            BackGroundFrame.additive_state      = new LLState_WebPageBanner(bannerListElme, true);
        }
    }

    /// <summary>
    /// Each button root is searched up to depth 10. A missing root leaves its fields null, which
    /// the Set... methods treat as nothing to show. Button controllers and click triggers are added
    /// here with AddComponent.
    /// </summary>
    protected override void awakeControll()
    {
        if (this == null || gameObject == null)
        {
            return;
        }

        _MainBanner             = gameObject.FindComponent<UISprite>("window/base/image");

        GameObject          singleTapLayer  = null;
        UIEventTrigger      eventTrigerr    = null;

        _NormalRoot             = gameObject.FindDeepest("btn_1",  10);
        if (_NormalRoot != null)
        {
            singleTapLayer      = _NormalRoot.FindGameObject("btn_1pack");
       
            _NormalCost         = _NormalRoot.FindComponent<UILabel>("1point_base/num");
            _NormalButton       = singleTapLayer.AddComponent<BRINENEX_UIButtonController>();
            _NormalButtonLabel  = singleTapLayer.GetComponentFromTarget<UILabel>("Label");

            eventTrigerr        = _NormalButton.gameObject.AddComponent<UIEventTrigger>();
	        EventDelegate.Set(eventTrigerr.onClick, OnClickNormal);
            singleTapLayer      = null;
        }

        _ContinuousRoot         = gameObject.FindDeepest("btn_10", 10);
        if (_ContinuousRoot != null)
        {
            singleTapLayer      = _ContinuousRoot.FindGameObject("btn_10pack");

            _ContinuousCost     = _ContinuousRoot.FindComponent<UILabel>("10point_base/num");
            _ContinuousButton   = singleTapLayer.AddComponent<BRINENEX_UIButtonController>();
            _ContinuousButtonLabel  = singleTapLayer.GetComponentFromTarget<UILabel>("Label");

            eventTrigerr = _ContinuousButton.gameObject.AddComponent<UIEventTrigger>();
            EventDelegate.Set(eventTrigerr.onClick, OnClickContinuous);
            singleTapLayer = null;
        }

        _CompensationRoot       = gameObject.FindDeepest("btn_comp", 10);
        if (_CompensationRoot != null)
        {
            singleTapLayer          = _CompensationRoot.FindGameObject("btn_compensation");
    
            _CompensationCost       = _CompensationRoot.FindComponent<UILabel>("compensation_base/num");
            _CompensationButton     = singleTapLayer.AddComponent<BRINENEX_UIButtonController>();
            _CompensationButtonLabel= singleTapLayer.GetComponentFromTarget<UILabel>("Label");
            _HaveCompensation       = _CompensationRoot.FindComponent<UILabel>("compensation_have/num");

            eventTrigerr = _CompensationButton.gameObject.AddComponent<UIEventTrigger>();
            EventDelegate.Set(eventTrigerr.onClick, OnClickCompensation);
            singleTapLayer = null;
        }

        GameObject wwwLayer     = gameObject.FindDeepest("btn_probability", 10);

        if (wwwLayer)
        {
            eventTrigerr = wwwLayer.gameObject.AddComponent<UIEventTrigger>();
            EventDelegate.Set(eventTrigerr.onClick, OnClickURL);
            wwwLayer = null;
        }

        // Marks the panel ready, then applies any Data that was assigned before awake.
        _Initiliazed = true;
        UpdateUI();
    }

    /// <summary>
    /// Runs every frame once Data is set, so changes such as a new daily-limit flag or paid-point
    /// balance appear without reassigning Data.
    /// </summary>
    protected override void updateControll()
    {
        if (_Data == null)
        {
            return;
        }

        SetGachaCompensationButtonData(_CompensationButton, _CompensationCost, _Data.Compensation);
        SetGachaNormalButtonData(_NormalButton, _NormalCost, _Data.Normal);
        SetGachaContinuousButtonData(_ContinuousButton, _ContinuousCost, _Data.Continuous);

        if (ParameterUserProfile.OwnerProfile != null && _HaveCompensation != null)
        {
            _HaveCompensation.text = ParameterUserProfile.OwnerProfile.paidPoint.ToString();
        }
    }

}
