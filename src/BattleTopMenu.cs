/*
 * Sets up a battle top menu with PVP, co-op and training buttons. awakeControll finds each
 * button's image sprite and the "close" overlays, disables buttons for the home tutorial or
 * matching regulation, and shows league points. It then starts a coroutine on the BackGroundFrame
 * entity that loads the co-op atlas and applies profile-chosen sprite names to every button state.
 * OnEnable refreshes league points and reapplies the regulation state each time the menu becomes
 * active.
 */
using UnityEngine;
using System.Collections;

public class BattleTopMenu : UIControllBase
{
    #region メンバ変数

    [SerializeField]
    private UISprite _PVPBattleButtonImage;
    [SerializeField]
    private UISprite _CoopBattleButtonImage;
    [SerializeField]
    private UISprite _TrainingButtonImage;
    [SerializeField]
    private GameObject _PVPCloseObj;
    [SerializeField]
    private GameObject _CoopCloseObj;


    private UILabel _LeaguePoint;
    #endregion

    public IEnumerator SetButtonImageCoroutine()
    {
        // ガワボタン画像差し替え
        FactoryAssetFromAssetBundle<UIAtlas> loader = new FactoryAssetFromAssetBundle<UIAtlas>();
        // The atlas load runs on the BackGroundFrame entity; this coroutine polls once per frame
        // until it completes.
        LocationEntityBase<BackGroundFrame>.getInstance().StartCoroutine(loader.loadAsync("Coop_Default", "Atlas_coop99"));

        while (loader.isLoaded == false)
        {
            yield return 0;
        }

        // Each image is skipped when null. All four UIButton state sprites get the same name, so
        // pressing, hovering or disabling keeps the profile image.
        if (_PVPBattleButtonImage != null)
        {
            var imgName = ParameterUserProfile.OwnerProfile.battlePvpImg;
            _PVPBattleButtonImage.atlas = loader.LoadAsyncResult as UIAtlas;
            _PVPBattleButtonImage.spriteName = imgName;
            var btn = _PVPBattleButtonImage.GetComponent<UIButton>();
            if (btn)
            {
                btn.normalSprite = imgName;
                btn.pressedSprite = imgName;
                btn.hoverSprite = imgName;
                btn.disabledSprite = imgName;
            }
        }
        if (_CoopBattleButtonImage != null)
        {
            var imgName = ParameterUserProfile.OwnerProfile.battleCoopImg;
            _CoopBattleButtonImage.atlas = loader.LoadAsyncResult as UIAtlas;
            _CoopBattleButtonImage.spriteName = imgName;
            var btn = _CoopBattleButtonImage.GetComponent<UIButton>();
            if (btn)
            {
                btn.normalSprite = imgName;
                btn.pressedSprite = imgName;
                btn.hoverSprite = imgName;
                btn.disabledSprite = imgName;
            }
        }
        if (_TrainingButtonImage != null)
        {
            var imgName = ParameterUserProfile.OwnerProfile.battleTrainingImg;
            _TrainingButtonImage.atlas = loader.LoadAsyncResult as UIAtlas;
            _TrainingButtonImage.spriteName = imgName;
            var btn = _TrainingButtonImage.GetComponent<UIButton>();
            if (btn)
            {
                btn.normalSprite = imgName;
                btn.pressedSprite = imgName;
                btn.hoverSprite = imgName;
                btn.disabledSprite = imgName;
            }
        }
        yield break;
    }
    
    /// <summary>
    /// Regulation disables both battle buttons and shows their close overlays; PVP also stays
    /// disabled during the home tutorial. An overlay is toggled only when its button component
    /// exists.
    /// </summary>
    private void ChangeMatchingRegulation(bool regulation)
    {
        UIButton btn = _PVPBattleButtonImage.GetComponent<UIButton>();
        if (btn)
        {
            btn.isEnabled = !regulation && !APEvent_PlayerGuide.IsHomeTutorial();
            _PVPCloseObj.SetActive(regulation);
        }
        btn = _CoopBattleButtonImage.GetComponent<UIButton>();
        if (btn)
        {
            btn.isEnabled = !regulation;
            _CoopCloseObj.SetActive(regulation);
        }
    }
    protected override void awakeControll()
    {
        _PVPBattleButtonImage = GameObjectExtension.FindDeep(gameObject, "button_01").GetComponentFromTarget<UISprite>("image");
        _CoopBattleButtonImage = GameObjectExtension.FindDeep(gameObject, "button_02").GetComponentFromTarget<UISprite>("image");
        _TrainingButtonImage = GameObjectExtension.FindDeep(gameObject, "button_03").GetComponentFromTarget<UISprite>("image");

        // Each close overlay is the "close" object under the image's parent.
        _PVPCloseObj = _PVPBattleButtonImage.GetParent().FindGameObject("close");
        _CoopCloseObj = _CoopBattleButtonImage.GetParent().FindGameObject("close");

        // チュートリアル用
        if (_PVPBattleButtonImage != null && APEvent_PlayerGuide.IsHomeTutorial())
        {
            UIButton btn = _PVPBattleButtonImage.GetComponent<UIButton>();
            if (btn != null)
            {
                btn.isEnabled = false;
            }
        }

		// Here regulation only disables the buttons; OnEnable's ChangeMatchingRegulation also sets
		// the overlays and re-enables buttons when regulation is off.
		if (ParameterUserProfile.OwnerProfile.matchingRegulation)
        {
			UIButton btn = _PVPBattleButtonImage.GetComponent<UIButton>();
            if (btn)
            {
				btn.isEnabled = false;
            }
            btn = _CoopBattleButtonImage.GetComponent<UIButton>();
            if (btn)
            {
				btn.isEnabled = false;
            }
        }

        _LeaguePoint = getWidget<UILabel>("lp_num");
        if (_LeaguePoint != null)
        {
            _LeaguePoint.text = ParameterUserProfile.OwnerProfile.leaguePoint.ToString();
        }

        // The image coroutine is run on the BackGroundFrame entity rather than on this component.
        LocationEntityBase<BackGroundFrame>.getInstance().StartCoroutine(SetButtonImageCoroutine());
    }
    
    /// <summary>
    /// Runs on every activation so league points and regulation reflect the current profile.
    /// </summary>
    void OnEnable()
    {
        if (_LeaguePoint != null)
        {
            _LeaguePoint.text = ParameterUserProfile.OwnerProfile.leaguePoint.ToString();
        }
        ChangeMatchingRegulation(ParameterUserProfile.OwnerProfile.matchingRegulation);
    }
}
