/*
 * Drives the friend-room creation popup as a state machine: Update reads _Step each frame, and
 * each stage either waits for input or moves _Step forward. Attach binds the two-member,
 * four-member and cancel buttons by method name and hides the popup once all three are known; from
 * then on each OnEnable restarts the flow at Initialize. Picking a size stores the team cap and
 * uses DialogController to ask whether to enter a password. Both answers lead to
 * RequestCreateFriendRoom, which fills a create-room loader that is then polled until
 * StartFriendMatchBattle hands the returned room to the battle singletons, while a failed response
 * loops back to Initialize.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CreateFriendRoomDialog : MonoBehaviour
{
    /// <summary>
    /// Serialized, so the current stage shows in the inspector; it starts at None so Update idles
    /// until OnEnable moves it to Initialize.
    /// </summary>
    [SerializeField]
    private ProcessStep _Step = ProcessStep.None;
    [SerializeField]
    private GameObject _TwoMemberButton;
    [SerializeField]
    private GameObject _FourMemberButton;
    [SerializeField]
    private GameObject _CancelButton;
    [SerializeField]
    private FriendRoomPasswordDialog _PasswordDialog;

    /// <summary>
    /// Team size chosen by the member buttons, 2 or 4, and sent with the create request.
    /// </summary>
    private int _TeamUserMaxCount;
    /// <summary>
    /// Set by Attach only once all three buttons are known; until then OnEnable leaves _Step alone.
    /// </summary>
    private bool _IsObjctAttached = false;

	#region Public Methods

    /// <summary>
    /// Runs every frame while _Step is Initialize and only leaves that stage once a
    /// FriendRoomPasswordDialog is known, so without one the popup stays in Initialize and the size
    /// buttons do nothing.
    /// </summary>
    private void Initialize()
    {
        if (_PasswordDialog)
            _Step = ProcessStep.SelectMemberNumber;

        // The true argument includes inactive children, so the password dialog is found even while
        // hidden.
        var foundDialog = LocationEntityBase<Lobby_BattleMatchingSelect>.getInstance().GetComponentInChildren<FriendRoomPasswordDialog>(true);
        if (foundDialog)
            _PasswordDialog = foundDialog;

        //取得できたら人数選択へ
        if (_PasswordDialog)
            _Step = ProcessStep.SelectMemberNumber;
    }

    /// <summary>
    /// ２人部屋
    /// </summary>
    private void InternalCall_SelectTwoMember()
    {
        // Clicks are ignored unless the popup is waiting for a size choice, for example during
        // Initialize or while a create request is pending.
        if (_Step != ProcessStep.SelectMemberNumber)
            return;

        _TeamUserMaxCount = 2;

        this.ShowCanEnterPassword();
    }

    /// <summary>
    /// ４人部屋
    /// </summary>
    private void InternalCall_SelectFourMember()
    {
        if (_Step != ProcessStep.SelectMemberNumber)
            return;

        _TeamUserMaxCount = 4;

        this.ShowCanEnterPassword();
    }

    /// <summary>
    /// Only hides the popup; the next OnEnable resets _Step to Initialize.
    /// </summary>
    private void InternalCall_CancelCallback()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// パスワード入力があるかどうか聞きます。
    /// </summary>
    private void ShowCanEnterPassword()
    {
        // The localized message is split on commas and passed whole to the dialog, and parts 2 and
        // 3 become the button captions, so the text needs at least four comma-separated parts.
        var dialogValues = Messages.get(LocationEntityBase<Lobby_BattleMatchingSelect>.getInstance().transform, "Lobby_BattleMatchingSelect.ShowCanEnterPassword").Split(',');
        Dictionary<DialogController.selector, DialogController.Customize> customize = new Dictionary<DialogController.selector, DialogController.Customize>
        {
            { DialogController.selector.top, new DialogController.Customize
            { 
                text = dialogValues[3],
                action = delegate 
                {
                    // The top answer leads to password entry, which Update opens in the
                    // EnterPassword stage.
                    DialogController.setActive (false);
                    _Step = ProcessStep.EnterPassword;
                } 
            } },

            { DialogController.selector.bottom, new DialogController.Customize
            { 
                text = dialogValues[2], 
                action = delegate 
                {
                    // The bottom answer skips password entry and goes straight to the create
                    // request.
                    DialogController.setActive (false);
                    _Step = ProcessStep.RequestCreateRoom;
                } 
            } },
        };

        DialogController.setActive(dialogValues, customize, DialogRequestManager.Request.RequestType.message);
    }

    private void RequestCreateFriendRoom()
    {
        // The loader is re-added on this GameObject, and WaitCreateRoomAPI later reads the result
        // through the shared ILoadJsonUserNlib instance rather than through this reference.
        var json = this.gameObject.ReAddingComponent<LoadJsons_CreateFriendRoom>();

        // Rule 11 is the default; at debug prefab level 1 or higher, the label under
        // ___DBG_RULE_ID_INPUT replaces it if its text is not "input" and parses as an integer, so
        // "7" gives rule 7 and "abc" keeps 11.
        int ruleId = 11;
        // デバックでルールを変更できるように追記
        if( LoaderSetting.instance.Debug_LoadPrefab_Level >= 1 )
        {
            GameObject input_object = GameObject.Find( "___DBG_RULE_ID_INPUT" );
            if( input_object != null )
            {
                UILabel input_label = input_object.GetComponentInChildren<UILabel>();
                if( input_label != null )
                {
                    string input_text = input_label.text;
                    int n;
                    if( input_text != "input" && int.TryParse( input_text, out n ) )
                    {
                        ruleId = n;
                    }
                }
            }
        }

        json.UserInventoryId = LobbyCharacterManager.Instance.ShowChar.TrnData.userInventoryId;
        json.LargeInventoryId = ParameterUserProfile.OwnerProfile.useLargeInventoryId;
        json.SubPartsNum = ParameterUserProfile.OwnerProfile.useSubPilotId;
        json.Rule_Id = ruleId;
        json.TeamUserMaxCount = this._TeamUserMaxCount;
        // The password is read from the dialog whichever answer was chosen.
        json.Password = this._PasswordDialog.Password;

        // Changing the step right after filling the loader keeps Update from sending a second
        // request on the next frame.
        _Step = ProcessStep.WaitCreateRoomAPI;
    }

    /// <summary>
    /// Switches to the matching BGM and creates BattleSystemManager flagged as a friend match
    /// before initializing it. It gives MatchingRoomController the created room, marks this user as
    /// its creator, then sets _Step to None so Update stops.
    /// </summary>
    private void StartFriendMatchBattle()
    {
        SystemBase<AudioManager2>.Instance.StopAndPlayBGM("M05_matching", true, 1f, null, "UI_Preload");
        SingletonByMonoBehaviour<BattleSystemManager>.CreateInstance(true);
        SingletonByMonoBehaviour<BattleSystemManager>.Instance.IsFriendMatch = true;
        SingletonByMonoBehaviour<BattleSystemManager>.Instance.Initialize();
        SingletonByMonoBehaviour<BattleConfig>.Instance.RuleId = 11;

        // Room info comes from the shared loader instance cast to the create-room type, the same
        // instance polled in WaitCreateRoomAPI.
        SingletonByMonoBehaviour<MatchingRoomController>.Instance.RoomInfo = (ILoadJsonUserNlib<LitJson.JsonData, LitJson.JsonData>.GetInstance() as LoadJsons_CreateFriendRoom).RoomInfo;
        SingletonByMonoBehaviour<MatchingRoomController>.Instance.IsRoomCreatedUser = true;

        _Step = ProcessStep.None;
    }

	#endregion // Public Methods

	#region Local Methods

    /// <summary>
    /// Each telegram names one button in Parameter, and the handler strings must match the private
    /// methods above because the trigger binds by name. Any other parameter is ignored but still
    /// reaches the completeness check.
    /// </summary>
    private void Attach(VALVORIASendMessageTelegram args)
    {
        if (args.Parameter == "Two")
        {
            _TwoMemberButton = args.gameObject;
            LPDNGUI.AddEventTrigger(args.gameObject, this, "InternalCall_SelectTwoMember", "onClick");
        }
        else if (args.Parameter == "Four")
        {
            _FourMemberButton = args.gameObject;
            LPDNGUI.AddEventTrigger(args.gameObject, this, "InternalCall_SelectFourMember", "onClick");
        }
        else if (args.Parameter == "Cancel")
        {
            _CancelButton = args.gameObject;
            LPDNGUI.AddEventTrigger(args.gameObject, this, "InternalCall_CancelCallback", "onClick");
        }

        if (_TwoMemberButton && _FourMemberButton && _CancelButton)
        {
            _IsObjctAttached = true;

            // Hidden once wired, so the flow only begins when something activates the popup and
            // OnEnable runs.
            gameObject.SetActive(false);
        }
    }

    private void Update()
    {
        switch (_Step)
        {
            case ProcessStep.None:
                break;

            case ProcessStep.Initialize:
                Initialize();
                break;

            case ProcessStep.SelectMemberNumber:
                break;
            case ProcessStep.EnterPassword:
                if (_PasswordDialog)
                {
                    // Cancel returns to size selection and confirming moves on to the create
                    // request; the dialog is activated only if it is not already showing.
                    _PasswordDialog.CancelCallback = () => { _Step = ProcessStep.SelectMemberNumber; };
                    _PasswordDialog.DesicionCallback = () => { _Step = ProcessStep.RequestCreateRoom; };

                    if (!_PasswordDialog.GetActive())
                        _PasswordDialog.SetActive(true);
                }
                break;
            case ProcessStep.RequestCreateRoom:
                RequestCreateFriendRoom();
                //通信待ちへ
                break;

            case ProcessStep.WaitCreateRoomAPI:
                {
                    // Stays in this stage, checking again next frame, until a loader exists and
                    // reports loaded.
                    if(ILoadJsonUserNlib<LitJson.JsonData, LitJson.JsonData>.GetInstance() == null ||
                       !ILoadJsonUserNlib<LitJson.JsonData, LitJson.JsonData>.GetInstance().isLoaded()) 
                    { 
                         return; 
                    }

                    LoadJsons_CreateFriendRoom req = ILoadJsonUserNlib<LitJson.JsonData, LitJson.JsonData>.GetInstance() as LoadJsons_CreateFriendRoom;
                    // On error the popup restarts at Initialize, which looks up the password
                    // dialog again and returns to size selection.
                    if (req.IsError)
                    {
                        //失敗したらもう一度初期化して初めからにする。
                        _Step = ProcessStep.Initialize;
                        break;
                    }

                    StartFriendMatchBattle();
                    break;
                }
        }
    }

    private void OnEnable()
    {
        // Until Attach has seen all three buttons, enabling the popup does not start the flow.
        if (!_IsObjctAttached)
            return;
        _Step = ProcessStep.Initialize;
    }

	#endregion // Local Methods

    /// <summary>
    /// Stages of the popup, in the order Update normally walks them.
    /// </summary>
    private enum ProcessStep
    {
        None,
        Initialize,
        SelectMemberNumber,
        EnterPassword,
        RequestCreateRoom,
        WaitCreateRoomAPI,
    }
}
