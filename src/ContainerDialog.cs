/*
 * Shows a dialog for one ContainerBox whose parts are wired up at run time. Attach is called once
 * per part with a comma-separated telegram and stores each label or button, and once every
 * reference is present the dialog hides itself. OpenDialog stores the box, refreshes the labels
 * and plays the IN animation through the static instance set in Awake. The open button sends one
 * of two JSON requests, chosen by lock state. Each success path, like the close button, runs the
 * close callback that animates the dialog out.
 */
using UnityEngine;
using System;

public class ContainerDialog : DialogController
{
	[SerializeField]
	private UILabel _Title;
	private GameObject _CloseButton;
	[SerializeField]
	private ContainerBox _ContainerBox;
	[SerializeField]
	private GameObject _OpenButton;
	[SerializeField]
	private UISprite _ContainerImage;
	[SerializeField]
	private UILabel _ContainerName;
	[SerializeField]
	private UILabel _MaterialLabel;
	[SerializeField]
	private UILabel _PartLabel;
	[SerializeField]
	private UILabel _ResourceLable;
	[SerializeField]
	private UILabel _RareLable;
	[SerializeField]
	private UILabel _OpenTimeLabel;
	[SerializeField]
	private UILabel _OpenPaidLable;
	[SerializeField]
	private UILabel _OpenLable;

	private static ContainerDialog instance;

	/// <summary>
	/// Starts as an empty delegate so that a close click before the first SetActive call still has
	/// something to invoke. SetActive later replaces it.
	/// </summary>
	private Action _CloseCallBack = () => { };

	private void Event_Select_Close()
	{
		_CloseCallBack();
	}

	private void Event_Select_ContainerOpne()
	{
		// Uses the same condition as UpDateUI, so the request sent matches the label the player
		// saw. A locked box with unlocking allowed starts the unlock timer; any other box goes to
		// the unlock request. In both cases the box is opened and the dialog closed only when the
		// request reports finish.
		if (_ContainerBox.IsLock && SingletonByMonoBehaviour<ContainerManager>.Instance.AllowUnLocking)
		{
			var manager = gameObject.ReAddingComponent<LoadJsons_SetContainerUnlockTimer>();
			manager.BattleContainerNum = _ContainerBox.Index;
			manager.onFinish = _ =>
			{
				_ContainerBox.OpenContainer();
				_CloseCallBack();
			};
		}
		else
		{
			var manager = gameObject.ReAddingComponent<LoadJsons_UnlockBattleContainer>();
			manager.BattleContainerNum = _ContainerBox.Index;
			manager.onFinish = _ =>
			{
				_ContainerBox.OpenContainer();
				_CloseCallBack();
			};
		}
	}

	private void UpDateUI()
	{
		//開かないボタン可視化
		if (_ContainerBox.IsLock && SingletonByMonoBehaviour<ContainerManager>.Instance.AllowUnLocking)
		{
			// Remaining seconds are split into whole Day and leftover whole Hour values, so 5400
			// seconds gives Day 1 and Hour 30. A part below 1 is left out, so under 60 seconds the
			// time label becomes empty.
			var Day = (int)(_ContainerBox.UnLockRemainingTime / 60 / 60);
			var Hour = (int)((_ContainerBox.UnLockRemainingTime - (Day * 60 * 60)) / 60);
			string day_txt = Day >= 1 ? string.Format("{0}時間", Day) : string.Empty;
			string time_txt = Hour >= 1 ? string.Format("{0}分", Hour) : string.Empty;
			_OpenTimeLabel.text = string.Format("{0}{1}", day_txt, time_txt);
			_OpenLable.text = "開く";
			_OpenLable.gameObject.SetActive(true);
			_OpenPaidLable.gameObject.SetActive(false);
		}
		else
		{
			_OpenPaidLable.gameObject.SetActive(true);
			_OpenLable.gameObject.SetActive(false);
			_OpenTimeLabel.text = "今すぐ開く";
			_OpenPaidLable.text = _ContainerBox.OpenPiadPoint.ToString();
		}
	}

	private enum ObjectType
	{
		None,
		Window,
		Close,
		Open,
		Title,
		Container,
		Material,
		Part,
		Resource,
		Rare
	}

	void Attach(VALVORIASendMessageTelegram args)
	{
		string[] datas = args.Parameter.Trim().Split(',');

		// After trimming, the first field must name an ObjectType member exactly, or Enum.Parse
		// throws. Fields after the first are not read.
		ObjectType objectType = (ObjectType)Enum.Parse(typeof(ObjectType), datas[0].Trim());
		switch (objectType)
		{
			case ObjectType.Window:
				panel = args.gameObject.GetComponentInChildren<UIPanel>();
				setBool(BRINENEX_Animator_Controll.types.STOP);
				break;
			case ObjectType.Close:
				_CloseButton = args.gameObject;
				LPDNGUI.AddEventTrigger(_CloseButton, this, "Event_Select_Close", "onClick");
				break;
			case ObjectType.Open:
				_OpenButton = args.gameObject;
				_OpenLable = _OpenButton.GetComponentFromTarget<UILabel>("opentext", false, false);
				_OpenPaidLable = _OpenButton.GetComponentFromTarget<UILabel>("paidtext", false, true);
				_OpenTimeLabel = _OpenButton.GetComponentFromTarget<UILabel>("time", false, false);
				LPDNGUI.AddEventTrigger(_OpenButton, this, "Event_Select_ContainerOpne", "onClick");
				break;
			case ObjectType.Container:
				var container = args.gameObject;
				_ContainerImage = container.GetComponentFromTarget<UISprite>("img", false, false);
				_ContainerName = container.GetComponentFromTarget<UILabel>("name", false, false);
				break;
			case ObjectType.Material:
				_MaterialLabel = args.gameObject.GetComponentFromTarget<UILabel>("text", false, false);
				break;
			case ObjectType.Part:
				_PartLabel = args.gameObject.GetComponentFromTarget<UILabel>("text", false, false);
				break;
			case ObjectType.Resource:
				_ResourceLable = args.gameObject.GetComponentFromTarget<UILabel>("text", false, false);
				break;
			case ObjectType.Title:
				_Title = args.gameObject.GetComponent<UILabel>();
				break;
			case ObjectType.Rare:
				_RareLable = args.gameObject.GetComponentFromTarget<UILabel>("text", false, false);
				break;
		}
		// The dialog is hidden only after the last part reference arrives, whatever order the
		// parts attach in.
		if (panel && _CloseButton &&
			_OpenButton && _OpenLable && _OpenPaidLable && _OpenTimeLabel &&
			_ContainerImage && _ContainerName && _MaterialLabel && _PartLabel && _ResourceLable &&
			_Title && _RareLable)
		{
			instance.gameObject.SetActive(false);
		}
	}

	public static void SetActive(bool active, Action act = null)
	{
		if (instance == null)
		{
			return;
		}
		// Assigning act and then adding the hide call makes every close callback end with
		// SetActive(false). This holds even when act is null, because combining with a null
		// delegate yields just the added one.
		instance._CloseCallBack = act;
		instance._CloseCallBack += () =>
		{
			SetActive(false, null);
		};
		// The object is enabled even for a hide so that the OUT animation can play. The call
		// passes a callback that disables the object again.
		instance.gameObject.SetActive(true);
		if (active)
		{
			instance.setBool(BRINENEX_Animator_Controll.types.IN);
		}
		else
		{
			instance.setBool(BRINENEX_Animator_Controll.types.OUT, () => { instance.gameObject.SetActive(false); }, true);
		}
	}

	public static void OpenDialog(ContainerBox box)
	{
		if (instance == null)
		{
			return;
		}
		// Labels are refreshed from the new box before the IN animation starts.
		instance._ContainerBox = box;
		instance.UpDateUI();
		SetActive(true, null);
	}

	void Awake()
	{
		instance = this;
	}
}
