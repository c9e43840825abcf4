/*
 * Shows the co-op battle lobby panel with the player's selected unit and the image of the chosen
 * stage. On enable it resets the lobby camera, builds the list of owned units, picks the one whose
 * inventory id matches the lobby's selection, and starts loading the stage image. A full-screen
 * "arrow" child sends press and release events. Update keeps sampling the first touch position, so
 * OnRelease can compare it with the position OnPress recorded and turn a mostly horizontal drag
 * into a step through the unit list. Each step writes the new unit's inventory id back to the
 * lobby selection and asks the character manager to show that unit.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class CoopBattleInfo : SingletonByMonoBehaviour<CoopBattleInfo>
{
	#region field 

	/// <summary>
	/// 部隊画像表示
	/// </summary>
    [SerializeField]
	UISprite _Sprite;

    /// <summary>
    /// Gets the telmerio.
    /// </summary>
    public MonsterJoin Telmerio { get; protected set; }

    /// <summary>
    /// ゾイドインデックス
    /// </summary>
    int TelmerioIndex;


    /// <summary>
    /// ゾイドリスト
    /// </summary>
    List<MonsterJoin> TelmerioList;

    /// <summary>
    /// タッチ開始座標.
    /// </summary>
    private Vector2 posOrg = Vector2.zero;

    /// <summary>
    /// タッチ終了座標.
    /// </summary>
    private Vector2 posLast = Vector2.zero;

    /// <summary>
    /// タッチの移動量.
    /// </summary>
    private Vector2 move = Vector2.zero;

	#endregion

    #region method

    /// <summary>
    /// Polls once per frame until the stage config singleton exists and has a selected stage, then
    /// loads an atlas and puts the stage image on _Sprite.
    /// </summary>
    public IEnumerator SetCoopInfoImageCoroutine()
    {
        while (!SingletonByMonoBehaviour<Lobby_CoopBattleConfig>.HasInstance() || Lobby_CoopBattleConfig.Instance.SelectedStage == null)
        {
            yield return 0;
        }
        var configInstance = Lobby_CoopBattleConfig.Instance;
        
        // A stageImg with no '|' is a sprite name in the default atlas "Atlas_coop00". With a '|',
        // the first part names the atlas and the second names the sprite, and any later parts are
        // ignored.
        var splitImageDatas = configInstance.SelectedStage.stageImg.Split('|');
        string stageImage = string.Empty;

        // イベントアトラス or デフォルトアトラス
        var loader = new FactoryAssetFromAssetBundle<UIAtlas>();
        if (splitImageDatas.Length == 1)
        {
            // デフォルトアトラス
            stageImage = splitImageDatas[0];
            StartCoroutine(loader.loadAsync("Coop_Default", "Atlas_coop00", false, true, null, false));
        }
        else
        {
            // イベントアトラス
            stageImage = splitImageDatas[1];
            StartCoroutine(loader.loadAsync("Coop_Default", splitImageDatas[0], false, true, null, false));
        }

        // The load runs as a separate coroutine, so this one waits frame by frame for the loader's
        // isLoaded flag before reading its result.
        while (!loader.isLoaded)
        {
            yield return 0;
        }

        // The atlas is assigned before the sprite name, so the name taken from the stage data
        // refers to the atlas just loaded.
        this._Sprite.atlas = loader.LoadAsyncResult;
        this._Sprite.spriteName = stageImage;

    }

    /// <summary>
	/// Raises the enable event.
	/// </summary>
    void OnEnable()
    {
        // カメラリセット
        SingletonByMonoBehaviour<LobbyBackGround3D>.Instance.SetCameraRootPos(UnityEngine.Vector3.zero);
        SingletonByMonoBehaviour<LobbyBackGround3D>.Instance.ChangeLocation(LocationKind.battle01);

        // ゾイドリスト
        TelmerioList = MonsterManager.JoinOfHaving().ToList<MonsterJoin>();

        // ゾイドインデックスを初期化
        var i = 0;
        // Finds the position of the unit the lobby has selected. If no inventory id matches,
        // TelmerioIndex keeps the value it already had, which is 0 on the first enable. The list must
        // hold at least one unit, or the lookup below throws.
        foreach (var z in this.TelmerioList)
        {
            if (z.trn.userInventoryId != LocationEntityBase<Lobby>.getInstance().SelectUseInventoryId)
            {
                i++;
                continue;
            }

            TelmerioIndex = i;
            break;
        }
        // This index is also the starting point that OnFlickLeft and OnFlickRight step from.
        this.Telmerio = TelmerioList[TelmerioIndex];

		// Without a sprite, the method returns early, so neither the image coroutine nor
		// ShowCharacter runs.
		if (_Sprite == null) {
			return;
		}

        // 部隊画像表示
        StartCoroutine(SetCoopInfoImageCoroutine());

        // キャラ表示
        SingletonByMonoBehaviour<LobbyCharacterManager>.Instance.ShowCharacter();
    }

    /// <summary>
    /// Awake this instance.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        // タッチの矢印設定
        var mArrow = this.transform.FindChild("arrow");
        // Sizes the arrow widget to 1280 by 720 at depth 19, so the touch area spans that whole
        // region above lower-depth widgets.
        var arrowWidget = mArrow.gameObject.GetComponent<UIWidget>();
        if (arrowWidget != null)
        {
            arrowWidget.width = 1280;
            arrowWidget.height = 720;
            arrowWidget.depth = 19;
        }

        // The collider is added and sized only when missing; an existing collider keeps its own
        // size.
        var arrowCollider = mArrow.gameObject.GetComponent<BoxCollider>();
        if (arrowCollider == null)
        {
            arrowCollider = mArrow.gameObject.AddComponent<BoxCollider>();
            arrowCollider.size = new Vector3(1280f, 720f, 0f);
        }

        // OnPress and OnRelease are registered only on a trigger created here, so an existing
        // trigger is not given a second copy of the handlers.
        var arrowTrigger = mArrow.gameObject.GetComponent<UIEventTrigger>();
        if (arrowTrigger == null)
        {
            arrowTrigger = mArrow.gameObject.AddComponent<UIEventTrigger>();
            EventDelegate.Add(arrowTrigger.onPress, OnPress);
            EventDelegate.Add(arrowTrigger.onRelease, OnRelease);
        }

		// 部隊画像表示取得
		_Sprite = GameObjectExtension.GetComponentFromTarget<UISprite>(gameObject, "image", false, true);

		// When the sprite exists, both Awake and OnEnable start the image coroutine.
		if (_Sprite == null) {
			return;
		}

        // 部隊画像表示
        StartCoroutine(SetCoopInfoImageCoroutine());
    }

    /// <summary>
	/// Update this instance.
	/// </summary>
	protected void Update()
    {
        // Records the first touch every frame, or zero with no touch, so posLast holds the last
        // touch position when OnRelease runs.
        posLast = Input.touchCount > 0 ? Input.touches[0].position : Vector2.zero;
    }

    /// <summary>
    /// 戻るボタンのイベントを変更する
    /// </summary>
    public void changeBattleBackButton()
    {
        APEvent_Lobby_ChildBase.SetBackButtonAction(() => OnBackButtonBattle(), false);
    }

    /// <summary>
	/// BACKボタンを押した時のイベント
	/// </summary>
    public void OnBackButtonBattle()
    {
        Debug.Log("call APEvent_Lobby_Shop OnBackButtonBattle {0}", GetType());

        if (LobbyFooterController.IsFooterBackAndHomeOnly())
        {
            LobbyFooterController.Instance.ChangeParametor("IN");
        }

        APEvent_Lobby_ChildBase.NextRootState(typeof(LLState_Lobby_Battle));
    }

    /// <summary>
    /// Raises the press event.
    /// </summary>
    public void OnPress()
    {
        // Both positions start at the press point, so a release with no Update in between gives
        // zero movement and no flick.
        posOrg = posLast = Input.touchCount > 0 ? Input.touches[0].position : Vector2.zero;
    }

    /// <summary>
	/// Raises the release event.
	/// </summary>
	public void OnRelease()
    {
        // Example: a press at (500,300) and a last touch at (420,310) give move (-80,10). Since
        // |x| is larger than |y| and 80 is above 10, this is a left flick. A drag of (5,0) or
        // (30,40) does nothing.
        this.move = this.posLast - this.posOrg;
        if (Mathf.Abs(this.move.x) > Mathf.Abs(this.move.y))
        {
            if (Mathf.Abs(this.move.x) > 10f)
            {
                if (this.move.x < 0f)
                {
                    this.OnFlickLeft();
                }
                else
                {
                    this.OnFlickRight();
                }
            }
        }
    }

    /// <summary>
    /// Raises the flick left event.
    /// </summary>
    public void OnFlickLeft()
    {
        if (Account.IsTutorial) { return; } // 本チュートリアル中には反応させない
        Debug.Log("OnFlickLeft()");
        SystemBase<AudioManager2>.Instance.ReqSE("SYS_CLICK", "UI_Preload");
        // Searches for the current unit with Equals. If it is not found, the index ends at Count
        // and then wraps to 0.
        TelmerioIndex = 0;
        while (TelmerioIndex < TelmerioList.Count)
        {
            if (TelmerioList[TelmerioIndex].Equals(Telmerio)) break;
            TelmerioIndex++;
        }
        // Example with three units: the current one at index 2 becomes 3, which wraps to 0.
        TelmerioIndex++;
        if (TelmerioIndex >= TelmerioList.Count) TelmerioIndex = 0;

        Telmerio = TelmerioList[TelmerioIndex];
        // Storing the id in the lobby selection makes the next OnEnable lookup land on this unit.
        LocationEntityBase<Lobby>.getInstance().SelectUseInventoryId = Telmerio.trn.userInventoryId;


        // キャラ反映
        SingletonByMonoBehaviour<LobbyCharacterManager>.Instance.ShowCharacter(Telmerio.trn.userInventoryId, null);
    }
    /// <summary>
    /// Raises the flick right event.
    /// </summary>
    public void OnFlickRight()
    {
        if (Account.IsTutorial) { return; } // 本チュートリアル中には反応させない
        Debug.Log("OnFlickRight()");
        SystemBase<AudioManager2>.Instance.ReqSE("SYS_CLICK", "UI_Preload");
        TelmerioIndex = 0;
        while (TelmerioIndex < TelmerioList.Count)
        {
            if (TelmerioList[TelmerioIndex].Equals(Telmerio)) break;
            TelmerioIndex++;
        }
        // Example with three units: the current one at index 0 becomes -1, which wraps to 2. If
        // the unit is not found, Count - 1 gives that same last index.
        TelmerioIndex--;
        if (TelmerioIndex < 0) TelmerioIndex = TelmerioList.Count - 1;

        Telmerio = TelmerioList[TelmerioIndex];
        LocationEntityBase<Lobby>.getInstance().SelectUseInventoryId = Telmerio.trn.userInventoryId;


        // キャラ反映
        SingletonByMonoBehaviour<LobbyCharacterManager>.Instance.ShowCharacter(Telmerio.trn.userInventoryId, null);
    }
    #endregion
}
