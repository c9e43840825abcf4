/*
 * Unregisters from BattleUIManager once its Animator has played a non-looping state and then
 * reached a looping one; ShowUI hands this object and "UI_layout_HUD_target" to LoaderAttatch.
 */
using UnityEngine;

public class UIViewByStartNarration : UIViewBase
{

	private Animator _Animator;
	private bool _Changed = false;

	public override void Initilaze()
	{
		_Animator = UIObject.GetComponentInChildren<Animator>();
	}

	public override void UpdateUI()
	{
		var state = _Animator.GetCurrentAnimatorStateInfo (0);

		// A looping state seen first is ignored; the first non-looping state sets _Changed, and
		// any looping state after that triggers the unregister.
		if (!_Changed && !state.loop) 
		{
			_Changed = true;		
		}

		if (_Changed && state.loop) 
		{
			SingletonByMonoBehaviour<BattleUIManager>.Instance.UnRegisterUI(this);
		}
	}

	public override void ShowUI()
	{
		LoaderAttatch.CreateAutoComponentObjectFromIndex( gameObject, "UI_layout_HUD_target" );
	}
	
	//コールバック登録したい場合は継承して使用して　MonoBehaviourを継承したくない場合
	void Awake()
	{
		AllowHiddenByDistance = false;
		AllowCreatePrefab = false;
	}
}
