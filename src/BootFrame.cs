using UnityEngine;
using System;

#if ANDAPP_NEW_PATCH_FRAMEWORK

public class BootFrame : LocationDefault<BootFrame>
{
    /// <summary>
    /// タイトル画面画像のAnimator
    /// </summary>
    public Animator _TitleAnimator;
    /// <summary>
    /// タイトルアニメーション中か
    /// </summary>
    public bool _IsTileAnime;
    [SerializeField]
    private bool _IsTouchScreen;
    /// <summary>
    /// はじめてのスクリーンタッチか？
    /// </summary>
    public static bool IsTouchScreen
    {
        get
        {
            return (getInstance() 
                && getInstance()._IsTouchScreen);
        }
        set
        {
            if (getInstance())
                getInstance()._IsTouchScreen = value;
        }
    }

    public override void setMessageTable()
    {		
    }

    public bool IsLocationReady;

    public bool initialized;

    bool checking = false;

    /// <summary>
    /// debug用
    /// </summary>
    static bool isTutorial
    {
        get { return !Account.isAccount || Account.IsTutorial; }
    }

    public static void StartCheckFinishReload()
	{
        QueboxCollection.createQueboxAndAddQue
        ("StartCheckFinishReload." + Time.frameCount,
        () => {
            return (getInstance());
		}, 
        () => {
            getInstance().initialized = true;
        });
    }

    public static void StartCheckInitializedFunc(Action act)
	{
        var key = "StartCheckInitializedFunc." + act.GetHashCode();
        LoadBase.isLoading(true, key);
        QueboxCollection.createQueboxAndAddQue
        ("checkBootframe.initialized",
        () => {
            return (getInstance() 
            && getInstance().initialized);
		}, 
        () => {
            LoadBase.isLoading(false, key);
            act.Invoke();
        });
    }

    void Update()
    {
        if (ProgressList.Count > 0) return;
        if (this.checking) return;
        var BootFrameObject = GameObject.Find("BootFrame");
        if (BootFrameObject != null)
        {
            var btm_inquiry = BootFrameObject.transform.FindDeepest("btm_inquiry", 20, true);
            if (btm_inquiry != null)
            {
                var save_other_setting = BackGroundFrame.getSaveInstance();
                var data_other_settings = save_other_setting.Read<Savedata_OtherSettings>();
                if( data_other_settings != null)
                {
                    if (!data_other_settings.UserID.IsNullOrEmpty()
                    && !data_other_settings.NickName.IsNullOrEmpty())
                    {
                        btm_inquiry.SetActive(true);
                    }
                    this.checking = true;
                }
            }
        }
    }

}

#endif
