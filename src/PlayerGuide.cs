/*
 * Holds player-guide save data and the container that shows one guide panel, plus the location
 * object that runs guide coroutines and passes NGUI touches on to the guide.
 */
using System;
using UnityEngine;

public class PlayerGuideData
{
	public string mName;
	public int mMaxPage = 0;
	public bool mClear = false;
}

public class SavePlayerGuideData : ISavedata
{
	public PlayerGuideData[] mBuff = null;
}

public class PlayerGuideItemContainer : IDisposable
{
	private GameObject _GuideRoot = null;
	private TypewriterEffect _TypeWriter = null;
	private UILabel _Label = null;
	private BRINENEX_Animator_Controll_PlayerGuide _Animator = null;
	private bool _DisposedValue = false;

	public bool IsViewOfLabel
	{
		get
		{
			return _Label == null ? false : _Label.gameObject.activeInHierarchy;
		}
	}

	public UILabel Label
	{
		get
		{
			return _Label;
		}
	}

	public BRINENEX_Animator_Controll_PlayerGuide Animator
	{
		get
		{
			return _Animator;
		}
	}

	public bool IsTypewriterActive
	{
		get
		{
			return _TypeWriter == null ? false : _TypeWriter.isActive;
		}
	}

	public GameObject Root
	{
		get
		{
			return _GuideRoot;
		}
	}

	protected virtual void Dispose( bool disposing )
	{
		// The root object is removed only on an explicit Dispose; the finalizer path only drops
		// the references.
		if( disposing && _GuideRoot != null )
		{
			_GuideRoot.RemoveSelfImmediate();
		}

		_GuideRoot = null;
		_Label = null;
		_TypeWriter = null;

		_DisposedValue = true;
	}

	~PlayerGuideItemContainer()
	{
		if( _DisposedValue )
			return;

		Dispose( false );
	}
	
	/// <summary>
	/// obj must sit two levels below the guide root, since the root is taken as its parent's
	/// parent; a missing parent throws.
	/// </summary>
	public void Initialize( GameObject obj )
	{
		if( obj == null )
		{
			throw new ArgumentNullException( "Argument Of PlayerGuideItemContainer is Null. Name:obj" );
		}

		GameObject parent = obj.transform.parent.gameObject;
		this._GuideRoot = parent.transform.parent.gameObject;

		// maxPageは2とかの可能性があるのでGuideRoot名を変える。
		string obj_name = this._GuideRoot.gameObject.name + "_" + APEvent_PlayerGuide.mMaxPage.ToString();
		// The root name is suffixed with the current APEvent_PlayerGuide.mMaxPage, so a root named
		// "Guide" becomes "Guide_2" when mMaxPage is 2.
		this._GuideRoot.name = obj_name;
		
		//子にあるのでLabelを抜き出し
		this._Label = this._GuideRoot.GetComponentInChildren<UILabel>( true );
		this._Animator = this._GuideRoot.GetComponent<BRINENEX_Animator_Controll_PlayerGuide>();

		// Without a label no typewriter is looked up, so IsTypewriterActive stays false and
		// TypewriterFinish does nothing.
		if( this._Label == null )
			return;

		// 子にあるラベルながらtypewriterを検索
		this._TypeWriter = this._Label.gameObject.GetComponent<TypewriterEffect>();
	}

	public void Dispose() {
		if( _DisposedValue )
			return;

		Dispose( true );
		GC.SuppressFinalize( this );
	}

	public void ViewGuide()
	{
		NGUITools.SetActive( _GuideRoot, true );

		UIPanel panel = _GuideRoot.GetComponent<UIPanel>();

		// With no UIPanel on the root, the guide is only activated; with a panel, the animator's
		// IN state is used, or full alpha when there is no animator.
		if( panel != null )
		{
			if( _Animator != null )
			{
				// アニメーター起動
				_Animator.setBool( BRINENEX_Animator_Controll_PlayerGuide.types.IN );
			}
			else
			{
				panel.alpha = 1;
			}
		}
	}

	public void HideGuide()
	{
		NGUITools.SetActive( _GuideRoot, false );
	}

	public void TypewriterFinish()
	{
		if( _TypeWriter == null )
			return;

		_TypeWriter.Finish();
	}

}

/// <summary>
/// Player guide location: loaded once at login and kept, it hosts the guides' coroutines. While
/// the home tutorial runs, every NGUI event also calls EventHackName here, so any button also
/// moves the guide on.
/// </summary>
public class PlayerGuide : LocationDefault<PlayerGuide>
{
	/// <summary>
	/// Coroutines are started on the location instance, so this returns whatever getInstance
	/// returns.
	/// </summary>
	public static MonoBehaviour CorutineRoot
	{
		get { return getInstance(); }
	}

	public bool isEventHack;

	/// <summary>
	/// Holds the name of the method below, which is used as the NGUI event hook while isEventHack
	/// is set.
	/// </summary>
	public string EventHackName = "Call_NGUI_Touch";

	/// <summary>
	/// Turns the event hook on for the home tutorial, off otherwise.
	/// </summary>
	public void HackCheck()
	{
		isEventHack = APEvent_PlayerGuide.IsHomeTutorial();
	}

	public void Call_NGUI_Touch()
	{
		APEvent_PlayerGuide.Touch2NextPage();
	}
}
