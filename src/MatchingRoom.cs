/*
 * Drives a matching-room screen by building plain helper objects on Start from named child
 * objects: a stage panel, a background, an announcement banner, a stamp window, and one PlayerInfo
 * slot per player position. Callers fill a slot with SetPlayerInfo. It writes the labels and
 * icons, then starts a coroutine on the BackGroundFrame instance that loads the player's model and
 * each equipped weapon from asset bundles and mounts them under the slot's placement object.
 * Nearly every visual change is an Animator trigger. Update counts down stamp timers, and
 * OnDisable stops this component's coroutines and clears every slot.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The serialized fields below are replaced with new helper instances in Initialize, so anything
/// assigned to them in the inspector does not survive Start.
/// </summary>
public class MatchingRoom : MonoBehaviour
{
    /// <summary>フィールドの各種情報.</summary>
    [Serializable]
    public class StageInfo
    {
        #region Inspector  Field

        #region Serialize Field
        /// <summary>ステージ名前.</summary>
        [SerializeField]
        private UILabel _StageName;

        /// <summary>ステージ画像.</summary>
        [SerializeField]
        private UISprite _StageImage;

        /// <summary>パスワード.</summary>
        [SerializeField]
        private UILabel _Password;

        /// <summary>アニメーター.</summary>
        [SerializeField]
        private Animator _Animator;

        /// <summary>決定ボタン.</summary>
        [SerializeField]
        private BRINENEX_UIButtonController _ReadyButton;

        /// <summary>戻るボタン.</summary>
        [SerializeField]
        private BRINENEX_UIButtonController _LeaveButton;

        /// <summary>スタンプ切り替えボタン.</summary>
        [SerializeField]
        private UIButton _StampButton;
        #endregion

        #endregion

        #region Constructor

        /// <summary>
        /// コンストラクタ.
        /// </summary>
        /// <param name="stageRoot">設定するオブジェクト.</param>
        public StageInfo(GameObject stageRoot)
        {
            // With no root every field stays null, and every setter below returns early on its
            // null field, so a missing stage object leaves the panel inert instead of throwing.
            if (stageRoot == null)
            {
                return;
            }

            // 部品設定
            this._StageName = stageRoot.GetComponentFromTarget<UILabel>("Label_stage", false, true);
            this._StageImage = stageRoot.FindComponent<UISprite>("state/stage");
            this._Password = stageRoot.GetComponentFromTarget<UILabel>("num", false, true);

            var readyButton = stageRoot.FindGameObject("state/btn_OK");
            // Both buttons get a BRINENEX_UIButtonController and a BRINENEX_NotRepeatedToggle
            // added at runtime with the same Interval of 500. The Enable and Disable methods below
            // later look that toggle up again by type.
            this._ReadyButton = readyButton.AddComponent<BRINENEX_UIButtonController>();
            readyButton.AddComponent<BRINENEX_NotRepeatedToggle>().Interval = 500;

            var leaveButton = stageRoot.FindGameObject("state/btn_back");
            this._LeaveButton = leaveButton.AddComponent<BRINENEX_UIButtonController>();
            leaveButton.AddComponent<BRINENEX_NotRepeatedToggle>().Interval = 500;

            this._StampButton = stageRoot.GetComponentFromTarget<UIButton>("btn_stamp", false, true);

            // EventTrigger設定.
            LPDNGUI.AddEventTrigger(this._ReadyButton.gameObject, stageRoot.GetComponentSafe<APEvent_MatchingRoom>(), "EventSelectReady", "onClick");
            LPDNGUI.AddEventTrigger(this._LeaveButton.gameObject, stageRoot.GetComponentSafe<APEvent_MatchingRoom>(), "EventSelectLeave", "onClick");
            LPDNGUI.AddEventTrigger(this._StampButton.gameObject, stageRoot.GetComponentSafe<APEvent_MatchingRoom>(), "EventSelectStamp", "onClick");

            // "???" is shown until SetStageData writes a name from the stage master data.
            this._StageName.text = "???";
            this._Animator = stageRoot.GetComponent<Animator>();
        }

        #endregion

        #region Public Method
        /// <summary>
        /// ステージ名を設定.
        /// </summary>
        /// <param name="name">設定する値.</param>
        public void SetStageName(string name)
        {
            if (this._StageName == null)
            {
                return;
            }

            this._StageName.text = name;
        }

        /// <summary>
        /// ステージ画像を設定.
        /// </summary>
        /// <param name="spriteName">設定する値.</param>
        public void SetStageImage(string spriteName)
        {
            if (this._StageImage == null)
            {
                return;
            }

            this._StageImage.spriteName = spriteName;
        }

        /// <summary>
        /// パスワードを設定.
        /// </summary>
        /// <param name="password">設定する値.</param>
        public void SetPassword(string password)
        {
            if (this._Password == null)
            {
                return;
            }

            this._Password.text = password;
        }

        /// <summary>
        /// 表示.
        /// </summary>
        public void ShowWinodw()
        {
            if (this._Animator == null)
            {
                return;
            }

            // The "IN" trigger stays set until the animator consumes it, so calling this twice
            // before the transition runs still plays the show animation only once.
            this._Animator.SetTrigger("IN");
        }

        /// <summary>
        /// 非表示.
        /// </summary>
        public void HideWindow()
        {
            if (this._Animator == null)
            {
                return;
            }

            this._Animator.SetTrigger("OUT");
        }

        /// <summary>
        /// 決定ボタン有効化.
        /// </summary>
        public void EnableRaedyButton()
        {
            if (this._ReadyButton == null)
            {
                return;
            }

            // The controller and its NotRepeatedToggle are switched together so the toggle never
            // runs on a button that is disabled. DisableRaedyButton undoes both steps.
            this._ReadyButton.ActivationButton();
            var readyButton = this._ReadyButton.GetComponent<BRINENEX_NotRepeatedToggle>();
            if (readyButton != null)
            {
                readyButton.enabled = true;
            }
        }

        /// <summary>
        /// 決定ボタン無効化.
        /// </summary>
        public void DisableRaedyButton()
        {
            if (this._ReadyButton == null)
            {
                return;
            }

            this._ReadyButton.DisabletionButton();
            var readyButton = this._ReadyButton.GetComponent<BRINENEX_NotRepeatedToggle>();
            if (readyButton != null)
            {
                readyButton.enabled = false;
            }
        }

        /// <summary>
        /// 戻るボタン有効化.
        /// </summary>
        public void EnableLeaveButton()
        {
            if (this._LeaveButton == null)
            {
                return;
            }

            this._LeaveButton.ActivationButton();
            var leaveButton = this._LeaveButton.GetComponent<BRINENEX_NotRepeatedToggle>();
            if (leaveButton != null)
            {
                leaveButton.enabled = true;
            }
        }

        /// <summary>
        /// 戻るボタン無効化.
        /// </summary>
        public void DisableLeaveButton()
        {
            if (this._LeaveButton == null)
            {
                return;
            }

            this._LeaveButton.DisabletionButton();
            var leaveButton = this._LeaveButton.GetComponent<BRINENEX_NotRepeatedToggle>();
            // Relies on UnityEngine.Object's bool conversion, which is false for a missing or
            // destroyed component, just like the null checks in the sibling methods.
            if (leaveButton)
            {
                leaveButton.enabled = false;
            }
        }

        /// <summary>
        /// パスワード有効化.
        /// </summary>
        public void EnablePassword()
        {
            if (this._Password == null)
            {
                return;
            }

            this._Password.SetActive(true);
        }

        /// <summary>
        /// パスワード無効化.
        /// </summary>
        public void DisablePassword()
        {
            if (this._Password == null)
            {
                return;
            }

            this._Password.SetActive(false);
        }

        /// <summary>
        /// ボタン有効化.
        /// </summary>
        public void EnableButton()
        {
            // Enables the leave button before the ready button. DisableButton works in the reverse
            // order.
            this.EnableLeaveButton();
            this.EnableRaedyButton();
        }

        /// <summary>
        /// ボタン無効化.
        /// </summary>
        public void DisableButton()
        {
            this.DisableRaedyButton();
            this.DisableLeaveButton();
        }

        /// <summary>
        /// 決定ボタン入力リセット.
        /// </summary>
        public void ResetRaedyButton()
        {
            if (this._ReadyButton == null)
            {
                return;
            }

            // The ready button is read as a UIToggle on the same object, so its checked state is
            // what this method and SetValueReadyButton clear or set. Without a UIToggle both
            // methods do nothing.
            var ready = this._ReadyButton.GetComponent<UIToggle>();
            if (ready == null)
            {
                return;
            }

            ready.value = false;
        }

        /// <summary>
        /// 決定ボタン入力を設定.
        /// </summary>
        /// <param name="value">設定する値.</param>
        public void SetValueReadyButton(bool value)
        {
            if (this._ReadyButton == null)
            {
                return;
            }

            var ready = this._ReadyButton.GetComponent<UIToggle>();
            if (ready == null)
            {
                return;
            }

            ready.value = value;
        }
        #endregion
    }

    /// <summary>フィールドの背景の情報.</summary>
    [Serializable]
    public class BackGroundInfo
    {
        #region Inspector  Field

        #region Serialize Field

        /// <summary>背景のアニメーター.</summary>
        [SerializeField]
        private Animator _Animator;

        #endregion

        #endregion

        #region Constructor

        /// <summary>
        /// コンストラクタ.
        /// </summary>
        /// <param name="bgRoot">設定する背景のルート.</param>
        public BackGroundInfo(GameObject bgRoot)
        {
            // A null root leaves _Animator null, which turns all four show and hide methods into
            // no-ops.
            if (bgRoot == null)
            {
                return;
            }

            // 部品設定
            this._Animator = bgRoot.GetComponent<Animator>();
        }

        #endregion

        #region Pulic Method

        /// <summary>
        /// 背景表示.
        /// </summary>
        public void ShowBackGround()
        {
            if (this._Animator == null)
            {
                return;
            }

            this._Animator.SetTrigger("IN");
        }

        /// <summary>
        /// 背景非表示.
        /// </summary>
        public void HideBackGround()
        {
            if (this._Animator == null)
            {
                return;
            }

            this._Animator.SetTrigger("OUT");
        }

        /// <summary>
        /// チームフィールドの背景表示.
        /// </summary>
        public void ShowTeamBackGround()
        {
            if (this._Animator == null)
            {
                return;
            }

            // Team layouts use their own "IN_team" and "OUT_team" triggers, separate from "IN" and
            // "OUT", so the animator controller must define all four.
            this._Animator.SetTrigger("IN_team");
        }

        /// <summary>
        /// チームフィールドの背景非表示.
        /// </summary>
        public void HideTeamBackGround()
        {
            if (this._Animator == null)
            {
                return;
            }

            this._Animator.SetTrigger("OUT_team");
        }

        #endregion
    }

    /// <summary>プレイヤーの各種情報.</summary>
    [Serializable]
    public class PlayerInfo
    {
        #region Member

        /// <summary>操作部3D.</summary>
        private GameObject _ModelObj;

        #endregion

        #region Inspector  Field

        #region Serialize Field

        /// <summary>アニメーター.</summary>
        [SerializeField]
        private Animator _Animator;

        /// <summary>パイロットアイコン.</summary>
        [SerializeField]
        private UISprite _PilotIcon;

        /// <summary>スタンプアイコン.</summary>
        [SerializeField]
        private UISprite _StampIcon;

        /// <summary>リーグ勲章.</summary>
        [SerializeField]
        private UISprite _LeagueEmblem;

        /// <summary>リーグポイント.</summary>
        [SerializeField]
        private UILabel _LeaguePoint;

        /// <summary>総合戦闘力.</summary>
        [SerializeField]
        private UILabel _BattleStrength;

        /// <summary>ゲームユーザー名前.</summary>
        [SerializeField]
        private UILabel _PlayerName;

        /// <summary>称号.</summary>
        [SerializeField]
        private UISprite _DegreeIcon;

        /// <summary>戦術属性.</summary>
        [SerializeField]
        private UISprite _RollIcon;

        /// <summary>回線切断.</summary>
        [SerializeField]
        private GameObject _DisconnectInfo;

        /// <summary>見切れるかどうかのフラグ(上)</summary>
        [SerializeField]
        private bool _IsUpperPart;

        /// <summary>配置オブジェクト.</summary>
        [SerializeField]
        private GameObject _ModelPlacement;

        /// <summary>チーム.</summary>
        [SerializeField]
        private int _TeamId;

        /// <summary>決定しているかのフラグ.</summary>
        [SerializeField]
        private bool _IsReady;
        #endregion

        #region Private
        /// <summary>ステータス表示しているかのフラグ.</summary>
        private bool _IsShowWinodw;

        /// <summary>スタンプ表示時間.</summary>
        private float _StampShowTime;
        #endregion

        #region Serialize Field
        /// <summary>ゲームユーザーId.</summary>
        [SerializeField]
        private string _GameuserId;

        /// <summary>ユニークId.</summary>
        [SerializeField]
        private int _UniqueId = -1;
        #endregion

        #endregion

        #region Property

        /// <summary>
        /// 見切れるかどうかのフラグ(上)
        /// </summary>
        public bool IsUpperPart
        {
            // Chosen once in MatchingRoom.Initialize for the first four slots. It selects between
            // the "state_in" and "state_in_down" families of triggers in ShowWindow and
            // HideWindow.
            get
            {
                return this._IsUpperPart;
            }

            set
            {
                this._IsUpperPart = value;
            }
        }

        /// <summary>
        /// 操作部3Dの設置オブジェクト.
        /// </summary>
        public GameObject ModelPlacement
        {
            get
            {
                return this._ModelPlacement;
            }
        }

        /// <summary>
        /// 決定しているかのフラグを取得.
        /// </summary>
        public bool IsReady
        {
            get
            {
                return this._IsReady;
            }
        }

        /// <summary>
        /// 演出終了しているかのフラグ.
        /// </summary>
        public bool IsWindowAnimeComplete
        {
            get
            {
                // Only layer 0 is read. While a transition is running the current state is still
                // the old one, so this stays false until the target state is entered. The target
                // is the default state after ShowWindow and the disable state after HideWindow or
                // when the window was never shown.
                var info = this._Animator.GetCurrentAnimatorStateInfo(0);
                if (this._IsShowWinodw)
                {
                    return info.fullPathHash == Animator.StringToHash("Base Layer.UI_layout_match@state_default");
                }
                else
                {
                    return info.fullPathHash == Animator.StringToHash("Base Layer.UI_layout_match@state_disable");
                }
            }
        }

        /// <summary>
        /// チームIdを取得/設定.
        /// </summary>
        public int TeamId
        {
            get
            {
                return this._TeamId;
            }

            set
            {
                this._TeamId = value;
            }
        }

        /// <summary>
        /// ユニークIdを取得/設定.
        /// </summary>
        public int UniqueId
        {
            // -1 marks an empty slot. SetPlayerInfo refuses any slot whose value is above -1, and
            // Dispose puts it back to -1.
            get
            {
                return this._UniqueId;
            }

            set
            {
                this._UniqueId = value;
            }
        }

        /// <summary>
        /// ゲームユーザーIdを取得/設定.
        /// </summary>
        public string GameuserId
        {
            get
            {
                return this._GameuserId;
            }

            set
            {
                this._GameuserId = value;
            }
        }
        #endregion

        #region Constructor

        /// <summary>
        /// コンストラクタ.
        /// </summary>
        /// <param name="playerRoot">対象の親になるオブジェクト.</param>
        public PlayerInfo(GameObject playerRoot)
        {
            // Looks up every widget under the slot root by path or by name. A widget that is not
            // found stays null, and its setter below then does nothing.
            if (playerRoot == null)
            {
                return;
            }

            // 部品設定
            this._Animator = playerRoot.GetComponent<Animator>();
            this._PilotIcon = playerRoot.FindComponent<UISprite>("state/select/character/icon");
            this._StampIcon = playerRoot.GetComponentFromTarget<UISprite>("stamp", false, true);
            this._LeagueEmblem = playerRoot.GetComponentFromTarget<UISprite>("emblem", false, false);
            this._LeaguePoint = playerRoot.FindComponent<UILabel>("state/select/detail_base/lp_base/Label_point");
            this._BattleStrength = playerRoot.FindComponent<UILabel>("state/select/detail_base/fp_base/Label_point");
            this._PlayerName = playerRoot.GetComponentFromTarget<UILabel>("Label_name", false, false);
            this._DegreeIcon = playerRoot.GetComponentFromTarget<UISprite>("degree", false, false);
            this._RollIcon = playerRoot.GetComponentFromTarget<UISprite>("roll_icon", false, false);
            this._DisconnectInfo = playerRoot.FindGameObject("state/select/connect");
        }
        #endregion

        #region Public Method
        /// <summary>
        /// 操作部3Dの設置オブジェクトを設定.
        /// </summary>
        /// <param name="obj">設定するオブジェクト.</param>
        public void SetModelPlacement(GameObject obj)
        {
            this._ModelPlacement = obj;
        }

        /// <summary>
        /// スタンプ表示.
        /// </summary>
        /// <param name="mstId">表示するスタンプのマスターId.</param>
        public void ShowStamp(string mstId)
        {
            // An empty id or a missing icon leaves the current stamp and timer untouched.
            // Otherwise the timer restarts from the controller's ShowStampTime, so a second stamp
            // extends the display instead of stacking.
            if (mstId.IsNullOrEmpty()
             || this._StampIcon == null)
            {
                return;
            }

            this._StampIcon.SetActive(true);

            this._StampShowTime = MatchingRoomController.Instance.ShowStampTime;

            UtilityUI.SetStamp(this._StampIcon, mstId);
        }

        /// <summary>
        /// スタンプ非表示.
        /// </summary>
        public void HideStamp()
        {
            if (this._StampIcon == null)
            {
                return;
            }

            // The timer is zeroed together with the icon so UpdateStamp stops counting when the
            // stamp is hidden directly.
            this._StampShowTime = 0;
            this._StampIcon.SetActive(false);
        }

        /// <summary>
        /// リーグ勲章を設定.
        /// </summary>
        /// <param name="leagureRank">設定するランク.</param>
        public void SetEmblem(int leagureRank)
        {
            if (this._LeagueEmblem == null)
            {
                return;
            }

            // The rank is used as a string key into LeagueRankInfo, so rank 3 looks up "3".
            var leagueInfo = ILoadJsonUserDefault<LeagueRankInfo>.GetInstance().Get(leagureRank.ToString());
            this._LeagueEmblem.spriteName = leagueInfo.iconImage;
        }

        /// <summary>
        /// パイロットアイコンを設定.
        /// </summary>
        /// <param name="pilotId">マスターから取得するID.</param>
        public void SetPilotIcon(int pilotId)
        {
            if (this._PilotIcon == null)
            {
                return;
            }

            var mstData = ILoadJsonUserDefault<MstSubPilot>.GetInstance().Get(pilotId.ToString());
            if (mstData == null)
            {
                throw new Exception("Not Find Pilot MstData. Id:" + pilotId.ToString());
            }

            // The image name must be longer than four characters, because only its first four
            // characters are kept. For example, "abcd_x" becomes "abcd", which loads atlas
            // "abcd_01" and sprite "abcd_03". A missing master row or a shorter name throws, which
            // aborts the rest of SetPlayerInfo.
            if (mstData.img.Length <= 4)
            {
                throw new Exception("Pilot image Error: MstId:" + pilotId.ToString() + " Image:" + mstData.img);
            }

            string image = mstData.img.Remove(4);
            this._PilotIcon.atlas = IconResManager.Instance.GetIconAtlas(image + "_01", LoaderSetting.instance.setting_AssetBundleFilename.icon_asset);
            this._PilotIcon.spriteName = image + "_03";
        }

        /// <summary>
        /// リーグポイントを設定.
        /// </summary>
        /// <param name="point">設定するポイント.</param>
        public void SetLeaguePoint(int point)
        {
            if (this._LeaguePoint == null)
            {
                return;
            }

            this._LeaguePoint.text = point.ToString();
        }

        /// <summary>
        /// 総合戦闘力を設定.
        /// </summary>
        /// <param name="point">設定する戦闘力.</param>
        public void SetBattleStrength(int point)
        {
            if (this._BattleStrength == null)
            {
                return;
            }

            // "#,0" groups thousands and always prints at least one digit. For example, 1234567
            // becomes "1,234,567" and 0 becomes "0". The separator follows the current culture.
            this._BattleStrength.text = string.Format("{0:#,0}", point);
        }

        /// <summary>
        /// プレイヤー名を設定.
        /// </summary>
        /// <param name="name">設定する名前.</param>
        public void SetPlayerName(string name)
        {
            if (this._PlayerName == null)
            {
                return;
            }

            this._PlayerName.text = name;
        }

        /// <summary>
        /// 称号を設定.
        /// </summary>
        /// <param name="degreeId">称号Id.</param>
        public void SetDegree(int degreeId)
        {
            if (this._DegreeIcon == null)
            {
                return;
            }

            // Id 0 is treated as "no title", and the icon keeps whatever it last showed. Dispose
            // clears it beforehand when the slot is filled through SetPlayerInfo.
            if (degreeId == 0)
            {
                return;
            }

            var degreeData = ILoadJsonUserDefault<MstTitle>.GetInstance().Get(degreeId.ToString());
            this._DegreeIcon.atlas = IconResManager.Instance.GetIconAtlas(degreeData.atlas, LoaderSetting.instance.setting_AssetBundleFilename.icon_asset);
            this._DegreeIcon.spriteName = degreeData.img;
        }

        /// <summary>
        /// 戦術適正を設定.
        /// </summary>
        /// <param name="mstId">アイコン選択に使うInventoryId.(モンスマスターId).</param>
        public void SetRollIcon(int mstId)
        {
            if (this._RollIcon == null)
            {
                return;
            }

            var mstMonster = ILoadJsonUserDefault<MstMonster>.GetInstance().Get(mstId.ToString());
            // The monster's main_roll enum value, cast to int, indexes the RollIconName array
            // directly, so the enum order and the array order must match.
            this._RollIcon.spriteName = IconResManager.Instance.RollIconName[(int)mstMonster.main_roll];
        }

        /// <summary>
        /// 回線切断を表示.
        /// </summary>
        public void ShowDisconnect()
        {
            if (this._DisconnectInfo == null)
            {
                return;
            }

            this._DisconnectInfo.SetActive(true);
        }

        /// <summary>
        /// 情報表示.
        /// </summary>
        public void ShowWindow()
        {
            if (this._Animator == null)
            {
                return;
            }

            // The flag is set before the trigger fires so that IsWindowAnimeComplete immediately
            // waits for the default state.
            this._IsShowWinodw = true;

            if (this._IsUpperPart)
            {
                this._Animator.SetTrigger("state_in");
            }
            else
            {
                this._Animator.SetTrigger("state_in_down");
            }
        }

        /// <summary>
        /// 情報非表示.
        /// </summary>
        public void HideWindow()
        {
            if (this._Animator == null)
            {
                return;
            }

            this._IsShowWinodw = false;
            // Hiding also drops the ready flag, so the next Ready(true) call is not swallowed by
            // its same-value check.
            this._IsReady = false;

            if (this._IsUpperPart)
            {
                this._Animator.SetTrigger("state_out");
            }
            else
            {
                this._Animator.SetTrigger("state_out_down");
            }
        }

        /// <summary>
        /// 選択中情報表示.
        /// </summary>
        public void ShowPlayerDetails()
        {
            if (this._Animator == null)
            {
                return;
            }

            // Opens the whole window first if needed, so a caller can go straight to details for a
            // slot that was never shown.
            if (this._IsShowWinodw == false)
            {
                this.ShowWindow();
            }

            // Clearing the opposite trigger prevents a still-pending "member_disable" from firing
            // right after "member" and hiding the details again.
            this._Animator.ResetTrigger("member_disable");
            this._Animator.SetTrigger("member");
        }

        /// <summary>
        /// 選択中情報非表示.
        /// </summary>
        public void HidePlayerDetails()
        {
            if (this._Animator == null)
            {
                return;
            }

            this._IsReady = false;

            this._Animator.ResetTrigger("member");
            this._Animator.SetTrigger("member_disable");
        }

        /// <summary>
        /// 決定しているかのフラグを設定.
        /// </summary>
        /// <param name="isReady">設定する値.</param>
        public void Ready(bool isReady)
        {
            if (this._Animator == null)
            {
                return;
            }

            // Repeating the current state returns early, so the trigger pair is fired only on a
            // real change. The flag is updated before the triggers so the branch reads the new
            // value.
            if (this._IsReady == isReady)
            {
                return;
            }

            this._IsReady = isReady;

            if (this._IsReady == true)
            {
                this._Animator.ResetTrigger("member");
                this._Animator.SetTrigger("member_ok");
            }
            else
            {
                this._Animator.ResetTrigger("member_ok");
                this._Animator.SetTrigger("member");
            }
        }

        /// <summary>
        /// モデルを配置.
        /// </summary>
        /// <param name="model">配置する実態.</param>
        public void ArrangeModel(GameObject model)
        {
            if (this._ModelPlacement == null)
            {
                return;
            }

            // The previous model is destroyed immediately before the new one is attached, so a
            // slot never holds two models. The new model is reparented without keeping its world
            // position.
            if (this._ModelObj != null)
            {
                this._ModelObj.RemoveSelfImmediate();
                this._ModelObj = null;
            }

            this._ModelObj = model;
            this._ModelObj.SetParent(this._ModelPlacement, false);
        }

        /// <summary>
        /// 情報全消去.
        /// </summary>
        public void Dispose()
        {
            // Clears identity, the model and the icon and name widgets. TeamId, the ready flag,
            // the stamp timer and the league and strength labels are left as they are.
            this.UniqueId = -1;
            this._GameuserId = string.Empty;

            if (this._ModelObj != null)
            {
                this._ModelObj.RemoveSelfImmediate();
                this._ModelObj = null;
            }

            if (this._DegreeIcon != null)
            {
                this._DegreeIcon.atlas = null;
                this._DegreeIcon.spriteName = null;
            }

            if (this._PilotIcon != null)
            {
                this._PilotIcon.atlas = null;
                this._PilotIcon.spriteName = null;
            }

            if (this._PlayerName != null)
            {
                this._PlayerName.text = string.Empty;
            }
        }

        /// <summary>
        /// スタンプの更新.
        /// </summary>
        public void UpdateStamp()
        {
            // Runs every frame from MatchingRoom.Update. For example, with ShowStampTime at 3 and
            // about 0.016 seconds per frame, the stamp hides after roughly 188 frames and the
            // timer is clamped back to 0.
            if (this._StampShowTime <= 0)
            {
                return;
            }

            this._StampShowTime -= Time.deltaTime;
            if (this._StampShowTime <= 0)
            {
                this._StampShowTime = 0;
                this.HideStamp();
            }
        }
        #endregion
    }

    /// <summary>お知らせレイアウトの情報.</summary>
    [Serializable]
    public class AnnounceInfo
    {
        #region Member
        /// <summary>アニメーター.</summary>
        private Animator _Animator;

        /// <summary>お知らせ文.</summary>
        private UILabel _AnnounceInfo;

        /// <summary>表示しているかのフラグ.</summary>
        private bool _IsShow;
        #endregion

        #region Constructor

        /// <summary>
        /// コンストラクタ.
        /// </summary>
        /// <param name="announceRoot">設定するオブジェクト.</param>
        public AnnounceInfo(GameObject announceRoot)
        {
            if (announceRoot == null)
            {
                return;
            }

            // 部品設定
            this._Animator = announceRoot.GetComponent<Animator>();
            this._AnnounceInfo = announceRoot.GetComponentFromTarget<UILabel>("Label_announce", false, false);
        }
        #endregion

        #region Public Method

        /// <summary>
        /// 表示しているかのフラグ.
        /// </summary>
        public bool IsShow
        {
            get
            {
                return this._IsShow;
            }
        }

        /// <summary>
        /// お知らせ表示.
        /// </summary>
        /// <param name="messageIndex">お知らせマスターから取得するIndex.</param>
        public void ShowAnnounce(string messageIndex)
        {
            // The _IsShow guard means a second ShowAnnounce call cannot change the text while a
            // banner is up. It must be hidden first.
            if (this._Animator == null
             || this._IsShow == true)
            {
                return;
            }

            // The message key is the fixed prefix plus the index. For example, "2" reads
            // "MatchingRoom.Announce.2" from the MatchingRoomLocation messages.
            this._AnnounceInfo.text = Messages.get(LocationEntityBase<MatchingRoomLocation>.getInstance().transform, "MatchingRoom.Announce." + messageIndex, null);

            // Resetting the opposite trigger first keeps a pending "OUT" from playing after "IN".
            // HideAnnounce does the mirror image.
            this._Animator.ResetTrigger("OUT");
            this._Animator.SetTrigger("IN");

            this._IsShow = true;
        }

        /// <summary>
        /// お知らせ非表示.
        /// </summary>
        public void HideAnnounce()
        {
            if (this._Animator == null
             || this._IsShow == false)
            {
                return;
            }

            this._Animator.ResetTrigger("IN");
            this._Animator.SetTrigger("OUT");

            this._IsShow = false;
        }
        #endregion
    }

    /// <summary>スタンプの情報</summary>
    [Serializable]
    public class StampInfo
    {
        #region Inspector  Field

        #region Serialize Field
        /// <summary>スタンプアイコンの基準.</summary>
        [SerializeField]
        private GameObject _StampIconBase;
        
        /// <summary>アニメーター.</summary>
        [SerializeField]
        private Animator _Animator;

        /// <summary>スタンプのルートオブジェクト.</summary>
        [SerializeField]
        private GameObject _StampRoot;

        /// <summary>トグルコンポーネント.</summary>
        [SerializeField]
        private UIToggle _Toggle;
        #endregion

        #endregion

        #region Constructor

        /// <summary>
        /// コンストラクタ.
        /// </summary>
        /// <param name="rootObj">設定するオブジェクト.</param>
        public StampInfo(GameObject rootObj)
        {
            if (rootObj == null)
            {
                Debug.LogError("rootObj is null");
                return;
            }

            this._Animator = rootObj.GetComponent<Animator>();
            // Both objects are searched up to 10 levels deep. The icon template is hidden right
            // away so that only the clones made in Initialize are visible under Grid.
            this._StampIconBase = rootObj.FindDeepest("UI_layout_stamp_icon", 10, true);
            this._StampRoot = rootObj.FindDeepest("Grid", 10, true);

            this._StampIconBase.SetActive(false);
        }
        #endregion

        #region Public Method
        /// <summary>
        /// スタンプ初期化.
        /// </summary>
        /// <param name="setting">スタンプ情報.</param>
        public void Initialize(MatchingRoomSetting setting)
        {
            if (setting == null)
            {
                return;
            }

            var stampIds = setting.StampIds;
            for (int i = 0; i < stampIds.Length; i++)
            {
                // Empty ids are skipped, but each clone is named by its position in the array. For
                // example, ids ["a", "", "b"] produce Stamp0 and Stamp2.
                if (stampIds[i].IsNullOrEmpty())
                {
                    continue;
                }

                var go = FactoryPrefab.Create(this._StampIconBase, this._StampRoot);
                go.name = string.Format("Stamp{0}", i);
                // Each clone gets a MatchingRoomStamp carrying its master id. FactoryPrefab.Create
                // places it under the Grid object.
                var stamp = go.AddComponent<MatchingRoomStamp>();
                stamp.MstId = stampIds[i];
            }
        }

        /// <summary>
        /// スタンプ一覧表示のアニメーションを開始.
        /// </summary>
        public void ChangeActive()
        {
            if (this._Animator == null)
            {
                return;
            }

            // Whether Grid is currently active in the hierarchy decides the direction. A visible
            // list gets "out" and a hidden one gets "in", so repeated calls alternate.
            if (this._StampRoot.activeInHierarchy)
            {
                this._Animator.SetTrigger("out");
            }
            else
            {
                this._Animator.SetTrigger("in");
            }
        }
        #endregion
    }

    #region Inspector  Field

    #region Serialize Field
    [SerializeField]
    private StageInfo _StageInfo;

    [SerializeField]
    private BackGroundInfo _BGInfo;

    [SerializeField]
    private PlayerInfo[] _PlayerInfo;

    [SerializeField]
    private AnnounceInfo _Announce;

    [SerializeField]
    private StampInfo _Stamp;
    #endregion

    #endregion

    #region Property

    /// <summary>
    /// 初期化が終了したか.
    /// </summary>
    public bool IsInitialize { get { return this._IsInitialize; } }

    /// <summary>
    /// ステージ.
    /// </summary>
    public StageInfo Stage { get { return this._StageInfo; } }

    /// <summary>
    /// 背景.
    /// </summary>
    public BackGroundInfo BackGround { get { return this._BGInfo; } }

    /// <summary>
    /// お知らせ.
    /// </summary>
    public AnnounceInfo Announce {get {return this._Announce;}}

    /// <summary>
    /// スタンプ.
    /// </summary>
    public StampInfo Stamp
    {
        get
        {
            return this._Stamp;
        }
    }
    #endregion

    #region Member

    /// <summary>
    /// Set only at the end of Initialize. The public slot methods return early or null while it is
    /// false.
    /// </summary>
    private bool _IsInitialize;

    /// <summary>表示しているプレイヤーの人数</summary>
    private int _ShowPlayerCount;

    /// <summary>隠れてしまうジョイントの名称</summary>
    private readonly List<string> _HideJointName = new List<string>(){
        "WB_L{0:00}_T",
        "WB_R{0:00}_T",
        "WB_U{0:00}_T",
    };
    #endregion
  
    #region Private Method

    /// <summary>
    /// 初期化.
    /// </summary>
    private void Initialize()
    {
        // ステージ関係のオブジェクト設定
        var stage = this.FindGameObject("stage");
        // The helpers are built in this order so that all of them exist before the show calls at
        // the end of the method.
        this._StageInfo = new StageInfo(stage);

        var bg = this.FindGameObject("bg");
        this._BGInfo = new BackGroundInfo(bg);

        var announce = this.FindGameObject("announce");
        this._Announce = new AnnounceInfo(announce);

        var stampRoot = this.FindGameObject("stamp_window");
        this._Stamp = new StampInfo(stampRoot);

        // プレイヤー関係のオブジェクト設定
        var playerRoot = this.FindGameObject("player");
        var modelRoot = this.FindGameObject("Character/Model");
        // Hierarchy children are named from "1" upward, and child "1" goes into index 0. Each
        // slot's model placement is the child with the same name under Character/Model. Slots from
        // children "1" to "4" are the upper ones.
        this._PlayerInfo = new PlayerInfo[BattleDefine._maximum_player_number];
        for (int i = 1; i <= this._PlayerInfo.Length; ++i)
        {
            // Infoの設定
            this._PlayerInfo[i - 1] = new PlayerInfo(playerRoot.FindGameObject(i.ToString()));
            // 配置モデルの設定
            this._PlayerInfo[i - 1].SetModelPlacement(modelRoot.FindGameObject(i.ToString()));
            if (i <= 4)
            {
                // 上部の見切れ対象
                this._PlayerInfo[i - 1].IsUpperPart = true;
            }
        }

        this._BGInfo.ShowBackGround();
        this._StageInfo.ShowWinodw();
        // The background and stage panel start their show animations with both buttons disabled,
        // so a caller must enable them later. The initialized flag is raised last.
        this._StageInfo.DisableButton();
        this._IsInitialize = true;
    }

    /// <summary>
    /// プレイヤーのモデル読み込み
    /// </summary>
    /// <returns>読み込み中.</returns>
    /// <param name="data">ユーザー情報.</param>
    /// <param name="info">プレイヤーフレームの情報.</param>
    private IEnumerator LoadPlayerModel(MatchingRoomController.PlayerInfoData data, PlayerInfo info)
    {
        // プレイヤーの使用モデルmstのリストを取得
        var mstData = ILoadJsonUserDefault<MstMonster>.GetInstance().Get(data.InventoryId.ToString());
        // The base model is the default. A skin replaces it only when online, the skin id is
        // non-zero, the skin row exists and it belongs to the same chara_id as the monster.
        string useModelId = mstData.model_id;

        if (PhotonController.IsOnline && data.SkinId != 0)
        {
            var skindata = ILoadJsonUserDefault<MstSkin>.GetInstance().Get(data.SkinId.ToString());
            if (skindata != null
                &&  (skindata.chara_id == mstData.chara_id))
            {
                useModelId = skindata.model_id;
            }
        }

        // プレイヤーの本体をロード
        var loader = new FactoryPrefabFromAssetBundle();
        // The load runs on the BackGroundFrame instance, not on this component, so OnDisable's
        // StopAllCoroutines does not stop it. That is why the result is checked against this room
        // and this slot before it is used.
        LocationEntityBase<BackGroundFrame>.getInstance().
                StartCoroutine(loader.loadAsync(
                    mstData.assetbundle //アセットバンドル名
                    , useModelId        //アセット名
                    , true              //ロードしたアセットを自動的にinstantiateするかどうか
                    , true              //ロードしたアセットにデフォルトのマテリアルを適用するかどうか
                               ));
        // Polls the loader each frame, yielding while the condition reports it is still loading
        // and TryLoop.Next lets the loop continue.
        var loop = new TryLoop().setMethod(() => { return !loader.isLoaded; });
        while (loop.Next())
        {
            yield return true;
        }
        if (loader.LoadAsyncResult == null)
        {
            // A finished load without a result throws, ending this coroutine before anything is
            // placed.
            throw new System.Exception("Loading player model failed. Bundle:" + mstData.assetbundle + " Id:" + useModelId);
        }

        // Unity reports a destroyed component as equal to null. If the room went away during the
        // load, or the slot no longer holds this player, the loaded instance is removed instead
        // of being placed.
        if (this == null || this.gameObject == null
         || info.UniqueId != data.Index || info.GameuserId != data.GameuserId)
        {
            loader.LoadAsyncResult.RemoveSelfImmediate();
            yield break;
        }

        var playerObject = FactoryPrefab.Initialize(loader.LoadAsyncResult, this.gameObject);
        info.ArrangeModel(playerObject);

        // 装備個所を見えなくする
        int jointIndex = 0;
        GameObject jointObj = null;

        for (int i = 0; i < this._HideJointName.Count; ++i)
        {
            // The index restarts at 1 for each template and climbs until a joint is missing. For
            // example, if L01 and L02 exist but not L03, two joints are hidden.
            jointIndex = 1; // 同じ装備場所のジョイントを全て探索する

            while (true)
            {
                // ジョイントを取得
                jointObj = playerObject.GetJoint(this._HideJointName[i].Replacement(jointIndex));
                if (jointObj == null)
                {
                    // 見つからなかったら終了
                    break;
                }

                // 見つかったら拡大率を0に
                jointObj.transform.SetLocalScale(0f, 0f, 0f);
                ++jointIndex;
            }
        }

        // プレイヤーの装備をロード
        foreach (var equip in data.PartsIds)
        {
            // Zero marks an empty equipment slot. Weapons load one at a time, each waited on
            // through the nested coroutine, and the loop stops if the model has been destroyed
            // meanwhile.
            if (equip == 0)
            {
                // 未装備ならスキップ
                continue;
            }

            if (playerObject == null)
            {
                yield break;
            }

            yield return this.WeaponLoadCoroutine(playerObject, equip.ToString());
        }

        if (playerObject == null)
        {
            yield break;
        }

        // どこに配置するのか
        var placementList = ILoadJsonUserDefault<ModelPlacement>.GetInstance().Get("Matching");
        // The placement offset is keyed by the first four characters of the base monster model_id,
        // even when a skin model was loaded. The offsets are added to the model's current local
        // position and scale.
        var setting = placementList.Get(mstData.model_id.Remove(4));

        playerObject.transform.AddLocalPosition(setting.OffsetPosition);
        playerObject.transform.AddLocalScale(setting.OffsetScale);
    }
    #endregion

    /// <summary>
    /// 武器のロード.
    /// </summary>
    /// <returns>処理中.</returns>
    /// <param name="player">The player.</param>
    /// <param name="index">Index.</param>
    private IEnumerator WeaponLoadCoroutine(GameObject player, string index)
    {
        // WeaponStatusがロードされるのを待つ.
        while (!ILoadJsonUserDefault<WeaponStatus>.GetInstance().isLoaded())
        {
            // Waits one frame at a time until the WeaponStatus master is loaded, before any id is
            // checked.
            yield return 0;
        }
        
        // WeaponStatusからindexが未装備かnull端末なら終了
        if (index == "0" || player == null)
        {
            yield break;
        }        
        // Missing rows and rows without a model are ignored quietly, while a failed asset load
        // below throws.
        var weaponData = ILoadJsonUserDefault<WeaponStatus>.GetInstance().Get(index);
        if (weaponData == null)
        {
            yield break;
        }
        
        //nullだったら抜ける
        if (weaponData.ModelId.IsNullOrEmpty())
        {
            yield break;
        }
        
        //武器をロード
        var loader = new FactoryPrefabFromAssetBundle();
        // Like the body load, this runs on the BackGroundFrame instance. The player and the room
        // are therefore checked again afterwards, and the loaded weapon is destroyed if either is
        // gone.
        LocationEntityBase<BackGroundFrame>.getInstance().StartCoroutine(loader.loadAsync(
                weaponData.AsseBundle     //アセットバンドル名
                , weaponData.ModelId           //アセット名
                , true              //ロードしたアセットを自動的にinstantiateするかどうか
                , true              //ロードしたアセットにデフォルトのマテリアルを適用するかどうか
        ));

        var loop = new TryLoop().setMethod(() => { return !loader.isLoaded; });
        while (loop.Next())
        {
            yield return true;
        }

        //武器が見つからなければ終了
        if (loader.LoadAsyncResult == null)
        {
            throw new System.Exception("Loading weapon model failed. Bundle:" + weaponData.AsseBundle + " Id:" + weaponData.ModelId);
        }

        //プレイヤーが破棄されていたら終了
        if (player == null || this == null || this.gameObject == null)
        {
            loader.LoadAsyncResult.RemoveSelfImmediate();
            yield break;
        }

        //アセットを親に登録
        var weaponObj = FactoryPrefab.Initialize(loader.LoadAsyncResult, player);
        //レイヤー修正
        weaponObj.SetLayerRecursively(player.layer);

        // 装着先を検索
        GameObject go = null;
        GameObject we_t = null;
        GameObject we_f = null;

        string mountposition = weaponData.MountPosition;

        // Any "R" in the mount name mirrors the weapon on X. The negative scale survives the
        // parenting below because the local transform is kept.
        if (mountposition.Contains("R"))
        {
            weaponObj.transform.SetLocalScaleX(-1);
        }
        go = player.GetJoint(mountposition);

        if (go == null)
        {
            // マウントポイントが存在しない場合の例外処理
            // 格闘などはマウント情報を持たない枝番のため別途取得する
            mountposition = mountposition.Remove(mountposition.Length-2,2) + "01";
            go = player.GetJoint(mountposition);
        }

        // ジョイント取得が出来ないとき
        if (go == null)
        {
            Debug.LogError("joint missing!!!!!!!!!!!!!!");
            weaponObj.RemoveSelfImmediate();
            yield break;
        }

        // Everything after the first three characters names the weapon base. For example, "XY_L01"
        // gives "L01", so "WB_L01_T" is restored to full scale and shown, while "WB_L01_F" is
        // shrunk and hidden. This undoes the hiding done in LoadPlayerModel for the occupied mount
        // only.
        string wb_position = mountposition.Remove(0,3);
        
        we_t = player.GetJoint(string.Format("WB_{0}_T", wb_position));
        if(we_t != null) {
            we_t.transform.SetLocalScale(1f,1f,1f);
            we_t.SetActive(true);
        }
        
        we_f = player.GetJoint(string.Format("WB_{0}_F", wb_position));
        if(we_f != null) {
            we_f.transform.SetLocalScale(0f,0f,0f);
            we_f.SetActive(false);
        }
        

        // 親オブジェクトに装着
        weaponObj.SetParent(go, false);
        // After parenting, the local position and rotation are zeroed so the weapon sits exactly
        // on the joint.
        weaponObj.transform.ResetLocalPosition();
        weaponObj.transform.localEulerAngles = Vector3.zero;
    }

    #region Function:UnityMethod

    /// <summary>
    /// 初期化.
    /// </summary>
    private void Start()
    {
        this.Initialize();
    }

    /// <summary>
    /// 更新.
    /// </summary>
    private void Update()
    {
        // Until Start has built the slots there is nothing to tick.
        if (this._PlayerInfo == null)
        {
            return;
        }

        for (int i = 0; i < this._PlayerInfo.Length; i++)
        {
            if (this._PlayerInfo[i] == null)
            {
                continue;
            }

            this._PlayerInfo[i].UpdateStamp();
        }
    }

    /// <summary>
    /// アクティブでなくなった時の処理.
    /// </summary>
    private void OnDisable()
    {
        // Stops only coroutines started on this component. The model loads started on
        // BackGroundFrame keep running and rely on the checks after each load.
        base.StopAllCoroutines();

        for (int i = 0; i < this._PlayerInfo.Length; i++)
        {
            if (this._PlayerInfo[i] == null)
            {
                continue;
            }

            this._PlayerInfo[i].Dispose();
        }
    }
    #endregion

    #region Public Method

    /// <summary>
    /// プレイヤー情報を取得.
    /// </summary>
    /// <param name="index">取得位置.</param>
    /// <returns>プレイヤー情報.</returns>
    public PlayerInfo GetPlayerInfo(int index)
    {
        if (this._IsInitialize == false)
        {
            return null;
        }

        // Any index at or past the slot count returns null rather than throwing.
        if (this._PlayerInfo.Length <= index)
        {
            return null;
        }

        return this._PlayerInfo[index];
    }

    /// <summary>
    /// プレイヤー情報を全て取得.
    /// </summary>
    /// <returns>プレイヤー情報.</returns>
    public PlayerInfo[] GetPlayerInfos()
    {
        return this._PlayerInfo;
    }

    /// <summary>
    /// ゲームユーザーIdからプレイヤー情報を取得.
    /// </summary>
    /// <param name="nickname">ゲームユーザーId.</param>
    /// <returns>プレイヤー情報.</returns>
    public PlayerInfo FindPlayerInfoAtNickName(string nickname)
    {
        if (this._IsInitialize == false)
        {
            return null;
        }

        for (int i = 0; i < this._PlayerInfo.Length; i++)
        {
            if (this._PlayerInfo[i] == null)
            {
                continue;
            }

            // Matches on GameuserId, not on the display name. The first slot with an equal id
            // wins, and after Dispose an empty slot holds string.Empty.
            if (this._PlayerInfo[i].GameuserId == nickname)
            {
                return this._PlayerInfo[i];
            }
        }

        return null;
    }

    /// <summary>
    /// プレイヤー設定.
    /// </summary>
    /// <param name="data">プレイヤーデータ.</param>
    /// <param name="index">設定位置.</param>
    /// <param name="showWindow">ウィンドウを表示するかのフラグ.</param>
    public void SetPlayerInfo(MatchingRoomController.PlayerInfoData data, int index, bool showWindow = true)
    {
        #region Checking

        if (this._IsInitialize == false)
        {
            return;
        }

        if (this._PlayerInfo.Length <= index)
        {
            return;
        }

        // An occupied slot is left untouched, so refilling a position requires Dispose or
        // DisposePlayerAll first. The Dispose below then clears any leftovers from a slot that was
        // only partly cleared.
        if (this._PlayerInfo[index].UniqueId > -1)
        {
            return;
        }

        #endregion

        this._PlayerInfo[index].Dispose();

        this._PlayerInfo[index].UniqueId = data.Index;
        this._PlayerInfo[index].GameuserId = data.GameuserId;
        this._PlayerInfo[index].TeamId = data.TeamId;
        this._PlayerInfo[index].SetPlayerName(data.NickName);
        this._PlayerInfo[index].SetPilotIcon(data.SubPilotId);
        this._PlayerInfo[index].SetLeaguePoint(data.LeaguePoint);
        this._PlayerInfo[index].SetBattleStrength(data.BattleStrength);
        this._PlayerInfo[index].SetEmblem(data.LeagueRank);
        this._PlayerInfo[index].SetDegree(data.DegreeId);
        this._PlayerInfo[index].SetRollIcon(data.InventoryId);

        // With showWindow false the slot receives its data and icons, but no ready state, no model
        // load and no details animation.
        if (showWindow == false)
        {
            return;
        }

        // Ready is set before ShowPlayerDetails. Ready(true) fires "member_ok", and
        // ShowPlayerDetails then only resets "member_disable" and fires "member".
        this._PlayerInfo[index].Ready(data.IsRaedy);

        // 機体モデルロード&配置開始
        LocationEntityBase<BackGroundFrame>.getInstance().
            StartCoroutine(this.LoadPlayerModel(data, this._PlayerInfo[index]));

        this._PlayerInfo[index].ShowPlayerDetails();
    }

    /// <summary>
    /// プレイヤー配置表示.
    /// </summary>
    /// <param name="num">プレイヤー人数.</param>
    public void SetPlayerOfNumber(int num)
    {
        // Clamps to the slot count. For example, asking for 10 with 6 slots shows 6, and asking
        // for 3 shows the first three.
        this._ShowPlayerCount = this._PlayerInfo.Length >= num ? num :this._PlayerInfo.Length;

        for (int i = 0; i < this._ShowPlayerCount; i++)
        {
            if (this._PlayerInfo[i] == null)
            {
                continue;
            }

            this._PlayerInfo[i].ShowWindow();
        }
    }

    /// <summary>
    /// プレイヤー情報非表示.
    /// </summary>
    public void HidePlayersDetails()
    {
        // Walks only the count set by the last SetPlayerOfNumber. It is zero before any call, so
        // nothing is hidden then.
        for (int i = 0; i < this._ShowPlayerCount; i++)
        {
            this._PlayerInfo[i].HideWindow();
        }
    }

    /// <summary>
    /// 全プレイヤー情報を消去.
    /// </summary>
    public void DisposePlayerAll()
    {
        for (int i = 0; i < this._PlayerInfo.Length; i++)
        {
            if (this._PlayerInfo[i] == null)
            {
                continue;
            }

            this._PlayerInfo[i].Dispose();
        }
    }

    /// <summary>
    /// プレイヤーウィンドウのアニメーションが終了しているか.
    /// </summary>
    /// <returns>true:終了している.</returns>
    public bool IsPlayerWindowAnimeEnd()
    {
        for (int i = 0; i < this._PlayerInfo.Length; i++)
        {
            // 一人でも終了していなかったら
            if (this._PlayerInfo[i].IsWindowAnimeComplete == false)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// フィールドに関するデータを設定.
    /// </summary>
    /// <param name="fieldId">ステージのマスターId.</param>
    public void SetStageData(int fieldId)
    {
        //フィールドをマスターデータから取得
        if (ILoadJsonUserDefault<MatchingStageInfo>.GetInstance() == null
            || ILoadJsonUserDefault<MatchingStageInfo>.GetInstance().isLoaded() == false)
        {
            return;
        }

        // The field id is used as a string key, and the image and name are written through the
        // StageInfo setters.
        var stage = ILoadJsonUserDefault<MatchingStageInfo>.GetInstance().Get(fieldId.ToString());

        // 情報の設定
        this.Stage.SetStageImage(stage.Image);
        this.Stage.SetStageName(stage.Name);
    }
    #endregion
}
