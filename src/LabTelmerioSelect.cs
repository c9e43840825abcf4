/*
 * Runs a lab screen where the player picks one owned MonsterJoin: flicking between entries,
 * choosing a skin, making an entry the main one, and opening a detail panel or a sortable catalog.
 * The screen stays idle until SetLabSelectTelmerioInit sets the step to WaitPrefabLoad. After
 * that, updateControll waits for IsReadyPrefab and then reaches ListInit, which calls
 * TelmerioSelectSetup. That method rebuilds TelmerioList, finds TelmerioIndex from the Lobby's
 * SelectUseInventoryId, shows the character and rebuilds the skin grid. Flicks, catalog card taps
 * and the back buttons of the catalog and detail views all write SelectUseInventoryId or Telmerio,
 * so that id is the state the views share. Server requests run as coroutines that re-add a load
 * component and poll isLoaded each frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Members such as TelmerioSelect, TelmerioDetail, TelmerioCatalog, TelmerioCatalogDetail and the
/// prefab references are not declared here, so they come from LabMenuRoot, as do the awakeControll
/// and updateControll hooks it overrides.
/// </summary>
public class LabTelmerioSelect : LabMenuRoot
{
	#region - Enum

	/// <summary>
	/// Screen states. In updateControll only WaitPrefabLoad and ListInit do any work; the other
	/// values just record which view the last Setup method opened.
	/// </summary>
	public enum LabTelmerioSelectStep
	{
		None,
		WaitPrefabLoad,
		ListInit,
		TelmerioSelect,
		TelmerioDetail,
		TelmerioCatalog,
	}

	#endregion - Enum

	/// <summary>
	/// Set to None in awakeControll; each Setup method writes the state of the view it opens.
	/// </summary>
	protected LabTelmerioSelectStep	step;

	/// <summary>
	/// One-time guards: the first call of TelmerioSelectSetup and TelmerioCatalogSetup adds
	/// components or instantiates prefabs, and later calls reuse what was built.
	/// </summary>
	protected bool					TelmerioSelectSetuped;
	protected bool					TelmerioDetailSetuped;
	protected bool					TelmerioCatalogSetuped;

	//メインゾイド取得
	public MonsterJoin Telmerio
	{
		get;
		protected set;
	}
	
    //リスト
    protected ListControllerTelmerio ItemListTelmerio;
    /// <summary>
    /// Both are created on the first TelmerioCatalogSetup; the item base is the template card found
    /// inside the instantiated list view.
    /// </summary>
    protected GameObject TelmerioListItemBase;         //リストアイテムプレハブ
    protected GameObject TelmerioListView;             //ListControllerZoidsの複製元プレハブ
    /// <summary>
    /// Looked up again on every SkinSelectSetup call and always shown or hidden together.
    /// </summary>
    GameObject SkinBase;
    GameObject SkinSelect;

	/// <summary>
	/// Position of Telmerio in TelmerioList. When SelectUseInventoryId matches no entry of the
	/// rebuilt list, TelmerioSelectSetup leaves this at its previous value.
	/// </summary>
	protected int					TelmerioIndex;
	protected List<MonsterJoin>		TelmerioList;

	/// <summary>
	/// Skin icon drawn as selected; OnSelectSkin compares a tapped button against it to ignore a
	/// repeat tap.
	/// </summary>
	private GameObject				CurrentSkinIcon;
    /// <summary>
    /// Catalog card drawn as selected, set by TelmerioListUpCallback while cards are filled and by
    /// card taps.
    /// </summary>
    protected GameObject			CurrentTelmerioIcon;

	/// <summary>
	/// Ticket counters for SendTelmerioMainCoroutine: the wait count is the next ticket to hand
	/// out, and the end count is how many calls have already issued their request.
	/// </summary>
	private int						_ComTelmerioMainWaitCount;
	private int						_ComTelmerioMainEndCount;
    //フリック検知用
    private static Vector2 posOrg = Vector2.zero;
    /// <summary>
    /// Static, so all instances share them. OnPress sets both positions to the touch-down point,
    /// updateControll refreshes posLast on every call, and OnRelease turns their difference into
    /// move.
    /// </summary>
    private static Vector2 posLast = Vector2.zero;
    private static Vector2 move = Vector2.zero;

	/// <summary>
	/// True while a reversed re-sort is running; OnTelmerioCatalogSortReverse ignores taps until
	/// the UpdateList finish callback clears it.
	/// </summary>
	private   bool					ReverseFlag;
	#region - MonoBehaviour methods

	#endregion - MonoBehaviour methods

	#region - AppScene methods

	/// <summary>
	/// Relies on Unity's object-to-bool conversion, so each reference must be assigned and not
	/// destroyed; a single unset one keeps the step in WaitPrefabLoad on every update.
	/// </summary>
	protected virtual bool IsReadyPrefab
	{
		get
		{
			return	(	this.TelmerioCatalog
					&&	this.TelmerioDetail
					&&	this.TelmerioSelect
					&&	this.prefabListView
					&&	this.prefabTelmerioCatalogDetail
					&&	this.prefabTelmerioCatalogSort
					);
		}
	}

	/// <summary>
	/// With the step at None, updateControll does nothing until SetLabSelectTelmerioInit is called.
	/// </summary>
	protected override void awakeControll()
	{
		this.step = LabTelmerioSelectStep.None;
	}

	/// <summary>
	/// Advances the setup steps. After the switch it stores the first touch position in posLast, or
	/// zero when no finger is down, so OnRelease measures the flick up to the last update that saw
	/// the finger.
	/// </summary>
	protected override void updateControll()
	{
		switch (this.step)
		{
		case LabTelmerioSelectStep.None:
			break;
		case LabTelmerioSelectStep.WaitPrefabLoad:
			if (this.IsReadyPrefab)
			{
				// ListInit runs only once, because TelmerioSelectSetup moves the step to TelmerioSelect.
				this.step = LabTelmerioSelectStep.ListInit;
			}
			break;
		case LabTelmerioSelectStep.ListInit:
			// Hides the detail and catalog panels before the select view is built, so only the
			// select view is visible.
			this.TelmerioDetail.SetActive(false);
			this.TelmerioCatalog.SetActive(false);
			this.TelmerioSelectSetup();
			break;
		case LabTelmerioSelectStep.TelmerioSelect:
			break;
		case LabTelmerioSelectStep.TelmerioDetail:
			break;
		case LabTelmerioSelectStep.TelmerioCatalog:
			break;
		}

        //フリック検知用
        posLast = Input.touchCount <= 0 ? Vector2.zero : Input.touches[0].position;
	}

	/// <summary>
	/// Left empty, so a DetailMode request from the base class changes nothing on this screen.
	/// </summary>
	protected override void SetDetailView(DetailMode mode)
	{
	}

	/// <summary>
	/// Entry point. Calling it again later runs the prefab check and ListInit once more, which
	/// rebuilds the select view.
	/// </summary>
	public void SetLabSelectTelmerioInit()
	{
		this.step = LabTelmerioSelectStep.WaitPrefabLoad;
	}

    /// <summary>
    /// Wired to the arrow overlay's onPress in TelmerioSelectSetup. Origin and latest position both
    /// start at the touch-down point, so a press released without movement gives a zero move and no
    /// flick.
    /// </summary>
    public void OnPress()
    {
        Vector2 now = Input.touchCount <= 0 ? Vector2.zero : Input.touches[0].position;
        posLast = now;
        posOrg = now;
    }

    public void OnRelease()
    {
        // A flick needs the horizontal distance to beat the vertical one and to exceed 10 screen
        // units. A move of (-40, 12) calls OnFlickLeft, (8, 2) is too short, and (30, 35) is
        // mostly vertical, so neither does anything.
        move = posLast - posOrg;
        //横の移動離の方が大きいか？
        if (Mathf.Abs(move.x) > Mathf.Abs(move.y))
        {
            if (Mathf.Abs(move.x) > 10.0f)
            {
                if (move.x < 0)
                {
                    OnFlickLeft();
                }
                else
                {
                    OnFlickRight();
                }
            }
        }
    }

    /// <summary>
    /// Left flick steps forward through TelmerioList and right flick steps backward; both play the
    /// click sound and end by rebuilding the select view.
    /// </summary>
    public void OnFlickLeft()
    {
        Debug.Log("OnFlickLeft()");
		
        // サウンド追加.
        SystemBase<AudioManager2>.Instance.ReqSE("SYS_CLICK", "UI_Preload");
		
        // Wraps forward. With 4 machines, index 3 goes to 0. SelectUseInventoryId must be set
        // before TelmerioSelectSetup, because that method rebuilds TelmerioList and finds the index
        // again from this id.
        TelmerioIndex = (TelmerioIndex < TelmerioList.Count() - 1) ? TelmerioIndex + 1 : 0;
        Telmerio = TelmerioList[TelmerioIndex];
        LocationEntityBase<Lobby>.getInstance().SelectUseInventoryId = Telmerio.trn.userInventoryId;
        this.TelmerioSelectSetup();
    }

    public void OnFlickRight()
    {
		Debug.Log("OnFlickRight()");
		
        // サウンド追加.
        SystemBase<AudioManager2>.Instance.ReqSE("SYS_CLICK", "UI_Preload");
		
        // Wraps backward: with 4 entries, index 0 becomes 3 and index 2 becomes 1.
        TelmerioIndex = (TelmerioIndex <= 0) ? TelmerioList.Count() - 1 : TelmerioIndex - 1;
        Telmerio = TelmerioList[TelmerioIndex];
        LocationEntityBase<Lobby>.getInstance().SelectUseInventoryId = Telmerio.trn.userInventoryId;
        this.TelmerioSelectSetup();
    }

	#endregion // AppScene methods

	#region - Telmerio_select methods

	/// <summary>
	/// Rebuilds the select view around the entry whose inventory id is in the Lobby's
	/// SelectUseInventoryId. ListInit, flicks and the back buttons of the catalog and detail views
	/// all lead here.
	/// </summary>
	public virtual void TelmerioSelectSetup()
	{
		step = LabTelmerioSelectStep.TelmerioSelect;
		if (ItemListTelmerio != null)
		{
			// The catalog list view lives outside the catalog panel, so it is hidden here
			// explicitly; TelmerioCatalogSetup shows it again.
			ItemListTelmerio.gameObject.SetActive(false);
		}

        // The list is fetched anew on each call rather than kept. The loop then finds the entry
        // whose userInventoryId equals the selected id: with ids [11, 25, 40] and a selected id of
        // 25, TelmerioIndex becomes 1.
        TelmerioList = MonsterManager.JoinOfHaving().ToList();
		int i = 0;
		foreach (MonsterJoin mj in TelmerioList)
		{
			if (mj.trn.userInventoryId == LocationEntityBase<Lobby>.getInstance().SelectUseInventoryId)
			{
				TelmerioIndex = i;
				break;
			}
			++i;
		}
        Telmerio = TelmerioList[TelmerioIndex];
		SingletonByMonoBehaviour<LobbyCharacterManager>.Instance.ShowCharacter(Telmerio.trn.userInventoryId, null);

        // On the first call only, turns the arrow child into a 1280x720 touch area at depth 19 and
        // wires its press and release events to the flick handlers.
        if (!TelmerioSelectSetuped)
        {
            TelmerioSelectSetuped = true;
            //ゾイド情報用の頑張って大きくしてるスプライト
            Transform exTrans = TelmerioSelect.transform.FindChild("arrow");
            UIWidget exWidget = exTrans.gameObject.GetComponent<UIWidget>();
            if (exWidget != null)
            {
                exWidget.width = 1280;
                exWidget.height = 720;
                exWidget.depth = 19;
            }

            BoxCollider col = exTrans.gameObject.GetComponent<BoxCollider>();
            // Checks before adding, so the collider and trigger are not doubled when the prefab
            // already has them; a collider that was already there keeps its own size.
            if (col == null)
            {
                col = exTrans.gameObject.AddComponent<BoxCollider>();
                col.size = new Vector3(1280, 720, 0);
            }

            UIEventTrigger eventTrigger = exTrans.gameObject.GetComponent<UIEventTrigger>();
            if (eventTrigger == null)
            {
                eventTrigger = exTrans.gameObject.AddComponent<UIEventTrigger>();
                EventDelegate.Add(eventTrigger.onPress, OnPress);
                EventDelegate.Add(eventTrigger.onRelease, OnRelease);
            }
        }

        // Back from the select view calls ChangeParametor("IN") on the profile header and on the
        // footer when they are in header-only or back-and-home-only mode, and then changes to
        // LLState_Lobby_Lab.
        APEvent_Lobby_ChildBase.SetBackButtonAction(() =>
        {
            if (ParameterUserProfile.IsHeaderOnly())
            {
                ParameterUserProfile.instance.ChangeParametor("IN");
            }

            if (LobbyFooterController.IsFooterBackAndHomeOnly())
            {
                SystemBase<LobbyFooterController>.Instance.ChangeParametor("IN");
            }

            APEvent_Lobby_ChildBase.changeState(typeof(LLState_Lobby_Lab), true);
            return;
        }, true);

        // When the shown entry is the owner's main inventory, the main button is locked and shows
        // メイン. Otherwise, including when there is no owner profile, it is unlocked, reset to the
        // placeholder text and given OnChangeToTelmerioMain as a change handler.
        UserProfile ownerProfile = ParameterUserProfile.OwnerProfile;
        if (null != ownerProfile
        &&  Telmerio.trn.userInventoryId == ownerProfile.mainInventoryId )
		{
			this.TelmerioSelect.FindGameObject("main_btn/popolist_btn").SetActive(false);
			this.TelmerioSelect.FindComponent<UIPopupList>("main_btn").value="メイン";
			this.TelmerioSelect.FindComponent<UIPopupList>("main_btn").enabled=false;
		}
		else
		{
			this.TelmerioSelect.FindGameObject("main_btn/popolist_btn").SetActive(true);
			this.TelmerioSelect.FindComponent<UIPopupList>("main_btn").enabled=true;
			this.TelmerioSelect.FindComponent<UIPopupList>("main_btn").value="-------";
			EventDelegate.Add(TelmerioSelect.FindComponent<UIPopupList>("main_btn").onChange,OnChangeToTelmerioMain);
		}

        this.TelmerioDetail.FindChild("detail_window/bg").gameObject.SetActive(false);
        this.TelmerioDetail.FindChild("detail_window/bg").gameObject.SetActive(false);
        // Leaves only the select panel visible.
        this.TelmerioDetail.SetActive(false);
		this.TelmerioSelect.SetActive(true);
        // Runs after Telmerio is set, because the skin grid is filtered by Telmerio's chara_id and
        // trn.skinId.
        this.SkinSelectSetup();
    }

    /// <summary>
    /// Rebuilds the skin icon grid for the current Telmerio. Every grid child except select_base_00
    /// is destroyed, that template becomes the default-skin icon, and one clone is added after it
    /// for each stored skin with the same chara_id.
    /// </summary>
    private void SkinSelectSetup()
    {
        SkinBase = this.TelmerioSelect.FindGameObject("skin_base");
        SkinSelect = this.TelmerioSelect.FindGameObject("skin_select");
        GameObject grid = this.TelmerioSelect.FindGameObject("Grid");
        if (grid)
        {
            bool hasSkin = true;

            GameObject baseSkin = null;
            GameObject[] icons = grid.GetChildrenWithoutGrandchildren(true);
            foreach (var child in icons)
            {
                if( child.name == "select_base_00" )
                {
                    baseSkin = child;
                }
                else
                {
                    // Unity destroys the object at the end of the frame, so the old icons still
                    // exist while the new ones are being built.
                    Object.Destroy(child);
                }
            }

            if (baseSkin)
            {
                baseSkin.transform.parent = baseSkin.transform.parent;
                baseSkin.transform.localScale = baseSkin.transform.localScale;
                baseSkin.SetActive(true);

                UIButton button = baseSkin.FindComponent<UIButton>("UI_parts_item_icon/UI_parts_item_icon");
                // The first setup finds the template's button under
                // UI_parts_item_icon/UI_parts_item_icon and renames it to "0", so later rebuilds
                // only find it through the second path.
                if (button == null)
                {
                    button = baseSkin.FindComponent<UIButton>("UI_parts_item_icon/0");
                }
                // The UITouchResponse check stops the tap handler and icon from being attached
                // twice when the template survives a rebuild.
                if (button.gameObject.GetComponent<UITouchResponse>() == null)
                {
                    // The button name holds the skin id that OnSelectSkin parses. "0" is the
                    // default skin, which matches Telmerio.trn.skinId == 0.
                    button.gameObject.name = "0";
                    var touchResponse = button.gameObject.AddComponent<UITouchResponse>();
                    touchResponse.SetTouchActionWithParam(OnSelectSkin, button);
                    SetSprite(button.gameObject.FindGameObject("icon"), 0, "STAN_0000");
                }

                // Clears the selected look on the template first; the highlight is applied to
                // CurrentSkinIcon at the end.
                Lobby.SetIconSelect(button.gameObject, false, true);

                if (Telmerio.trn.skinId == 0)
                {
                    CurrentSkinIcon = button.gameObject;
                }

                // Each stored skin record is looked up in MstSkin by its mstId, and only skins
                // whose chara_id matches the shown entry get an icon.
                Dictionary<string, TelmerioSkinUserData> data = ILoadJsonUserDefault<TelmerioSkinUserData>.GetInstance().GetAll();
                if( data.Count() > 0)
                {
                    // count grows for every record, whether it matched or not, so clone names can
                    // skip numbers: records for another character, this one and this one give
                    // clones select_base_02 and select_base_03.
                    int count = 1;
                    foreach (var d in data)
                    {
                        var skin = d.Value;
                        MstSkin mst = ILoadJsonUserDefault<MstSkin>.GetInstance().Get(skin.mstId.ToString());
                        if (mst.chara_id == Telmerio.mst.chara_id)
                        {
                            // Cloned from the template so it keeps the same button layout, then
                            // put under the same grid with the template's scale.
                            GameObject skinIcon = Object.Instantiate(baseSkin, baseSkin.transform.localPosition, baseSkin.transform.localRotation) as GameObject;
                            skinIcon.name = string.Format("select_base_{0:00}", count);
                            skinIcon.transform.parent = baseSkin.transform.parent;
                            skinIcon.transform.localScale = baseSkin.transform.localScale;
                            skinIcon.SetActive(true);

                            // The template's button is already named "0", so this path finds the
                            // clone's button, which is then renamed to the skin's mstId for
                            // OnSelectSkin to parse.
                            button = skinIcon.FindComponent<UIButton>( "UI_parts_item_icon/0");
                            button.gameObject.name = d.Value.mstId.ToString();
                            var touchResponse = button.gameObject.AddComponent<UITouchResponse>();
                            touchResponse.SetTouchActionWithParam(OnSelectSkin, button);
                            SetSprite(button.gameObject.FindGameObject("icon"), d.Value.mstId, mst.model_id);

                            // The icon whose id equals trn.skinId becomes CurrentSkinIcon and is
                            // highlighted below.
                            if (d.Value.mstId == Telmerio.trn.skinId)
                            {
                                CurrentSkinIcon = button.gameObject;
                            }
                        }
                        ++count;
                    }
                }

                if (CurrentSkinIcon != null)
                {
                    Lobby.SetIconSelect(CurrentSkinIcon, true, true);
                }

            }

            SkinBase.SetActive(hasSkin);
            SkinSelect.SetActive(hasSkin);

            if (hasSkin)
            {
                // hideInactive makes the grid lay out only the active icons when it is enabled.
                UIGrid uiGrid = grid.GetComponent<UIGrid>();
                uiGrid.hideInactive = true;
                uiGrid.enabled = true;
            }
        }
    }

    /// <summary>
    /// Points an icon's UISprite at a character icon atlas and sprite, and sets the same name as
    /// normalSprite on the parent UIButton whose tweenTarget is named icon.
    /// </summary>
    public static void SetSprite(GameObject target, int id, string spriteName)
    {
        var sprite = target.GetComponent<UISprite>();

        // アトラス変更.
        string atlasName = UtilityGame.GetChrIconAtlas(id);
        var iconAtlas = SystemBase<IconResManager>.Instance.GetIconAtlas(atlasName);
        sprite.atlas = iconAtlas;
        sprite.spriteName = spriteName;

        // tweenコンポーネント最後にいじってるのでnormalの方を更新しておかないと
        // atlasを変更してもnormalの方が残ってるせいで前のから変えられない
        UIButton[] buttons = target.transform.parent.GetComponents<UIButton>();
        foreach (var button in buttons)
        {
            // Only the first parent button that targets the icon is updated.
            if( button.tweenTarget.name == "icon" )
            {
                button.normalSprite = spriteName;
                break;
            }
        }
    }

    /// <summary>
    /// Handles taps on skin icons. A tap on the current icon does nothing; otherwise the highlight
    /// moves and the skin id parsed from the button name goes to ChangeSkin, so a button named 5
    /// selects skin 5 and the template named 0 selects the default.
    /// </summary>
    private void OnSelectSkin(object param)
    {
        UIButton button = param as UIButton;
        if (CurrentSkinIcon == button.gameObject)
        {
            return;
        }

        Lobby.SetIconSelect(CurrentSkinIcon, false, true);
        Lobby.SetIconSelect(button.gameObject, true, true);
        CurrentSkinIcon = button.gameObject;

        int skinId = int.Parse(button.gameObject.name);
        SingletonByMonoBehaviour<LobbyCharacterManager>.Instance.ChangeSkin(skinId);
        Debug.Log("OnSelectSkin() : " + skinId);
    }

    /// <summary>
    /// Sends a skin change for one inventory. It waits while an earlier
    /// LoadJsons_ChangeInventorySkin on this object is still loading, re-adds a new one with the
    /// ids, shows loading until it reports isLoaded, and then calls callback if one was given.
    /// </summary>
    private IEnumerator TelmerioSkinCommCoroutine(int userInventoryId, int skinId, System.Action callback)
    {
        LoadJsons_ChangeInventorySkin json = gameObject.GetComponent<LoadJsons_ChangeInventorySkin>();
        while (json != null && !json.isLoaded())
        {
            yield return 0;
        }

        // The component is re-added only after the wait, so an earlier request that is still
        // loading is left alone.
        var loadJson = gameObject.ReAddingComponent<LoadJsons_ChangeInventorySkin>();
        LoadBase.isLoading(true, loadJson);

        loadJson.UserInventoryId = userInventoryId;
        loadJson.SkinId = skinId;

        while (!loadJson.isLoaded())
        {
            yield return 0;
        }

        LoadBase.isLoading(false, loadJson);

        if( callback != null )
        {
            callback();
        }
    }

    public void OnSelectTelmerioMain()
    {
        Debug.Log("OnSelectTelmerioMain");
    }

    /// <summary>
    /// Reacts to popup changes, but only picking the first item counts, and only when the shown
    /// entry is not already the main one. The button is locked as メイン before the request starts, so
    /// it reads as main while SendTelmerioMainCoroutine is still running.
    /// </summary>
    public void OnChangeToTelmerioMain()
    {
        UIPopupList pl = this.TelmerioSelect.FindComponent<UIPopupList>("main_btn");
        Debug.Log("OnChangeToTelmerioMain "+pl.value);
        if (pl.items.IndexOf(pl.value) == 0)
        {
            UserProfile ownerProfile = ParameterUserProfile.OwnerProfile;
            if (null != ownerProfile
                && Telmerio.trn.userInventoryId != ownerProfile.mainInventoryId)
            {
                this.TelmerioSelect.FindGameObject("main_btn/popolist_btn").SetActive(false);
                this.TelmerioSelect.FindComponent<UIPopupList>("main_btn").value = "メイン";
                this.TelmerioSelect.FindComponent<UIPopupList>("main_btn").enabled=false;
                // Passes whatever LoadJsons_ChangeMainInventory is currently on this object; when
                // there is none, the coroutine skips its wait.
                StartCoroutine(SendTelmerioMainCoroutine(gameObject.GetComponent<LoadJsons_ChangeMainInventory>(), Telmerio.trn.userInventoryId));
            }
        }
    }

    /// <summary>
    /// Each call takes a ticket from _ComTelmerioMainWaitCount and waits on the earlier request only
    /// while its ticket equals _ComTelmerioMainEndCount. With both counters at 0, the call takes
    /// ticket 0 and waits for the old request to load. Once it issues its own request, the end
    /// count becomes 1.
    /// </summary>
    private IEnumerator SendTelmerioMainCoroutine(LoadJsons_ChangeMainInventory json, int userInventoryId)
    {
        int telmerioMainWaitNumber = this._ComTelmerioMainWaitCount;

        ++ this._ComTelmerioMainWaitCount;

        // A waiting call stops once an earlier call has issued its request and raised the end
        // count. Two quick calls take tickets 0 and 1 while the end count is 0, so the second
        // skips the wait at once because 1 is not 0.
        while (json != null && !json.isLoaded() && telmerioMainWaitNumber==this._ComTelmerioMainEndCount)
        {
            yield return 0;
        }

        var loadJson = gameObject.ReAddingComponent<LoadJsons_ChangeMainInventory>();
        LoadBase.isLoading(true, loadJson);

        loadJson.UserInventoryId = userInventoryId;

        // The end count is raised as soon as this request's fields are set, before its result
        // arrives.
        ++ this._ComTelmerioMainEndCount;

        while (!loadJson.isLoaded())
        {
            yield return 0;
        }

        LoadBase.isLoading(false, loadJson);
    }

    #endregion // Telmerio_select methods

    #region - Telmerio_catalog Methods

    /// <summary>
    /// Opens the catalog. It masks the screen, attaches ZoidCatalogSort to this object, builds the
    /// list view and detail prefab on first use, refills the cards, shows the detail of the current
    /// Telmerio and then lifts the mask.
    /// </summary>
    public virtual void TelmerioCatalogSetup()
	{
        //ふわっと表示されてしまうので
        string maskKey="MaskKey";
        // The same key goes to both setActive calls, so the mask shown here is the one removed at
        // the end.
        ScreenMaskController.setActive(true,maskKey);

		step = LabTelmerioSelectStep.TelmerioCatalog;
        SingletonByMonoBehaviour<ZoidCatalogSort>.AttachToObject(this.gameObject, true);

		if (!TelmerioCatalogSetuped)
		{
			TelmerioCatalogSetuped = true;

            UIWidget scrollWidget = GameObjectExtension.GetComponentFromTarget<UIWidget>(this.TelmerioCatalog, "collection_area");
            UIWidget barWidget = GameObjectExtension.GetComponentFromTarget<UIWidget>(this.TelmerioCatalog, "bar_area");
            // Parented to the scene root rather than under the catalog panel, so hiding the panel
            // leaves the list visible; the back action and TelmerioSelectSetup hide it separately.
            TelmerioListView = Object.Instantiate(prefabListView) as GameObject;
			// The name must stay "TelmerioListView". CatalogSortShow looks up
			// "TelmerioListView/ViewRoot" and "TelmerioListView/DragRoot/DragCamera" under the scene
			// root where this is parented.
			TelmerioListView.name = "TelmerioListView";
            TelmerioListView.transform.parent = gameObject.transform.root;

            TelmerioListItemBase = TelmerioListView.FindGameObject("DragRoot/Offset/size_grid/UI_parts_zoid_icon");
			TelmerioListItemBase.transform.localPosition = Vector3.zero;
            ItemListTelmerio = TelmerioListView.AddComponent<ListControllerTelmerio>();
			// The per-line and per-page limits are set before Init, and SetViewArea after it,
			// using the collection_area widget's size.
			ItemListTelmerio.MaxPerLine = 3;
			ItemListTelmerio.MaxPerPage = 9;
            ItemListTelmerio.Init(TelmerioListItemBase);
            ItemListTelmerio.SetViewArea(new Vector4(0, 0, scrollWidget.width, scrollWidget.height));
               var viewport = TelmerioListView.FindGameObject("ViewRoot/viewport");
            // Moves the viewport to the collection_area widget's world position, so the list draws
            // over that part of the catalog panel.
            viewport.transform.position = scrollWidget.gameObject.transform.position;
            ItemListTelmerio.SetScrollBarArea(barWidget, TelmerioCatalog.GetComponent<UIPanel>());

            // The detail prefab is instantiated once, placed under zoid_detail_window at the local
            // origin with unit scale, and kept in TelmerioCatalogDetail for the card tap handlers.
            var prefab = Object.Instantiate(prefabTelmerioCatalogDetail) as GameObject;
            TelmerioCatalogDetail = prefab;
            TelmerioCatalogDetail.transform.parent = this.TelmerioCatalog.transform.Find("zoid_detail_window");
            TelmerioCatalogDetail.transform.localScale = Vector3.one;
            TelmerioCatalogDetail.transform.localPosition = Vector3.zero;
        }

        // Back from the catalog hides the panel and the list view, then rebuilds the select view.
        APEvent_Lobby_ChildBase.SetBackButtonAction(() =>
        {
            this.TelmerioCatalog.SetActive(false);
            this.TelmerioListView.SetActive(false);
            this.TelmerioSelectSetup();
        }, false);

        ItemListTelmerio.gameObject.SetActive(true);
        // Each card passes through TelmerioListUpCallback; when the list is done, the sort overlay
        // is closed and the list view is switched off and on again.
        ItemListTelmerio.UpdateList(TelmerioListItemBase, () =>
        {
            OnFinishTelmerioSort();
            TelmerioListView.SetActive(false);
            TelmerioListView.SetActive(true);
        }, null, TelmerioListUpCallback);

        this.TelmerioSelect.SetActive(false);
        this.TelmerioDetail.SetActive(false);
        this.TelmerioCatalog.SetActive(true);
		// Fills the catalog's own detail window, which is separate from the TelmerioDetail panel.
		TelmerioDetailInfoSetup(TelmerioCatalogDetail.FindGameObject("detail_window"), Telmerio);

        //ふわっと
        ScreenMaskController.setActive(false,maskKey);


    }

	/// <summary>
	/// Called by UpdateList for each card: wires its buttons to this object, sets the icon and
	/// cost, and highlights the card that matches the current Telmerio.
	/// </summary>
	protected void TelmerioListUpCallback(CardObjBaseTelmerio cardObj, int val)
	{
        // The card buttons call these methods by name, so renaming TelmerioCardClick or
        // TelmerioCardLongTap breaks card input.
        cardObj.uiCardControll.SetButtonMethod(gameObject, "TelmerioCardClick", "TelmerioCardLongTap");
		cardObj.uiCardControll.SetIcon(false);
        cardObj.uiCardControll.SetCost();

		// Cards are matched by master id, not by inventory id. When several cards match, the last
		// one becomes CurrentTelmerioIcon.
		if (cardObj.uiCardControll.monsterJoin.trn.mstId == Telmerio.trn.mstId)
		{
			CurrentTelmerioIcon = cardObj.uiCardControll.gameObject;
			Lobby.SetIconSelect(CurrentTelmerioIcon, true, false);
		}
	}

	/// <summary>
	/// A card tap only acts when trn.index parses to a number above 0; 0 or less leaves everything
	/// unchanged, and text that is not a number makes int.Parse throw.
	/// </summary>
	protected virtual void TelmerioCardClick(UICardControllTelmerio cce)
	{
		if (int.Parse(cce.monsterJoin.trn.index) > 0)
		{
			// The character is shown again only when another card is chosen, but
			// SelectUseInventoryId is written either way, so TelmerioSelectSetup reopens on this
			// entry.
			if (Telmerio != cce.monsterJoin)
			{
				Telmerio = cce.monsterJoin;
				SingletonByMonoBehaviour<LobbyCharacterManager>.Instance.ShowCharacter(Telmerio.trn.userInventoryId, null);
			}
			LocationEntityBase<Lobby>.getInstance().SelectUseInventoryId = Telmerio.trn.userInventoryId;

			// TelmerioIndex is synced by reference within TelmerioList, so flicking later continues from
			// this card. If the card's MonsterJoin is not in the list, the index stays unchanged.
			int j = 0;
			foreach (var z in TelmerioList)
			{
				if (z == Telmerio)
				{
					TelmerioIndex = j;
					break;
				}
				++j;
			}

			// The highlight moves from the previous card to this one before the detail window is
			// refreshed.
			Lobby.SetIconSelect(CurrentTelmerioIcon, false, false);
			CurrentTelmerioIcon = cce.gameObject;
			Lobby.SetIconSelect(CurrentTelmerioIcon, true, false);
			TelmerioDetailInfoSetup(TelmerioCatalogDetail.FindGameObject("detail_window"), Telmerio);
		}
	}
    /// <summary>
    /// Does the same as a click, plus a log line: select the entry, resync TelmerioIndex, move the
    /// highlight and refresh the catalog detail.
    /// </summary>
    public virtual void TelmerioCardLongTap(UICardControllTelmerio cce)
    {
        Debug.Log("TelmerioCardLongTap()");
        if (int.Parse(cce.monsterJoin.trn.index) > 0)
        {
            if (Telmerio != cce.monsterJoin)
            {
                Telmerio = cce.monsterJoin;
                SingletonByMonoBehaviour<LobbyCharacterManager>.Instance.ShowCharacter(Telmerio.trn.userInventoryId, null);
            }
            LocationEntityBase<Lobby>.getInstance().SelectUseInventoryId = Telmerio.trn.userInventoryId;

            int j = 0;
            foreach (var z in TelmerioList)
            {
                if (z == Telmerio)
                {
                    TelmerioIndex = j;
                    break;
                }
                ++j;
            }

            Lobby.SetIconSelect(CurrentTelmerioIcon, false, false);
            CurrentTelmerioIcon = cce.gameObject;
            Lobby.SetIconSelect(CurrentTelmerioIcon, true, false);
            TelmerioDetailInfoSetup(TelmerioCatalogDetail.FindGameObject("detail_window"), Telmerio);
        }
    }
	/// <summary>
	/// Opens the sort overlay by hiding the list and switching off its drag camera.
	/// </summary>
	public void OnTelmerioCatalogSort()
	{
		Debug.Log("OnZoidCalatlogSort");
        this.CatalogSortShow(true);
    }

    /// <summary>
    /// Closes the overlay, re-sorts the cards and saves the toggles. When no WeaponStatus data is
    /// loaded yet, it only adds LoadJsons_WeaponSetting and returns, so that press neither re-sorts
    /// nor stores the toggles.
    /// </summary>
    public void OnTelmerioCatalogSortOK()
    {
        Debug.Log("OnZoidCalatlogSortOK");
        this.CatalogSortShow(false);

        if (ILoadJsonUserDefault<WeaponStatus>.GetInstance() == null)
        {
            gameObject.AddComponent<LoadJsons_WeaponSetting>();
            return;
        }

        ItemListTelmerio.UpdateList(TelmerioListItemBase, OnFinishTelmerioSort, null, TelmerioListUpCallback);
        SingletonByMonoBehaviour<ZoidCatalogSort>.Instance.GetSetting().StoreToggle();
    }

    /// <summary>
    /// Calls ReadToggle where OK calls StoreToggle, and does not re-sort the cards.
    /// </summary>
    public void OnTelmerioCatalogSortCancel()
    {
        Debug.Log("OnZoidCalatlogSortCancel");
        this.CatalogSortShow(false);
        SingletonByMonoBehaviour<ZoidCatalogSort>.Instance.GetSetting().ReadToggle();
    }

    /// <summary>
    /// Flips the sort direction and re-sorts at once. ReverseFlag blocks more taps until the finish
    /// callback clears it, so each accepted tap gives exactly one flip.
    /// </summary>
    public void OnTelmerioCatalogSortReverse()
    {
        if (ReverseFlag)
        {
            return;
        }

        ReverseFlag = true;
        SingletonByMonoBehaviour<ZoidCatalogSort>.Instance.GetSetting().ReverseIsDescending();
        ItemListTelmerio.UpdateList(TelmerioListItemBase, ()=>{OnFinishTelmerioSort(); ReverseFlag = false;}, null, TelmerioListUpCallback);
        SingletonByMonoBehaviour<ZoidCatalogSort>.Instance.GetSetting().StoreToggle();
    }

    /// <summary>
    /// true hides the list's ViewRoot, disables its drag camera and makes the sort panel fully
    /// opaque; false reverses all three and sets the panel's alpha to 0.
    /// </summary>
    void CatalogSortShow(bool flag)
    {
        GameObject root = gameObject.GetRoot();
        GameObject listView = root.transform.FindChild("TelmerioListView/ViewRoot").gameObject;
        listView.SetActive( !flag );

        UICamera camera = root.transform.FindChild("TelmerioListView/DragRoot/DragCamera").gameObject.GetComponent<UICamera>();
        camera.enabled = ! flag;

        prefabTelmerioCatalogSort.GetComponent<UIPanel>().alpha = flag ? 1 : 0;
    }

    /// <summary>
    /// Used as the UpdateList finish callback, so the sort overlay closes once the cards are
    /// refilled.
    /// </summary>
    protected void OnFinishTelmerioSort()
    {
        this.CatalogSortShow(false);
    }

#endregion // Telmerio_catalog Methods

    #region - Telmerio_detail Methods

    /// <summary>
    /// Opens the TelmerioDetail panel for the current Telmerio, hides the select panel and points
    /// the back button at TelmerioSelectSetup.
    /// </summary>
    public virtual void ZoidDetailSetup()
	{
		step = LabTelmerioSelectStep.TelmerioDetail;

		if (!TelmerioDetailSetuped)
		{
			TelmerioDetailSetuped = true;
        }

        APEvent_Lobby_ChildBase.SetBackButtonAction(() =>
        {
            this.TelmerioDetail.SetActive(false);
            this.TelmerioSelectSetup();
        }, false);

        TelmerioDetailInfoSetup(TelmerioDetail.FindGameObject("detail_window"), Telmerio);
        this.TelmerioSelect.SetActive(false);
		this.TelmerioDetail.SetActive(true);
	}

	/// <summary>
	/// Closes the detail panel without rebuilding the select view. The back action it restores goes
	/// to the lab state and, unlike the select view's own action, leaves the profile header
	/// unchanged.
	/// </summary>
	public void ZoidDetailClose()
	{
        if (TelmerioDetail)
        {
            TelmerioDetail.SetActive(false);
        }
		TelmerioSelect.SetActive(true);

        APEvent_Lobby_ChildBase.SetBackButtonAction(() =>
        {
            if (LobbyFooterController.IsFooterBackAndHomeOnly())
            {
                SystemBase<LobbyFooterController>.Instance.ChangeParametor("IN");
            }

            APEvent_Lobby_ChildBase.changeState(typeof(LLState_Lobby_Lab), true);
            return;
        }, true);
    }

    #endregion  // Telmerio_detail Methods

    #region - Utility Methods

    /// <summary>
    /// Fills a detail window from an owned entry; a null window or entry returns without changes. A
    /// level of 0 means trn.level is used. Each integer stat is CalcFinishStatus plus the matching
    /// tuning value, so an HP of 1200 plus a tuningHpValue of 50 shows 1250; speed and search use
    /// the float versions with no tuning added.
    /// </summary>
    public static void TelmerioDetailInfoSetup(GameObject detail_window, MonsterJoin telmerio,int level = 0)
	{
		if (detail_window == null || telmerio == null)
		{
			return;
		}

		if (level == 0)
		{
			level = telmerio.trn.level;
		}

		detail_window.FindComponent<UILabel>("zoid_name").text = telmerio.mst.disp_name;
        detail_window.FindComponent<UILabel>("type_name").text = telmerio.mst.type_name;

		string roll = Lobby.GetChrRollText(telmerio.mst.main_roll);
        detail_window.FindComponent<UILabel>("attribute_icon").text = roll;

        // The sprite name comes from main_roll in lower case, so a value printing as Tank gives
        // icon_tank_00.
        detail_window.FindComponent<UISprite>("attribute_icon/icon").spriteName = "icon_" + telmerio.mst.main_roll.ToString().ToLower() + "_00";
        detail_window.FindComponent<UILabel>("cost/num").text = telmerio.mst.cost.ToString();
        detail_window.FindComponent<UILabel>("Lv./num").text = level.ToString();
        detail_window.FindComponent<UILabel>("HP/num").text = (StatusCalculation.CalcFinishStatus(StatusCalculation.StatusKind.HP, telmerio.mst, telmerio.trn, level) + telmerio.trn.tuningHpValue).ToString();
        detail_window.FindComponent<UILabel>("EN/num").text = (StatusCalculation.CalcFinishStatus(StatusCalculation.StatusKind.EN, telmerio.mst, telmerio.trn, level) + telmerio.trn.tuningEnValue).ToString();
        detail_window.FindComponent<UILabel>("attack/num").text = (StatusCalculation.CalcFinishStatus(StatusCalculation.StatusKind.Attack, telmerio.mst, telmerio.trn, level) + telmerio.trn.tuningAtValue).ToString();
        detail_window.FindComponent<UILabel>("defense/num").text = (StatusCalculation.CalcFinishStatus(StatusCalculation.StatusKind.Defense, telmerio.mst, telmerio.trn, level) + telmerio.trn.tuningDfValue).ToString();
        detail_window.FindComponent<UILabel>("moving_speed/num").text =   StatusCalculation.CalcFinishStatusF(StatusCalculation.StatusKind.Speed, telmerio.mst, telmerio.trn, level).ToString();
        detail_window.FindComponent<UILabel>("search/num").text =  	StatusCalculation.CalcFinishStatusF(StatusCalculation.StatusKind.Search, telmerio.mst, telmerio.trn, level).ToString();
    }

	/// <summary>
	/// Same labels, filled from master data alone at an explicit level through CalcStatus, with no
	/// tuning values. level has no default here, and 0 is shown as given.
	/// </summary>
	public static void TelmerioDetailInfoSetup(GameObject detail_window, MstMonster telmerio_mst, int level)
	{
		if (detail_window == null || telmerio_mst == null)
		{
			return;
		}

		detail_window.FindComponent<UILabel>("zoid_name").text = telmerio_mst.disp_name;
        detail_window.FindComponent<UILabel>("type_name").text = telmerio_mst.type_name;

		string roll = Lobby.GetChrRollText(telmerio_mst.main_roll);
        detail_window.FindComponent<UILabel>("attribute_icon").text = roll;

        detail_window.FindComponent<UISprite>("attribute_icon/icon").spriteName = "icon_" + telmerio_mst.main_roll.ToString().ToLower() + "_00";
        detail_window.FindComponent<UILabel>("cost/num").text = telmerio_mst.cost.ToString();
        detail_window.FindComponent<UILabel>("Lv./num").text = level.ToString();
        detail_window.FindComponent<UILabel>("HP/num").text = StatusCalculation.CalcStatus(StatusCalculation.StatusKind.HP, level, telmerio_mst).ToString();
        detail_window.FindComponent<UILabel>("EN/num").text = StatusCalculation.CalcStatus(StatusCalculation.StatusKind.EN, level, telmerio_mst).ToString();
        detail_window.FindComponent<UILabel>("attack/num").text = StatusCalculation.CalcStatus(StatusCalculation.StatusKind.Attack, level, telmerio_mst).ToString();
        detail_window.FindComponent<UILabel>("defense/num").text = StatusCalculation.CalcStatus(StatusCalculation.StatusKind.Defense, level, telmerio_mst).ToString();
        detail_window.FindComponent<UILabel>("moving_speed/num").text = StatusCalculation.CalcStatusF(StatusCalculation.StatusKind.Speed, level, telmerio_mst).ToString();
        detail_window.FindComponent<UILabel>("search/num").text = StatusCalculation.CalcStatusF(StatusCalculation.StatusKind.Search, level, telmerio_mst).ToString();
    }

    #endregion // Utility Methods
}
