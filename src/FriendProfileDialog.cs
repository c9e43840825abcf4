/*
 * Shows a friend's profile in a dialog. The public SetActive overloads copy a FriendData or a
 * FriendRoomUserData into _FriendInfo, then InternalCall_SetActive raises the screen mask and
 * wires the close callback. To show, it fills the bound widgets through UpdateUI and plays the IN
 * animation; to hide, it plays OUT and then lowers the mask and deactivates the object. Widget
 * references arrive one at a time through Attach, whose telegram names an ObjectType, and the
 * dialog hides itself once all required references are bound. The single live instance is kept in
 * a static field set in Awake, so the static show and hide calls return early until Awake has run.
 */
using System;
using System.Linq;
using UnityEngine;

public class FriendProfileDialog : DialogController {
    /// <summary>
    /// Names accepted as the first telegram parameter in Attach, matched case-sensitively by
    /// Enum.Parse. None, Emblem, Record and Score have no case in the switch, so they bind nothing
    /// and only the optional hide flag applies to them.
    /// </summary>
    private enum ObjectType : int {
        None = 0,
        Close = 1,
        PlayerName = 2,
        PlayerLevel = 3,
        Point = 4,
        BigTelmerio = 5,
        Telmerio = 6,
        SubPilot = 7,
        TelmerioNum = 8,
        PartsNum = 9,
        KOs = 10,
        MaxPoint = 11,
        Emblem = 12,
        Battle = 13,
        Defeat = 14,
        Draw = 15,
        Record = 16,
        Score = 17,
    }

    /// <summary>
    /// Key passed to ScreenMaskController when showing and again at the end of the OUT animation,
    /// so that both calls refer to the same mask.
    /// </summary>
    private const string MaskKey = "FriendProfileMask";

    /// <summary>
    /// プロフィール情報
    /// </summary>
    [SerializeField]
    private FriendProfileDialog.ProfileData _FriendInfo = new ProfileData();
    #region シリアライズ
    [SerializeField]
    private UILabel _PlayerLevel;
    [SerializeField]
    private UILabel _PlayerPoint;
    [SerializeField]
    private UILabel _PlayerName;
    [SerializeField]
    private UILabel _PlayerId;
    [SerializeField]
    private UISprite _PlayerDegree;

    [SerializeField]
    private UILabel _KOs;
    [SerializeField]
    private UILabel _MaxPoint;
    [SerializeField]
    private UISprite _LeagueEmblem;

    [SerializeField]
    private UILabel _TelmerioNum;
    [SerializeField]
    private UILabel _PartsNum;
    #endregion
    #region 本オブジェクト
    /// <summary>
    /// ゾイド画像
    /// </summary>
    [SerializeField]
    private GameObject _TelmerioImage;
    /// <summary>
    /// 大型ゾイド画像
    /// </summary>
    [SerializeField]
    private GameObject _BigTelmerioImage;
    /// <summary>
    /// 大型ゾイドのゾイド名
    /// </summary>
    [SerializeField]
    private UILabel _BigTelmerioName;
    /// <summary>
    /// 大型ゾイドのEXLVラベル
    /// </summary>
    [SerializeField]
    private UILabel _BigTelmerioEXLV;
    /// <summary>
    /// 大型ゾイドのEXLV
    /// </summary>
    [SerializeField]
    private UILabel _BigTelmerioEXLVNum;
    /// <summary>
    /// サブパイロット画像
    /// </summary>
    [SerializeField]
    private GameObject _SubPilotImage;
    /// <summary>
    /// サブパイロット名
    /// </summary>
    [SerializeField]
    private UILabel _SubPilotName;
    /// <summary>
    /// アクティブスキル名
    /// </summary>
    [SerializeField]
    private UILabel _AcitveSkillName;
    /// <summary>
    /// パッシブスキル名
    /// </summary>
    [SerializeField]
    private UILabel _PassiveSkillName;

    [SerializeField]
    private UILabel _BattleNum;
    [SerializeField]
    private UILabel _DefeatNum;
    [SerializeField]
    private UILabel _DrawNum;
    #endregion
    /// <summary>
    /// Set in Awake, and every static call reaches the dialog through it, so a later instance's
    /// Awake replaces an earlier one.
    /// </summary>
    private static FriendProfileDialog _Instance;
    [SerializeField]
    private GameObject closeButton;
    /// <summary>
    /// Invoked by the close button. It starts as a no-op so that a click before any SetActive does
    /// not throw, and InternalCall_SetActive replaces it on each show or hide.
    /// </summary>
    public Action callback = () => { };

    #region DataClass
    /// <summary>
    /// プロフィールダイアログ用データ格納クラス
    /// </summary>
    public class ProfileData {
        /// <summary>
        /// Flat copy of the friend fields that UpdateUI reads; both SetProfileData overloads
        /// overwrite every field, so a copy leaves nothing from a previous friend.
        /// </summary>
        public string gameuserId;       // ゲームユーザーID
        public string nickname;         // ニックネーム
        public int level;               // 現在の自ユーザのランク
        public int leaguePoint;         // リーグポイント
        public int maxLeaguePoint;      // 最大リーグポイント
        public int leagueRank;          // リーグランク
        public int inventoryNum;        // ゾイド所持数
        public int equipmentNum;        // 装備所持数
        public int battleWinCnt;        // 戦闘勝利数
        public int battleLoseCnt;       // 戦闘敗北数
        public int battleDrawCnt;       // 戦闘引き分け数
        public int useInventoryId;      // 使用中ゾイドID
        public int useLargeInventoryId; // 使用中大型ゾイドID
        /// <summary>
        /// Filled from the source's useLargeInventoryStatus. UpdateUI treats 0 as no EX level and
        /// hides the EXLV label.
        /// </summary>
        public int LargeInventoryExlv;  // 使用中大型ゾイドステータス
        public int useSubPilotId;       // 使用中サブパイロットID
        public int subPilotExlv;        // サブパイロットステータス
        public int titleId;                 // 現在の称号ID
    }
    #endregion
    public static FriendProfileDialog getInstance() {
        return _Instance;
    }

    /// <summary>
    /// プロフィール情報更新
    /// </summary>
    /// <returns></returns>
    /// <param name='active'>アクティブにしますか？</param>
    /// <param name='act'>Act.</param>
    private static void InternalCall_SetActive(  bool active, Action act ) {
        if( ! _Instance ) {
            return;
        }

        // The mask is raised even when hiding, because it is lowered only in the OUT completion
        // handler below.
        ScreenMaskController.setActive( true, MaskKey );
        // Plain assignment drops any earlier handler. If act is null, the += leaves only the hide
        // delegate. A close click therefore runs act first and then SetActive(false), which in
        // turn resets callback to the hide step alone.
        _Instance.callback = act;
        _Instance.callback += () => {
            SetActive( false );
        };

        // The object is activated in both branches so that OUT can play on a dialog that is
        // currently inactive.
        _Instance.gameObject.SetActive( true );

        if( active ) {
            // UpdateUI runs before the IN animation, so the dialog already shows the new friend's
            // data when it appears.
            _Instance.UpdateUI();
            _Instance.setBool( BRINENEX_Animator_Controll.types.IN );
        } else {
            // Mask removal and deactivation wait for the OUT completion callback; doing them here
            // would cut the animation off.
            _Instance.setBool( BRINENEX_Animator_Controll.types.OUT, () => {
                ScreenMaskController.setActive( false, MaskKey );
                _Instance.gameObject.SetActive( false );
            } , true );
        }
    }

    /// <summary>
    /// 画面情報更新
    /// </summary>
    private void UpdateUI() {
        // Each block runs only if its widget was bound; an unbound widget is skipped and the other
        // widgets still update.
        if( _PlayerName != null ) {
            _PlayerName.text = _FriendInfo.nickname;
        }
        if( _PlayerLevel != null ) {
            _PlayerLevel.text = _FriendInfo.level.ToString();
        }
        if( _PlayerPoint != null ) {
            _PlayerPoint.text = _FriendInfo.leaguePoint.ToString();
        }
        if( _BigTelmerioImage != null && _BigTelmerioName != null )
        {
            // Master monster data is looked up with the large unit id as a string key. When no
            // entry is found, the whole block is skipped and the icon, name and EX level keep
            // whatever they showed before.
            MstMonster mst = ILoadJsonUserDefault<MstMonster>.GetInstance().Get(_FriendInfo.useLargeInventoryId.ToString()); //新規
            if (mst != null)
            {
                UtilityUI.SetButtonMstMonsterIcon(_BigTelmerioImage, "chara_icon", mst.index);
                UtilityUI.RemoveButton(_BigTelmerioImage);
                _BigTelmerioName.text = mst.disp_name;
                // EX level 0 hides the EXLV label and clears the number; any other value, for
                // example 3, shows the label with the number text "3".
                if (_FriendInfo.LargeInventoryExlv == 0)
                {
                    _BigTelmerioEXLV.SetActive(false);
                    _BigTelmerioEXLVNum.text = string.Empty;
                }
                else
                {
                    _BigTelmerioEXLV.SetActive(true);
                    _BigTelmerioEXLVNum.text = _FriendInfo.LargeInventoryExlv.ToString();
                }
            }
        }
        // No master lookup happens here: the button is removed and the id string goes straight to
        // the icon setter.
        if( _TelmerioImage != null ) {
            UtilityUI.RemoveButton(_TelmerioImage);
            UtilityUI.SetButtonMstMonsterIcon( _TelmerioImage, "chara_icon", _FriendInfo.useInventoryId.ToString() );
        }
        if( _SubPilotImage != null ) {
            // The name and both skill labels are reset first, so if no sub pilot or skill is found
            // they show an empty name and "------" instead of the previous friend's values.
            _SubPilotName.text = string.Empty;
            _AcitveSkillName.text = "------";
            _PassiveSkillName.text = "------";
            UtilityUI.RemoveButton(_SubPilotImage);
            MstSubPilot mst = ILoadJsonUserDefault<MstSubPilot>.GetInstance().Get(_FriendInfo.useSubPilotId.ToString()); //新規
            if (mst != null)
            {
                UtilityUI.SetButtonMstPilotIcon(_SubPilotImage, "chara_icon", mst, 2);
                UtilityUI.SetButtonMstPilotIcon(_SubPilotImage, "charaback_icon", mst, 4);
                _SubPilotName.text = mst.name;
                // The key joins the active skill id and the sub pilot level in the {0}_{1:00}
                // pattern, where 00 pads the level to two digits; skill id 12 at level 3 gives
                // "12_03". A missing entry leaves "------".
                var activeSkillData = ActiveSkillGetter.GetActiveSkillData(("{0}_{1:00}".Replacement(mst.active_skill_id, _FriendInfo.subPilotExlv)));
                if (activeSkillData != null)
                {
                    _AcitveSkillName.text = activeSkillData.name;
                }
                // Same key pattern with the passive skill id and the same level.
                var passiveSkillData = PassiveSkillGetter.GetPassiveSkillData(("{0}_{1:00}".Replacement(mst.passive_skill_id, _FriendInfo.subPilotExlv)));
                if (passiveSkillData != null)
                {
                    _PassiveSkillName.text = passiveSkillData.name;
                }
            }
        }
        if( _TelmerioNum != null ) {
            _TelmerioNum.text = _FriendInfo.inventoryNum.ToString();
        }
        if( _PartsNum != null ) {
            _PartsNum.text = _FriendInfo.equipmentNum.ToString();
        }
        if( _KOs != null ) {
            // Shows the win count with the 勝 suffix, so 7 wins become "7勝".
            _KOs.text = string.Format( "{0}勝", _FriendInfo.battleWinCnt );
        }
        if( _MaxPoint != null ) {
            _MaxPoint.text = _FriendInfo.maxLeaguePoint.ToString();
        }
        if( _LeagueEmblem != null ) {
            UtilityUI.SetLeagueEmblemIcon( _LeagueEmblem, _FriendInfo.leagueRank.ToString() );
        }
        if( _PlayerDegree != null ) {
            UtilityUI.SetDegree( _PlayerDegree, _FriendInfo.titleId );
        }

        if( null != _BattleNum ) {
            // The total is the sum of the three counters; 7 wins, 2 losses and 1 draw give 10.
            int battle = _FriendInfo.battleWinCnt + _FriendInfo.battleLoseCnt + _FriendInfo.battleDrawCnt;
            _BattleNum.text = battle.ToString();
        }
        if( null != _DefeatNum ) {
            // Loss and draw counts carry the 敗 and 分 suffixes, the same way as the win label.
            _DefeatNum.text = string.Format( "{0}敗", _FriendInfo.battleLoseCnt );
        }
        if( null != _DrawNum ) {
            _DrawNum.text = string.Format( "{0}分", _FriendInfo.battleDrawCnt );
        }
    }

    /// <summary>
    /// プロフィールデータのセット
    /// </summary>
    /// <returns></returns>
    /// <param name='data'>フレンド情報</param>
    private void SetProfileData( FriendRoomUserData data ) {
        // Copies a room user's fields. In this type the main unit id is already an int and the sub
        // pilot level comes from subPilotExlv.
        _FriendInfo.gameuserId = data.gameuserId;
        _FriendInfo.nickname = data.nickname;
        _FriendInfo.level = data.level;
        _FriendInfo.leaguePoint = data.leaguePoint;
        _FriendInfo.maxLeaguePoint = data.maxLeaguePoint;
        _FriendInfo.leagueRank = data.leagueRank;
        _FriendInfo.inventoryNum = data.inventoryNum;
        _FriendInfo.equipmentNum = data.equipmentNum;
        _FriendInfo.battleWinCnt = data.battleWinCnt;
        _FriendInfo.battleLoseCnt = data.battleLoseCnt;
        _FriendInfo.battleDrawCnt = data.battleDrawCnt;
        _FriendInfo.useInventoryId = data.inventoryId;
        _FriendInfo.useLargeInventoryId = data.useLargeInventoryId;
        _FriendInfo.LargeInventoryExlv = data.useLargeInventoryStatus;
        _FriendInfo.useSubPilotId = data.useSubPilotId;
        _FriendInfo.subPilotExlv = data.subPilotExlv;
        _FriendInfo.titleId = data.titleId;
    }

    /// <summary>
    /// プロフィールデータのセット
    /// </summary>
    /// <returns></returns>
    /// <param name='data'>フレンド情報</param>
    private void SetProfileData( FriendData data ) {
        // Copies a FriendData. Here the sub pilot level comes from useSubPilotStatus and the main
        // unit id arrives as text.
        _FriendInfo.gameuserId = data.gameuserId;
        _FriendInfo.nickname = data.nickname;
        _FriendInfo.level = data.level;
        _FriendInfo.leaguePoint = data.leaguePoint;
        _FriendInfo.maxLeaguePoint = data.maxLeaguePoint;
        _FriendInfo.leagueRank = data.leagueRank;
        _FriendInfo.inventoryNum = data.inventoryNum;
        _FriendInfo.equipmentNum = data.equipmentNum;
        _FriendInfo.battleWinCnt = data.battleWinCnt;
        _FriendInfo.battleLoseCnt = data.battleLoseCnt;
        _FriendInfo.battleDrawCnt = data.battleDrawCnt;
        // int.Parse throws if useInventoryId is null or not a plain integer; when it does, the
        // fields after this line are not copied.
        _FriendInfo.useInventoryId = int.Parse( data.useInventoryId );
        _FriendInfo.useLargeInventoryId = data.useLargeInventoryId;
        _FriendInfo.LargeInventoryExlv = data.useLargeInventoryStatus;
        _FriendInfo.useSubPilotId = data.useSubPilotId;
        _FriendInfo.subPilotExlv = data.useSubPilotStatus;
        _FriendInfo.titleId = data.titleId;
    }

    #region UnityMessage

    private void Awake() {
        // Registers this component as the instance that every static call uses.
        _Instance = this;
    }
    #endregion
    public void hidden() {
        // Runs _Instance.Hidden() through NGUIUtil_TweenController with an empty string as its
        // second argument.
        NGUIUtil_TweenController.Begin( _Instance.Hidden(), string.Empty );
    }
    #region VALVORIAInspector
    /// <summary>
    /// プロフィール閉じる
    /// </summary>
    private void Event_Select_Close() {
        // Bound by its name "Event_Select_Close" in Attach, so renaming this method unhooks the
        // close button.
        this.callback();
    }
    /// <summary>
    /// サブパイロットリスト表示
    /// </summary>
    private void Event_Select_SubPilot() {
        // Opens the sub pilot list dialog.
        ListDialog<SubPilotDialog>.SetActive( true );
    }
    /// <summary>
    /// 大型ゾイドリスト表示
    /// </summary>
    private void Event_Select_BigTelmerioList() {
        // Opens the large unit list dialog.
        ListDialog<BigTelmerioDialog>.SetActive( true );
    }

    private void Attach( VALVORIASendMessageTelegram args ) {
        // The parameter is a comma list: first an ObjectType name, then optionally "false". For
        // example, "SubPilot,false" binds the sub pilot widgets and hides that object. Enum.Parse
        // throws on an unknown name.
        string[] parameters = args.Parameter.Trim().Split(',');
        ObjectType type = (ObjectType)Enum.Parse( typeof( ObjectType ), parameters[ 0 ].Trim() );

        // The dialog's UIPanel is looked up from its children only while panel is unset, then
        // reused by later Attach calls.
        if( panel == null ) {
            panel = base.gameObject.GetComponentInChildren<UIPanel>();
        }

        switch( type ) {
        case ObjectType.Close:
            // Kept so that the readiness check below can see that the close button is bound.
            closeButton = args.gameObject;
            LPDNGUI.AddEventTrigger(closeButton, this, "Event_Select_Close", "onClick" );
            break;
        case ObjectType.PlayerName:
            // Each widget is fetched from the attached object by the given target name, so these
            // names must match the object's children.
            _PlayerDegree = args.gameObject.GetComponentFromTarget<UISprite>("degree");
            _PlayerName = args.gameObject.GetComponentFromTarget<UILabel>("name");
            _PlayerId = args.gameObject.GetComponentFromTarget<UILabel>("id");
            break;
        case ObjectType.PlayerLevel:
            _PlayerLevel = args.gameObject.GetComponentFromTarget<UILabel>("rank_num");
            // Forced active here; the hide flag below is checked later and still wins.
            args.gameObject.SetActive( true );//ランクは通信デバック対応
            break;
        case ObjectType.Point:
            _PlayerPoint = args.gameObject.GetComponentFromTarget<UILabel>("league_num");
            _LeagueEmblem = args.gameObject.GetComponentFromTarget<UISprite>("emblem");
            break;
        case ObjectType.BigTelmerio:
            _BigTelmerioImage = args.gameObject;
            _BigTelmerioName = args.gameObject.GetComponentFromTarget<UILabel>("chara_name");
            _BigTelmerioEXLV = args.gameObject.GetComponentFromTarget<UILabel>("exlv");
            _BigTelmerioEXLVNum = args.gameObject.GetComponentFromTarget<UILabel>("exlv_num");
            break;
        case ObjectType.Telmerio:
            _TelmerioImage = args.gameObject;
            break;
        case ObjectType.SubPilot:
            _SubPilotImage = args.gameObject;
            _SubPilotName = args.gameObject.GetComponentFromTarget<UILabel>("char_name");
            _AcitveSkillName = args.gameObject.GetComponentFromTarget<UILabel>("active_skill");
            _PassiveSkillName = args.gameObject.GetComponentFromTarget<UILabel>("passive_skill");
            break;
        case ObjectType.TelmerioNum:
            _TelmerioNum = args.gameObject.GetComponentFromTarget<UILabel>("possession_num");
            break;
        case ObjectType.PartsNum:
            _PartsNum = args.gameObject.GetComponentFromTarget<UILabel>("parts_num");
            break;
        case ObjectType.KOs:
            _KOs = args.gameObject.GetComponentFromTarget<UILabel>("kos_num");
            break;
        case ObjectType.MaxPoint:
            _MaxPoint = args.gameObject.GetComponentFromTarget<UILabel>("maxpoint_num");
            break;
        case ObjectType.Battle:
            _BattleNum = args.gameObject.GetComponentFromTarget<UILabel>("battle_num");
            break;
        case ObjectType.Defeat:
            _DefeatNum = args.gameObject.GetComponentFromTarget<UILabel>("defeat_num");
            break;
        case ObjectType.Draw:
            _DrawNum = args.gameObject.GetComponentFromTarget<UILabel>("draw_num");
            break;
        }
        // Runs after the switch, so an explicit "false" overrides any activation done above.
        if(parameters.Count() >= 2 && parameters[1] == "false" )
        {
            args.gameObject.SetActive(false);
        }

        // Once every reference in this check is bound, the dialog hides itself so it starts
        // closed, and any later Attach hides it again. _PlayerId, the large unit labels and the
        // sub pilot labels are not part of the check.
        if( panel && closeButton && _PlayerName && _PlayerLevel && _PlayerPoint && _BigTelmerioImage && _TelmerioImage && _SubPilotImage && _TelmerioNum && _PartsNum && _KOs &&  _MaxPoint && _LeagueEmblem && _BattleNum && _DefeatNum && _DrawNum ) {
            _Instance.gameObject.SetActive( false );
        }
    }
    #endregion
    /// <summary>
    /// 表示/非表示切り替え
    /// </summary>
    /// <returns></returns>
    /// <param name='active'>アクティブにしますか？</param>
    /// <param name='friendData'>フレンドデータ</param>
    /// <param name='act'>Act.</param>
    public static void SetActive( bool active, FriendData friendData, Action act = null ) {
        // A null friendData keeps whatever _FriendInfo already held, so the previous friend's data
        // is shown again.
        if( ! _Instance ) {
            return;
        }
        if( friendData != null ) {
            _Instance.SetProfileData( friendData );
        }
        InternalCall_SetActive( active, act );
    }
    
    /// <summary>
    /// 表示/非表示切り替え
    /// </summary>
    /// <returns></returns>
    /// <param name='active'>アクティブにしますか？</param>
    /// <param name='friendData'>フレンドデータ</param>
    /// <param name='act'>Act.</param>
    public static void SetActive( bool active, FriendRoomUserData friendData, Action act = null ) {
        if( ! _Instance ) {
            return;
        }
        if( friendData != null ) {
            _Instance.SetProfileData( friendData );
        }
        InternalCall_SetActive( active, act );
    }

    /// <summary>
    /// 表示/非表示切り替え
    /// </summary>
    /// <returns></returns>
    /// <param name='active'>アクティブにしますか？</param>
    public static void SetActive( bool active ) {
        // Called by the close callback. The null act leaves only the hide step in callback.
        InternalCall_SetActive( active, null );
    }
}
