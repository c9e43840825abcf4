/*
 * Drives the equipment panel that shows the three weapon-part slots of the character currently on
 * display in the lobby. Awake looks up each slot's icon, base color, button, cost label and tweens
 * by child name. Initialized starts a coroutine that waits for the character to load, fills the
 * slots and the cost total, and wires the click handlers. A click goes to Event_Select_PartsIcon,
 * which records the slot and opens the parts catalog and detail. UpdatePartsButton later redraws
 * that recorded slot. During the home tutorial, each step locks the footer and queues a player
 * guide through the shared _CCPFlag, _CCPCode and _CCPAction fields.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class LabEquipment : MonoBehaviour
{
    /// <summary>
    /// Selected slot: -1 until the first initialization coroutine completes, EQUIPMENT_PARTS_MAX
    /// (3) to mean no slot is selected, or 0..2 after a slot is clicked.
    /// </summary>
    [SerializeField]
    private int _CurrentSelectIndex = -1;

    public int SelectParts
    {
        get { return _CurrentSelectIndex; }
    }

    /// <summary>
    /// Sets the size of every per-slot array built in Awake.
    /// </summary>
    private const int EQUIPMENT_PARTS_MAX = 3;

    /// <summary>
    /// ゾイドの残り消費コスト表示
    /// </summary>
    [SerializeField]
    private UILabel _EquipmentCost = null;

    /// <summary>
    /// 情報リターン表示
    /// </summary>
    [SerializeField]
    private GameObject _InfoWindow = null;

    /// <summary>
    /// 装備パーツのアイコン
    /// </summary>
    [SerializeField]
    private UISprite[] _PartsIcon = null;
    /// <summary>
    /// Per-slot base sprite that UtilityUI.SetPartsIconBase colors from the part's status, or
    /// resets when given null for an empty slot.
    /// </summary>
    [SerializeField]
    private UISprite[] _IconBaseColor = null;
    /// <summary>
    /// 装備パーツの消費コスト
    /// </summary>
    [SerializeField]
    private UILabel[] _PartsCost = null;

    /// <summary>
    /// 装備パーツの登録ボタン
    /// </summary>
    [SerializeField]
    private UIButton[] _PartsButton = null;

    /// <summary>
    /// トゥイーンを用いて属性表示
    /// </summary>
    [SerializeField]
    private PlayTweenButton[] _Tween = null;

    /// <summary>
    /// Gathers every UIPlayTween under one slot so they can all be played backward when the slot
    /// loses its selection.
    /// </summary>
    [Serializable]
    private class PlayTweenButton
    {
        private UIPlayTween[] _TweenList;

        public PlayTweenButton()
        {
        }

        /// <summary>
        /// Must run before Stop, because _TweenList stays null until it does.
        /// </summary>
        public void Init(GameObject root)
        {
            _TweenList = root.GetComponentsInChildren<UIPlayTween>();
        }

        public void Stop()
        {
            foreach( var tween in _TweenList )
            {
                if( tween == null )
                {
                    continue;
                }
                // Play(false) runs each tween in reverse, returning the slot to its unselected
                // look.
                tween.Play(false);
            }
        }
    }

    [SerializeField]
    private bool _IsInitialized = false;

    /// <summary>
    /// Every lookup here is by child name and replaces any value assigned in the inspector.
    /// </summary>
    private void Awake()
    {
        _InfoWindow = this.FindGameObject( "info" );
        var parts_icons = this.FindGameObject( "icon_select" );
        _EquipmentCost = this.GetComponentFromTarget<UILabel>( "cost _num" );

        var select_base = parts_icons.FindGameObject ("select_base") ;
        _PartsIcon = new UISprite[ EQUIPMENT_PARTS_MAX ];
        _IconBaseColor = new UISprite[ EQUIPMENT_PARTS_MAX ];
        _PartsButton = new UIButton[ EQUIPMENT_PARTS_MAX ];
        _PartsCost = new UILabel[ EQUIPMENT_PARTS_MAX ];
        _Tween = new PlayTweenButton[ EQUIPMENT_PARTS_MAX ];
        // Slot roots use a 1-based two-digit suffix, so index 1 finds "select_base_01" and fills
        // array entry 0.
        for( int index = 1; index <= EQUIPMENT_PARTS_MAX; ++index )
        {
            var root = select_base.FindGameObject("select_base_{0:00}".Replacement(index));
            _PartsIcon[index-1] = root.GetComponentFromTarget<UISprite>("icon");
            _IconBaseColor[index-1] = root.GetComponentFromTarget<UISprite>("base_color");
            _PartsButton[index - 1] = root.GetComponent<UIButton>();
            _PartsCost[index - 1] = root.GetComponentFromTarget<UILabel>("Label_num");

            _Tween[index - 1] = new PlayTweenButton();
            _Tween[index - 1].Init(root);
        }
    }

    /// <summary>
    /// i comes from the EventDelegate parameter that InitializedCoroutine sets for each slot.
    /// </summary>
    private void Event_Select_PartsIcon( int i )
    {
        // コスト計算
        var trn = SingletonByMonoBehaviour<LobbyCharacterManager>.Instance.ShowChar.GetEquipmentWeapon(i);
        // While the index is still -1 (initialization unfinished), or when the same slot is
        // pressed again, only the equipped part's detail is shown and the catalog is not reopened.
        if( _CurrentSelectIndex < 0 || _CurrentSelectIndex == i )
        {
            if( trn != null && trn.JoinData != null )
            {
                SingletonByMonoBehaviour<LabEquipParts>.Instance.ShowPartsDetail(trn.JoinData);
            }
            return;
        }
        // The range check skips Stop when the index is EQUIPMENT_PARTS_MAX, since that value means
        // no slot was selected.
        if( _Tween.Length > _CurrentSelectIndex && _CurrentSelectIndex >= 0 )
        {
            _Tween[_CurrentSelectIndex].Stop();
        }
        _CurrentSelectIndex = i;

        // パーツカタログを開く
        SingletonByMonoBehaviour<LabEquipParts>.Instance.ShowPartsCatalog( true );

        if( trn != null && trn.JoinData != null )
        {
            SingletonByMonoBehaviour<LabEquipParts>.Instance.ShowPartsDetail( trn.JoinData );
        }

        // Tutorial step: if isClear says guide 06 is not done, lock the footer and start the wait
        // coroutine, which only runs when PlayerGuide.CorutineRoot exists.
        if (APEvent_PlayerGuide.IsHomeTutorial())
        {
            _CCPCode = ".PGuide_Home_tutorial_06";
            if (!APEvent_PlayerGuide.isClear(_CCPCode))
            {
                _CCPFlag = true;
                _CCPAction = () => { };
                SystemBase<LobbyFooterController>.Instance.ExecuteLock();
                IEnumerator coroutine = Coroutine_ChckPlayerGuide_WaitGuide();
                if (PlayerGuide.CorutineRoot)
                {
                    PlayerGuide.CorutineRoot.StartCoroutine(coroutine);
                }
            }
        }
    }

    /// <summary>
    /// Polls once per frame until the character manager exists, has a character and has stopped
    /// loading, because all slot data is read from that character.
    /// </summary>
    private IEnumerator InitializedCoroutine()
    {
        // パーツがロードされるまで待つ
        while( !SingletonByMonoBehaviour<LobbyCharacterManager>.HasInstance()
            || SingletonByMonoBehaviour<LobbyCharacterManager>.Instance.ShowChar == null
            || SingletonByMonoBehaviour<LobbyCharacterManager>.Instance.IsLoading )
        {
            yield return 0;
        }

        var manager = SingletonByMonoBehaviour<LobbyCharacterManager>.Instance;

        // Shows used cost over the character's cost limit, for example 12/30.
        _EquipmentCost.text = "{0}/{1}".Replacement(manager.ShowChar.UseTotalCost.ToString(), manager.ShowChar.MstData.cost);

        // Outside the tutorial with no guide pending, all three slots get handlers; otherwise only
        // slot 0 does and the rest lose their colliders.
        var equipment_count = _CCPFlag == false && !APEvent_PlayerGuide.IsHomeTutorial() ? 3: 1;
        for( int i = 0; i < EQUIPMENT_PARTS_MAX; ++i )
        {
            var trn = manager.ShowChar.GetEquipmentWeapon(i);
            if( i < equipment_count )
            {
                // インデックスを変えながらクリックイベントを作成
                var event_on_click = new EventDelegate( this, "Event_Select_PartsIcon" );
                // Each delegate carries its own index, so one handler serves every slot.
                event_on_click.parameters[0].value = i;
                _PartsButton[i].onPressDown.Add( event_on_click );
            }
            else
            {
                // チュートリアルの時使用しないパーツはボタンごと削除
                _PartsButton[i].gameObject.RemoveComponentImmediate<CapsuleCollider>();
            }

            // cost_base is searched to a depth of 10 under the icon's parent.
            var costRoot = _PartsIcon[i].GetParent().FindDeepest("cost_base", 10);

            // An empty slot, or a weapon without status, hides its icon and cost and resets the
            // base color.
            if (trn == null || trn.Status == null)
            {
                _PartsIcon[i].SetActive(false);
                UtilityUI.SetPartsIconBase( _IconBaseColor[i], null ); 
                costRoot.SetActive(false);
            }
            else
            {
                costRoot.SetActive(true);
                _PartsIcon[i].SetActive(true);
                UtilityUI.SetPartsBattleIcon( _PartsIcon[i], trn.Status );
                UtilityUI.SetPartsIconBase( _IconBaseColor[i], trn.Status ); 
                _PartsCost[i].text = trn.Status.EquipCost.ToString();

            }
        }
        yield return 0;

        // Set one frame after the slots are filled; presses before that take the detail-only path
        // in Event_Select_PartsIcon.
        _CurrentSelectIndex = EQUIPMENT_PARTS_MAX;
    }
    /// <summary>
    /// True while a guide coroutine is pending; it stops Initialized from queuing guide 05 again
    /// and limits InitializedCoroutine to one clickable slot.
    /// </summary>
    private bool _CCPFlag = false;
    private string _CCPCode;
    private System.Action _CCPAction;
    /// <summary>
    /// Waits until no player guide is running, then triggers the guide named by _CCPCode at that
    /// moment and clears _CCPFlag, so whichever step wrote _CCPCode last decides the guide.
    /// </summary>
    private IEnumerator Coroutine_ChckPlayerGuide_WaitGuide()
    {
        while (APEvent_PlayerGuide.IsPlayerGuideExec())
        {
            yield return true;
        }
        APEvent_PlayerGuide.OnPlayerGuide(_CCPCode, true, _CCPAction, false);
        _CCPFlag = false;
    }
    /// <summary>
    /// 初期化処理
    /// </summary>
    public void Initialized()
    {
        // The info window is switched on only on the first call; later calls leave its state
        // alone.
        if( !_IsInitialized )
        {
            // コンポーネントのメンバ変数を初期化
            SetActiveInfoWindow(true);
            _IsInitialized = true;
        }

        if(APEvent_PlayerGuide.IsHomeTutorial()
            && _CCPFlag == false)
        {
            _CCPCode = ".PGuide_Home_tutorial_05";
            if (!APEvent_PlayerGuide.isClear(_CCPCode))
            {
                _CCPFlag = true;
                _CCPAction = () => { };
                SystemBase<LobbyFooterController>.Instance.ExecuteLock();
                IEnumerator coroutine = Coroutine_ChckPlayerGuide_WaitGuide();
                if (PlayerGuide.CorutineRoot)
                {
                    PlayerGuide.CorutineRoot.StartCoroutine(coroutine);
                }
            }
        }

        // Each call starts a fresh coroutine that redraws the slots from the current character.
        StartCoroutine(InitializedCoroutine());
    }

    // パーツを付けたら付けたもので書き換える
    public void UpdatePartsButton(EquipJoin equip)
    {
        // Requires _CurrentSelectIndex to be a slot 0..2 chosen through Event_Select_PartsIcon,
        // because it indexes the per-slot arrays directly.
        var manager = SingletonByMonoBehaviour<LobbyCharacterManager>.Instance;
        var costRoot = _PartsIcon[_CurrentSelectIndex].GetParent().FindDeepest("cost_base", 10);

        // The total is read back from the character, so the character must already include the new
        // part.
        var use_cost = manager.ShowChar.UseTotalCost;
        _EquipmentCost.text = "{0}/{1}".Replacement(use_cost.ToString(), manager.ShowChar.MstData.cost);

        // A null equip means the selected slot was emptied.
        if ( equip == null )
        {
            _PartsIcon[_CurrentSelectIndex].SetActive( false );
            costRoot.SetActive(false);
            UtilityUI.SetPartsIconBase( _IconBaseColor[_CurrentSelectIndex], null ); 
            return;
        }
        else
        {
            _PartsIcon[_CurrentSelectIndex].SetActive(true);
            costRoot.SetActive(true);
            UtilityUI.SetPartsBattleIcon( _PartsIcon[_CurrentSelectIndex], equip.mst );
            _PartsIcon[_CurrentSelectIndex].spriteName = equip.mst.IconName;
            UtilityUI.SetPartsIconBase( _IconBaseColor[_CurrentSelectIndex], equip.mst ); 
            // The icon and color come from equip.mst, while the shown cost comes from equip.trn.
            _PartsCost[_CurrentSelectIndex].text = equip.trn.EquipCost.ToString();
        }

        if (APEvent_PlayerGuide.IsHomeTutorial())
        {
            _CCPCode = ".PGuide_Home_tutorial_07";
            if (!APEvent_PlayerGuide.isClear(_CCPCode))
            {
                _CCPFlag = true;
                _CCPAction = () => { };
                IEnumerator coroutine = Coroutine_ChckPlayerGuide_WaitGuide();
                // Unlike the other tutorial steps, this one passes a footer button name to
                // ExecuteLock and also clears the home transition lock.
                SystemBase<LobbyFooterController>.Instance.ExecuteLock("footer_button_04");
                SystemBase<LobbyFooterController>.Instance.IsHomeTransitionLock = false;
                if (PlayerGuide.CorutineRoot)
                {
                    PlayerGuide.CorutineRoot.StartCoroutine(coroutine);
                }
            }
        }
    }

    /// <summary>
    /// 属性ウィンドウの表示切替
    /// </summary>
    public void SetActiveInfoWindow( bool active )
    {
        // During the home tutorial the window is forced hidden regardless of active.
        if (APEvent_PlayerGuide.IsHomeTutorial())
        {
            if (_InfoWindow.activeInHierarchy)
            {
                _InfoWindow.SetActive(false);
            }
            return;
        }

        _InfoWindow.SetActive(active);
    }

    /// <summary>
    /// Does nothing before initialization; otherwise it reverses every slot's tweens and sets the
    /// index back to 3, meaning no selection.
    /// </summary>
    public void ResetPartsSelect()
    {
        if( _CurrentSelectIndex < 0 ) return;

        foreach( var tween in _Tween )
        {
            if( tween == null )
            {
                continue;
            }
            tween.Stop();
        }

        _CurrentSelectIndex = EQUIPMENT_PARTS_MAX;
    }
}
