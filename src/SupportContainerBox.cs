/*
 * Shows a stock of support containers that refills over time and starts a support gacha when one
 * is opened. Awake registers a lobby progress entry and starts a coroutine. The coroutine copies
 * the count, max and remaining time from the owner profile, waits for the static RootObj, builds
 * the UI and then clears the progress entry. Update counts down only in CountDown state and adds
 * one container when the time runs out. Reaching the max switches to OpenWait, which stops the
 * countdown until a container is opened.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SupportContainerBox : MonoBehaviour 
{
	enum ContainerState
	{
		Initialize,
		ResponseWait,
		OpenWait,
		CountDown,
	}

	/// <summary>
	/// Each item pairs an icon sprite with its button, so one sprite name updates both the shown
	/// image and the button's normal sprite.
	/// </summary>
	class ContainerItem
	{
		public UISprite _Sprite;
		public UIButton _Button;

		public string spriteName
		{
			set
			{
				_Sprite.spriteName = value;	
				_Button.normalSprite = value;
			}
		}
	}

	List<ContainerItem>	_ContainerList;

	[SerializeField]
	UIButton	_Button;
	[SerializeField]
	UILabel		_LabelText;
	[SerializeField]
	UILabel		_StockNumText;
	//残り時間
	[SerializeField]
	float	_RemainingTime;
	//コンテナNUM
	[SerializeField]
	int	_ContainerCount;
	[SerializeField]
	int	_ContainerMax;
	[SerializeField]
	ContainerState	_ContainerState;

	/// <summary>
	/// Full means the count exactly equals the max, the same test that puts the box into OpenWait.
	/// </summary>
	public bool IsFullContainer
	{
		get{return _ContainerCount == _ContainerMax;}
	}

	[SerializeField]
	static GameObject _RootObj;
	public static GameObject RootObj
	{
		set{_RootObj = value;}
	}

	/// <summary>
	/// コンテナを開ける
	/// </summary>
	void OpenContainer()
	{
		SingletonByMonoBehaviour<ContainerManager>.Instance.ContainerOpen(ContainerManager.ContainerType.Support,0);
		// Every open resets the countdown to the full interval, even partway through. A full stock
		// leaves OpenWait so refilling can start again.
		_ContainerCount --;
		_RemainingTime = ParameterUserProfile.OwnerProfile.spContainerInterval;
		ChangeContainerImage();
		if(_ContainerState == ContainerState.OpenWait)
		{
			_ContainerState = ContainerState.CountDown;
		}
	}

	/// <summary>
	/// 選択時
	/// </summary>
	void Event_Select_Open()
	{
		// Clicks with no stock are ignored, so the count never drops below zero here.
		if(_ContainerCount <= 0)
		{
			return;
		}
		OpenContainer();
	}
	
	/// <summary>
	/// コンテナを作る
	/// </summary>
	/// <returns></returns>
	IEnumerator InitializeContainer()
	{
		_ContainerList= new List<ContainerItem>();
		while(ParameterUserProfile.OwnerProfile==null)
		{
			yield return 0;
		}
		_RemainingTime = ParameterUserProfile.OwnerProfile.spRemainingTime;
		_ContainerCount = ParameterUserProfile.OwnerProfile.spContainerCnt;
		_ContainerMax = ParameterUserProfile.OwnerProfile.maxSpContainerCnt;

		while(_RootObj == null)
		{
			yield return 0;
		}
		
		InitializeUI();

		// After waiting one more frame, the coroutine clears the lobby progress entry. The state
		// is chosen last, so Update does not count down before the UI exists.
		yield return 0;
		var lobby = LocationEntityBase<Lobby_Home>.getInstance ();
		lobby.RemoveProgressList (this.gameObject);
		if(_ContainerCount == _ContainerMax)
		{
			_ContainerState = ContainerState.OpenWait;
		}
		else
		{
			_ContainerState = ContainerState.CountDown;
		}
	}

	
	/// <summary>
	/// コンテナの追加
	/// </summary>
	void AddContainer()
	{
		_RemainingTime = ParameterUserProfile.OwnerProfile.spContainerInterval;
		_ContainerCount++;
		ChangeContainerImage();
		UpdateUI();
		// For example, with a max of 3, going from 2 to 3 stops the countdown at OpenWait. Going
		// from 1 to 2 keeps counting.
		if(_ContainerCount == _ContainerMax)
		{
			_ContainerState = ContainerState.OpenWait;
		}
		else
		{
			_ContainerState = ContainerState.CountDown;
		}
	}

	/// <summary>
	/// UIを更新
	/// </summary>
	void UpdateUI()
	{
		if(_StockNumText != null){
			_StockNumText.text = "{0}/{1}".Replacement(_ContainerCount,_ContainerMax);
		}
		// With an empty stock, the label shows the time until the next container and the button is
		// disabled. Any stock shows "開く" instead.
		if(_ContainerCount <= 0)
		{
			_LabelText.text = RemainingTimeToString();
			_Button.isEnabled = false;
		}
		else
		{
			_LabelText.text = "開く";
			if(!_Button.isEnabled)_Button.isEnabled =true;
		}
	}

	/// <summary>
	/// 残り時間を文字列に
	/// </summary>
	/// <returns></returns>
	string RemainingTimeToString()
	{
		string retText = string.Empty;

		// For example, 125 seconds gives hour 0 and min 2, shown as "残2分". 45.9 seconds shows
		// "残45秒".
		var hour = (int)(_RemainingTime/3600);
		var min = (int)((_RemainingTime-hour*3600)/60);

		//時、分が残っている場合
		if(hour >= 1 || min >= 1)
		{
			string hText = hour >= 1 ? string.Format("{0}時間",hour) : string.Empty;
			string mText = min >= 1 ? string.Format("{0}分",min) : string.Empty;
			retText = string.Format("残{0}{1}",hText,mText);
		}
		else
		{
			retText = string.Format("残{0}秒",(int)(_RemainingTime));
		}

		return retText;
	}

	/// <summary>
	/// UIを初期化
	/// </summary>
	void InitializeUI()
	{
		_LabelText = _RootObj.GetComponentInChildren<UILabel>();

		var stock = _RootObj.FindDeepest("stock",10, true);
		if(stock != null)
		{
			stock.SetActive(true);
			_StockNumText = stock.GetComponentFromTarget<UILabel>("Label_num",false,false);
		}

		_Button = _RootObj.GetComponentInChildren<UIButton>();
		// Without a button, the method stops here, leaving the icon list empty and the labels
		// unset.
		if(_Button == null)
		{
			Debug.LogError("Not Find SupportContainer Button");
			return; 
		}
		LPDNGUI.AddEventTrigger(_Button.gameObject,this,"Event_Select_Open","onClick");

		int count = 1;

		//このサポートパーツの保有上限を示すボックスたちのオブジェクト。
		var tr = _RootObj.FindGameObject("s_container_01");
		var path = _RootObj.FindGameObject("s_container_01/icon");

		while(true)
		{
			var c = path.FindGameObject(string.Format("icon_{0:00}",count));
			if(c == null)
			{
				break;
			}
			count++;
			//コンテナ数的に表示していいのはMAX+1まで
			if(count > _ContainerMax+1)
			{
				c.SetActive(false);
			}
			else
			{
				var spt = c.GetComponent<UISprite>();
				if(spt == null){ continue;}
				ContainerItem item = new ContainerItem();
				item._Sprite = spt;
				//開ける奴
				foreach(var tg in tr.GetComponentsInChildren<UIButton>())
				{
					// The button is matched by its tween target's name. If more than one button
					// matches, the last one wins.
					if(tg.tweenTarget.name == c.name)
					{
						item._Button = tg;
					}
				}
				_ContainerList.Add(item);
			}
		}
		ChangeContainerImage();
		UpdateUI();
	}

	void ChangeContainerImage()
	{
		for(int i = 0;i < _ContainerList.Count;i++)
		{
			// The first _ContainerCount icons show as on and the rest as off. For example, a count
			// of 2 with three icons gives on, on, off.
			if(i < _ContainerCount)
			{
				_ContainerList[i].spriteName = "s_container_icon_01_on";
			}
			else
			{
				_ContainerList[i].spriteName = "s_container_icon_01_off";
			}
		}
	}

	void Awake()
	{
		_ContainerState = ContainerState.Initialize;
		var lobby = LocationEntityBase<Lobby_Home>.getInstance ();
		lobby.AddProgressList (this.gameObject);
		StartCoroutine(InitializeContainer());
	}

	void Update()
	{
		if(_ContainerState != ContainerState.CountDown)
		{
			return;
		}
		_RemainingTime -= Time.deltaTime;
		if(_RemainingTime <= 0.0f)
		{
			AddContainer();
		}
		else
		{
			UpdateUI();
		}
	}
}
