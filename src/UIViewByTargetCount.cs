/*
 * Shows a mission target icon and a "current/target" counter. Initilaze finds the sprite and the
 * label by name, and each property setter rewrites the label only when its own value changes. The
 * other value is shown as it stands, which is -1 until it is set. Awake registers the view and
 * hides it.
 */
using UnityEngine;
public class UIViewByTargetCount : UIViewBase
{
	private UISprite _TargetSprite;
	private UILabel _TargetCount;

	private int _TargetValue = -1;
	private int _CurrentValue = -1;
	
	/// <summary>
	/// Setting 5 while CurrentValue is 2 gives "2/5"; setting the same value again leaves the text
	/// untouched. Both setters write the label, so Initilaze must run first.
	/// </summary>
	public int TargetValue
	{
		get
		{ 
			return _TargetValue; 
		}
		set
		{
			if (_TargetValue != value)
			{
				_TargetValue = value;
				_TargetCount.text = StringExtension.Replacement("{0}/{1}", _CurrentValue, _TargetValue);
			}
		}
	}
	
	public int CurrentValue
	{
		get
		{ 
			return _CurrentValue; 
		}
		set
		{ 
			if (_CurrentValue != value)
			{
				_CurrentValue = value;
				_TargetCount.text = StringExtension.Replacement("{0}/{1}", _CurrentValue, _TargetValue);
			}
		}
	}

	public override void Initilaze()
	{
		_TargetSprite = gameObject.GetComponentFromTarget<UISprite>("target_icon", false, true);
		
		_TargetCount = gameObject.GetComponentFromTarget<UILabel>("Label_count", false, true);
	}

	public void SetTargetIcon (string spriteName)
	{
		UtilityUI.SetSimpleIcon (_TargetSprite, spriteName);
	}

	void Awake()
	{
		if (!SingletonByMonoBehaviour<BattleUIManager>.HasInstance())
		{
			return;
		}

		UIObject = gameObject;
		
		SingletonByMonoBehaviour<BattleUIManager>.Instance.RegisterUI(this);

		//最初は非アクティブにしておく　アクティブにするのは新規ミッションの時
		SetActive(false);
	}
}
