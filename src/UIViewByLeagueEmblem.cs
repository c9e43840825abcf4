/*
 * Keeps a list of league emblem objects and plays in and out animations on one of them, chosen by
 * name. AttachLeaguEmblem adds each emblem from a telegram's game object. Show records the chosen
 * index and Hide acts only on that index. IsChanged lets a caller poll whether that emblem's
 * animator has left its startup state, or, after Hide, has returned to it.
 */
using UnityEngine;

/// <summary>
/// リザルト画面でリーグエンブレムのイベントを表示するView
/// </summary>
public class UIViewByLeagueEmblem : UIViewBase
{
	[SerializeField]
	System.Collections.Generic.List<LeagueEmblem> _LeagueEmblem = new System.Collections.Generic.List<LeagueEmblem>();

	[System.Serializable]
	class LeagueEmblem
	{
		/// <summary>ルート</summary>
		[SerializeField]
		GameObject Object;

		/// <summary>オブジェクト名前</summary>
		[SerializeField]
		string _Name;

		/// <summary>オブジェクトのアニメーション</summary>
		[SerializeField]
		Animator _Animator;

		/// <summary>画面起動時のアニメーション情報</summary>
		AnimatorStateInfo _StartupAnimator;

		/// <summary>非表示処理中か</summary>
		[SerializeField]
		bool _IsClose;

		public LeagueEmblem(GameObject go)
		{
			Object = go;
			_Name = go.name;
			_Animator = go.GetComponentFromTarget<Animator>("emblem", false, true);
			// The startup state is read before the object is deactivated. It is the reference that
			// IsChanged compares state hashes against.
			_StartupAnimator = _Animator.GetCurrentAnimatorStateInfo(0);
			go.SetActive(false);
		}

		/// <summary>オブジェクトの名前</summary>
		public string Name
		{
			get { return _Name; }
		}

		/// <summary>更新の有無</summary>
		public bool IsChanged
		{
			get
			{
				AnimatorStateInfo stateInfo = _Animator.GetCurrentAnimatorStateInfo(0);

				// After Hide, this reports a change once the animator is back in its startup
				// state. After Show, it reports one once the animator has left that state.
				if ( _IsClose )
				{
					if ( stateInfo.fullPathHash == _StartupAnimator.fullPathHash )
					{
						return true;
					}
				}
				else
				{
					if ( stateInfo.fullPathHash != _StartupAnimator.fullPathHash )
					{
						return true;
					}
				}

				return false;
			}
		}

		/// <summary>
		/// 表示
		/// </summary>
		public void Show ( string triggerName )
		{
			Object.SetActive(true);
			_Animator.SetTrigger(triggerName);
			_IsClose = false;
		}

		/// <summary>
		/// 非表示
		/// </summary>
		public void Hide ( string triggerName )
		{
			_Animator.SetTrigger(triggerName);
			_IsClose = true;
		}
	}

	int _ShowIndex = -1;

	public bool IsChanged
	{
		get
		{
			// When no emblem is shown, or the index is past the list, this reports true at once.
			if ( _ShowIndex == -1 || _ShowIndex >= _LeagueEmblem.Count )
			{
				return true;
			}

			return _LeagueEmblem[_ShowIndex].IsChanged;
		}
	}

	public void AttachLeaguEmblem(VALVORIASendMessageTelegram args)
	{
		_LeagueEmblem.Add(new LeagueEmblem(args.gameObject));
	}

	/// <summary>
	/// 表示
	/// </summary>
	/// <param name="name">制御エンブレム名前</param>
	/// <param name="trigger">表示の種類</param>
	public void Show(string name,string trigger, bool isDown)
	{
		// With duplicate names each match is shown and the last one becomes _ShowIndex. With no
		// match, _ShowIndex keeps its earlier value.
		for ( int i = 0 ; i < _LeagueEmblem.Count ; i ++ )
		{
			if ( _LeagueEmblem[i].Name != name )
			{
				continue;
			}

			_ShowIndex = i;
			if ( isDown )
			{
				_LeagueEmblem[i].Show("DOWN_IN_{0}".Replacement(trigger));
			}
			else
			{
				_LeagueEmblem[i].Show("IN_{0}".Replacement(trigger));
			}
		}
	}

	/// <summary>
	/// 非表示
	/// </summary>
	/// <param name="name">制御エンブレム名前</param>
	/// <param name="trigger">表示の種類</param>
	public void Hide(string name,string trigger, bool isDown)
	{
		if ( _ShowIndex == -1 )
		{
			return;
		}

		// A different name clears the selection without playing any out trigger.
		if ( _LeagueEmblem[_ShowIndex].Name != name )
		{
			_ShowIndex = -1;
			return;
		}

		if ( isDown )
		{
			_LeagueEmblem[_ShowIndex].Hide("DOWN_OUT_{0}".Replacement(trigger));
		}
		else
		{
			_LeagueEmblem[_ShowIndex].Hide("OUT_{0}".Replacement(trigger));
		}
	}

	#region MonoBehavirou

	void Awake()
	{
		if ( SingletonByMonoBehaviour<BattleUIManager>.HasInstance() == false )
		{
			Debug.LogError("Not Find BattleUIManager");
			return;
		}

		UIObject = gameObject;
		SingletonByMonoBehaviour<BattleUIManager>.Instance.RegisterUI(this);
		SingletonByMonoBehaviour<ResultController>.Instance.SetResultEmblem(this);
	}
	#endregion
}
