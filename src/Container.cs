/*
 * Drives the lobby's battle-container screen from a step machine in updateControll. It waits for
 * the lobby to finish loading, then fetches the gacha list, waits for six container prefabs to
 * register and for the owner profile to reload, and only then lays out the five container buttons
 * and spawns their 3D models. Buttons, prefabs and the dialog template arrive through the Attach_
 * handlers, so slot indices follow the order in which they register. Taps either open a
 * ContainerDialogItem or call Lottery, whose server reply leads to the container result state.
 * Each ExecuteLock on the lobby footer is paired with IsChangeLock = true, and each ExecuteUnLock
 * with IsChangeLock = false.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Container : UIControllBase
{
	/// <summary>
	/// Compared as ints against battleContainerStatus_1..4, so Lock means 0 and Unlock means 1.
	/// </summary>
	public enum ContainerStatus
	{
		Lock,
		Unlock
	}

	/// <summary>
	/// Usual path: Init, GetData, GetDataWait, ContainerInit, then ContainerListWait and
	/// ContainerList. From ContainerInit the machine can branch to ContainerAnimInit and
	/// ContainerAnimWait, and a tap can lead to ContainerDialog. ContainerTutorial does nothing in
	/// updateControll.
	/// </summary>
	public enum ContainerStep
	{
		Init,
		GetData,
		GetDataWait,
		ContainerInit,
		ContainerListWait,
		ContainerList,
		ContainerDialog,
		ContainerAnimInit,
		ContainerAnimWait,
		ContainerTutorial
	}

	/// <summary>
	/// CheckContainerObjectsCoroutine waits until this many prefabs are registered;
	/// ChangeContainerModel looks up six prefab keys.
	/// </summary>
	private readonly int CONTAINEROBJECTS_MAX = 6;
	/// <summary>
	/// The same key switches the screen mask on before the get animation and off when
	/// ContainerAnimWait ends.
	/// </summary>
	private readonly string MaskKey = "GetNewContainer";
	/// <summary>
	/// The {0} slot takes the two-digit position built with "{0:00}", so index 2 gives
	/// "con_get_pos02_ready".
	/// </summary>
	private readonly string readyAnimName = "con_get_pos{0}_ready";
	/// <summary>
	/// {0} is the two-digit position and {1} is rareKey; index 1 with rareKey "01" gives
	/// "con_get_pos01_01".
	/// </summary>
	private readonly string getAnimName = "con_get_pos{0}_{1}";
	/// <summary>
	/// ChangeContainerModel sets this to "01" when the newly obtained container's type is 4 or
	/// higher.
	/// </summary>
	private string rareKey = "00";
	[SerializeField]
	private ContainerStep containerStep;
	[SerializeField]
	private ContainerDialogItem dialogItem;
	/// <summary>
	/// Template handed to ContainerDialogItem.CreateContainerDialog; set by Attach_ContainerDialog.
	/// </summary>
	private GameObject containerDialog;
	/// <summary>
	/// Indices 0 to 3 are the four battle-container slots and index 4 is the special slot
	/// (SetRemainingTime reads [4]).
	/// </summary>
	private List<GameObject> containerButtons = new List<GameObject>();
	/// <summary>
	/// Filled by Attach_ContainerPrefab, keyed by the telegram Parameter; ChangeContainerModel
	/// instantiates from these entries.
	/// </summary>
	private Dictionary<string, GameObject> containerObjects = new Dictionary<string, GameObject>();
	/// <summary>
	/// Instances spawned by ChangeContainerModel; ClearContainerModel destroys them and empties the
	/// list.
	/// </summary>
	private List<GameObject> dispContainerObjects = new List<GameObject>();
	private List<GachaSettingData> gachaList = new List<GachaSettingData>();
	private bool bReceivesFailure;
	/// <summary>
	/// Set to true by UpdateUserProfileCorutine and polled by the GetDataWait step; GetData resets
	/// it.
	/// </summary>
	private bool getUserProfile;
	/// <summary>
	/// Set by Event_Warning so that a GachaResult arriving after a warning is ignored.
	/// </summary>
	private bool isApiError;
	private GachaMainResult ContainerResultValue;
	/// <summary>
	/// Cached unlock countdown in seconds. SetRemainingTime refreshes it only while it is positive,
	/// so once it reaches 0 it stays there until ContainerInit reads BC_RemainingTime again.
	/// </summary>
	private float remainingTime;
	private UILabel stockText;
	/// <summary>
	/// Slot position of a newly obtained container, copied from
	/// BackGroundFrame.IndexGetNewContainerPlace.
	/// </summary>
	private int index;
	/// <summary>
	/// Animator state captured before the ready animation; ContainerAnimWait ends when the animator
	/// is back in a state with the same hash.
	/// </summary>
	private AnimatorStateInfo CurrentState;
	/// <summary>
	/// The guard flag, guide id and callback shared with Coroutine_CallActive_GuideWait; the flag
	/// stops the guide coroutine from being started again every frame.
	/// </summary>
	private bool mCCAGWFlag;
	private string mCCAGWGuide;
	private System.Action mCCAGWAction;
	private bool mLockLotteryButton;

	/// <summary>
	/// Set by Lottery to the gacha entry for the opened slot, then passed to
	/// LLState_Lobby_ContainerResult.
	/// </summary>
	public GachaSettingData m_ContainerSettingValue { get; private set; }

	public ContainerStep Step
	{
		get { return containerStep; }
		set { containerStep = value; }
	}

	/// <summary>
	/// Every enable restarts the machine at Init, so the data and layout are loaded again. On the
	/// first enable no buttons are registered yet, so the clear does nothing.
	/// </summary>
	private void OnEnable()
	{
		ClearContainerButton();
		containerStep = ContainerStep.Init;
	}

	/// <summary>
	/// OnContainerButton1 to 4 act only in the ContainerList step and pass a 1-based slot number.
	/// InitContainerButton binds them by building the method name as a string, so renaming them
	/// breaks that binding.
	/// </summary>
	private void OnContainerButton1()
	{
		if (containerStep != ContainerStep.ContainerList) { return; }
		SystemBase<AudioManager2>.Instance.ReqSE("SYS_WIND_OPEN");
		CreateContainerDialog(1);
	}

	private void OnContainerButton2()
	{
		if (containerStep != ContainerStep.ContainerList) { return; }
		SystemBase<AudioManager2>.Instance.ReqSE("SYS_WIND_OPEN");
		CreateContainerDialog(2);
	}

	private void OnContainerButton3()
	{
		if (containerStep != ContainerStep.ContainerList) { return; }
		SystemBase<AudioManager2>.Instance.ReqSE("SYS_WIND_OPEN");
		CreateContainerDialog(3);
	}

	private void OnContainerButton4()
	{
		if (containerStep != ContainerStep.ContainerList) { return; }
		SystemBase<AudioManager2>.Instance.ReqSE("SYS_WIND_OPEN");
		CreateContainerDialog(4);
	}

	/// <summary>
	/// Takes a 0-based index with no step check and is used by the get animation, so index 2 opens
	/// the dialog for slot 3.
	/// </summary>
	private void OnContainerButton(int _idx)
	{
		CreateContainerDialog(_idx + 1);
	}

	/// <summary>
	/// Gacha type 2 opens battle slot n; in Lottery, num 1 to 4 selects battleContainer_1 to _4.
	/// </summary>
	private void OnContainerOpenButton1()
	{
		if (containerStep != ContainerStep.ContainerList) { return; }
		Lottery(2, 1);
	}

	private void OnContainerOpenButton2()
	{
		if (containerStep != ContainerStep.ContainerList) { return; }
		Lottery(2, 2);
	}

	private void OnContainerOpenButton3()
	{
		if (containerStep != ContainerStep.ContainerList) { return; }
		Lottery(2, 3);
	}

	private void OnContainerOpenButton4()
	{
		if (containerStep != ContainerStep.ContainerList) { return; }
		Lottery(2, 4);
	}

	/// <summary>
	/// The special slot uses type 0 and num 0, which picks the -1 placeholder in Lottery's list. It
	/// is refused during the tutorial.
	/// </summary>
	private void OnContainerOpenButton5()
	{
		if (containerStep != ContainerStep.ContainerList) { return; }
		if (Account.IsTutorial) { return; }
		Lottery(0, 0);
	}

	/// <summary>
	/// Only overflow_cardbox builds a message, so only it shows a dialog; the other failure
	/// statuses just set the flag. The message text is split on commas, and piece [2] becomes the
	/// button label while [0] and [1] are shown as the dialog text; fewer than three pieces would
	/// throw.
	/// </summary>
	private void OnDataStatus(int status)
	{
		string[] messages = null;

		switch ((LoadJsons_ReceiptPresent.DataStatus)status)
		{
		case LoadJsons_ReceiptPresent.DataStatus.no_present:
			bReceivesFailure = true;
			break;
		case LoadJsons_ReceiptPresent.DataStatus.received_present:
			bReceivesFailure = true;
			break;
		case LoadJsons_ReceiptPresent.DataStatus.overflow_cardbox:
			messages = Messages.get(base.transform, "ReceiptPresent.OverflowCardBox").Split(',');
			bReceivesFailure = true;
			break;
		default:
			bReceivesFailure = false;
			break;
		}

		if (messages != null && bReceivesFailure)
		{
			var directors = new Dictionary<DialogController.selector, DialogController.Customize>();
			directors.Add(DialogController.selector.middle_left, new DialogController.Customize
			{
				text = messages[2],
				action = delegate
				{
					DialogController.setActive(false, null);
				}
			});
			DialogController.setActive(new string[] { messages[0], messages[1] }, directors);
		}
	}

	/// <summary>
	/// Hands the record to the list item and switches on its panelVertex.systemWidgetEnabled.
	/// </summary>
	private void SettingList(BattleRecordOne data, BattleRecordListItem item)
	{
		item.SetBattleRecordData(data);
		item.panelVertex.systemWidgetEnabled = true;
	}

	/// <summary>
	/// Any earlier loader component on the lobby object is destroyed before a new one is added, so
	/// only the newest request reports to OnFinishGetGachaList.
	/// </summary>
	private void GetGachaList()
	{
		var od = ((Component)LocationEntityBase<Lobby>.getInstance()).GetComponent<LoadJsons_GetGachaList>();
		if (od) { GameObject.Destroy(od); }
		var load = ((Component)LocationEntityBase<Lobby>.getInstance()).gameObject.AddComponent<LoadJsons_GetGachaList>();
		load.onFinish = OnFinishGetGachaList;
	}

	/// <summary>
	/// Replaces the list, then continues the load chain: wait for prefabs, then reload the profile.
	/// </summary>
	private void OnFinishGetGachaList(List<GachaSettingData> gl)
	{
		gachaList = gl;
		Start_CheckContainerObjects();
	}

	/// <summary>
	/// Scans the whole list with no early exit, so if ids repeat the last match wins; returns null
	/// when nothing matches.
	/// </summary>
	public GachaSettingData GetGachaSettingData(int gachaId)
	{
		GachaSettingData res = null;
		foreach (var g in gachaList) {
			if (g.gachaId == gachaId) {
				res = g;
			}
		}
		return res;
	}

	/// <summary>
	/// Maps slot 1 to 4 to the id stored in the profile and returns the first entry with that id.
	/// Any other slot leaves id at 0, which matches only an entry whose gachaId is 0.
	/// </summary>
	public GachaSettingData GetGachaSetting(int containerid)
	{
		int id = 0;

		switch (containerid)
		{
		case 1:
			id = ParameterUserProfile.OwnerProfile.battleContainer.battleContainer_1;
			break;
		case 2:
			id = ParameterUserProfile.OwnerProfile.battleContainer.battleContainer_2;
			break;
		case 3:
			id = ParameterUserProfile.OwnerProfile.battleContainer.battleContainer_3;
			break;
		case 4:
			id = ParameterUserProfile.OwnerProfile.battleContainer.battleContainer_4;
			break;
		}

		foreach(var g in gachaList) {
			if (id == g.gachaId) {
				return g;
			}
		}

		return null;
	}

	private void GetUserProfile()
	{
		// The coroutine runs on the BackGroundFrame instance, so disabling this component does not
		// stop it.
		LocationEntityBase<BackGroundFrame>.getInstance().StartCoroutine(UpdateUserProfileCorutine());
	}

	/// <summary>
	/// Polls once per frame until the OwnerProfileManager exists and reports its reload finished,
	/// then until LobbyBackGround3D exists, and only then raises getUserProfile.
	/// </summary>
	private IEnumerator UpdateUserProfileCorutine()
	{
		// OwnerProfile更新
		OwnerProfileManager.Reload(OwnerProfileManager.reloadtype.ownerprofile_noachive);
		while (true)
		{
			if (LocationEntityBase<OwnerProfileManager>.getInstance() != null)
			{
				if (LocationEntityBase<OwnerProfileManager>.getInstance().isFinishReload())
				{
					break;
				}
			}
			yield return true;
		}
		// 3D待機
		while (true)
		{
			if (SingletonByMonoBehaviour<LobbyBackGround3D>.HasInstance())
			{
				break;
			}
			yield return true;
		}
		getUserProfile = true;
	}

	private void Start_CheckContainerObjects()
	{
		LocationEntityBase<BackGroundFrame>.getInstance().StartCoroutine(CheckContainerObjectsCoroutine());
	}

	/// <summary>
	/// If fewer than six prefabs ever register, the chain stops here and the GetDataWait step keeps
	/// waiting.
	/// </summary>
	private IEnumerator CheckContainerObjectsCoroutine()
	{
		// コンテナオブジェクトのリソース読み込み待機
		while (true)
		{
			if (containerObjects.Count >= CONTAINEROBJECTS_MAX) { break; }
			yield return new WaitForEndOfFrame();
		}
		GetUserProfile();
	}

	public void Lottery(int type, int num)
	{
		// Stays set until GachaResult runs or a warning arrives. Until then, repeated taps are
		// ignored.
		if (mLockLotteryButton) { return; }
		SystemBase<AudioManager2>.Instance.ReqSE("SYS_ENTER");
		mLockLotteryButton = true;
		SystemBase<LobbyFooterController>.Instance.ExecuteLock();
		ParameterUserProfile.instance.IsChangeLock = true;
		isApiError = false;
		// The loader is configured and given its callbacks right after it is created; GachaResult
		// or Event_Warning later releases mLockLotteryButton.
		var load = ((Component)LocationEntityBase<Lobby>.getInstance()).gameObject.ReAddingComponent<LoadJsons_GachaMain>();
		load.gacha_type = type;
		load.container_num = num;
		load.onFinish = GachaResult;
		load.onWarning = Event_Warning;

		BattleContainerData boxData = ParameterUserProfile.OwnerProfile.battleContainer;
		// Entry 0 is a -1 placeholder so that num 1 to 4 index their own slots; num outside 0 to 4
		// throws.
		List<int> boxList = new List<int>(){
			-1,
			boxData.battleContainer_1,
			boxData.battleContainer_2,
			boxData.battleContainer_3,
			boxData.battleContainer_4
		};
		m_ContainerSettingValue = GetGachaSettingData(boxList[num]);
		if (Account.IsTutorial)
		{
			// A tutorial step is recorded on each Lottery call made during the tutorial.
			Account.AddTutorialStep(Account.TutorialStep.BattleContainerOpen);
		}
	}

	private void Event_Warning(LoadJsons_GachaMain.DataStatus status)
	{
		// Both paths restart the full load from Init; under_cost shows no message and flags no API
		// error.
		if (status == LoadJsons_GachaMain.DataStatus.under_cost)
		{
			containerStep = ContainerStep.Init;
			mLockLotteryButton = false;
			return;
		}
		// Any other status shows its warning and sets isApiError, so a GachaResult that still
		// arrives is dropped.
		LoadJsons_GachaMain.WarningMessage(status);
		isApiError = true;
		containerStep = ContainerStep.Init;
		mLockLotteryButton = false;
	}

	/// <summary>
	/// The lock is released before the error check, so taps work again after either outcome. On
	/// success the profile and monsters reload, and the mask transition calls Event_ContainerResult
	/// by name through an EventDelegate, so that method must keep its name.
	/// </summary>
	private void GachaResult(GachaMainResult val)
	{
		mLockLotteryButton = false;
		if (isApiError) { return; }
		ContainerResultValue = val;
		OwnerProfileManager.Reload(OwnerProfileManager.reloadtype.ownerprofile_noachive);
		MonsterManager.Reload(false);
		OneTimeMaskManager.InMask(typeof(LLState_Lobby_GachaResult), 0.0f, null, new EventDelegate(this, "Event_ContainerResult"));
	}

	/// <summary>
	/// Removes the lobby models before switching to the result state, and keeps the footer locked
	/// while that state runs.
	/// </summary>
	private void Event_ContainerResult()
	{
		ClearContainerModel();
		BackGroundFrame.additive_state = new LLState_Lobby_ContainerResult(ContainerResultValue, m_ContainerSettingValue, false);
		APEvent_Lobby_ChildBase.changeState(typeof(LLState_Lobby_ContainerResult), true);
		SystemBase<LobbyFooterController>.Instance.ExecuteLock();
		ParameterUserProfile.instance.IsChangeLock = true;
	}

	/// <summary>
	/// Registration order fixes each button's slot index. Triggers are wired once the fifth button
	/// arrives, because InitContainerButton needs all five slots.
	/// </summary>
	protected void Attach_ContainerButton(VALVORIASendMessageTelegram arg)
	{
		containerButtons.Add(arg.gameObject);

		if (containerButtons.Count >= 5)
		{
			InitContainerButton();
		}
	}

	protected void Attach_ContainerPrefab(VALVORIASendMessageTelegram arg)
	{
		// Dictionary.Add throws if two prefabs register with the same Parameter.
		containerObjects.Add(arg.Parameter, arg.gameObject);
	}

	protected void Attach_ContainerDialog(VALVORIASendMessageTelegram arg)
	{
		containerDialog = arg.gameObject;
	}

	/// <summary>
	/// num is 1-based. A dialog opens only when none is open, num is within
	/// maxBattleContainerStockNum, and the slot holds a positive id. For example, with a stock
	/// limit of 2, num 3 does nothing.
	/// </summary>
	protected void CreateContainerDialog(int num)
	{
		BattleContainerData boxData = ParameterUserProfile.OwnerProfile.battleContainer;
		List<int> boxList = new List<int>(){
			boxData.battleContainer_1,
			boxData.battleContainer_2,
			boxData.battleContainer_3,
			boxData.battleContainer_4
		};

		if (dialogItem == null && num <= boxData.maxBattleContainerStockNum && boxList[num - 1] > 0)
		{
			dialogItem = ContainerDialogItem.CreateContainerDialog(containerDialog, this);
			dialogItem.SetDialog(num);
			containerStep = ContainerStep.ContainerDialog;
		}
	}

	/// <summary>
	/// Every button's btn_open gets OnContainerOpenButton{i+1}, so i = 4 binds
	/// OnContainerOpenButton5. btn_non and btn_unlock get OnContainerButton{i+1} only for slots
	/// below the stock limit. The built names must match handlers that exist.
	/// </summary>
	protected void InitContainerButton()
	{
		BattleContainerData boxData = ParameterUserProfile.OwnerProfile.battleContainer;
		for (int i = 0; i < containerButtons.Count; i++)
		{
			GameObject g = containerButtons[i];

			Transform t = g.transform.FindChild("container_01/btn_open");
			if (t) { AddEventTrigger(t.gameObject, this, "OnContainerOpenButton" + (i + 1), "onClick"); }

			if (i < boxData.maxBattleContainerStockNum)
			{
				t = g.transform.FindChild("container_01/btn_non");
				if (t) { AddEventTrigger(t.gameObject, this, "OnContainerButton" + (i + 1), "onClick"); }

				t = g.transform.FindChild("container_01/btn_unlock");
				if (t) { AddEventTrigger(t.gameObject, this, "OnContainerButton" + (i + 1), "onClick"); }
			}
		}
	}

	/// <summary>
	/// Puts each button in its blank look: only btn_non is shown, with its labels emptied.
	/// </summary>
	protected void ClearContainerButton()
	{
		for (int i = 0; i < containerButtons.Count; i++)
		{
			GameObject g = containerButtons[i];
			Transform t_open = g.transform.FindChild("container_01/btn_open");
			Transform t_non = g.transform.FindChild("container_01/btn_non");
			Transform t_lock = g.transform.FindChild("container_01/btn_unlock");

			if (null != t_open) { t_open.gameObject.SetActive(false); }
			if (null != t_lock) { t_lock.gameObject.SetActive(false); }

			if (null != t_non)
			{
				t_non.gameObject.SetActive(true);
				UILabel[] t_labels = t_non.GetComponentsInChildren<UILabel>();
				foreach (UILabel label in t_labels) { label.text = string.Empty; }
			}
		}
	}

	/// <summary>
	/// Slots 0 to 3 follow battleContainer and any later button is the special slot. Each battle
	/// slot first shows all three buttons and then hides the ones that do not apply.
	/// </summary>
	protected void ChangeContainerButton()
	{
		BattleContainerData boxData = ParameterUserProfile.OwnerProfile.battleContainer;
		List<int> boxList = new List<int>(){
			boxData.battleContainer_1,
			boxData.battleContainer_2,
			boxData.battleContainer_3,
			boxData.battleContainer_4
		};
		List<int> boxStList = new List<int>(){
			boxData.battleContainerStatus_1,
			boxData.battleContainerStatus_2,
			boxData.battleContainerStatus_3,
			boxData.battleContainerStatus_4
		};

		for (int i = 0; i < containerButtons.Count; i++)
		{
			GameObject g = containerButtons[i];
			Transform t_open = g.transform.FindChild("container_01/btn_open");
			Transform t_non = g.transform.FindChild("container_01/btn_non");
			Transform t_lock = g.transform.FindChild("container_01/btn_unlock");

			if (i < boxList.Count)
			{
				if (null != t_open) { t_open.gameObject.SetActive(true); }
				if (null != t_lock) { t_lock.gameObject.SetActive(true); }
				if (null != t_non) { t_non.gameObject.SetActive(true); }

				GachaSettingData data = GetGachaSettingData(boxList[i]);

				// A slot whose id has no gacha entry shows only the empty btn_non.
				if (data == null)
				{
					if (null != t_open) { t_open.gameObject.SetActive(false); }
					if (null != t_lock) { t_lock.gameObject.SetActive(false); }
					if (null != t_non)
					{
						UILabel[] t_labels = t_non.GetComponentsInChildren<UILabel>();
						foreach (UILabel label in t_labels) { label.text = string.Empty; }
					}
					continue;
				}

				switch (boxStList[i])
				{
				case (int)ContainerStatus.Lock:
					if (null != t_open) { t_open.gameObject.SetActive(false); }

					// ロック解除ボタン　ここから
					if (i == boxData.unlockTargetNum - 1)
					{
						if (null != t_non) { t_non.gameObject.SetActive(false); }
						if (null != t_lock)
						{
							UILabel label_num = t_lock.GetComponentFromTarget<UILabel>("Labe_num");
							if (null != label_num)
							{
								// unlockRemainingTime is in seconds, so 3725 shows as "1:02:05".
								System.TimeSpan ts = new System.TimeSpan(0, 0, boxData.unlockRemainingTime);
								label_num.text = string.Format("{0}", string.Format("{0}:{1:d2}:{2:d2}", ts.Hours, ts.Minutes, ts.Seconds));
							}

							UILabel label_time = t_lock.GetComponentFromTarget<UILabel>("Labe_time");
							if (null != label_time) { label_time.text = "Time"; }
						}
					}
					else
					{
						if (null != t_lock) { t_lock.gameObject.SetActive(false); }
						if (null != t_non)
						{
							UILabel label_num = t_non.GetComponentFromTarget<UILabel>("Labe_num");
							if (null != label_num)
							{
								// TimeSpan.Hours drops whole days, so 90000 seconds would read
								// "1:00:00"; values of a day or more are therefore shown as
								// "24:00:00".
								if (data.unlockNeedTime >= 86400)
								{
									label_num.text = "24:00:00";
								}
								else
								{
									System.TimeSpan ts = new System.TimeSpan(0, 0, data.unlockNeedTime);
									label_num.text = string.Format("{0}", string.Format("{0}:{1:d2}:{2:d2}", ts.Hours, ts.Minutes, ts.Seconds));
								}
							}

							UILabel label_time = t_non.GetComponentFromTarget<UILabel>("Labe_time");
							if (null != label_time) { label_time.text = "Time"; }
						}
					}
					break;
				// An unlocked slot shows only btn_open. A status that is neither Lock nor Unlock
				// leaves all three buttons active.
				case (int)ContainerStatus.Unlock:
					if (null != t_non) { t_non.gameObject.SetActive(false); }
					if (null != t_lock) { t_lock.gameObject.SetActive(false); }

					if (Account.IsBattleContainerUnLock && i == 0)
					{
						Account.AddTutorialStep(Account.TutorialStep.BattleContainerUnLock);
					}
					break;
				}
			}
			else
			{
				// チュートリアル
				if (Account.IsTutorial)
				{
					if (null != t_open) { t_open.gameObject.SetActive(false); }
					if (null != t_lock) { t_lock.gameObject.SetActive(false); }
					if (null != t_non) { t_non.gameObject.SetActive(true); }
					// This returns instead of continuing, so no later button is processed during
					// the tutorial.
					return;
				}

				GameObject gLabel = GameObjectExtension.FindGameObject(g, "stock");
				// The special slot offers btn_open while spContainerCnt is positive; otherwise it
				// shows btn_non with the SC_RemainingTime countdown.
				if (ParameterUserProfile.OwnerProfile.spContainerCnt > 0)
				{
					if (null != t_open) { t_open.gameObject.SetActive(true); }
					if (null != t_lock) { t_lock.gameObject.SetActive(false); }
					if (null != t_non) { t_non.gameObject.SetActive(false); }
				}
				else
				{
					if (null != t_open) { t_open.gameObject.SetActive(false); }
					if (null != t_lock) { t_lock.gameObject.SetActive(false); }
					if (null != t_non) { t_non.gameObject.SetActive(true); }
					UILabel label_num = null != t_non ? t_non.GetComponentFromTarget<UILabel>("Labe_num") : null;
					if (null != label_num)
					{
						System.TimeSpan ts = new System.TimeSpan(0, 0, (int)ParameterUserProfile.SC_RemainingTime);
						label_num.text = string.Format("{0}", string.Format("{0}:{1:d2}:{2:d2}", ts.Hours, ts.Minutes, ts.Seconds));
					}
				}

				if (gLabel != null)
				{
					gLabel.SetActive(true);
					// The stock label is kept in stockText so that SetRemainingTime can refresh
					// the count every frame.
					stockText = gLabel.GetComponentInChildren<UILabel>();
					stockText.text = "{0}/{1}".Replacement(ParameterUserProfile.OwnerProfile.spContainerCnt, ParameterUserProfile.OwnerProfile.maxSpContainerCnt);
				}
				if (null != t_non)
				{
					UILabel labelTime = t_non.GetComponentFromTarget<UILabel>("Labe_time");
					if (null != labelTime) { labelTime.text = "Time"; }
				}
			}
		}
	}

	/// <summary>
	/// Each button gets a model chosen by containerType. Battle slots read it from their gacha
	/// entry, where a missing entry gives 0 and so no model. The special slot uses type 1 whenever
	/// spContainerCnt is not negative.
	/// </summary>
	protected void ChangeContainerModel()
	{
		if (dispContainerObjects.Count > 0) { ClearContainerModel(); }

		BattleContainerData boxData = ParameterUserProfile.OwnerProfile.battleContainer;
		List<int> boxList = new List<int>(){
			boxData.battleContainer_1,
			boxData.battleContainer_2,
			boxData.battleContainer_3,
			boxData.battleContainer_4
		};

		List<string> containerPositions = new List<string>(){
			"Container_pos00",
			"Container_pos01",
			"Container_pos02",
			"Container_pos03",
			"Container_pos04"
		};

		for (int i = 0; i < containerButtons.Count; i++)
		{
			int containerType = 0;

			if (i < boxList.Count) {
				GachaSettingData data = GetGachaSettingData(boxList[i]);
				if (data != null) { containerType = data.containerType; }
			} else if (ParameterUserProfile.OwnerProfile.spContainerCnt >= 0) {
				containerType = 1;
			}

			GameObject container = null;

			// Types 1 to 6 map to the six registered prefab keys. The indexer throws if that
			// prefab never registered.
			switch (containerType)
			{
			case 1: container = (GameObject)Instantiate(containerObjects["Container00_01"]); break;
			case 2: container = (GameObject)Instantiate(containerObjects["Container00_00"]); break;
			case 3: container = (GameObject)Instantiate(containerObjects["Container01_00"]); break;
			case 4: container = (GameObject)Instantiate(containerObjects["Container01_01"]); break;
			case 5: container = (GameObject)Instantiate(containerObjects["Container02_00"]); break;
			case 6: container = (GameObject)Instantiate(containerObjects["Container03_00"]); break;
			}

			// If this slot holds the new container, its index is kept for the animations and the
			// place is reset to -1, so the check fires only once.
			if (BackGroundFrame.IndexGetNewContainerPlace == i)
			{
				index = BackGroundFrame.IndexGetNewContainerPlace;
				BackGroundFrame.IndexGetNewContainerPlace = -1;
				if (containerType >= 4) { rareKey = "01"; }
			}

			if (null != container)
			{
				dispContainerObjects.Add(container);
				// Each model is parented under the scene anchor for its slot and its local
				// transform is reset, so it sits exactly on the anchor.
				GameObject parent = SingletonByMonoBehaviour<LobbyBackGround3D>.Instance.GetChildren(containerPositions[i]);
				SetParent(container, parent);
				container.transform.localPosition = Vector3.zero;
				container.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
				container.transform.localScale = Vector3.one;
			}
		}

		// A new container masks the screen and saves the current animator state, which
		// ContainerAnimWait uses to detect the end. A place of -2 instead shows the no-space
		// dialog, whose button clears the room flag and the place.
		if (BackGroundFrame.IsGetNewContainer)
		{
			ScreenMaskController.setActive(true, MaskKey);
			CurrentState = SingletonByMonoBehaviour<LobbyBackGround3D>.Instance.Animator.GetCurrentAnimatorStateInfo(0);
			string i = string.Format("{0:00}", index);
			SingletonByMonoBehaviour<LobbyBackGround3D>.Instance.PlayContainerGetAnimation(readyAnimName.Replacement(i));
		}
		else if (BackGroundFrame.IndexGetNewContainerPlace == -2)
		{
			string[] messages = Messages.get(base.transform, "Lobby_Container.NotContainerSpace").Split(',');
			Dictionary<DialogController.selector, DialogController.Customize> directors = new Dictionary<DialogController.selector, DialogController.Customize>();
			directors.Add(DialogController.selector.middle_left, new DialogController.Customize
			{
				text = messages[2],
				action = delegate
				{
					BackGroundFrame.GoToContainerRoom = false;
					BackGroundFrame.IndexGetNewContainerPlace = -1;
					DialogController.setActive(false, null);
				}
			});
			DialogController.setActive(messages, directors);
		}
	}

	protected void ClearContainerModel()
	{
		if (dispContainerObjects.Count > 0)
		{
			foreach (GameObject g in dispContainerObjects)
			{
				Destroy(g);
			}
			dispContainerObjects.Clear();
		}
	}

	protected override void awakeControll()
	{
	}

	protected override void startControll()
	{
	}

	protected override void updateControll()
	{
		// Returns only when both unlock loaders exist and neither has finished loading; in every
		// other case the step machine runs.
		if (ILoadJsonUserNlib<JsonData_SetContainerUnlockTimer, JsonData_SetContainerUnlockTimer>.GetInstance() != null && !ILoadJsonUserNlib<JsonData_SetContainerUnlockTimer, JsonData_SetContainerUnlockTimer>.GetInstance().isLoaded() && ILoadJsonUserNlib<JsonData_UnlockBattleContainer, JsonData_UnlockBattleContainer>.GetInstance() != null && !ILoadJsonUserNlib<JsonData_UnlockBattleContainer, JsonData_UnlockBattleContainer>.GetInstance().isLoaded())
		{
			return;
		}

		switch (containerStep)
		{
		case ContainerStep.Init:

			// Waits until the lobby reports that its loading has ended.
			if (LocationEntityBase<Lobby>.getInstance() != null && LocationEntityBase<Lobby>.getInstance().isLobbyLoadEnd)
			{
				containerStep = ContainerStep.GetData;
			}
			break;

		// Runs for one frame only: it starts the fetch chain, locks the footer and moves straight
		// on to waiting.
		case ContainerStep.GetData:
			getUserProfile = false;
			GetGachaList();
			SystemBase<LobbyFooterController>.Instance.ExecuteLock();
			ParameterUserProfile.instance.IsChangeLock = true;
			containerStep = ContainerStep.GetDataWait;
			break;

		case ContainerStep.GetDataWait:
			if (getUserProfile) { containerStep = ContainerStep.ContainerInit; }
			break;

		case ContainerStep.ContainerInit:
			// remainingTime is loaded only while a slot is being unlocked; SetRemainingTime then
			// keeps it current.
			if (ParameterUserProfile.OwnerProfile.battleContainer.unlockTargetNum > 0) { remainingTime = ParameterUserProfile.BC_RemainingTime; }
			ChangeContainerButton();
			// ロック解除ボタンが出た瞬間は演出を入れないようにする
			if (Account.IsTutorial && !Account.IsBattleContainerUnLock) { BackGroundFrame.IsGetNewContainer = false; }
			ChangeContainerModel();
			if (BackGroundFrame.IsGetNewContainer)
			{
				BackGroundFrame.IsGetNewContainer = false;
				containerStep = ContainerStep.ContainerAnimInit;
			}
			else
			{
				containerStep = ContainerStep.ContainerListWait;
			}
			break;

		// A one-frame pass-through that releases the footer lock, except during the tutorial.
		case ContainerStep.ContainerListWait:
			containerStep = ContainerStep.ContainerList;
			if (!Account.IsTutorial)
			{
				SystemBase<LobbyFooterController>.Instance.ExecuteUnLock();
				ParameterUserProfile.instance.IsChangeLock = false;
			}
			break;

		case ContainerStep.ContainerList:
			SetRemainingTime();
			// プレイヤーガイド
			mCCAGWGuide = ".PGuide_BattleContainer";
			// The battle-container guide is queued once; mCCAGWFlag blocks a repeat until the
			// coroutine finishes. The callback unlocks the footer, and it is called at once when
			// there is no coroutine root.
			if (!APEvent_PlayerGuide.isClear(mCCAGWGuide))
			{
				if (!mCCAGWFlag)
				{
					mCCAGWFlag = true;
					mCCAGWAction = () => {
						SystemBase<LobbyFooterController>.Instance.ExecuteUnLock();
						ParameterUserProfile.instance.IsChangeLock = false;
					};
					SystemBase<LobbyFooterController>.Instance.ExecuteLock();
					ParameterUserProfile.instance.IsChangeLock = true;
					IEnumerator enm = Coroutine_CallActive_GuideWait();
					if (PlayerGuide.CorutineRoot) {
						PlayerGuide.CorutineRoot.StartCoroutine(enm);
					}
					else { mCCAGWAction(); }
				}
			}
			break;
		case ContainerStep.ContainerDialog:
			SetRemainingTime();
			if (dialogItem == null) { containerStep = ContainerStep.ContainerInit; }
			break;

		case ContainerStep.ContainerAnimInit:
			string n = string.Format("{0:00}", index);
			// For example, index 3 with rareKey "00" plays "con_get_pos03_00".
			SingletonByMonoBehaviour<LobbyBackGround3D>.Instance.PlayContainerGetAnimation(getAnimName.Replacement(n, rareKey));
			containerStep = ContainerStep.ContainerAnimWait;
			break;

		case ContainerStep.ContainerAnimWait:
			bool tap = false;
			// In the frame a touch begins, the animator jumps to "container" and the wait ends.
			if (InputByTouch.GetMouseButton(0) == 0)
			{
				tap = true;
				SingletonByMonoBehaviour<LobbyBackGround3D>.Instance.PlayContainerGetAnimation("container");
			}
			AnimatorStateInfo NowState = SingletonByMonoBehaviour<LobbyBackGround3D>.Instance.Animator.GetCurrentAnimatorStateInfo(0);
			// Ends when the animator is back in the saved state or the player tapped. The dialog
			// for the new slot then opens, through the guide if the guide is not yet cleared. If
			// CreateContainerDialog declines, the step stays here and this check runs again next
			// frame.
			if (NowState.fullPathHash == this.CurrentState.fullPathHash || tap)
			{
				ScreenMaskController.setActive(false, MaskKey);
				mCCAGWGuide = ".PGuide_BattleContainer";
				if (!APEvent_PlayerGuide.isClear(mCCAGWGuide))
				{
					if (!mCCAGWFlag)
					{
						mCCAGWFlag = true;
						mCCAGWAction = () => {
							OnContainerButton(index);
						};
						SystemBase<LobbyFooterController>.Instance.ExecuteLock();
						ParameterUserProfile.instance.IsChangeLock = true;
						IEnumerator enm = Coroutine_CallActive_GuideWait();
						if (PlayerGuide.CorutineRoot) {
							PlayerGuide.CorutineRoot.StartCoroutine(enm);
						}
					}
				}
				else
				{
					OnContainerButton(index);
				}
			}
			break;

		case ContainerStep.ContainerTutorial:
			break;
		}
	}

	/// <summary>
	/// Repeats until the guide is reported cleared, waiting while another guide is running. It then
	/// clears mCCAGWFlag so the guide can be scheduled again.
	/// </summary>
	private IEnumerator Coroutine_CallActive_GuideWait()
	{
		for (;;)
		{
			if (mCCAGWGuide == null) { break; }
			if (string.IsNullOrEmpty(mCCAGWGuide)) { break; }
			if (APEvent_PlayerGuide.isClear(mCCAGWGuide)) { break; }
			while (APEvent_PlayerGuide.IsPlayerGuideExec()) { yield return true; }
			APEvent_PlayerGuide.OnPlayerGuide(mCCAGWGuide, true,mCCAGWAction, false);
		}
		mCCAGWFlag = false;
	}

	/// <summary>
	/// Runs every frame in the list and dialog steps. It updates the unlock countdown of slot
	/// unlockTargetNum and the special slot's countdown, then the stock label.
	/// </summary>
	private void SetRemainingTime()
	{
		if (ParameterUserProfile.OwnerProfile.battleContainer.unlockTargetNum > 0)
		{
			// When the cached time reaches 0, btn_unlock is swapped for btn_open on that slot.
			if (remainingTime > 0f) { remainingTime = ParameterUserProfile.BC_RemainingTime; }
			GameObject g = containerButtons[ParameterUserProfile.OwnerProfile.battleContainer.unlockTargetNum - 1];
			Transform btn_unlock = g.transform.FindChild("container_01/btn_unlock");
			Transform btn_open = g.transform.FindChild("container_01/btn_open");
			if (remainingTime > 0f)
			{
				UILabel label = btn_unlock.GetComponentFromTarget<UILabel>("Labe_num");
				System.TimeSpan ts = new System.TimeSpan(0, 0, (int)remainingTime);
				label.text = string.Format("{0}", string.Format("{0}:{1:d2}:{2:d2}", ts.Hours, ts.Minutes, ts.Seconds));
			}
			else
			{
				btn_unlock.gameObject.SetActive(false);
				btn_open.gameObject.SetActive(true);
			}
		}

		if (ParameterUserProfile.SC_RemainingTime > 0f)
		{
			int rt = (int)ParameterUserProfile.SC_RemainingTime;
			GameObject g = containerButtons[4];
			Transform t_unlock = g.transform.FindChild("container_01/btn_unlock");
			Transform t_open = g.transform.FindChild("container_01/btn_open");
			Transform t_non = g.transform.FindChild("container_01/btn_non");

			if (Account.IsTutorial) { return; }

			// A count of 0 shows the countdown on btn_non and a count of 1 shows btn_open; other
			// counts leave the buttons unchanged. The tutorial return above also skips the stock
			// label.
			if (ParameterUserProfile.OwnerProfile.spContainerCnt == 0)
			{
				UILabel label = t_non.GetComponentFromTarget<UILabel>("Labe_num");
				System.TimeSpan ts1 = new System.TimeSpan(0, 0, rt);
				label.text = string.Format("{0}", string.Format("{0}:{1:d2}:{2:d2}", ts1.Hours, ts1.Minutes, ts1.Seconds));
				t_unlock.gameObject.SetActive(false);
				t_open.gameObject.SetActive(false);
				t_non.gameObject.SetActive(true);
			}
			else if (ParameterUserProfile.OwnerProfile.spContainerCnt == 1)
			{
				t_unlock.gameObject.SetActive(false);
				t_open.gameObject.SetActive(true);
				t_non.gameObject.SetActive(false);
			}
		}

		if (stockText != null) { stockText.text = "{0}/{1}".Replacement(ParameterUserProfile.OwnerProfile.spContainerCnt, ParameterUserProfile.OwnerProfile.maxSpContainerCnt); }
	}

	protected override void destroyControll()
	{
	}

	private void OnApplicationPause(bool _pause)
	{
		// When the app resumes, any open dialog is closed and the machine restarts at Init to
		// reload the data.
		if (!_pause)
		{
			if (dialogItem != null) { dialogItem.CloseDialog(); dialogItem = null; }
			containerStep = ContainerStep.Init;
		}
	}

	private void OnDisable()
	{
		// Releases the footer lock taken in GetData if the screen is disabled while waiting for
		// data; other steps leave the lock as it is.
		if (Step == ContainerStep.GetDataWait)
		{
			SystemBase<LobbyFooterController>.Instance.ExecuteUnLock();
			ParameterUserProfile.instance.IsChangeLock = false;
		}
	}
}
