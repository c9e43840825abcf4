/*
 * Lists the friend rooms the user can join and handles joining one, as a state machine that Update
 * advances. Enabling starts at Initialize: SetUp finds the list parts and requests the room list,
 * then WaitResponse rebuilds the list items or shows the empty notice. ListView then idles until
 * EnteringRoom is called with a chosen item, and rooms that need a password go through
 * FriendRoomPasswordDialog first. The enter request is then polled: a missing room triggers a new
 * list fetch, while a returned room starts the battle setup and goes back to ListView.
 * _LastRequest is shared by the list and enter paths so requests are spaced at least one second
 * apart.
 */
using System;
using System.Linq;
using UnityEngine;

public class FriendMatch : MonoBehaviour
{
    /// <summary>
    /// ListView has no case in Update, so it waits for EnteringRoom, and ShowDialog does nothing.
    /// </summary>
    public enum ProcessStep
    {
        Initialize,
        WaitResponse,
        CreateListItem,
        ListView,
        RequestEnteringRoom,
        EnteringRoom,
        WaitEnteringRoomAPI,
        EnteringEntryPassword,
        ShowDialog
    }

    /// <summary>
    /// Zero is Initialize, the first member.
    /// </summary>
    private ProcessStep _Step = 0;

    /// <summary>
    /// Items currently in the grid, one per room in the last response; DestroyFriendRoomList clears
    /// it.
    /// </summary>
    private FriendMatchRoomInfo[] _FriendRoomList;
    /// <summary>
    /// Room picked through EnteringRoom; it is read by RequestEnteringRoomAPI and cleared when the
    /// list is rebuilt or the room is entered.
    /// </summary>
    private FriendMatchRoomInfo _EnteringRoomInfo;
    private FriendRoomPasswordDialog _PasswordDialog;

    private GameObject _ListItemBase;
    private GameObject _NotRoomAnnounce;
    private GameObject _Grid;
    private UIScrollView _ScrollView;
    /// <summary>
    /// Defaults to DateTime.MinValue, so the first comparison with DateTime.Now is far over one
    /// second and the first SetUp always sends a request.
    /// </summary>
    private DateTime _LastRequest;

    public ProcessStep Step { get { return _Step; } }

    /// <summary>
    /// Builds one item per room: each clone of the hidden template goes under the grid and gets a
    /// FriendMatchRoomInfo holding its room data, then the grid and scroll view are laid out again.
    /// </summary>
    private void CreateListItem()
    {
        _EnteringRoomInfo = null;

        // Only the first entry of the loader's data is read, and its friendRoomList supplies the
        // rooms.
        FriendRoomRequest req = LoadJsons_GetFriendRoomList.GetInstance().GetAll().First().Value;
        if (req == null)
        {
            // The step stays at CreateListItem, so this is retried next frame.
            Debug.LogError("Not Find FriendRoomRequest");
            return;
        }

        var infolist = req.friendRoomList;
        int albarray = infolist.Count();
        _FriendRoomList = new FriendMatchRoomInfo[albarray];

        for (int i = 0; i < _FriendRoomList.Length; i++)
        {
            GameObject child = FactoryPrefab.Create(_ListItemBase, _Grid);
            this._FriendRoomList[i] = child.AddComponent<FriendMatchRoomInfo>();
            this._FriendRoomList[i].RoomInfo = infolist[i];
        }

        var grid = _Grid.GetComponent<UIGrid>();
        if (grid)
            grid.Reposition();

        if (_ScrollView)
            _ScrollView.ResetPosition();

        _Step = ProcessStep.ListView;
    }

    /// <summary>
    /// パスワード入力開始
    /// </summary>
    private void EnteringEntryPassword()
    {
        //部屋選択で毎回調べ直していたので, Nullの場合のみ検索するようにする
        if (_PasswordDialog == null)
        {
            _PasswordDialog = LocationEntityBase<Lobby_BattleMatchingSelect>.getInstance().GetComponentInChildren<FriendRoomPasswordDialog>(true);
        }

        //パスワードダイアログが取得できなければ,
        //元の画面に戻す。
        if (_PasswordDialog == null)
        {
            _Step = ProcessStep.ListView;
            return;
        }

        // This stage runs every frame, so the dialog is activated and its callbacks reassigned
        // until one of them changes _Step.
        _PasswordDialog.SetActive(true);

        // Confirming leaves the dialog open and moves to the enter request; cancel hides it and
        // returns to the list.
        _PasswordDialog.DesicionCallback = () => _Step = ProcessStep.RequestEnteringRoom;
        _PasswordDialog.CancelCallback = () =>
        {
            _PasswordDialog.SetActive(false);
            _Step = ProcessStep.ListView;
        };
    }

    private void RequestEnteringRoomAPI()
    {
        // Rule 11 unless, at debug level 1 or higher, ___DBG_RULE_ID_INPUT holds text other than
        // "input" that parses as an integer.
        int ruleId = 11;
        // デバックでルールを変更できるように追記
        if (LoaderSetting.instance.Debug_LoadPrefab_Level >= 1)
        {
            GameObject input_object = GameObject.Find("___DBG_RULE_ID_INPUT");
            if (input_object != null)
            {
                UILabel input_label = input_object.GetComponentInChildren<UILabel>();
                if (input_label != null)
                {
                    string input_text = input_label.text;
                    int n;
                    if (input_text != "input" && int.TryParse(input_text, out n))
                    {
                        ruleId = n;
                    }
                }
            }
        }

        // The loader is added to the Lobby_BattleMatchingSelect instance, not this object, and
        // WaitEnteringRoomAPI reads it back through the shared ILoadJsonUserNlib instance.
        LoadJsons_EnterFriendRoom json = LocationEntityBase<Lobby_BattleMatchingSelect>.getInstance().ReAddingComponent<LoadJsons_EnterFriendRoom>();
        json.UserInventoryId = LobbyCharacterManager.Instance.ShowChar.TrnData.userInventoryId;
        json.LargeInventoryId = ParameterUserProfile.OwnerProfile.useLargeInventoryId;
        json.SubPartsNum = ParameterUserProfile.OwnerProfile.useSubPilotId;
        json.Rule_Id = ruleId;
        json.RoomId = _EnteringRoomInfo.RoomInfo.roomId;
        json.TeamId = _EnteringRoomInfo.RoomInfo.teamId;

        // For a room without a password, this sends whatever the dialog holds if it was found
        // earlier, and otherwise an empty string.
        if (_PasswordDialog != null)
            json.Password = _PasswordDialog.Password;
        else
            json.Password = string.Empty;

        _Step = ProcessStep.WaitEnteringRoomAPI;
    }

    #region MonoBehaviour functions

    private void OnEnable()
    {
        _Step = ProcessStep.Initialize;
    }

    private void Start()
    {
        // Start hides the object, and after that each activation runs OnEnable and restarts at
        // Initialize.
        this.gameObject.SetActive(false);
    }

    private void Update()
    {
        switch (_Step)
        {
            case ProcessStep.Initialize:
                this.SetUp();
                break;

            case ProcessStep.WaitResponse:
                if (LoadJsons_GetFriendRoomList.GetInstance() != null
                    && LoadJsons_GetFriendRoomList.GetInstance().isLoaded())
                {
                    // Old items are removed before either branch, so an empty response also clears
                    // the previous list.
                    this.DestroyFriendRoomList();

                    if (LoadJsons_GetFriendRoomList.GetInstance().IsNotFoundRoom)
                    {
                        _Step = ProcessStep.ShowDialog;

                        if (this._NotRoomAnnounce)
                            this._NotRoomAnnounce.SetActive(true);
                    }
                    else
                    {
                        _Step = ProcessStep.CreateListItem;

                        if (this._NotRoomAnnounce)
                            this._NotRoomAnnounce.SetActive(false);
                    }
                }
                break;

            case ProcessStep.CreateListItem:
                CreateListItem();
                break;

            case ProcessStep.EnteringEntryPassword:
                EnteringEntryPassword();
                break;

            case ProcessStep.RequestEnteringRoom:
                RequestEnteringRoomAPI();
                break;

            case ProcessStep.WaitEnteringRoomAPI:
                // Polls the shared loader each frame until the enter request completes.
                if (!ILoadJsonUserNlib<LitJson.JsonData, LitJson.JsonData>.GetInstance().isLoaded())
                    break;

                var json = ILoadJsonUserNlib<LitJson.JsonData, LitJson.JsonData>.GetInstance() as LoadJsons_EnterFriendRoom;

                //Response が,
                if (json.RoomInfo == null)
                {
                    //期限切れだったら, あきらめてもう一回取り直す。
                    if (((DateTime.Now - _LastRequest).TotalSeconds) > 1.0)
                    {
                        // Reached only when the response has no RoomInfo and more than a second
                        // has passed since _LastRequest; within that second the step stays here
                        // and is checked again next frame.
                        if (_PasswordDialog != null)
                            _PasswordDialog.ResetPassword();

                        // Re-adding the list loader and going to WaitResponse rebuilds the list,
                        // and updating _LastRequest keeps SetUp from fetching again within a
                        // second.
                        this.gameObject.ReAddingComponent<LoadJsons_GetFriendRoomList>();
                        _Step = ProcessStep.WaitResponse;
                        _LastRequest = DateTime.Now;
                    }
                    break;
                }

                _Step = ProcessStep.EnteringRoom;
                break;

            case ProcessStep.EnteringRoom:
                // Sets up BattleSystemManager as a friend match with rule 11 and hands over the
                // joined room, without marking this user as its creator.
                SystemBase<AudioManager2>.Instance.StopAndPlayBGM("M05_matching", true, 1f, null, "UI_Preload");
                SingletonByMonoBehaviour<BattleSystemManager>.CreateInstance(true);
                SingletonByMonoBehaviour<BattleSystemManager>.Instance.IsFriendMatch = true;
                SingletonByMonoBehaviour<BattleSystemManager>.Instance.Initialize();
                SingletonByMonoBehaviour<BattleConfig>.Instance.RuleId = 11;
                SingletonByMonoBehaviour<MatchingRoomController>.Instance.RoomInfo = (ILoadJsonUserNlib<LitJson.JsonData, LitJson.JsonData>.GetInstance() as LoadJsons_EnterFriendRoom).RoomInfo;
                _EnteringRoomInfo = null;

                // Returns to ListView so Update idles after the handoff.
                _Step = ProcessStep.ListView;
                break;

            case ProcessStep.ShowDialog:
                //Update に処理が来続けないように, 何もしない処理を入れる。
                break;
        }
    }

    #endregion // MonoBehaviour functions

    #region LocalMethods
    /// <summary>
    /// Finds the template, grid and empty notice once each, and hides the template so only its
    /// clones appear.
    /// </summary>
    public void SetUp()
    {
        if (this._ListItemBase == null)
        {
            this._ListItemBase = this.gameObject.FindGameObject("popup_window/scroll_view/friend_list");
            _ListItemBase.SetActive(false);
        }

        if (this._Grid == null)
        {
            this._Grid = this.gameObject.FindGameObject("popup_window/scroll_view/Grid");
        }

        if (this._NotRoomAnnounce == null)
        {
            this._NotRoomAnnounce = this.gameObject.FindGameObject("popup_window/announce");
        }

        //過去に部屋を取得開始してから1秒たっているか、
        //現在ロードしているユーザーデータがない場合、
        //サーバーへ要求を始める。
        if (((DateTime.Now - _LastRequest).TotalSeconds) > 1.0
            || LoadJsons_GetFriendRoomList.GetInstance() == null)
        {
            //部屋の情報を取得を開始
            this.gameObject.ReAddingComponent<LoadJsons_GetFriendRoomList>();
            _LastRequest = DateTime.Now;
        }

        // Even when no new request is sent, WaitResponse reuses the existing loader and rebuilds
        // the list from it.
        _Step = ProcessStep.WaitResponse;
    }

    /// <summary>
    /// A null array does nothing and an empty one is just dropped; otherwise each item's GameObject
    /// is removed at once and the array is cleared.
    /// </summary>
    public void DestroyFriendRoomList()
    {
        if (this._FriendRoomList == null) return;
        if (this._FriendRoomList.Length <= 0) 
        { 
            this._FriendRoomList = null;
            return;
        }

        for (int i = 0; i < this._FriendRoomList.Length; i++)
        {
            if (this._FriendRoomList[i] == null) continue;

            this._FriendRoomList[i].gameObject.RemoveSelfImmediate();
            this._FriendRoomList[i] = null;
        }

        this._FriendRoomList = null;
    }

    /// <summary>
    /// 外部から,部屋にはいるように指示を出す。
    /// </summary>
    /// <param name="info"></param>
    public void EnteringRoom(FriendMatchRoomInfo info)
    {
        // Stored for RequestEnteringRoomAPI, which reads its roomId and teamId; needPassword
        // values other than 1 skip the password step.
        this._EnteringRoomInfo = info;

        //パスワード入力が必要だったら、パスワード入力へ移行させる
        if (info.RoomInfo.needPassword == 1)
        {
            _Step = ProcessStep.EnteringEntryPassword;
        }
        //パスワードが必要なければ、そのまま入らせる
        else
        {
            _Step = ProcessStep.RequestEnteringRoom;
        }
    }
    #endregion // Local Methods
}
