/*
 * Manages one battle container slot in the lobby UI, with its state, its unlock countdown and its
 * time label and buttons. ContainerManager creates each box, feeds it profile data through
 * SetContainer and calls UpdateContainer every frame. Every state change goes through the State
 * setter, which redraws the label and buttons. A click goes through Event_Select_Open: an openable
 * box calls OpenContainer, and a locked or counting box opens ContainerDialog. Only one box at a
 * time may count down, and the manager enforces that rule.
 */
using UnityEngine;
using System;

/// <summary>
/// コンテナ
/// </summary>
public class ContainerBox : MonoBehaviour 
{
	/// <summary>
	/// Lock holds a time that does not yet tick, UnLocking ticks down, UnLock can be opened and
	/// None is an empty, hidden slot.
	/// </summary>
	enum ContainerState
	{
		Lock,
		UnLocking,
		UnLock,
		None,
	}

	[SerializeField]
	int _Index;
	public int Index
	{
		get{return _Index;}
		set{_Index = value;}
	}

	[SerializeField]
	ContainerState	_State;
	[SerializeField]
	ContainerState	_LastState;
	/// <summary>
	/// The old state is saved before it is replaced, so UpdateUI can tell when a box comes back
	/// from None and turn its label and buttons on again.
	/// </summary>
	ContainerState	State
	{
		set
		{
			_LastState = _State;
			_State = value;
			UpdateUI();
		}
	}

	[SerializeField]
	string	_Name;
	[SerializeField]
	int		_Rarity;

	[SerializeField]
	float		_UnLockRemainingTime;	//開くまで残り時間
	[SerializeField]
	int		_MaxResourcePoint;		//獲得資源MAX
	[SerializeField]
	int		_MinResourcePoint;		//獲得資源Min

	[SerializeField]
	int[]	_DefinitionRarity;		//演出などを出現させる
	[SerializeField]
	int[]	_EmissionPart;			//パーツ
	[SerializeField]
	int[]	_EmissionMaterial;		//素材

	[SerializeField]
	UILabel _TimeLabel;
	public int OpenPiadPoint
	{
		get{return 2;}
	}

	[SerializeField]
	UIButton[]	_Button;


	public float UnLockRemainingTime
	{
		get{return _UnLockRemainingTime;}
	}

	public int Rarity
	{
		get{return _Rarity;}
	}

	public bool IsUnLock
	{
		get{return _State == ContainerState.UnLock;}
	}

	public bool IsUnLocking
	{
		get{return _State == ContainerState.UnLocking;}
	}

	public bool IsLock
	{
		get{return _State == ContainerState.Lock;}
	}

	public bool IsEmpty
	{
		get{return _State == ContainerState.None;}
	}

	/// <summary>
	/// コンテナの設定
	/// </summary>
	/// <param name="rare"></param>
	/// <param name="time"></param>
	public void SetContainer(int rare,int time)
	{
		_UnLockRemainingTime = time;
		_Rarity = rare;
		// A zero time makes the box openable at once. Any other time leaves it Lock, showing that
		// time until OpenContainer starts the countdown.
		if(time != 0)
		{
			State = ContainerState.Lock;
		}
		else
		{
			State = ContainerState.UnLock;
		}
	}

	/// <summary>
	/// コンテナを開ける奴
	/// </summary>
	public void OpenContainer()
	{
		// A locked box starts counting only if no other box is counting. Any other call asks the
		// manager to load a battle gacha for this box's Index and then empties the box.
		if(IsLock && SingletonByMonoBehaviour<ContainerManager>.Instance.AllowUnLocking)
		{
			State = ContainerState.UnLocking;
		}
		else
		{
			SingletonByMonoBehaviour<ContainerManager>.Instance.ContainerOpen(ContainerManager.ContainerType.Battle,Index);
			State = ContainerState.None;
		}
	}

	/// <summary>
	/// 残り時間を文字列に
	/// </summary>
	/// <returns></returns>
	string RemainingTimeToString()
	{
		string retText = string.Empty;

		// For example, 3725 seconds gives hour 1 and min 2, shown as "1時間2分". 3600 gives "1時間"
		// alone, and 59.7 gives "59秒".
		var hour = (int)(_UnLockRemainingTime/3600);
		var min = (int)((_UnLockRemainingTime-hour*3600)/60);

		//時、分が残っている場合
		if(hour >= 1 || min >= 1)
		{
			string hText = hour >= 1 ? string.Format("{0}時間",hour) : string.Empty;
			string mText = min >= 1 ? string.Format("{0}分",min) : string.Empty;
			retText = string.Format("{0}{1}",hText,mText);
		}
		else
		{
			retText = string.Format("{0}秒",(int)(_UnLockRemainingTime));
		}

		return retText;
	}

	/// <summary>
	/// 選択時
	/// </summary>
	void Event_Select_Open()
	{
		if(IsUnLock)
		{
			OpenContainer();
		}
		else if(IsLock || IsUnLocking)
		{
			ContainerDialog.OpenDialog(this);
		}
	}

	/// <summary>
	/// UIの更新
	/// </summary>
	void UpdateUI()
	{
		if(_State == ContainerState.None)
		{
			_TimeLabel.enabled =false;
			IsEnabledButton(false);
			return;
		}

		// Coming back from None turns the label and buttons on again, because entering None turned
		// them off.
		if(_LastState == ContainerState.None)
		{
			_TimeLabel.enabled= true;
			IsEnabledButton(true);
		}

		if(_State == ContainerState.UnLock)
		{
			_TimeLabel.text ="開く";
		}
		else
		{
			_TimeLabel.text = RemainingTimeToString();
		}
	}

	/// <summary>
	/// UIを初期化
	/// </summary>
	void InitializeUI()
	{
		_TimeLabel = this.gameObject.GetComponentInChildren<UILabel>();
		_Button = this.gameObject.GetComponentsInChildren<UIButton>();
		foreach(var target in _Button)
		{
			if(target.tweenTarget.name == "button")
			{
				// The handler is passed by name, so renaming Event_Select_Open means changing this
				// string too. Only buttons whose tween target is named "button" get the handler.
				LPDNGUI.AddEventTrigger(target.gameObject,this,"Event_Select_Open","onClick");
			}
		}
	}

	/// <summary>
	/// ボタンを操作不可に
	/// </summary>
	/// <param name="value"></param>
	void IsEnabledButton(bool value)
	{
		foreach(var target in _Button)
		{
			target.isEnabled = value;
		}
	}

	/// <summary>
	/// コンテナの更新
	/// </summary>
	public void UpdateContainer()
	{
		if(!IsUnLocking){return;}

		// This runs once per frame from ContainerManager.Update. Time is clamped to zero so the
		// label never shows a negative value.
		_UnLockRemainingTime -= Time.deltaTime;
		if(_UnLockRemainingTime <= 0.0f)
		{
			_UnLockRemainingTime = 0.0f;
			State = ContainerState.UnLock;
		}
		UpdateUI();
	}

	void Awake()
	{
		// The field is set directly rather than through the setter, so the first UpdateUI hides
		// the label and disables the buttons until SetContainer fills the box.
		_State  = ContainerState.None;
		InitializeUI();
		UpdateUI();
	}
}
