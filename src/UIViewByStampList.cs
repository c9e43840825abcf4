/*
 * Opens and closes the stamp window through animator triggers. On its first successful run,
 * UpdateUI finds "UI_layout_HUD_stamp" under this object's parent, attaches a StampListController
 * pointing back here and caches the window and the Animator. Clicks are ignored until then. Each
 * click flips StampIsShow, disables the collider and starts a coroutine that fires "in" or "out",
 * then re-enables the collider once the window's active state matches.
 */
using UnityEngine;
using System.Collections;


public class UIViewByStampList : UIViewBase
{
	Animator _Animator = null;
	GameObject _StampWindow = null;
	StampListController _StampListCtrl = null;
	bool _StampIsShow = false;
	bool mUsePad = false;
	bool _IsAnimWaiting = false;
	
	BoxCollider _Collider = null;

	public bool StampIsShow
	{
		get{ return _StampIsShow; }
	}

	public bool UsePad
	{
		get{ return mUsePad; }
	}

	public override void UpdateUI()
	{
		if (UIObject == null)
		{
			UIObject = gameObject.GetParent().FindDeep("UI_layout_HUD_stamp", true);

			if (UIObject == null)
			{
				return;
			}

			_StampWindow = UIObject.FindDeep ("window", true);

			_StampListCtrl = UIObject.AddComponent<StampListController>();
			_StampListCtrl.UIStampList = this;
			_Animator = UIObject.GetComponentInChildren<Animator>();
		}
	}

	public void OnClick()
	{
		if (UIObject == null)
		{
			return;
		}

		if (_Animator == null)
		{
			return;
		}
		
		SystemBase<AudioManager2>.Instance.ReqSE("STAMP-v1", null);		// SE

		_StampIsShow = (_StampIsShow != true);

		// When closing a window that is already inactive, no trigger is sent and the collider
		// stays enabled; the UI object is cycled off and on instead.
		if( !_StampIsShow )
		{
			if( _StampWindow.activeInHierarchy == false )
			{
				UIObject.SetActive( false );
				UIObject.SetActive( true );
				return;
			}
		}

		// With the collider off, further clicks are blocked until the coroutine sees the window
		// reach the new state.
		_Collider.enabled = false;
		StartCoroutine (SetTriggerCoroutine ());

	}

	IEnumerator SetTriggerCoroutine ()
	{
		string triggerName = _StampIsShow ? "in" : "out";
		_Animator.SetTrigger (triggerName);
		
		// Waits one frame at a time, with no time limit.
		while (_StampWindow.activeInHierarchy != _StampIsShow)
		{
			yield return null;
		}

		_Collider.enabled = true;
	}

	//コールバック登録したい場合は継承して使用して　MonoBehaviourを継承したくない場合
	void Awake()
	{
		if (!SingletonByMonoBehaviour<BattleUIManager>.HasInstance())
		{
			return;
		}

		AllowHiddenByDistance = false;
		AllowCreatePrefab = false;

		// In tutorial battles the object is deactivated and is never registered or given a
		// collider.
		if (SingletonByMonoBehaviour<BattleSystemManager>.Instance.IsTutorialBattle)
		{
			gameObject.SetActive(false);
			return;
		}

		SingletonByMonoBehaviour<BattleUIManager>.Instance.RegisterUI(this);

		_Collider = GetComponent<BoxCollider>();
	}

}
