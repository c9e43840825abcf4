/*
 * Runs the versus intro before a battle. Both teams' character models are placed in numbered
 * slots, and the background, logo and effect animators play IN and then OUT. Awake finds the model
 * roots and hides the object. The static coroutine UpdateMain waits for loading, calls Initialize
 * then PlacementTelmerio, and times the animation. It then moves the models back to the character
 * load manager's PlayerBox and removes the intro objects. Online, it waits for every member to
 * report that they finished, and then advances the battle process.
 */
using UnityEngine;
using System.Collections;

public class VSBattleController : SingletonByMonoBehaviour<VSBattleController>
{
    /// <summary>
    /// Per-character offsets from the "VS" placement entry, keyed by the first four characters of a
    /// character name.
    /// </summary>
    private ModelPlacement _PlacementList;

    private GameObject _Log;
    private GameObject _Effect;

    [SerializeField]
    private Animator _BGAnimator;
    [SerializeField]
    private Animator _LogAnimator;
    [SerializeField]
    private Animator _EffectAnimator;
    /// <summary>
    /// Layer 0 state of the effect animator, recorded in Initialize. After OUT, UpdateMain waits
    /// until the effect is back in this state.
    /// </summary>
    private AnimatorStateInfo _AnimatorState;

    [SerializeField]
    private GameObject _PlayerRoot;
    [SerializeField]
    private GameObject _EnemyRoot;

    [SerializeField]
    private readonly float _ActiveTime = 3.0f;

    /// <summary>
    /// Trigger names that SetParameter sends to the background, logo and effect animators.
    /// </summary>
    private const string AnimatorTrigger_In = "IN";
    private const string AnimatorTrigger_Out = "OUT";

    /// <summary>
    /// Needs the placement data loaded, which UpdateMain waits for. A missing logo or effect makes
    /// it return early and leaves the later fields unset.
    /// </summary>
    public void Initialize()
    {
        _PlacementList = ILoadJsonUserDefault<ModelPlacement>.GetInstance().Get("VS");

        this.gameObject.SetActive(true);

        _Log = this.gameObject.FindDeep("logo", true);

        if (null == _Log)
        {
            return;
        }

        _Log.SetActive(true);

        _LogAnimator = _Log.GetComponent<Animator>();

        // The true argument includes inactive children, so sounds under hidden objects also get
        // the SE volume.
        AudioSource[] audioSource = this.gameObject.GetComponentsInChildren<AudioSource>(true);

        foreach (AudioSource var in audioSource)
        {
            var.volume = AudioManager3D.SECustomVolume;
        }

        // The effect is looked up under this object's parent and then moved under this object.
        _Effect = this.gameObject.GetParent().FindDeep("eff_ui_4000_00", true);

        if (null == _Effect)
        {
            return;
        }

        _Effect.SetActive(true);
        _Effect.SetParent(this, true);

        _EffectAnimator = _Effect.GetComponentInChildren<Animator>();

        if (null != _EffectAnimator)
        {
            _AnimatorState = _EffectAnimator.GetCurrentAnimatorStateInfo(0);
        }
    }

    /// <summary>
    /// Own players go to _PlayerRoot and hostile players to _EnemyRoot, player i into the child
    /// named by formatting i with "{0:00}". A player without such a child is left where it is. Each
    /// placed model has its local scale and position reset, then gets its placement entry's offsets
    /// added if an entry exists.
    /// </summary>
    public void PlacementTelmerio()
    {
        PlayerCore[] players = null;
        GameObject obj = null;
        string charId = string.Empty;
        ModelPlacmentData setting = null;

        UISprite base_sprite = null;

        players = SingletonByMonoBehaviour<ObjectPlayer>.Instance.GetOwnPlayers();

        if (null == players)
        {
            return;
        }

        base_sprite = base.gameObject.GetComponentFromTarget<UISprite>("bottom_base", false, true);

        if (null != base_sprite)
        {
            // A Republic player gets a blue bottom base, and the top base turns blue only for
            // Empire, so each side shows one blue and one red base.
            base_sprite.spriteName = SingletonByMonoBehaviour<ObjectPlayer>.Instance.IsTeam(ChrDefine.UnitTeam.Republic) ? "match_bg_base_blue" : "match_bg_base_red";
        }

        for (int i = 0; i < players.Length; ++i)
        {
            obj = _PlayerRoot.FindDeep(StringExtension.Replacement("{0:00}", i), false);

            if(null == obj)
            {
                continue;
            }

            players[i].SetParent(obj);

            // Remove(4) keeps the first four characters as the placement key; a name shorter than
            // four characters makes Remove throw.
            charId = players[i].Name.Remove(4);

            setting = _PlacementList.Get(charId);

            players[i].transform.ResetLocalScale();
            players[i].transform.ResetLocalPosition();

            if (null == setting)
            {
                continue;
            }

            // The offsets add onto the reset values, so a model without an entry stays at the
            // slot's origin.
            players[i].transform.AddLocalPosition(setting.OffsetPosition);
            players[i].transform.AddLocalScale(setting.OffsetScale);
        }

        players = SingletonByMonoBehaviour<ObjectPlayer>.Instance.GetHostilePlayers();

        base_sprite = base.gameObject.GetComponentFromTarget<UISprite>("top_base", false, true);
        base_sprite.spriteName = SingletonByMonoBehaviour<ObjectPlayer>.Instance.IsTeam(ChrDefine.UnitTeam.Empire) ? "match_bg_base_blue" : "match_bg_base_red";

        for (int i = 0; i < players.Length; ++i)
        {
            obj = _EnemyRoot.FindDeep(StringExtension.Replacement("{0:00}", i), false);

            if (null == obj)
            {
                continue;
            }

            players[i].SetParent(obj);

            charId = players[i].Name.Remove(4);

            setting = _PlacementList.Get(charId);

            players[i].transform.ResetLocalScale();
            players[i].transform.ResetLocalPosition();

            if (null == setting)
            {
                continue;
            }

            players[i].transform.AddLocalPosition(setting.OffsetPosition);
            players[i].transform.AddLocalScale(setting.OffsetScale);
        }
    }

    public static IEnumerator UpdateMain()
    {
        // クエストの読み込みまで待つ
        while (LocationEntityBase<Quest>.getInstance().isProgressFinish != true)
        {
            yield return 0;
        }

        // メインメニューの読み込みまで待つ
        while (LocationEntityBase<QuestMainMenu>.getInstance().isProgressFinish != true)
        {
            yield return 0;
        }

        // The battle panel and the main camera light stay off during the intro; the light comes
        // back on after the intro objects are removed.
        SystemBase<BattleObjectController>.Instance.OffBattlePanel(false);

        GameObject camlight = GameObject.Find("cam:main/Light");

        if (null != camlight)
        {
            camlight.SetActive(false);
        }

        // Initialize reads placement data, so this waits until the loader instance exists and
        // reports that it has loaded.
        while (null == ILoadJsonUserDefault<ModelPlacement>.GetInstance() ||
                false == ILoadJsonUserDefault<ModelPlacement>.GetInstance().isLoaded())
        {
            yield return 0;
        }

        SingletonByMonoBehaviour<VSBattleController>.Instance.Initialize();
        SingletonByMonoBehaviour<VSBattleController>.Instance.PlacementTelmerio();

        // One frame passes between placement and the IN trigger.
        yield return 0;

        SingletonByMonoBehaviour<VSBattleController>.Instance.SetParameter(AnimatorTrigger_In);

        // IN is held for _ActiveTime, three seconds, before OUT.
        yield return new WaitForSeconds(SingletonByMonoBehaviour<VSBattleController>.Instance._ActiveTime);

        SingletonByMonoBehaviour<VSBattleController>.Instance.SetParameter(AnimatorTrigger_Out);
        
        if (null != SingletonByMonoBehaviour<VSBattleController>.Instance._EffectAnimator)
        {
            AnimatorStateInfo info = SingletonByMonoBehaviour<VSBattleController>.Instance._EffectAnimator.GetCurrentAnimatorStateInfo(0);
            // Checks once per frame until the effect animator is back in the state recorded in
            // Initialize.
            while (SingletonByMonoBehaviour<VSBattleController>.Instance._AnimatorState.fullPathHash != info.fullPathHash)
            {
                yield return 0;
                info = SingletonByMonoBehaviour<VSBattleController>.Instance._EffectAnimator.GetCurrentAnimatorStateInfo(0);
            }
        }

        yield return new WaitForSeconds(1.0f);

        // Every player model goes back under PlayerBox before the slot roots that hold the models
        // are removed.
        foreach (PlayerCore model in SingletonByMonoBehaviour<ObjectPlayer>.Instance.GetPlayerList())
        {
            if (null == model)
            {
                continue;
            }

            model.SetParent(SingletonByMonoBehaviour<CharacterLoadManager>.Instance.PlayerBox);
        }

        SingletonByMonoBehaviour<VSBattleController>.Instance._PlayerRoot.RemoveSelf();
        SingletonByMonoBehaviour<VSBattleController>.Instance._EnemyRoot.RemoveSelf();
        SingletonByMonoBehaviour<VSBattleController>.Instance._Effect.RemoveSelf();

        yield return 0;

        // The fields are cleared one frame after the removals, and then the intro object itself is
        // removed immediately.
        SingletonByMonoBehaviour<VSBattleController>.Instance._PlayerRoot = null;
        SingletonByMonoBehaviour<VSBattleController>.Instance._EnemyRoot = null;
        SingletonByMonoBehaviour<VSBattleController>.Instance._Log = null;
        SingletonByMonoBehaviour<VSBattleController>.Instance._Effect = null;
        SingletonByMonoBehaviour<VSBattleController>.Instance._EffectAnimator = null;

        SingletonByMonoBehaviour<VSBattleController>.Instance.gameObject.RemoveSelfImmediate();

        if (null != camlight)
        {
            camlight.SetActive(true);
        }

        // オンライン対戦の場合
        if (SingletonByMonoBehaviour<BattleSystemManager>.Instance.IsOnlineBattle == true)
        {
            // 部屋に入った人たちは、自身の演出終了を知らせる
            SingletonByMonoBehaviour<BattleSystemManager>.Instance.MemberDatabase.SetProgress(BattleMemberDatabase.MemberProgress.FinishVSBattle);

            // マスタークライアントになるまで待つ
            while (PhotonController.IsHost == false)
            {
                yield return 0;
            }

            // Only a client that is host gets past the loop above; it then waits until every
            // member has reported FinishVSBattle.
            while (SingletonByMonoBehaviour<BattleSystemManager>.Instance.MemberDatabase.CheckProgressAllClear(BattleMemberDatabase.MemberProgress.FinishVSBattle) == false)
            {
                yield return 0;
            }
        }

        // Runs after the intro is removed and, in online battles, after every member has finished.
        SingletonByMonoBehaviour<BattleProcessController>.Instance.NextProcess();
    }
    
    /// <summary>
    /// Triggers the background, logo and effect in that order, and a missing animator stops the
    /// chain. For example, with no logo animator the effect is not triggered either.
    /// </summary>
    private void SetParameter(string name)
    {
        if (null == _BGAnimator)
        {
            return;
        }

        _BGAnimator.SetTrigger(name);

        if (null == _LogAnimator)
        {
            return;
        }

        _LogAnimator.SetTrigger(name);
        
        if (null == _EffectAnimator)
        {
            return;
        }

        _EffectAnimator.SetTrigger(name);
    }

    /// <summary>
    /// Runs the singleton's base Awake, then takes the background animator and the "Model" children
    /// under the objects FindDeepest returns for "Player" and "Enemy". It hides the intro until
    /// Initialize activates it.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        _BGAnimator = base.gameObject.GetComponentInChildren<Animator>();

        GameObject root = base.gameObject.FindDeepest("Player", 10);
        _PlayerRoot = root.FindDeep("Model", false);

        root = base.gameObject.FindDeepest("Enemy", 10);
        _EnemyRoot = root.FindDeep("Model", false);

        // Requests a LoadJsons_ModelPlacement component on the BattleSystemManager object through
        // GetComponentSafe.
        SingletonByMonoBehaviour<BattleSystemManager>.Instance.gameObject.GetComponentSafe<LoadJsons_ModelPlacement>();

        base.gameObject.SetActive(false);
    }
}
