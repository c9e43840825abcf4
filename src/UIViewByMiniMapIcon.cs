/*
 * Draws the battle minimap's unit markers: one icon per player unit, up to MAX_GENERAL_ICONS
 * large-unit icons, an optional tutorial guide marker and a jamming overlay. Start binds scene
 * children named icon_NN to the slot arrays, cloning the large-unit icons from a template. It also
 * finds the minimap camera, hides the view and registers it with BattleUIManager. Once the player
 * is initialized, UpdateUI orients the map and places the camera for the local player's team a
 * single time, then moves every player and large-unit icon to its unit's world position on each
 * call. Player slots come from walking the player list: the local player is slot 0, and the other
 * non-null units take 1, 2, ... in list order, the same order the speaker-emphasis methods count
 * in. AddGeneralTelmerio fills large-unit slots, and UpdateGeneralMiniMapIcon frees them when the
 * unit is gone or dead.
 */
using System.Linq;
using UnityEngine;
using UnityStandardAssets.ImageEffects;

public class UIViewByMiniMapIcon : UIViewBase
{
    /// <summary>
    /// Indexed by player slot: 0 holds the local player's own icon sprite, while 1 and up hold the
    /// "frame" sprite of each other unit's icon. Start replaces whatever array was serialized.
    /// </summary>
    [SerializeField]
    private UISprite[] _PlayerIcons;

    /// <summary>
    /// プレイヤー表示を目立たせる時に使用します
    /// </summary>
    private GameObject[] _PlayerSpeaker;

    /// <summary>
    /// Team tint targets for other units, indexed by slot - 1, as are _PlayerHpGauges and
    /// _PlayerSpeaker, because slot 0 has no tint, gauge or speaker.
    /// </summary>
    [SerializeField]
    private UISprite[] _PlayerIconColor;

    [SerializeField]
    private UISlider[] _PlayerHpGauges;


    private static readonly int MAX_GENERAL_ICONS = 4;

    /// <summary>大型ゾイドのアイコン格納配列</summary>
    [SerializeField]
    private GeneralCore[] _GeneralList = new GeneralCore[MAX_GENERAL_ICONS];

    /// <summary>
    /// Parallel to _GeneralList: the icon in slot k shows the unit in _GeneralList[k], and a null
    /// entry in _GeneralList marks a free slot.
    /// </summary>
    [SerializeField]
    private UISprite[] _GeneralIcons = new UISprite[MAX_GENERAL_ICONS];

    /// <summary><see cref="_GeneralIcons" />の配列位置</summary>
    [SerializeField]
    private int _GeneralCount;


    /// <summary>
    /// False until UpdateUI finishes its first full pass; while false, UpdateUI and
    /// UpdateMiniMapIcon run their one-time orientation, sprite and colour setup.
    /// </summary>
    [SerializeField]
    private bool _Initilaze;

    private UICamera _CameraObject;

    private bool _IsJamming;
    [SerializeField]
    private GameObject _JammingObject;
    [SerializeField]
    private NoiseAndGrain _JammingNoise;

    private GameObject _CameraPositionObject;

    /// <summary>
    /// ミニマップ本体以外のアイコン
    /// </summary>
    private GameObject _TutorialGuideIcon;

    private readonly string _TutorialGuideIconPath = "map_icon/icon_11";

    /// <summary>
    /// Formatted with "player" for the local player's unit or "other" for anyone else, e.g.
    /// map_icon_blue_other.
    /// </summary>
    private readonly string _MapIconBlue = "map_icon_blue_{0}";
    private readonly string _MapIconRed = "map_icon_red_{0}";
    
    /// <summary>
    /// RRGGBBAA strings parsed with ColorUtility.TryParseHtmlString to tint other units' icons by
    /// team.
    /// </summary>
    private static readonly string RepublicColor = "#00CAFFFF";
    private static readonly string EmpireColor = "#FF0000FF";

    /// <summary>
    /// Setting true enables the camera noise effect and shows the jamming overlay, and UpdateUI
    /// returns early while it stays true, so icons keep their last positions; false turns both off
    /// again. Each target is skipped if it is missing.
    /// </summary>
    public bool IsJamming
    {
        get { return _IsJamming; }
        set
        {
            _IsJamming = value;
            if (_IsJamming)
            {
                if (_JammingNoise)
                {
                    _JammingNoise.enabled = true;
                }

                if (_JammingObject)
                {
                    _JammingObject.SetActive(true);
                }
            }
            else
            {
                 if (_JammingNoise)
                {
                    _JammingNoise.enabled = false;
                }

                if (_JammingObject)
                {
                    _JammingObject.SetActive(false);
                }
            }
        }
    }
    
    private void Start()
    {
        // Without a BattleUIManager the view neither binds its icons nor registers itself.
        if (!SingletonByMonoBehaviour<BattleUIManager>.HasInstance())
        {
            return;
        }

        UIObject = gameObject;
        // Slot 0 is the local player, so the arrays that only serve other units hold one entry
        // fewer.
        _PlayerIcons = new UISprite[BattleDefine._maximum_player_number];
        _PlayerIconColor = new UISprite[BattleDefine._maximum_player_number - 1];
        _PlayerHpGauges = new UISlider[BattleDefine._maximum_player_number - 1];
        _PlayerSpeaker = new GameObject[BattleDefine._maximum_player_number - 1];
        
        // Indices 0 to _maximum_player_number - 1 are player slots and the next MAX_GENERAL_ICONS
        // are large-unit slots; the child name uses i + 1, so i = 0 looks up icon_01.
        for (var i = 0; i < BattleDefine._maximum_player_number + MAX_GENERAL_ICONS; ++i)
        {
            var spriteObj = UIObject.FindDeep("icon_{0:00}".Replacement(i + 1), true);
            if (i >= BattleDefine._maximum_player_number)
            {
                // Large-unit slots replace the lookup result with a clone of the icon under
                // :LargeZoidIcon, parented to map_icon and given the same icon_NN name.
                spriteObj = FactoryPrefab.Create(UIObject.transform.parent.FindDeep(":LargeZoidIcon", true).FindDeep("icon"), 
                    UIObject.FindDeep("map_icon", true).transform, "icon_{0:00}".Replacement(i + 1));
            }

            // A missing object leaves that slot null; the update methods log and skip null slots.
            if (spriteObj == null)
            {
                continue;
            }

            UISprite sprite;
            switch (i)
            {
                // The local player's slot uses the sprite on the icon object itself, not a child.
                case 0:
                    sprite = spriteObj.GetComponent<UISprite>();
                    if (sprite == null)
                    {
                        continue;
                    }

                    sprite.transform.SetLocalScale(200, 200, 200);
                    break;
                default:
                    // Large-unit icons go only into _GeneralIcons and skip the player-slot
                    // bookkeeping below.
                    if (i >= BattleDefine._maximum_player_number)
                    {
                        sprite = spriteObj.GetComponent<UISprite>();
                        if(sprite == null)
                        {
                            continue;
                        }

                        sprite.transform.SetLocalScale(200, 200, 200);
                        _GeneralIcons[i - BattleDefine._maximum_player_number] = sprite;
                        continue;
                    }

                    // Other units' icons are built from parts: the frame sprite is what
                    // _PlayerIcons keeps, the Foreground sprite takes the team tint and the
                    // speaker child is the emphasis marker.
                    sprite = spriteObj.GetComponentFromTarget<UISprite>("frame", true);
                    var foreGroundSprite = spriteObj.GetComponentFromTarget<UISprite>("Foreground", true);
                    GameObject speaker = spriteObj.FindDeepest("speaker", 10, true);
                    if (sprite == null)
                    {
                        continue;
                    }

                    if (foreGroundSprite != null)
                    {
                        _PlayerIconColor[i - 1] = foreGroundSprite;
                    }

                    _PlayerSpeaker[i - 1] = speaker;
                    break;
            }

            _PlayerIcons[i] = sprite;
            if (i == 0)
            {
                continue;
            }

            // Passing true includes inactive children, so the gauge is found even while the icon
            // is hidden.
            _PlayerHpGauges[i - 1] = spriteObj.GetComponentInChildren<UISlider>(true);
        }

        // The camera is set to z = 0 after CameraAspect adjusts it. UpdateUI cannot finish its
        // first pass without this camera.
        _CameraObject = UIObject.GetComponentFromTarget<UICamera>("Camera", false, true);
        if (_CameraObject)
        {
            _JammingNoise = _CameraObject.GetComponent<NoiseAndGrain>();
            var aspect = _CameraObject.GetComponentSafe<CameraAspect>();
            aspect.AdaptationMinimapCamPosition();
            _CameraObject.transform.SetPositionZ(0);
        }

        _JammingObject = gameObject.FindGameObject("jamming");

        // The guide icon is looked up only in tutorial battles, so in other battles
        // ShowTutorialGuide and HideTutorialGuide return at once.
        if (SingletonByMonoBehaviour<BattleSystemManager>.Instance.IsTutorialBattle)
        {
            _TutorialGuideIcon = gameObject.FindGameObject(_TutorialGuideIconPath);
            if (_TutorialGuideIcon == null)
            {
                Debug.LogError("not found");
            }
        }

        // The view starts hidden before it is handed to BattleUIManager.
        SetActive(false);
        SingletonByMonoBehaviour<BattleUIManager>.Instance.RegisterUI(this);
    }

    /// <summary>
    /// 大型ゾイドのアイコンを登録する
    /// </summary>
    public void AddGeneralTelmerio(GeneralCore core)
    {
        // Each call takes the first free slot. A call once MAX_GENERAL_ICONS are in use is
        // logged and ignored.
        if(core == null)
        {
            return;
        }

        if (_GeneralCount >= MAX_GENERAL_ICONS)
        {
            Debug.LogError("General Icons Limit Over");
            return;
        }

        // UpdateGeneralMiniMapIcon decrements the count when it frees a slot; a negative value is
        // set back to zero here.
        if (_GeneralCount < 0)
        {
            _GeneralCount = 0;
        }

        // The free slot is the first null in _GeneralList, so slots freed by
        // UpdateGeneralMiniMapIcon are reused before later ones.
        var slot = System.Array.FindIndex(_GeneralList, g => g == null);
        if (slot < 0)
        {
            Debug.LogError("General Icons Limit Over");
            return;
        }

        if (_GeneralIcons[slot] == null)
        {
            Debug.LogError("Not General Icons. Index:{0}", slot);
            return;
        }

        _GeneralList[slot] = core;
        _GeneralIcons[slot].gameObject.SetActive(true);
        // The icon sits at the unit's world position with Y set to 0.1, the height every marker in
        // this view uses.
        _GeneralIcons[slot].gameObject.transform.SetPosition(core.gameObject);
        _GeneralIcons[slot].gameObject.transform.SetPositionY(0.1f);

        // Any team other than Republic maps to red, and the name's first four characters pick the
        // art: a Republic unit named abcd1 gives map_icon_blue_abcd. Substring therefore needs a
        // name of at least four characters.
        var spriteName = "map_icon_{0}_{1}".Replacement(
            core.OwnTeam != ChrDefine.UnitTeam.Republic ? "red" : "blue",
            core.Name.Substring(0, 4));
        UtilityUI.SetSimpleIcon(_GeneralIcons[slot], spriteName);
        // Units on the local player's team are turned 180 degrees about Y; all others keep zero
        // rotation.
        _GeneralIcons[slot].gameObject.transform.localEulerAngles = !SingletonByMonoBehaviour<ObjectPlayer>.Instance.IsTeam(core.OwnTeam) 
            ? Vector3.zero 
            : new Vector3(0, 180.0f, 0);

        // _GeneralCount tracks occupied slots and goes down again when UpdateGeneralMiniMapIcon
        // releases one.
        _GeneralCount++;
    }
    

    public override void UpdateUI()
    {
        // Nothing is drawn until the InitializedPlayer step is finished and a playable character
        // exists.
        if(!BattleProcessController.CheckFinishProcess(BattleProcessStep.InitializedPlayer))
        {
            return;
        }

        if (SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar == null)
        {
            return;
        }

        if (_IsJamming)
        {
            return;
        }

        if (!_Initilaze)
        {
            // If the camera is missing, the first-pass setup is retried on the next call, because
            // _Initilaze stays false.
            if (_CameraObject == null)
            {
                return;
            }

            var sprite = gameObject.FindDeep("map_icon");
            if (SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar != null)
            {
                // map_icon is tilted 90 degrees about X and turned 90 degrees for Republic or 270
                // for any other team, so the two sides see the map half a turn apart. The camera
                // and jamming overlay copy the same angles.
                if (SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar.OwnTeam == ChrDefine.UnitTeam.Republic)
                {
                    sprite.transform.eulerAngles = new Vector3(90, 90, 0);
                }
                else
                {
                    sprite.transform.eulerAngles = new Vector3(90, 270, 0);
                }

                _CameraObject.transform.eulerAngles = sprite.transform.eulerAngles;

                if (_JammingObject)
                {
                    _JammingObject.transform.eulerAngles = sprite.transform.eulerAngles;
                }
            }

            // The team's enum name picks the anchor, e.g. Republic finds MiniMapPosition_Republic
            // in the quest location.
            var position = SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar.OwnTeam.ToString();
            _CameraPositionObject = LocationEntityBase<Quest>.getInstance().FindDeep("MiniMapPosition_" + position);
            if (_CameraPositionObject != null)
            {
                _CameraObject.transform.position = _CameraPositionObject.transform.position;
                if (_JammingObject)
                {
                    // The overlay follows the anchor in X and Z only and keeps its own height.
                    _JammingObject.transform.position = new Vector3(_CameraPositionObject.transform.position.x,
                        _JammingObject.transform.position.y, _CameraPositionObject.transform.position.z);
                }
            }
        }

        // Other units take slots 1, 2, ... in list order, with null entries skipped.
        // EmphasizePlayrIcon and HideEmphasizePlayerIcon count the same way, so the three must
        // stay in step.
        var otherCount = 1;
        var playerList = SingletonByMonoBehaviour<ObjectPlayer>.Instance.GetPlayerList();
        for (var i = 0; i < playerList.Length; i++)
        {
            if (playerList[i] == null)
            {
                continue;
            }
            if (playerList[i].IsPlayer)
            {
                UpdateMiniMapIcon(0, playerList[i]);
            }
            else
            {
                UpdateMiniMapIcon(otherCount, playerList[i]);
                otherCount++;
            }
        }

        // general
        for (var i = 0; i < _GeneralList.Count(); i++)
        {
            // Every slot is visited, empty ones included, so a slot whose unit has disappeared
            // gets its icon hidden.
            UpdateGeneralMiniMapIcon(i, _GeneralList[i]);
        }

        // Set only after the first full pass, so the one-time setup in UpdateMiniMapIcon runs for
        // every unit present on that pass.
        if (!_Initilaze)
        {
            _Initilaze = true;
        }
    }

    /// <summary>
    /// ミニマップ上のプレイヤーのアイコンを更新する
    /// </summary>
    /// <param name="index">0番はプレイヤーの本体アイコン</param>
    /// <param name="player">プレイヤー</param>
    public void UpdateMiniMapIcon(int index, PlayerCore player)
    {
        if (player == null || player.gameObject == null)
        {
            return;
        }

        // index must lie within _PlayerIcons; a slot Start could not bind is logged and skipped.
        if (_PlayerIcons[index] == null)
        {
            Debug.LogError("{0}番のプレイヤーはnullです", index);
            return;
        }

        // One-time setup. A player in standby on the first pass is hidden here but still gets
        // its sprite and colour.
        if (!_Initilaze)
        {
            if (player.CheckChrFlag(ChrDefine.ChrFlag._standby))
            {
                _PlayerIcons[index].gameObject.GetParent().SetActive(false);
            }

            if (index == 0)
            {
                _PlayerIcons[index].gameObject.SetActive(true);
            }
            else if (!player.CheckChrFlag(ChrDefine.ChrFlag._standby))
            {
                _PlayerIcons[index].gameObject.GetParent().SetActive(true);
            }
            _PlayerIcons[index].SetLayerRecursively("Map");
             
            Color color = default(Color);
            // Teams other than Empire and Republic keep whatever sprite and tint the icon already
            // had.
            switch (player.OwnTeam)
            {
                case ChrDefine.UnitTeam.Empire:
                    // For example, the local player's Empire unit gets map_icon_red_player, while
                    // another Empire unit gets map_icon_red_other and its Foreground tinted with
                    // EmpireColor.
                    _PlayerIcons[index].spriteName = _MapIconRed.Replacement(player.IsPlayer ? "player" : "other");
                    if (index != 0)
                    {
                        if (ColorUtility.TryParseHtmlString(EmpireColor, out color))
                        {
                            _PlayerIconColor[index - 1].color = color;
                        }
                    }

                    break;
                case ChrDefine.UnitTeam.Republic:
                    _PlayerIcons[index].spriteName = _MapIconBlue.Replacement(player.IsPlayer ? "player" : "other");
                    if (index != 0)
                    {
                        if (ColorUtility.TryParseHtmlString(RepublicColor, out color))
                        {
                            _PlayerIconColor[index - 1].color = color;
                        }
                    }

                    break;
            }

            if (index >= 1)
            {
                var iconRoot = _PlayerIcons[index].transform.parent;
                if (iconRoot != null)
                {
                    // The first colour of the icon root's UISliderColors is set to the team's HP
                    // gauge colour from BattleDefine.
                    var iconColors = iconRoot.GetComponent<UISliderColors>();
                    if (iconColors != null)
                    {
                        iconColors.colors[0] = player.OwnTeam == ChrDefine.UnitTeam.Republic
                            ? BattleDefine._hp_gauge_color_republic
                            : BattleDefine._hp_gauge_color_empire;
                    }
                }
            }
        }

        // A cloaked unit whose HostileTeam is the local player's team is hidden and not moved.
        // This check runs before the standby check.
        if (SingletonByMonoBehaviour<ObjectPlayer>.Instance.IsTeam(player.HostileTeam) &&
            player.CheckChrFlag(ChrDefine.ChrFlag.cloak))
        {
            if(_PlayerIcons[index].gameObject.GetParent().activeInHierarchy)
            {
                _PlayerIcons[index].gameObject.GetParent().SetActive(false);
            }

            return;
        }
        // ゾイドが待機中だったら非表示
        if (player.CheckChrFlag(ChrDefine.ChrFlag._standby))
        {
            if (_PlayerIcons[index].gameObject.GetParent().activeInHierarchy)
            {
                _PlayerIcons[index].gameObject.GetParent().SetActive(false);
            }

            return;
        }

        // プレイヤー自身は常に表示
        if (index == 0)
        {
            // Slot 0 moves the icon sprite itself, while the other slots move its parent so the
            // frame and HP gauge travel together.
            if (!_PlayerIcons[index].gameObject.GetParent().activeInHierarchy)
            {
                _PlayerIcons[index].gameObject.GetParent().SetActive(true);
            }
            _PlayerIcons[index].gameObject.transform.SetPosition(player.gameObject);
            _PlayerIcons[index].gameObject.transform.SetPositionY(0.1f);

            return;
        }
        if (player.CheckChrFlag(ChrDefine.ChrFlag.hologram)) // ホログラム状態なら
        {
            // A hologram is shown only when the local character is also a hologram or is on the
            // same team.
            if (SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar.CheckChrFlag(ChrDefine.ChrFlag.hologram)
                || SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar.OwnTeam == player.OwnTeam)
            {
                _PlayerIcons[index].gameObject.GetParent().SetActive(true);
            }
            else
            {
                _PlayerIcons[index].gameObject.GetParent().SetActive(false);
            }
        }
        else
        {
            _PlayerIcons[index].gameObject.GetParent().SetActive(true);
        }
        _PlayerIcons[index].gameObject.GetParent().transform.SetPosition(player.gameObject);
        _PlayerIcons[index].gameObject.GetParent().transform.SetPositionY(0.1f);

        // Gauge fill is the HP fraction, e.g. 300 of 1200 gives 0.25; the casts make it a float
        // division.
        _PlayerHpGauges[index - 1].value = (float) player.HitPoint/(float) player.MaxHitPoint;
    }

    /// <summary>
    /// ミニマップ上の大型ゾイドのアイコンを更新する
    /// </summary>
    /// <param name="index">0~_GenaralCount</param>
    /// <param name="general">参照するゾイド</param>
    public void UpdateGeneralMiniMapIcon(int index, GeneralCore general)
    {
        if (_GeneralIcons[index] == null)
        {
            Debug.LogError("{0}番目の大型ゾイドアイコンはNULLです.", index);
            return;
        }

        // A slot whose unit is gone is released only while its icon is still active, so an empty
        // slot visited on every frame lowers _GeneralCount just once.
        if (general == null)
        {
            if (_GeneralIcons[index].gameObject.activeInHierarchy)
            {
                _GeneralIcons[index].gameObject.SetActive(false);
                _GeneralList[index] = null;
                _GeneralCount--;
            }

            return;
        }
        // 死亡確認
        if (general.CheckChrFlag(ChrDefine.ChrFlag.dead | ChrDefine.ChrFlag._invalid))
        {
            // A unit matching the dead | _invalid flag mask is released: its icon is hidden, the
            // slot is nulled for AddGeneralTelmerio to reuse and the count goes down.
            if (_GeneralIcons[index].gameObject.activeInHierarchy)
            {
                _GeneralIcons[index].gameObject.SetActive(false);
            }

            _GeneralList[index] = null;
            _GeneralCount--;
            return;
        }

        // Otherwise the icon follows the unit at the shared 0.1 height.
        _GeneralIcons[index].gameObject.transform.SetPosition(general.gameObject);
        _GeneralIcons[index].gameObject.transform.SetPositionY(0.1f);
    }

    /// <summary>
    /// ミニマップ上のプレイヤーを浮き上がらせて見えやすくする
    /// </summary>
    /// <param name="uniqueId"></param>
    public void EmphasizePlayrIcon(uint uniqueId)
    {
        // index counts only non-null units that are not the local player, which matches the slot -
        // 1 layout of _PlayerSpeaker produced by UpdateUI's numbering.
        var index = 0;
        foreach (var player in SingletonByMonoBehaviour<ObjectPlayer>.Instance.GetPlayerList())
        {
            if(player == null || player.IsPlayer)
            {
                continue;
            }

            // The speaker of each unit with the given ID is shown, and every other unit's speaker
            // is switched off.
            if (player.UniqueID == uniqueId)
            {
                if (_PlayerSpeaker[index] != null)
                {
                    _PlayerSpeaker[index].SetActive(true);
                }
            }
            else
            {
                if (_PlayerSpeaker[index] != null)
                {
                    _PlayerSpeaker[index].SetActive(false);
                }
            }

            ++index;
        }
    }

    /// <summary>
    /// ミニマップ上のプレイヤーを元の位置に戻す
    /// </summary>
    /// <param name="uniqueId"></param>
    public void HideEmphasizePlayerIcon(uint uniqueId)
    {
        // Counts units the same way as EmphasizePlayrIcon, but only switches off the matching
        // speaker and stops at the first match.
        var index = 0;
        foreach (var player in SingletonByMonoBehaviour<ObjectPlayer>.Instance.GetPlayerList())
        {
            if (player == null || player.IsPlayer)
            {
                continue;
            }

            if (player.UniqueID == uniqueId)
            {
                if (_PlayerSpeaker[index] != null)
                {
                    _PlayerSpeaker[index].SetActive(false);
                }
                break;
            }
            ++index;
        }
    }
    
    public void ShowTutorialGuide(Vector3 _pos)
    {
        if (_TutorialGuideIcon == null)
        {
            return;
        }

        // The guide marker is placed at the given world position at the 0.1 height, then shown.
        _TutorialGuideIcon.transform.SetPosition(_pos);
        _TutorialGuideIcon.transform.SetPositionY(0.1f);
        _TutorialGuideIcon.SetActive(true);
    }

    public void HideTutorialGuide()
    {
        if (_TutorialGuideIcon == null)
        {
            return;
        }

        _TutorialGuideIcon.SetActive(false);
    }
}
