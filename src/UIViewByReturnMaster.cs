/*
 * Drives the return-to-base toggle. A click opens a countdown balloon, and when the balloon is
 * disabled while still marked as shown, the player character is sent back to base. The show flag,
 * the guard flag and ReturnInvalid are static, so every instance shares them. UpdateUI first
 * fetches the balloon from BattleUIManager and hides it; on later frames it cancels an open
 * balloon under the conditions it checks. Retry and ResetRetry reuse the same balloon with a
 * different disable callback that clears invincibility.
 */
using UnityEngine;

public class UIViewByReturnMaster : UIViewBase
{
	/// <summary>
	/// True while the balloon counts as open; DisableCallback reads it to choose between returning
	/// to base and just closing.
	/// </summary>
	private static bool _BallonShow = false;
	/// <summary>
	/// Set only around a deliberate hide in OnClick, so that DisableCallback ignores that hide.
	/// </summary>
	private static bool _BallonInvalid = false;
    /// <summary>
    /// While true, a click only resets the toggle and the OnClick callback returns at once; Awake
    /// resets it to false.
    /// </summary>
    private static bool _ReturnInvalid = false;
	[SerializeField]
	private UIViewByBallon	_Ballon;
	[SerializeField]
	private UIToggle	_Toggle;

    public static bool ReturnInvalid
    {
        get { return UIViewByReturnMaster._ReturnInvalid; }
        set { UIViewByReturnMaster._ReturnInvalid = value; }
    }

    public bool GetToggleValue {
        get
        {
            return _Toggle.value;
        }
    }

    public override void UpdateUI()
	{
		if (!SingletonByMonoBehaviour<BattleSystemManager>.HasInstance())
		{
			return;
		}

		if (SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar == null)
		{
			return;
		}

		if (_Ballon != null)
		{
			if (!_BallonShow)
			{
				return;
			}
			// An open balloon is cancelled while CheckChrFlag reports STEALTH | WARP or DEAD, a
			// weapon pad is pressed, or the battle has finished.
			if(SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar.CheckChrFlag(CharacterCore.CharacterFlag.STEALTH | CharacterCore.CharacterFlag.WARP) || WeaponPadController.IsPressedEither || BattleSystemManager.IsBattleFinish || SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar.CheckChrFlag(CharacterCore.CharacterFlag.DEAD)){
				ReturnCancel();
			}
			return;
		}

		// The balloon is fetched from BattleUIManager and hidden; the cancel checks above are
		// reached only after this lookup succeeds.
		_Ballon = SingletonByMonoBehaviour<BattleUIManager>.Instance.GetOnlyUI<UIViewByBallon>();
		if (_Ballon == null)
		{
			return;
		}

		_Ballon.SetActive( false );
	}
	public void ReturnCancel()
	{
		if (!_BallonShow)
		{
			return;
		}

		if (_Ballon == null)
		{
			return;
		}

		// The show flag is cleared before hiding, so any later DisableCallback sees the balloon as
		// not shown and only closes it.
		_BallonShow = false;
		_Ballon.CloseBallon();
		_Ballon.SetActive( false );
		_Toggle.value = false;
	}
	void OnClick()
	{

        if (_Ballon == null)
        {
            return;
        }

        // A ReturnInvalid state, a paused battle, or a dead, entering or invincible character each
        // turns the toggle back off and leaves the balloon alone.
        if (UIViewByReturnMaster.ReturnInvalid)
        {
			_Toggle.value = false;
            return;
        }

        if (BattleSystemManager.IsPause)
        {
            _Toggle.value = false;
            return;
        }
        // プレイヤー
        var chr = SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar;
        if (    chr.CheckChrFlag(CharacterCore.CharacterFlag.DEAD)
           ||	chr.CheckChrFlag(CharacterCore.CharacterFlag.ENTERING )
           || chr.CheckChrFlag(CharacterCore.CharacterFlag.INVINCIBLE) )
        {
			_Toggle.value = false;
            return;
        }
		SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar.HideEffect_RepairItemRange();

		// Flips the shared show flag, so clicks alternate between opening and closing.
		_BallonShow = _BallonShow != true;

		if( _BallonShow )
		{
			_Ballon.GetParent().gameObject.SetActive(false);
			_Ballon.GetParent().gameObject.SetActive(true);

			// An already active balloon is hidden first with _BallonInvalid set, so the callback
			// skips that hide, and then the show flag is restored.
			if (_Ballon.ActiveUI)
			{
				_BallonShow = false;
				_BallonInvalid = true;
				_Ballon.SetActive( false );
				_BallonInvalid = false;
				_BallonShow = true;
			}

			// コールバック設定
			_Ballon.DisableCallback = (go) =>
			{
				if (_BallonInvalid || UIViewByReturnMaster.ReturnInvalid)
				{
					return;
				}

				_Toggle.value = false;

				if (_BallonShow)
				{

					SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar.ReturnBaseMaster(BattleDefine.REVIVE_INVINCIBLE_TIME, false);
					_BallonShow = false;
				}
				else{
					_Ballon.CloseBallon();
				}
			};

			// Each opening restarts the countdown from FIRST_COUNTDOWN_NUMBER.
			_Ballon.CountDownNumber = BattleDefine.FIRST_COUNTDOWN_NUMBER;

			_Ballon.SetActive( true );
		}
		else
		{
			// A closing click on a balloon that is not active only cycles the balloon's parent off
			// and on.
			if (!_Ballon.ActiveUI)
			{
				_Ballon.GetParent().gameObject.SetActive(false);
				_Ballon.GetParent().gameObject.SetActive(true);
				return;
			}
            _Ballon.SetActive( false );
		}

	}

	//コールバック登録したい場合は継承して使用して　MonoBehaviourを継承したくない場合
	void Awake()
	{
        if (!SingletonByMonoBehaviour<BattleUIManager>.HasInstance())
		{
			return;
		}
		
		UIObject = gameObject;
		
		// The toggle is taken from the children here, replacing any serialized reference.
		_Toggle = gameObject.GetComponentInChildren<UIToggle>();

		UIViewByReturnMaster.ReturnInvalid = false;

		SingletonByMonoBehaviour<BattleUIManager>.Instance.RegisterUI(this);
	}
    /// <summary>
    /// Sends the character back to base at once and makes it invincible. It then replaces
    /// DisableCallback so that, on disable, the repair item becomes usable, invincibility clears
    /// and the balloon hides; the next OnClick that opens the balloon sets its own callback again.
    /// </summary>
    public void Retry()
    {
        SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar.ReturnBaseMaster(BattleDefine.REVIVE_INVINCIBLE_TIME, false);
        SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar.SetChrFlag(CharacterCore.CharacterFlag.INVINCIBLE);
        _Ballon.DisableCallback = (go) =>
        {
            UIViewByRepairItem ui = SingletonByMonoBehaviour<BattleUIManager>.Instance.GetOnlyUI<UIViewByRepairItem>();
            ui.CanUse = true;
            SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar.ClrChrFlag(CharacterCore.CharacterFlag.INVINCIBLE);
            _Ballon.SetActive(false);
        };

        _Ballon.CountDownNumber = BattleDefine.FIRST_COUNTDOWN_NUMBER;
        _Ballon.SetActive(true);
    }
    /// <summary>
    /// Undoes the invincibility from Retry and hides the balloon.
    /// </summary>
    public void ResetRetry()
    {
        SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar.ClrChrFlag(CharacterCore.CharacterFlag.INVINCIBLE);
        _Ballon.SetActive(false);
    }
}
