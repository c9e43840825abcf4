/*
 * Shows an age-confirmation window. Start triggers the IN animation on the first animator
 * controller found under it, and Update keeps the UI panel redrawn while the Mecanim animator is
 * outside its loop state. Static GetAge returns the age band already stored in the other-settings
 * save data. Animator state checks build a full path from AnimatorLayer and AnimatorState and
 * compare its hash with the current state on layer 0.
 */
using System;
using UnityEngine;

public class AgeConfirmController : SystemBase<AgeConfirmController>
{

    #region フィールド

    public enum types
    {
        IN, OUT, VIEW, STOP
    };

    public enum states
    {
        state_in,
        state_loop,
        state_out,
        state_disable
    }

    [SerializeField]
    public types AwakeType;
    public Animator anim;
    public bool isMoveCallbackCoroutine;
    public string AnimatorLayer = "Base Layer";
    public string AnimatorState = "Window@{0}";
    public bool isAutoPlay = true;

    UIPanel mPanel;
    #endregion

    #region プロパティ
    public static PaymentControll.SelectAge GetAge()
    {
        SaveGame save_instance = LocationDefault<BackGroundFrame>.getSaveInstance();
        Savedata_OtherSettings other = save_instance.Read<Savedata_OtherSettings>();
        // The none default is always overwritten by the saved age field, which is returned as is.
        PaymentControll.SelectAge selAge = PaymentControll.SelectAge.none;

        selAge = other.age;

        return selAge;
    }
    #endregion

    #region プライベートメソッド
    private void Awake()
    {
        mPanel = gameObject.GetComponent<UIPanel>();
        Debug.LogWarning("!AgeConfirmController Awake");
    }

    /// <summary>
    /// 初期処理
    /// </summary>
    private void Start()
    {
        // Passing true also searches inactive children; only the first controller found receives
        // IN.
        BRINENEX_Animator_Controll[] anim_list_components =
            gameObject.GetComponentsInChildren<BRINENEX_Animator_Controll>(true);
        if (anim_list_components.Length > 0)
        {
            Debug.LogWarning("!BRINENEX_Animator_Controll.types.IN");
            anim_list_components[0].setBool(BRINENEX_Animator_Controll.types.IN);
        }
        else
        {
            Debug.LogWarning("Animator is non!");
        }
    }

    private void Update()
    {
        // The panel is marked dirty on every frame the animator is outside the loop state (in, out
        // or disabled), so widgets moved by the animation are rebuilt.
        if (mPanel && mPanel.isActiveAndEnabled && !isMecanimEnable)
        {
            mPanel.SetDirty();
        }
    }

    /// <summary>
    /// アニメーターの停止判定
    /// </summary>
    public bool isMecanimDisable
    {
        get { return isMecanim(states.state_disable); }
    }

    /// <summary>
    /// アニメーターのループ判定
    /// </summary>
    public bool isMecanimEnable
    {
        get { return isMecanim(states.state_loop); }
    }

    /// <summary>
    /// アニメーター判定
    /// </summary>
    public bool isMecanim(states s)
    {
        // The Animator is looked up once and cached; if none exists, every check returns false, so
        // isMecanimEnable stays false and Update keeps dirtying the panel.
        if (!anim)
        {
            anim = GetComponentInChildren<Animator>();
        }
        if (!anim)
        {
            return false;
        }
        // Compares the current state hash on layer 0 with the hash of "Layer.State". With the
        // defaults, state_loop becomes "Base Layer.Window@loop". Renaming the layer or states in
        // the controller makes every check false.
        return (anim.GetCurrentAnimatorStateInfo(0).fullPathHash ==
                    Animator.StringToHash(
                        string.Format("{0}.{1}",
                                        AnimatorLayer,
                                        string.Format(AnimatorState, getState(s)))
                        )
                );
    }

    /// <summary>
    /// アニメーターのステートからstate_を外した文字列を返す
    /// </summary>
    private string getState(states s)
    {
        // For example, state_disable becomes "disable", which fills the {0} slot in AnimatorState.
        return s.ToString().Replace("state_", string.Empty);
    }

    #endregion
}
