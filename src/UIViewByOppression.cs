/*
 * Shows a one-shot animation chosen by whether OppressionTeam is the local player's team, and
 * hides itself once the animator has left its starting state and come back to it. Awake binds the
 * "blue" child and registers the view. Initilaze records the animator's startup state and hides
 * the view; each enable then restarts the cycle through SwitchParameter.
 */
using UnityEngine;

public class UIViewByOppression : UIViewBase
{
    private ChrDefine.UnitTeam mOppressionTeam;
    public ChrDefine.UnitTeam OppressionTeam
    {
        get { return mOppressionTeam; }
        set { mOppressionTeam = value; }
    }

    private Animator _Animator;
    private AnimatorStateInfo _StartupAnimator;
    private bool _Changed;

    private void Awake()
    {
        if (!SingletonByMonoBehaviour<BattleUIManager>.HasInstance())
        {
            return;
        }

        UIObject = gameObject.FindDeep("blue");
        SingletonByMonoBehaviour<BattleUIManager>.Instance.RegisterUI(this);

        _Animator = UIObject.GetComponentInChildren<Animator>();

        // Clearing _Changed on every enable restarts the leave-and-return cycle that UpdateUI
        // watches.
        EnableCallback = obj =>
        {
            _Changed = false;
            SwitchParameter();
        };
    }

    public override void Initilaze()
    {
        _Animator = UIObject.GetComponentInChildren<Animator>();
        _StartupAnimator = _Animator.GetCurrentAnimatorStateInfo(0);
        SetActive(false);
    }

    public override void UpdateUI()
    {
        if (!ActiveUI)
        {
            return;
        }

        var state = _Animator.GetCurrentAnimatorStateInfo(0);

        // The first call that sees a different state only marks the change. A later call hides the
        // view once the state hash matches the startup state again.
        if (!_Changed && _StartupAnimator.fullPathHash != state.fullPathHash)
        {
            _Changed = true;
            return;
        }
        if(_Changed && _StartupAnimator.fullPathHash == state.fullPathHash)
        {
            SetActive(false);
        }
    }

    public void SwitchParameter()
    {
        bool isConcurrent = SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar.OwnTeam == mOppressionTeam;
        if (isConcurrent)
        {
            _Animator.SetTrigger("CON");
        }
        else
        {
            _Animator.SetTrigger("FALL");
        }
    }

}
