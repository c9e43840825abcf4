/*
 * Drives the lobby footer. Awake finds the badge, sale, new and effect child objects by path,
 * gathers every UIToggle and button widget, and sets the initial VIEW animator parameter.
 * ChangeParametor fires animator triggers and records the current parameter, which the static
 * IsFooterBackAndHomeOnly and IsFooterBackOnly queries read, while a coroutine sets IsChenged once
 * the animator has entered a new state. Each frame, Update refreshes the mission badge and, while
 * the app is not paused, polls the friend-match check on intervals taken from loaded settings.
 * Lock methods only disable button widgets, and mission read flags persist through the save
 * instance.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using LitJson;

public class LobbyFooterController : SystemBase<LobbyFooterController>
{
	/// <summary>
	/// Child objects found by path in Awake; a field stays null when its path is missing, so most
	/// of the setters below check it first.
	/// </summary>
	private GameObject Footer_button_01_notice;
	private GameObject Footer_button_02_Sale;
	private GameObject Footer_button_02_new;
	private GameObject Footer_button_03_new;
	private GameObject Footer_button_03_notice;
	private GameObject Footer_button_03_number;
	private UILabel Footer_button_03_number_label;
	private GameObject Footer_button_05_new;
	private GameObject Footer_button_01_eff;
	private GameObject Footer_button_07_eff;

	/*--BackHome--*/
	[SerializeField]
	/// <summary>
	/// Animator
	/// </summary>
	private Animator _Animator;			
	/// <summary>
	/// AnimatorStateInfo
	/// </summary>
	[SerializeField]
	private AnimatorStateInfo _CurrentState;		
	/// <summary>
	/// AnimatorStateInfo
	/// </summary>
	[SerializeField]
	private AnimatorStateInfo _PreviousState;	
	/// <summary>
	/// string
	/// </summary>
	[SerializeField]
	private string _CurrentParamter;
	/// <summary>
	/// bool
	/// </summary>
	[SerializeField]
	private bool _IsChenged;
	/// <summary>
	/// Actionイベント
	/// </summary>
	private Action _OnBackHome;						
	/// <summary>
	/// Homeトランジション中
	/// </summary>
	[SerializeField]
	private bool _IsHomeTransitionLock;
	/*-----------*/
	private static SaveMissionData _saveMission;
	/// <summary>
	/// float
	/// </summary>
	private float _LeaveAloneInterval;
	/// <summary>
	/// _LeaveAloneTime and _UpdateTime accumulate Time.deltaTime in UpdateFriendMatchInfo and are
	/// compared with _LeaveAloneInterval and _UpdateInterval, both copied from the
	/// FriendMatchInfoSetting once it loads.
	/// </summary>
	private float _LeaveAloneTime;
	private float _UpdateInterval;
	private float _UpdateTime;
	/// <summary>
	/// Set once polling has run past _LeaveAloneInterval; polling then stays off until
	/// ResetFriendMatchInterval clears it, which ChangeParametor does on every parameter change.
	/// </summary>
	private bool _NotRequestFriendMathInfo;
	/// <summary>
	/// _IsFriendMathInfo
	/// </summary>
	private bool _IsFriendMathInfo;
	/// <summary>
	/// Stays null until the settings loader reports loaded; until then UpdateFriendMatchInfo does
	/// nothing else.
	/// </summary>
	private FriendMatchInfoSetting _InfoSetting;

	/// <summary>
	/// Mirrors OnApplicationPause so that Update skips friend-match polling while the app is
	/// paused.
	/// </summary>
	private bool _IsApplicationPause;

	/// <summary>
	/// Set by both ExecuteLock overloads and cleared only by ExecuteUnLock; read through IsLoeck.
	/// </summary>
	private bool _Locked;                           // ボタンロックしてる時はtrue

	/// <summary>
	/// UIToggle
	/// </summary>
	private List<UIToggle> _FooterToggleList = new List<UIToggle>();	
	/// <summary>
	/// UIWidget
	/// </summary>
	private List<UIWidget> _FooterToggleCollider = new List<UIWidget>();

	//Login時のデーター保存用
	[System.Serializable]
	public class SaveMissionData : ISavedata
	{
		/// <summary>
		/// 通常
		/// </summary>
		public bool mReadNormal;			//通常
		/// <summary>
		/// 期間限定
		/// </summary>
		public bool mReadLimit;				//期間限定
	}
	//HoemActionイベント
	public event Action OnBackHome
	{
		// The first handler is assigned directly and later ones are combined, so ExecuteBackHome
		// runs the handlers in subscription order.
		add
		{
			if (_OnBackHome == null)
			{
				_OnBackHome = value;
				return;
			}

			_OnBackHome += value;
		}

		remove
		{
			// Removing a handler when none are stored is a no-op.
			if (_OnBackHome == null)
			{
				return;
			}

			_OnBackHome -= value;
		}
	}
	//Login時のデーター保存用
	public static SaveMissionData SaveMission
	{
		get
		{
			// Lazily creates an empty SaveMissionData, so the getter does not return null.
			if (_saveMission == null)
			{
				//再生成
				_saveMission = new SaveMissionData();
			}
			return _saveMission;
		}
		set
		{
			// Assigning null stores null; the next get then creates a fresh empty SaveMissionData.
			if (_saveMission == null)
			{
				//再生成
				_saveMission = new SaveMissionData();
			}
			_saveMission = value;
		}
	}
	/// <summary>
	/// クエスト通常の遷移フラグ
	/// </summary>
	public static bool SaveWorkMissionNormalRead
	{
		get
		{
			// Each read reloads SaveMissionData from the save instance and replaces the cached
			// copy before returning the normal flag.
			SaveMission = LocationDefault<BackGroundFrame>.getSaveInstance().Read<SaveMissionData>();
			return SaveMission.mReadNormal;
		}
		set
		{
			// Writes into the cached copy and stores the whole object, so the limit flag is saved
			// along with it.
			SaveMission.mReadNormal = value;
			LocationDefault<BackGroundFrame>.getSaveInstance().Store<SaveMissionData>(SaveMission);
		}
	}
	/// <summary>
	/// クエスト期間限定の遷移フラグ
	/// </summary>
	public static bool SaveWorkMissionLimitRead
	{
		get
		{
			// Like the normal flag, each read reloads the saved data first.
			SaveMission = LocationDefault<BackGroundFrame>.getSaveInstance().Read<SaveMissionData>();
			return SaveMission.mReadLimit;
		}
		set
		{
			// Stores the whole object, so the normal flag is written again too.
			SaveMission.mReadLimit = value;
			LocationDefault<BackGroundFrame>.getSaveInstance().Store<SaveMissionData>(SaveMission);
		}
	}
	/// <summary>
	/// 処理中かどうか
	/// </summary>
	public bool IsChenged { get { return _IsChenged; } }
	/// <summary>
	/// Homeトランジション中
	/// </summary>
	public bool IsHomeTransitionLock { get { return _IsHomeTransitionLock; } set { _IsHomeTransitionLock = value; } }
	/// <summary>
	/// UIToggle
	/// </summary>
	public List<UIToggle> FooterToggleList { get { return _FooterToggleList; } }
	/// <summary>
	/// 現在フレンマチ中
	/// </summary>
	public bool IsFriendMatchInfo { get { return _IsFriendMathInfo; } set { _IsFriendMathInfo = value; } }

	/// <summary>
	/// True from an ExecuteLock call until the next ExecuteUnLock.
	/// </summary>
	public bool IsLoeck { get { return _Locked; } }



	public static void SetVisibilty(bool bl)
	{
		// Before an Instance exists this does nothing; otherwise it activates or deactivates the
		// whole footer object.
		if (Instance != null)
		{
			Instance.gameObject.SetActive(bl);
		}
	}

    public static GameObject GetFooterEventObject(string state_name)
    {
        // Resolves a state name to its "event" marker: footer_butoon_Grid, then the object name
        // that UIToggleChanger maps the state to, then the "event" child. Any missing step returns
        // null, so callers need only one null check.
        if (Instance == null)
        {
            return null;
        }

        var GridTransform = Instance.gameObject.transform.FindChild("footer_butoon_Grid");
        if (GridTransform == null)
        {
            return null;
        }

        string ObjectName =  UIToggleChanger.GetStateNameToObjectName(state_name);
        if (string.IsNullOrEmpty(ObjectName))
        {
            return null;
        }
        var objectTransform = GridTransform.transform.FindChild(ObjectName);
        if (objectTransform == null)
        {
            return null;
        }
        var EventTransform = objectTransform.transform.FindChild("event");
        if (EventTransform == null)
        {
            return null;
        }

        return EventTransform.gameObject;
    }

    /// <param name="state_name"></param>
    /// <param name="flag"></param>
    public static void SetFooterEvent(string state_name, bool flag, string image_name = null)
    {
        var EventGameObject = GetFooterEventObject(state_name);
        if (EventGameObject == null)
        {
            return;
        }

        // When flag is true and the marker has a UISprite, its spriteName becomes image_name,
        // including the default null.
        NGUITools.SetActive(EventGameObject, flag);

        // Hiding leaves the sprite name as it was.
        if (flag == false)
        {
            return;
        }

        UISprite EventSprite = EventGameObject.GetComponent<UISprite>();
        if (EventSprite == null)
        {
            return;
        }

        EventSprite.spriteName = image_name;
    }

    public static void FooterEventOff()
    {
        // Hides the marker of every state UIToggleChanger knows, skipping states whose marker
        // cannot be found.
        var toggledict = UIToggleChanger.GetStateToObjectNameList();
        foreach (var toggle in toggledict)
        {
            var EventGameObject = GetFooterEventObject(toggle.Key);
            if (EventGameObject == null)
            {
                continue;
            }
            NGUITools.SetActive(EventGameObject, false);
        }
    }

    public static void UpdateFooterEvent()
    {
        // Clearing first means a state with no current FooterEvent banner ends up hidden.
        FooterEventOff();

        var bannerList = LoadJsons_BannerList.getBannerList(BannerList.CategoryEnum.FooterEvent);

        // Each banner's SubCategory names the state and its Image names the sprite; if two banners
        // share a SubCategory, the later one's Image is left showing.
        if (bannerList.Count() > 0)
        {
            foreach (var banner in bannerList)
            {
                string state_name = banner.SubCategory;
                string image = banner.Image;
                LobbyFooterController.SetFooterEvent(state_name, true, image);
            }
        }
    }

	/// <summary>
	/// New表示 02
	/// </summary>
	/// <param name="v"></param>
	public void ObjectViewFooter02_new(bool v)
	{
		// Unity's bool conversion treats a missing or destroyed object as false, so an absent
		// child is skipped.
		if (Footer_button_02_new)
		{
			Footer_button_02_new.SetActive(v);
		}
	}

	/// <summary>
	/// New表示　03
	/// </summary>
	/// <param name="v"></param>
	public void ObjectViewFooter03_new(bool v)
	{
		if (Footer_button_03_new)
		{
			Footer_button_03_new.SetActive(v);
		}
	}

	/// <summary>
	/// notice表示 03
	/// </summary>
	/// <param name="v"></param>
	public void ObjectViewFooter03_notice(bool v)
	{
		if (Footer_button_03_notice)
		{
			Footer_button_03_notice.SetActive(v);
		}
	}

	/// <summary>
	/// number表示 03
	/// </summary>
	/// <param name="v"></param>
	public void ObjectViewFooter03_number(bool v)
	{
		if (Footer_button_03_number)
		{
			Footer_button_03_number.SetActive(v);
		}
	}

    public void ObjectViewFooter03_label(bool v)
    {
        // This label is the UILabel on the same number object found in Awake.
        if (Footer_button_03_number_label)
        {
            Footer_button_03_number_label.SetActive(v);
        }
    }


	/// <summary>
	/// ショップSale 表示
	/// </summary>
	/// <param name="v"></param>
	public void ObjectViewFooter02_Sale(bool v)
	{
		if (Footer_button_02_Sale == null)
		{
			return;
		}

		Footer_button_02_Sale.SetActive(v);
	}

	/// <summary>
	/// ショップSale 非表示
	/// </summary>
	public void HideShopSale()
	{
		if (Footer_button_02_Sale == null)
		{
			return;
		}
		Footer_button_02_Sale.SetActive(false);
	}
	/// <summary>
	/// Shopのお知らせをサーバー情報から表示（new優先）
	/// </summary>
	public void ShowShopInfoIfNeeded()
	{
		// Sale takes priority. When ShowShopSaleIfNeeded shows the sale marker, the new marker is
		// left untouched; otherwise ShowShopNewIfNeeded decides it.
		if (ShowShopSaleIfNeeded())
		{
			//Newよりセール優先なのでtrueの場合here
		}
		else
		{
			//New表示をだす
			ShowShopNewIfNeeded();
		}
	}
	/// <summary>
	/// ShopのSaleの表示
	/// </summary>
	public bool ShowShopSaleIfNeeded()
	{
		// active starts true and is turned off by a missing object or a zero shopSaleFlag; for
		// example, flag 1 with the object present shows the sale marker and returns true, while
		// flag 0 hides it and returns false.
		bool active = true;

		if (Footer_button_02_Sale == null)
		{
			active = false;
		}

		if (ParameterUserProfile.OwnerProfile.shopSaleFlag == 0) //セール中以外 
		{
			active = false;
		}
		
		if (active)
		{
			Footer_button_02_Sale.SetActive(true);
		}
		else if (Footer_button_02_Sale != null)
		{
			Footer_button_02_Sale.SetActive(false);
		}
		return active;
	}
	/// <summary>
	/// Footerのショップ ボタンに改修ボタンの見え方  
	/// </summary>
	public bool ShowShopNewIfNeeded()
	{
		// Same pattern as the sale check, driven by shopNewDisplayFlag: a nonzero flag and an
		// existing object show the new marker and return true.
		bool active = true;

		if (Footer_button_02_new == null)
		{
			active = false;
		}

		if (ParameterUserProfile.OwnerProfile.shopNewDisplayFlag == 0)
		{
			active = false;	//new新商品登場じゃない場合
		}


		if (active)
		{
			Footer_button_02_new.SetActive(true);
		}
		else if (Footer_button_02_new != null)
		{
			Footer_button_02_new.SetActive(false);
		}
		return active;
	}

	/// <summary>
	/// Footer褒賞ボタンの見え方
	/// </summary>
	public void ShowMissionNewIfNeeded()
	{
		// The new badge hides only when both the normal and the limited flags are read. Each
		// getter reloads the save data, and Update calls this every frame.
		if (SaveWorkMissionNormalRead && SaveWorkMissionLimitRead)
		{
            ObjectViewFooter03_new(false);
		}
		else
		{
		    ObjectViewFooter03_new(true);
		}

		// A positive clearStateMissionNum shows the notice, number and label and writes the count,
		// so 3 shows "3"; zero or less hides all three.
		if (ParameterUserProfile.OwnerProfile.clearStateMissionNum > 0)
		{
		    ObjectViewFooter03_notice(true);
            ObjectViewFooter03_number(true);
		    ObjectViewFooter03_label(true);
			if (Footer_button_03_number_label)
			{
				Footer_button_03_number_label.text = ParameterUserProfile.OwnerProfile.clearStateMissionNum.ToString();
			}
		}
		else
		{
		    ObjectViewFooter03_notice(false);
		    ObjectViewFooter03_number(false);
		    ObjectViewFooter03_label(false);
		}
	}

    /// <summary>
    /// Effect toggles for buttons 01 and 07 skip silently when Awake did not find the eff child.
    /// </summary>
    public void ShowBattleEff()
    {
        if (Footer_button_01_eff == null)
        {
            return;
        }
        Footer_button_01_eff.SetActive(true);
    }

    public void HideBattleEff()
    {
        if (Footer_button_01_eff == null)
        {
            return;
        }
        Footer_button_01_eff.SetActive(false);
    }

    public void ShowLabEff()
    {
        if (Footer_button_07_eff == null)
        {
            return;
        }
        Footer_button_07_eff.SetActive(true);
    }

    public void HideLabEff()
    {
        if (Footer_button_07_eff == null)
        {
            return;
        }
        Footer_button_07_eff.SetActive(false);
    }

	/// <summary>
	/// pbjecct表示 05
	/// </summary>
	/// <param name="v"></param>
	public void ObjectViewFooter05_new(bool v)
	{
		Footer_button_05_new.SetActive(v);
	}


	/// <summary>
	/// IsFooterBackAndHomeOnly
	/// </summary>
	/// <returns></returns>
	public static bool IsFooterBackAndHomeOnly()
	{
		// True only while the last parameter passed to ChangeParametor is OUT or LAB_OUT; false
		// when no instance exists.
		return ((Instance != null) &&
			((Instance._CurrentParamter == "OUT") ||
            (Instance._CurrentParamter == "LAB_OUT")));
	}
	public static bool IsFooterBackOnly()
	{
		// True only while the current parameter is VIEW_IN.
		return ((Instance != null) &&
			((Instance._CurrentParamter == "VIEW_IN")));
	}

	protected void Awake()
	{
		// Starts true, but ChangeParametor("VIEW") below sets it to false until the transition
		// coroutine finishes.
		_IsChenged = true;
		_Animator = gameObject.GetComponentInChildren<Animator>();
		gameObject.RemoveComponentImmediateSafe<BRINENEX_Animator_Controll>();
		// Clears any pending IN trigger before VIEW is set.
		_Animator.ResetTrigger("IN");
		// Needs _Animator, so it must follow the GetComponentInChildren call above.
		ChangeParametor("VIEW");
		LocationEntityBase<BackGroundFrame>.getInstance().gameObject.AddComponent<LoadJsons_FriendMatchInfoSetting>();

		// Each child is looked up by a fixed path; a missing path leaves the field null instead of
		// failing.
		var target = transform.Find("null_C/footer_button_02/new");
		if (target != null)
		{
			Footer_button_02_new = target.gameObject;
		}
		target = transform.Find("null_C/footer_button_02/sale");
		if (target != null)
		{
			Footer_button_02_Sale = target.gameObject;
		}
		target = transform.Find("null_C/footer_button_03/new");
		if (target != null)
		{
			Footer_button_03_new = target.gameObject;
		}
		target = transform.Find("null_C/footer_button_03/notice");
		if (target != null)
		{
			Footer_button_03_notice = target.gameObject;
		}
		target = transform.Find("null_C/footer_button_03/number");
		if (target != null)
		{
			Footer_button_03_number = target.gameObject;
			// The number object also carries the UILabel that shows the count of cleared missions.
			Footer_button_03_number_label = target.GetComponent<UILabel>();
		}
		target = transform.Find("null_C/footer_button_05/new");
		if (target != null)
		{
			Footer_button_05_new = target.gameObject;
		}
		// The back and home buttons go straight into _FooterToggleCollider so that locking covers
		// them as well; GetComponent may add null entries, which the lock loops skip.
		target = transform.Find("null_L/footer_button_back");
		if (target != null)
		{
			_FooterToggleCollider.Add(target.GetComponent<UIWidget>());
		}
		target = transform.Find("null_R/footer_button_home");
		if (target != null)
		{
			_FooterToggleCollider.Add(target.GetComponent<UIWidget>());
		}
		target = transform.Find("null_L/footer_button_01/eff");
		if (target != null)
		{
			Footer_button_01_eff = target.gameObject;
		}
		target = transform.Find("null_R/footer_button_07/eff");
		if (target != null)
		{
			Footer_button_07_eff = target.gameObject;
		}

		// Update polls friend match only when this notice object was found.
		Footer_button_01_notice = gameObject.FindGameObject("null_L/footer_button_01/notice");
		// Added here so that ObjectView normally finds an existing TweenAlpha.
		gameObject.AddComponent<TweenAlpha>();

		// Passing true includes inactive children, so toggles on hidden buttons are locked and
		// unlocked too.
		_FooterToggleList.AddRange(gameObject.GetComponentsInChildren<UIToggle>(true));
		foreach (var toggle in _FooterToggleList)
		{
			_FooterToggleCollider.Add(toggle.GetComponent<UIWidget>());
		}

		// The saved on_frindmatch setting decides whether polling runs; without a save instance it
		// stays false.
		var saveGame = LocationDefault<BackGroundFrame>.getSaveInstance();
		if (saveGame != null)
		{
			var otherSettings = saveGame.Read<Savedata_OtherSettings>();
			_IsFriendMathInfo = otherSettings.on_frindmatch;
		}

		ShowShopInfoIfNeeded();
	}

	protected void Update()
	{
		// Runs before the early returns, so the mission badge refreshes even while the app is
		// paused or the notice object is missing.
		ShowMissionNewIfNeeded();

		if (Footer_button_01_notice == null)
		{
			return;
		}

		if (_IsApplicationPause)
		{
			return;
		}

		UpdateFriendMatchInfo();
	}

	private void OnApplicationPause(bool pause)
	{
		_IsApplicationPause = pause;
	}

	private IEnumerator ChangeLocationCoruotine()
	{
		// Waits one frame so that the trigger set in ChangeParametor can take effect, then checks
		// the base layer every frame.
		yield return null;

		bool changed = false;
		while (true)
		{
			_CurrentState = _Animator.GetCurrentAnimatorStateInfo(0);
			// The break test comes before the change test, so at least one more frame passes after
			// the new state is first seen, and the loop ends only when that new state reports
			// normalizedTime above zero.
			if (changed && _CurrentState.normalizedTime > 0f)
			{
				break;
			}
			if (_CurrentState.fullPathHash != _PreviousState.fullPathHash)
			{
				changed = true;
			}
			yield return null;
		}

		_IsChenged = true;
	}

	/// <summary>
	/// フレンマチの情報更新　Notice表示
	/// フレンマチボタンを表示
	/// </summary>
	private void UpdateFriendMatchInfo()
	{
		// The first calls only load settings. Once the loader reports loaded, the first entry's
		// StopRequestTime and RequestInterval become the intervals and both timers restart, and
		// polling starts on the next frame. If that entry is null, this branch retries on later
		// frames.
		if (_InfoSetting == null)
		{
			if (!ILoadJsonUserDefault<FriendMatchInfoSetting>.GetInstance().isLoaded())
			{
				return;
			}

			_InfoSetting = ILoadJsonUserDefault<FriendMatchInfoSetting>.GetInstance().GetAll().FirstOrDefault().Value;
			if (_InfoSetting != null)
			{
				_LeaveAloneInterval = _InfoSetting.StopRequestTime;
				_UpdateInterval = _InfoSetting.RequestInterval;
				_LeaveAloneTime = 0f;
				_UpdateTime = 0f;
			}
			return;
		}

		// Polling stops once the leave-alone limit is hit or friend match is off, and it pauses on
		// back-only screens.
		if (_NotRequestFriendMathInfo || !_IsFriendMathInfo)
		{
			return;
		}

		if (IsFooterBackAndHomeOnly() || IsFooterBackOnly())
		{
			return;
		}

		// Example: with StopRequestTime 60 and RequestInterval 5, a check is sent roughly every 5
		// seconds, and polling stops after 60 seconds unless a ChangeParametor call resets the
		// leave-alone timer.
		_LeaveAloneTime += Time.deltaTime;
		_UpdateTime += Time.deltaTime;

		// Past the limit, polling is switched off and the timer is reset; ResetFriendMatchInterval
		// switches it back on.
		if (_LeaveAloneInterval < _LeaveAloneTime)
		{
			_NotRequestFriendMathInfo = true;
			_LeaveAloneTime = 0f;
			return;
		}

		if (_UpdateInterval >= _UpdateTime)
		{
			return;
		}
		_UpdateTime = 0f;

		// If a check is still loading, no new request is made; the update timer was already reset,
		// so the next attempt waits another full interval.
		var checker = ILoadJsonUserNlib<JsonData, JsonData>.GetInstance() as LoadJsons_CheckFriendMatch;
		if (checker != null && !checker.isLoaded())
		{
			return;
		}

		// The checker comes from ReAddingComponent on the BackGroundFrame instance; its OnLoaded
		// shows the notice when FriendMatch is true and hides it otherwise.
		checker = LocationEntityBase<BackGroundFrame>.getInstance().ReAddingComponent<LoadJsons_CheckFriendMatch>();
		checker.OnLoaded = () =>
		{
			if (checker.FriendMatch)
			{
				Footer_button_01_notice.SetActive(true);
			}
			else
			{
				Footer_button_01_notice.SetActive(false);
			}
		};
	}

	/// <summary>
	/// IsParamter
	/// </summary>
	/// <param name="name"></param>
	/// <returns></returns>
	public bool IsParamter(string name)
	{
		return _CurrentParamter == name;
	}
	/// <summary>
	/// ChangeParametor
	/// </summary>
	/// <param name="name"></param>
	/// <returns></returns>
	public void ChangeParametor(string name)
	{
		// Repeating the current name is ignored, so the trigger is not set twice and IsChenged
		// keeps its value.
		if (_CurrentParamter == name)
		{
			return;
		}
		// The state before the trigger is recorded so the coroutine can tell when the animator
		// leaves it.
		_PreviousState = _Animator.GetCurrentAnimatorStateInfo(0);
		_Animator.SetTrigger(name);
		_IsChenged = false;
		StartCoroutine(ChangeLocationCoruotine());
		// The name changes immediately, so IsFooterBackOnly and the related queries reflect it
		// before the animation finishes.
		_CurrentParamter = name;

		// Every parameter change restarts the friend-match leave-alone timer.
		ResetFriendMatchInterval();
	}

	/// <summary>
	/// 非表示
	/// </summary>
	/// <param name="v"></param>
	internal void ObjectView(bool v)
	{
		// Without a UIPanel nothing happens; otherwise a 0.5-second TweenAlpha between 0 and 1
		// plays forward when v is true and in reverse when it is false.
		UIPanel panel = gameObject.GetComponent<UIPanel>();
		if (panel == null)
		{
			return;
		}
		TweenAlpha tween = gameObject.GetComponent<TweenAlpha>();
		if (tween == null)
		{
			tween = gameObject.AddComponent<TweenAlpha>();
		}
		tween.from = 0f;
		tween.to = 1f;
		tween.duration = 0.5f;
		tween.Play(v);
	}

	/// <summary>
	/// ExecuteBackHome
	/// </summary>
	/// <returns></returns>
	public bool ExecuteBackHome()
	{
		// With no handlers this returns true. Otherwise it runs all handlers once and clears them;
		// if IsHomeTransitionLock is set at that point, the lock is consumed and false is
		// returned, and otherwise true.
		if (_OnBackHome == null)
		{
			return true;
		}
		_OnBackHome();
		_OnBackHome = null;
		if (_IsHomeTransitionLock)
		{
			_IsHomeTransitionLock = false;
			return false;
		}
		return true;
	}

	/// <summary>
	/// 全ボタンのロック
	/// </summary>
	public void ExecuteLock()
	{
		_Locked = true;
		// The list holds the back and home widgets plus each toggle's widget, and null entries are
		// skipped.
		for (int i = 0; i < _FooterToggleCollider.Count(); i++)
		{
			if (_FooterToggleCollider[i] == null)
			{
				continue;
			}
			// MEMO: ゲームオブジェクトをアクティブ／非アクティブにすると他の処理に支障が出るので
			// コライダーを無効化するのみとする
			_FooterToggleCollider[i].enabled = false;
		}
	}
	/// <summary>
	/// 全ボタンのロック解除
	/// </summary>
	public void ExecuteUnLock()
	{
		_Locked = false;
		for (int i = 0; i < _FooterToggleCollider.Count(); i++)
		{
			if (_FooterToggleCollider[i] == null)
			{
				continue;
			}
			// MEMO: ゲームオブジェクトをアクティブ／非アクティブにすると他の処理に支障が出るので
			// コライダーを有効化するのみとする
			_FooterToggleCollider[i].enabled = true;
		}
	}

	/// <summary>
	/// 指定した名前のボタンのみロック
	/// </summary>
	/// <param name="name">ロックしない名前</param>
	public void ExecuteLock(string name)
	{
		// Widgets whose GameObject name equals name are enabled and all others disabled; if no
		// name matches, every button is locked. _Locked becomes true either way.
		_Locked = true;
		foreach (var item in _FooterToggleCollider)
		{
			if (item == null)
			{
				continue;
			}
			if (item.name == name)
			{
				item.enabled = true;
			}
			else
			{
				item.enabled = false;
			}
		}
	}

	/// <summary>
	/// フレンマチチェック時間リセット
	/// </summary>
	public void ResetFriendMatchInterval()
	{ 	
		// _UpdateTime keeps running, so the next check still follows the request interval.
		_NotRequestFriendMathInfo = false;
		_LeaveAloneTime = 0;
	}
}
