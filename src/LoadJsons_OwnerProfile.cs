/*
 * Loads the owner's user data through the GetUserData API, caches the first profile and copies its
 * values into shared managers. After loading, OnLoad queues a mission check behind mission_flag,
 * refreshes the shop footer, loads the lobby character, schedules the local push time and then
 * calls base.OnLoad. checkClearMission builds text for missions that are cleared but not yet
 * notified and starts checkLoadingAfterMissionSave. That coroutine waits for the lobby to be free
 * and then opens the dialog. Closing the dialog in either way stores the current ids through
 * MissinSaveStore, so those missions are not reported again. All saved lists go through the
 * SaveGame that BackGroundFrame.getSaveInstance returns.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
/// <summary>
/// 本情報
/// </summary>
public class LoadJsons_OwnerProfile : ILoadJsonUserNlib<JsonData_OwnerProfile, UserProfile>
{
    /// <summary>
    /// Powers of two, so they can be combined as bits, e.g. TelmerioShopSale | PaidShopSale gives
    /// 5.
    /// </summary>
    public static readonly int TelmerioShopSale		= 1;
	public static readonly int TicketShopSale		= 2;
	public static readonly int PaidShopSale 		= 4;
	public static readonly int RepairShopSale 		= 8;

	public static readonly int Cost_Free_Gasha = 200;

	/// <summary>
	/// Countdown of clear passes before the mission dialog opens. checkLoadingAfterMissionSave
	/// resets it to checkLoadingtimeMax and lowers it by one on each pass with no load and no
	/// screen mask.
	/// </summary>
	[SerializeField] int checkLoadingtime = -1;
	int checkLoadingtimeMax = 45;

	public readonly string REMOVE_JSON_PARAMS = " gone ";

	/// <summary>
	/// Last text built by checkClearMission, with one line for each mission not yet notified.
	/// </summary>
	[SerializeField] private string mission = null;
	/// <summary>
	/// Read by the condition handed to QueboxCollection in OnLoad; ReleaseFlag sets it back to
	/// true.
	/// </summary>
	public bool mission_flag = true;
	/// <summary>
	/// Set by SkillCheckFlag and cleared by the queued OnLoad action after checkClearMission has
	/// run.
	/// </summary>
	public bool mission_skillflag = false;
	/// <summary>
	/// When true, setParamExtension does not copy achieve states into OwnerProfileManager, and the
	/// flag is also sent as 0 or 1 in the request.
	/// </summary>
	public bool achieve_state_off = false;
	/// <summary>
	/// When true, setParamExtension does not copy the item list into OwnerProfileManager, and the
	/// flag is also sent as 0 or 1 in the request.
	/// </summary>
	public bool item_list_off = false;

	/// <summary>
	/// Handle of the running wait coroutine, so that a new check can stop the old one; it is set to
	/// null once the dialog has been shown.
	/// </summary>
	Coroutine _checkLoading = null;

    #region API

    /// <summary>
    /// The Contains check adds this data type to HiddenLoadingList only once, however often Load
    /// runs, and it does so before base.Load starts the request.
    /// </summary>
    public override void Load()
	{
		if (!ILoadStreamingAssets.HiddenLoadingList.Contains(typeof(JsonData_OwnerProfile)))
        {
            ILoadStreamingAssets.HiddenLoadingList.Add(typeof(JsonData_OwnerProfile));
        }
		base.Load();
	}

	#region ILoadNlib
	protected override bool isLoadingDialogView()
	{
		return false;
	}

	/// <summary>
	/// Nlibエラー
	/// </summary>
	/// <param name="message"></param>
	public override void OnError(object message)
	{
		Debug.LogWarning("LoadJsons_OwnerProfile.OnError\n{0}", message);
		base.OnError(message);
	}



	/// <summary>
	/// Nlibロード完了時
	/// </summary>
	public override void OnLoad()
	{
		// ミッションフラグ
		// インターバル対象外ならflagが戻っていたりする
		QueboxCollection.createQueboxAndAddQue("LoadJsons_OwnerProfile.OnLoad", () => mission_flag, () =>
		{
			checkClearMission();

			// ミッションスキル取得済みのチェックフラグ
			if (LoadJsons_OwnerProfile.GetInstance() && (LoadJsons_OwnerProfile.GetInstance() as LoadJsons_OwnerProfile).mission_skillflag)
			{
				(LoadJsons_OwnerProfile.GetInstance() as LoadJsons_OwnerProfile).mission_skillflag = false;
			}
		});

		// The footer shop info is refreshed only when the shop screen is missing or inactive.
		if (LobbyFooterController.Instance != null)
		{
			if (Lobby_Shop.getInstance() == null || Lobby_Shop.getInstance().gameObject.activeInHierarchy == false)
			{
				// ドーム配置より先にshowStateを更新する
				LobbyFooterController.Instance.ShowShopInfoIfNeeded();
			}
		}

		// base.OnLoad is called on both the empty path and the normal path.
		Dictionary<string, UserProfile> profiles = GetAll(true);
		// ownerprofile自体はmissingでしかありえない
		if (null == profiles || profiles.Count() == 0)
		{
			base.OnLoad();
			return;
		}
		// Only the first profile is used; elsewhere this class reads the same owner entry by the
		// key "0".
		UserProfile prof = profiles.First().Value;

		// Loads the character for useInventoryId only when a manager exists, no character is shown
		// and none is loading.
		if (LobbyCharacterManager.HasInstance())
		{
            if(LobbyCharacterManager.Instance.ShowChar == null)
            {
                if (!LobbyCharacterManager.Instance.IsLoading)
                {
                    if (LobbyCharacterManager.Instance.IsLoading == false)
                    {
                        LobbyCharacterManager.Instance.LoadCharacter(prof.useInventoryId);
                    }
                }
            }
		}

		// A non-zero time schedules the push at now plus that many seconds, e.g. 3600 gives a time
		// one hour ahead.
		if (prof.battleContainer.unlockRemainingTime != 0)
		{
			//ローカルプッシュの更新
			LocalPush.nextOpenedTime = System.DateTime.Now.AddSeconds(prof.battleContainer.unlockRemainingTime);
			LocalPush.updateOpenedTime = true;
		}

		base.OnLoad();
	}

	private IEnumerator checkLoadingAfterMissionSave(string mission)
	{
		// Each start waits the full count again, even if an earlier run had been partway through
		// it.
		checkLoadingtime = checkLoadingtimeMax;

		//ローディング画面のチェック
		//ローディング画面上ものでは見た目の切り替えがあるので抑制する
		//またローディングの最中のものも動けなくなって致命的に操作する

		// ミッション画面がある
		if (Lobby_MissionList.getInstance() && Lobby_MissionList.getInstance().gameObject.activeInHierarchy)
		{
			// If the mission list is already open, the coroutine ends without showing a dialog.
			yield break;
		}

		// プレゼントボックス受け取り中
		//	Presentの受け取り直前のLobby_PresentというMonoBehaviourがActiveになるが、
		//	受け取り中は親に付いているParticleMenu非表示だけでActiveのままになる
		// Lobby_Presentを待つと余計なものが出てこない。
		if (Lobby_PresentBox.getInstance()
			&& Lobby_PresentBox.getInstance().gameObject.activeInHierarchy)
		{
			// The wait is over once the present box is gone or inactive.
			Func<bool> isOk = () =>
				null == Lobby_PresentBox.getInstance()
				|| null == Lobby_PresentBox.getInstance().gameObject
				|| false == Lobby_PresentBox.getInstance().gameObject.activeInHierarchy;

			while (isOk() == false)
			{
				yield return true;
			}
		}
		else
		{
			// ロビーメニュー待機
			while (Lobby.getInstance() == null)
			{
				yield return true;
			}
			// After the lobby exists, waits for all lobby progress to finish and then for a home
			// screen whose menu is not hidden.
			while(LLState_Lobby.isProgressFinishAll() == false)
			{
				yield return true;
			}
			while (Lobby_Home.getInstance() == null || Lobby_Home.getInstance().isHideMenu)
			{
				yield return true;
			}
		}

		// A load or a visible mask pauses the count without resetting it; starting from 45, the
		// 45th clear pass brings it to 0 and leaves the loop.
		while (true)
		{
			//	他の画面のアクティブをチェック
			while (LoadBase.isLoading()
				|| (ScreenMaskController.getInstance() && ScreenMaskController.getInstance().gameObject.activeInHierarchy)
				)
			{
				yield return true;
			}

			// LoadJsons_OwnerProfile.OnLoad 描画遅延発生件数
			if (--checkLoadingtime <= 0)
			{
				break;
			}
			yield return true;
		}

		// Uses the text captured when the coroutine started, then clears the handle.
		showMissinUpdateDialog(mission);
		_checkLoading = null;
		yield return true;
	}

	/// <summary>
	/// ミッションクリアのチェック
	/// </summary>
	private void checkClearMission()
	{
		// チュートリアルならプレゼントの得印を更新を行わない
		if (!APEvent_PlayerGuide.isHomeTutorial_BattleEnd())
		{
			return;
		}
		//マイページ内でミッションの出現チェックを行うがクリアを叩く場合の反応リストアップのため動作にスキップをつける
		if (ParameterUserProfile.isJumpToTitle())
		{
			return;
		}

		// The text has one line for each cleared id that is not in the saved notified lists, so an
		// empty string means there is nothing new.
		mission = Get("0").getClearStateMissionString();

		// ミッションクリアがあった場合
		if (!string.IsNullOrEmpty(mission))
		{
			// Stopping the earlier coroutine keeps at most one dialog pending, and it then waits
			// again with the newest text.
			if (_checkLoading != null)
			{
				StopCoroutine(_checkLoading);
			}
			_checkLoading = StartCoroutine(checkLoadingAfterMissionSave(mission));
		}
	}
	#endregion

	#region json書き換え
	/// <summary>
	/// インターバル処理の復帰フラグ
	/// </summary>
	public static void ReleaseFlag()
	{
		// Changes the flag only once an instance exists and has loaded; otherwise the call does
		// nothing.
		if (LoadJsons_OwnerProfile.GetInstance() && LoadJsons_OwnerProfile.GetInstance().isLoaded())
		{
			(LoadJsons_OwnerProfile.GetInstance() as LoadJsons_OwnerProfile).mission_flag = true;
		}
	}

	/// <summary>
	/// インターバル処理のスキル取得タイミングのフラグ
	/// </summary>
	public static void SkillCheckFlag(bool sflag = false)
	{
		// Uses the same guard as ReleaseFlag, and calling it with no argument clears the flag.
		if (LoadJsons_OwnerProfile.GetInstance() && LoadJsons_OwnerProfile.GetInstance().isLoaded())
		{
			(LoadJsons_OwnerProfile.GetInstance() as LoadJsons_OwnerProfile).mission_skillflag = sflag;
		}
	}
	#endregion

	/// <summary>
	/// ミッションクリア通知
	/// </summary>
	/// <param name="mission"></param>
	private void showMissinUpdateDialog(string mission)
	{
		// Lobby.getInstance() is dereferenced here, so the lobby must exist when the dialog opens.
		Transform parent = Lobby.getInstance().transform;

		// Both buttons first store the current cleared ids as notified, and open also switches the
		// lobby to the mission list.
		Action open = () =>
		{
			MissinSaveStore();
			APEvent_Lobby_ChildBase.changeState(typeof(LLState_Lobby_MissionList), true);
		};

		Action cancel = () =>
		{
			MissinSaveStore();
		};

		// The mission text goes to the dialog as the only element of the argument array.
		DialogController.Show(parent, "LoadJsons_OwnerProfile.OnLoad.OnMissin", 
			open, cancel, new object[] { mission });
	}
	#endregion

	public override string getMyApiName()
	{
		return ApiTarget.Name.GetUserData.ToString();
	}

	/// <summary>
	/// 数値の変換を行う
	/// </summary>
	/// <param name="val"></param>
	protected override void setParamExtension(ref ISetting val)
	{
		// Caches the parsed profile and publishes it to ParameterUserProfile and Purchase before
		// the base class handles the value.
		userProfile = val as UserProfile;

		ParameterUserProfile.OwnerProfile = userProfile;
		Purchase.PeriodPaymentPrice		= userProfile.periodPaymentPrice;

        // These copies follow the same off flags that getNlibPostParameter sends, and the item
        // list is copied into a new List.
        if (!achieve_state_off && OwnerProfileManager.getInstance())
        {
			OwnerProfileManager.getInstance().achieveStates = userProfile.achieveStates;
        }
        if (!item_list_off && OwnerProfileManager.getInstance() && userProfile.userItemList != null)
        {
			OwnerProfileManager.getInstance().userItemList = userProfile.userItemList.ToList();
        }

        base.setParamExtension(ref val);
	}

	protected override Dictionary<string, object> getNlibPostParameter()
    {
        // Booleans are sent as integers, e.g. achieve_state_off true goes out as achieve_state_off
        // = 1.
        Dictionary<string, object> _params = new Dictionary<string, object>();
        _params.Add("achieve_state_off", (achieve_state_off) ? 1 : 0);
        _params.Add("item_list_off",     (item_list_off)     ? 1 : 0);

        return _params;
    }

    #region Save
    /// <summary>
    /// Marks the owner's current clearStateMissionIds as notified, and the overload it calls then
    /// also saves the limited ids.
    /// </summary>
    public static void MissinSaveStore()
	{
		SaveData_Mission s = new SaveData_Mission();
		s.clearStateMissionIds = LoadJsons_OwnerProfile.GetInstance().Get("0").clearStateMissionIds;
		MissinSaveStore(s);
	}

	public static void MissinSaveStore(SaveData_Mission s)
	{
		// With no save instance the store is skipped without a message, but DailyMissinSaveStore
		// still runs afterwards.
		SaveGame _missinSaveInstance = missinSaveInstance;
		if (_missinSaveInstance != null)
		{
			_missinSaveInstance.Store(s);
		}

		//下にしないと描画のキャンセルタイミングにずれが出て表示がバグる
		DailyMissinSaveStore();
	}

	/// <summary>
	/// Logs an error and returns null when no save instance exists; checkClearStateMissionExcept
	/// treats null as nothing notified.
	/// </summary>
	public static SaveData_Mission MissinSaveRead()
	{
		SaveGame _missinSaveInstance = missinSaveInstance;
		if (_missinSaveInstance != null)
		{
			return _missinSaveInstance.Read<SaveData_Mission>();
		}

		Debug.LogError("MissinSaveRead error @ Missing");
		return null;
	}

	public static void MissinSaveDelete()
	{
		SaveGame _missinSaveInstance = missinSaveInstance;
		if (_missinSaveInstance != null)
		{
			_missinSaveInstance.Delete<SaveData_Mission>();
		}
	}

	#region 期間限定ミッション

	/// <summary>
	/// Saves clearStateLimitMissionIds of profile "0" as the notified limited mission ids.
	/// </summary>
	public static void DailyMissinSaveStore()
	{
		SaveData_DailyMission s = new SaveData_DailyMission();
		s.clearStateMissionIds = LoadJsons_OwnerProfile.GetInstance().Get("0").clearStateLimitMissionIds;
		DailyMissinSaveStore(s);
	}

	public static void DailyMissinSaveStore(SaveData_DailyMission s)
	{
		SaveGame _missinSaveInstance = missinSaveInstance;
		if (_missinSaveInstance != null)
		{
			_missinSaveInstance.Store(s);
		}
	}

	/// <summary>
	/// Logs the same message as MissinSaveRead and returns null when no save instance exists.
	/// </summary>
	public static SaveData_DailyMission DailyMissinSaveRead()
	{
		SaveGame _missinSaveInstance = missinSaveInstance;
		if (_missinSaveInstance != null)
		{
			return _missinSaveInstance.Read<SaveData_DailyMission>();
		}

		Debug.LogError("MissinSaveRead error @ Missing");
		return null;
	}

	public static void DailyMissinSaveDelete()
	{
		SaveGame _missinSaveInstance = missinSaveInstance;
		if (_missinSaveInstance != null)
		{
			_missinSaveInstance.Delete<SaveData_DailyMission>();
		}
	}
	#endregion

	/// <summary>
	/// Read on every call, so each store, read or delete uses whatever BackGroundFrame returns at
	/// that moment.
	/// </summary>
	private static SaveGame missinSaveInstance
	{
		get { return BackGroundFrame.getSaveInstance(); }
	}

	#endregion

	#region debug get
	/// <summary>
	/// Inspector context menu action that clears both saved notified lists, so every cleared
	/// mission is reported again.
	/// </summary>
	[UnityEngine.ContextMenu("debugMissingSaveDelete")]
	private void debugMissingSaveDelete()
	{
		MissinSaveDelete();
		DailyMissinSaveDelete();
	}

	#endregion

	#region キャッシュアクセッサ
	/// <summary>
	/// Profile last set by setParamExtension, kept serialized so that it shows in the inspector.
	/// </summary>
	[SerializeField] private UserProfile userProfile;
    #endregion
}
