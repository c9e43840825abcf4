/*
 * Drives the lobby header that shows the owner's profile values. AttachParameter parses each scene
 * object's name into a Parameters value and binds the object to the matching UserProfile_Base
 * entry in parameter_collection. Assigning the static OwnerProfile saves it and resets the SC and
 * BC countdowns that Update decrements. Once the Lobby has finished its progress, it also
 * re-attaches every bound label through refreshCoroutine. A child Animator switches layouts by
 * trigger name, and IsChenged stays false from ChangeParametor until the new state's animation
 * completes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

[System.Serializable]
public class ParameterUserProfile : MonoBehaviour
{
    /// <summary>
    /// 表示パラメータを追加する場合はここに項目追加
    /// </summary>
    public enum Parameters
    {
        /// <summary>
        /// Each value is matched by exact name against a scene object's name in AttachParameter.
        /// vip_area and left have no entry in parameter_collection, and vip_area is handled by its
        /// own branch there.
        /// </summary>
        name_area,
		paid_area,
		rerapoint_area,
		vip_area,
        exp_slider,
        exp_area,
        lv_area,
        lv_remain,
        lp_slider,
        num_requestfriend_item,
        num_requestfriend,
		num_freegasha,
		notice_gift,
		notice_mission,
		notice_notice,
        notice_friedRequest,
        leader_icon,
        left,
        repair_area,
        league,
		fp_base,
    }

    /// <summary>
    /// 表示パラメータがUserProfileのプロパティのどれに関わってくるのか
    /// </summary>
    public Dictionary<Parameters, UserProfile_Base> parameter_collection = new Dictionary<Parameters, UserProfile_Base>()
    {
        { Parameters.name_area, new UserProfile_name()},
        { Parameters.paid_area, new UserProfile_paid()},
        { Parameters.rerapoint_area, new UserProfile_rarePoint()},
        { Parameters.exp_slider, new UserProfile_exp_slider()},
        { Parameters.exp_area, new UserProfile_exp_num_text()},
        { Parameters.lv_area, new UserProfile_lv_text()},
        { Parameters.lv_remain, new UserProfile_lv_remain()},
        { Parameters.lp_slider, new UserProfile_lp_slider()},
        { Parameters.num_requestfriend_item, new UserProfile_RequestFriendNum_item_text()},
        { Parameters.num_requestfriend, new UserProfile_RequestFriendNum_text()},
        { Parameters.num_freegasha, new UserProfile_FreeGasha()},
        { Parameters.notice_gift, new UserProfile_PresentNum_text()},
        { Parameters.notice_mission, new UserProfile_NoticeMission_text()},
        { Parameters.notice_notice, new UserProfile_NoticeNotice_text()},
        { Parameters.notice_friedRequest, new UserProfile_FriendRequestNum_text()},
        { Parameters.leader_icon, new UserProfile_LeaderIcon()},
        { Parameters.repair_area, new UserProfile_repair()},
        { Parameters.league, new UserProfile_LeaguePoint()},
        { Parameters.fp_base, new UserProfile_BattleStrength()},
    };

    public enum ContainerOpenStatus
    {
        close,// = 0x0
        open, // = 0x1
    }

    /// <summary>
    /// Set in Awake and cleared in OnDestroy; the static helpers reach the header only through it.
    /// </summary>
    public static ParameterUserProfile instance;
    /// <summary>
    /// Set from the vip_area object's button child; while it is null, Update returns at once, so
    /// neither countdown is decremented.
    /// </summary>
    private UIButton vipBtn = null;
    [SerializeField]
    private Animator _Animator;
    [SerializeField]
    private AnimatorStateInfo _CurrentState;
    [SerializeField]
    private string _CurrentParamter;

    [SerializeField]
    private bool _IsChenged = false;
    [SerializeField]
    private bool _IsShowBattleStrenght = true;
    [SerializeField]
    private bool _IsChangeLock = false;

    private static UserProfile _OwnerProfile;

    public static System.DateTime _UtcTime;
    //Time.realtimeSinceStartup
    public static float _RealTime;
    public static System.Boolean pause;

    public bool IsChenged
    {
        get { return _IsChenged; }
    }

    public bool IsChangeLock
    {
        get { return _IsChangeLock; }
        set { _IsChangeLock = value; }
    }

    public static void SetVisibilty(bool status)
    {
        if (instance != null)
        {
            NGUITools.SetActive(instance.gameObject, status);
        }
    }

    public void AttachParameter(VALVORIASendMessageTelegram args)
    {
        this.AttachParameter(args.gameObject);   
    }

    /// <summary>
    /// Anything thrown while binding is logged by its message only, leaving that object unbound or
    /// partly bound.
    /// </summary>
    public void AttachParameter(GameObject obj)
    {
        if (obj == null)
        {
            return;
        }

        try
        {
            Parameters parameter = MyRefretion.parseEnum<Parameters>(obj.name);

            if (parameter_collection.ContainsKey(parameter) == true)
            {
                this.parameter_collection[parameter].Attach(obj);
            }

            // vip_area has no collection entry, so its button child is kept in vipBtn for the VIP
            // check in Update and gets a click handler; without that child the method returns
            // here.
            if (parameter == Parameters.vip_area)
            {
                GameObject child = obj.FindGameObject("button");
                if (child == null)
                {
                    return;
                }
                vipBtn = child.GetComponent<UIButton>();
                // ボタンにはイベント追加をします。
                LPDNGUI.AddEventTrigger(child.gameObject, GameObjectExtension.GetComponentSafe<APEvent_Lobby>(obj), "Event_Select_ShopItem", "onClick");
            }

            if (parameter == Parameters.fp_base)
            {
                if ( SingletonByMonoBehaviour<LobbyCharacterManager>.HasInstance() )
                {
                    // The same delegate replaces any earlier handler for both character and weapon
                    // changes, so the strength label is recomputed after either.
                    Action act = () =>
                    {
                        UpdateBattleStrength();
                    };

                    SingletonByMonoBehaviour<LobbyCharacterManager>.Instance.OnChangeShowCharacter = act;
                    SingletonByMonoBehaviour<LobbyCharacterManager>.Instance.OnChangeWeapon = act;
                }
                this.ShowBattleStrength();
            }

        }
        catch (Exception e)
        {
            Debug.LogError(e.Message);
        }
    }

    public static bool IsHeaderOnly()
    {
        return instance != null && instance._CurrentParamter == "OUT";
    }

    public static void SetActiveByLeaguePoint(bool active)
    {
        if (!instance.parameter_collection.ContainsKey(ParameterUserProfile.Parameters.league))
        {
            return;
        }

        if (instance.parameter_collection[ParameterUserProfile.Parameters.league].ownerObject != null)
        {
            instance.parameter_collection[ParameterUserProfile.Parameters.league].ownerObject.SetActive(active);
        }
    }

    /*
     * Unity event function
     */
    void Awake()
    {
        // _IsChenged is set true here, but ChangeParametor clears it again at once; the IN trigger
        // is reset before the VIEW layout is requested.
        instance = this;

        this._IsChenged = true;
        _Animator = this.gameObject.GetComponentInChildren<Animator>();

        this.gameObject.RemoveComponentImmediateSafe<BRINENEX_Animator_Controll>();

        _Animator.ResetTrigger("IN");
        this.ChangeParametor("VIEW");
    }

    void Update()
    {
        if (vipBtn == null)
        {
            return;
        }
        // VIP is active while BoostLimitDate is set and still ahead of NowDateTime. A limit ten
        // minutes ahead gives -600 seconds, so the button is disabled; it is enabled again once
        // the limit passes or the date is default.
        bool isVipEnabled = OwnerProfile.BoostLimitDate != default(DateTime) && (OwnerProfile.NowDateTime - OwnerProfile.BoostLimitDate).TotalSeconds < 0;
        if (!isVipEnabled && !vipBtn.isEnabled)
        {
            vipBtn.isEnabled = true;
        }
        else if (isVipEnabled && vipBtn.isEnabled)
        {
            vipBtn.isEnabled = false;
        }

        // The SC countdown runs only while spContainerCnt is below maxSpContainerCnt. After it
        // reaches zero, a reload is requested on every frame the loader and OwnerProfileManager
        // are ready, until SC_RemainingTime is raised again, as ResetContaienrTime does.
        if (_OwnerProfile.spContainerCnt < _OwnerProfile.maxSpContainerCnt)
        {
            SC_RemainingTime -= Time.deltaTime;
            if (SC_RemainingTime <= 0.0f)
            {
                {
                    if ((ILoadJsonUserNlib<JsonData_OwnerProfile, UserProfile>.GetInstance().isLoaded()) && (LocationEntityBase<OwnerProfileManager>.getInstance().isProgressFinish))
                    {
                        OwnerProfileManager.Reload(OwnerProfileManager.reloadtype.ownerprofile_noachive);
                    }
                }
            }
        }
        else
        {
            SC_RemainingTime = 0.0f;
        }

        {
            // BC counts down on every frame regardless of counts and is clamped at zero, while SC
            // may go below zero until it is reset.
            BC_RemainingTime -= Time.deltaTime;
            if (BC_RemainingTime <= 0.0f)
            {
                BC_RemainingTime = 0.0f;
            }
        }
    }

    void OnEnable()
    {
        if (this._IsShowBattleStrenght == true)
        {
            this.ShowBattleStrength();
        }
    }

    /// <summary>
    /// 経過時間修正
    /// 時刻変更後の時刻修正に使用する（マイナスも可）
    /// </summary>
    /// <param name="_time"></param>
    public static void ForceUpdate_ContainerRemainingTime(float _time)
    {
        // Passing 30 shortens both countdowns by 30 seconds and -30 lengthens them; no clamp is
        // applied here, though Update clamps BC on its next frame.
        SC_RemainingTime -= (_time);
        BC_RemainingTime -= (_time);
    }

    void OnDestroy()
    {
        instance = null;
    }

    /// <summary>
    /// Re-runs Attach on each entry with its stored labelObject, which rebinds it and sets Value
    /// back to 0. Entries never attached are skipped, and each delegate returns true so All visits
    /// every entry.
    /// </summary>
    private static void refreshView()
    {
        if (instance != null)
        {
            instance.parameter_collection.All(delegate(KeyValuePair<Parameters, UserProfile_Base> x)
            {
                if (x.Value.labelObject == null)
                {
                    return true;
                }

                x.Value.Attach(x.Value.labelObject);
                return true;
            });
        }
    }

    public static UserProfile OwnerProfile
    {
        get { return _OwnerProfile; }
        // The profile is stored, saved and used to reset the countdowns before the Lobby checks,
        // so those steps happen even with no active Lobby. The label refresh and item cache update
        // below are skipped in that case.
        set 
        { 
            _OwnerProfile = value;
			
            Account.SaveOwnerProfile(value);
            ResetContaienrTime();

            if (LocationEntityBase<Lobby>.getInstance() == null)
            {
                return;
            }
            
            if (!LocationEntityBase<Lobby>.getInstance().gameObject.activeSelf)
            {
                return;
            }

            LocationEntityBase<Lobby>.getInstance().StopCoroutine(refreshCoroutine());
            LocationEntityBase<Lobby>.getInstance().StartCoroutine(refreshCoroutine());

            var itemList = OwnerProfileManager.itemList;
            if (ILoadJsonUserDefault<GetItemUserData>.GetInstance())
            {
                Dictionary<string, GetItemUserData> dic = new Dictionary<string, GetItemUserData>();
                int i = 0;
                // Items are keyed "0", "1" and so on in list order, so the third item is stored
                // under "2".
                itemList.ForEach(x => dic.Add((i++).ToString(), x));
                ILoadJsonUserDefault<GetItemUserData>.GetInstance().AddData(dic);
            }
        }
    }

    /// <summary>
    /// Yields one frame at a time until the Lobby exists and has finished its progress, then
    /// refreshes the labels once.
    /// </summary>
    public static System.Collections.IEnumerator refreshCoroutine()
    {
        while (true)
        {
            if (LocationEntityBase<Lobby>.getInstance() != null && LocationEntityBase<Lobby>.getInstance().isProgressFinish)
            {
                break;
            }

            yield return true;
        }

        refreshView();

        yield break;
    }

    public static System.DateTime NowDateTime
    {
        get { return _OwnerProfile.NowDateTime; }
    }

    public static string NowDateTimeZone
    {
        get { return _OwnerProfile.nowDataTime.timezone; }
    }

    public static float SC_RemainingTime
    {
        get; 
        private set;
    }

    public static float BC_RemainingTime
    {
        get;
        private set;
    }

    /// <summary>
    /// Reads _OwnerProfile, so it needs a profile assigned first; the OwnerProfile setter calls it
    /// right after storing one.
    /// </summary>
    public static void ResetContaienrTime()
    {
        SC_RemainingTime = _OwnerProfile.spRemainingTime;
        BC_RemainingTime = _OwnerProfile.battleContainer.unlockRemainingTime;
    }

    public static void UploadNameView()
    {
        if (instance != null)
        {
            instance.parameter_collection[Parameters.name_area].View();
        }
    }

    public static void UpdateRepairView()
    {
        if (instance != null)
        {
            instance.parameter_collection[Parameters.repair_area].View();
        }
    }

    public static void UpdateBattleStrength()
    {
        if (instance != null && instance.parameter_collection.ContainsKey(Parameters.fp_base))
        {
            instance.parameter_collection[Parameters.fp_base].View();
        }
    }

    /// <summary>
    /// Returns false during tutorial, a pending container room move, or while a gacha or container
    /// result screen is active. Past those checks, a missing profile, a due login bonus or a full
    /// day since StartDateTime returns true.
    /// </summary>
    public static bool isJumpToTitle()
    {
        // チュートリアルに入っている時は、強制遷移を行わない
        if (Account.IsTutorial)
        {
            return false;
        }

        if (BackGroundFrame.GoToContainerRoom)
        {
            return false;
        }

        if ( LocationEntityBase<Lobby_GachaResult>.getInstance() != null && LocationEntityBase<Lobby_GachaResult>.getInstance().gameObject != null && LocationEntityBase<Lobby_GachaResult>.getInstance().gameObject.activeInHierarchy == true)
        {
            return false;
        }
		
        if (LocationEntityBase<Lobby_ContainerResult>.getInstance() != null && LocationEntityBase<Lobby_ContainerResult>.getInstance().gameObject != null && LocationEntityBase<Lobby_ContainerResult>.getInstance().gameObject.activeInHierarchy == true)
        {
            return false;
        }
        
        UserProfile profile = OwnerProfile;

        if (profile == null)
        {
            return true;
        }

        // A bonus is due once its next date is set and NowDateTime has passed it: a next date one
        // minute before now gives +60 seconds, so the flag is true.
        bool isLoginbonus = profile.NormalNextLoginBonusDate != default(DateTime) && (profile.NowDateTime - profile.NormalNextLoginBonusDate).TotalSeconds > 0;
        bool isEventLoginbonus = profile.EventNextLoginBonusDate != default(DateTime) && (profile.NowDateTime - profile.EventNextLoginBonusDate).TotalSeconds > 0;
        bool isDaily = (profile.NowDateTime - profile.StartDateTime).TotalHours >= 24.0;
        
        Debug.Log( "...check@ isLoginbonus:{0}, isEventLoginbonus:{1}, isDaily:{2},", isLoginbonus, isEventLoginbonus, isDaily );
        Debug.Log( "...check@ profile.NormalNextLoginBonusDate:{0}, profile.EventNextLoginBonusDate:{1}, isDaily:{2},", profile.NormalNextLoginBonusDate, profile.EventNextLoginBonusDate, (profile.NowDateTime - profile.StartDateTime).TotalHours );

        if (isLoginbonus ||
            isEventLoginbonus ||
            isDaily)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Only the first call while pause is false stamps the times; nothing here sets pause back to
    /// false, so later calls leave the first stamp in place.
    /// </summary>
    void OnApplicationPause()
    {
        if (pause == false)
        {
            _UtcTime = System.DateTime.UtcNow;
            _RealTime = Time.realtimeSinceStartup;
            pause = true;
        }
    }

    /// <summary>
    /// Marks the layout change done once layer 0 has played its current state through to
    /// normalizedTime 1, polling each frame after the initial wait.
    /// </summary>
    IEnumerator ChangeLocationCoruotine()
    {
        if (_Animator == null)
        {
            yield break;
        }

        // アニメーションイベント始端フレームにtrueが入ってる時があるので、1フレーム待つ
        yield return null;
        while (true)
        {
            _CurrentState = _Animator.GetCurrentAnimatorStateInfo(0);
            if (_CurrentState.normalizedTime >= 1.0f)
            {
                break;
            }
            yield return null;
        }
        _IsChenged = true;
    }

    /// <summary>
    /// The name is an Animator trigger. The wait runs on BackGroundFrame rather than this object,
    /// so deactivating the header through SetVisibilty does not stop it.
    /// </summary>
    public void ChangeParametor(string name)
    {
        if (_CurrentParamter == name)
        {
            return;
        }
        
        _Animator.SetTrigger(name);
        this._IsChenged = false;
        LocationEntityBase<BackGroundFrame>.getInstance().StartCoroutine(ChangeLocationCoruotine());
        _CurrentParamter = name;
    }

    public void ShowBattleStrength()
    {
        if (this._Animator == null)
        {
            return;
        }

        this._IsShowBattleStrenght = true;
        this._Animator.SetBool("FP", true);
    }

    public void HideBattleStrength()
    {
        if (this._Animator == null)
        {
            return;
        }

        this._IsShowBattleStrenght = false;
        this._Animator.SetBool("FP", false);
    }

    /// <summary>
    /// Picks the owned monster whose inventory id equals the Lobby's non-zero selection, or else
    /// the profile's useInventoryId. With no match it logs a warning and returns the first owned
    /// monster, so an empty list throws.
    /// </summary>
    internal MonsterJoin GetSelectedTelmerio()
    {
        var monsters = MonsterManager.JoinOfHaving().ToList();

        var userInvId = OwnerProfile.useInventoryId;
        if (LocationEntityBase<Lobby>.getInstance() != null &&
            LocationEntityBase<Lobby>.getInstance().SelectUseInventoryId != 0)
        {
            userInvId = LocationEntityBase<Lobby>.getInstance().SelectUseInventoryId;
        }

        foreach (var monster in monsters)
        {
            if (monster.trn.userInventoryId == userInvId)
            {
                return monster;
            }
        }

        UnityEngine.Debug.LogWarning("GetSelectedTelmerio() == null  return in [0]");
        return monsters[0];
    }
}
