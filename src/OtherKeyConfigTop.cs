/*
 * Drives a key-binding screen that lets the player reassign keyboard keys and gamepad buttons or
 * axes to actions. OnEnable loads a fresh KeyConfig and enters Load. updateControll waits there
 * until the row template, grid, scroll view and config are all set, then builds the keyboard list.
 * Selecting a row switches to Input, where each frame polls for a key or axis and writes it into
 * the keyboard or pad dictionary; a pad binding already used elsewhere is swapped with the
 * selected row's old one. Each row is named after its KeyConfigName member, and that name links
 * the row back to its dictionary entry.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class OtherKeyConfigTop : UIControllBase
{
	/// <summary>
	/// Load waits for the attached objects, SetUp marks a list rebuild and blocks the toggles, Wait
	/// is idle, and Input polls devices for the selected row.
	/// </summary>
	private enum SceneState
	{
		Load,
		SetUp,
		Wait,
		Input
	}

	private enum SettingType
	{
		Keyboard,
		Pad
	}

	/// <summary>
	/// Read by updateControll each frame to choose between building the list and polling input.
	/// </summary>
	SceneState mState;
	/// <summary>
	/// Which list is shown; it decides whether input and resets go to the keyboard or the pad
	/// dictionary.
	/// </summary>
	SettingType SetType;

	/// <summary>
	/// Recreated and reloaded from file on each OnEnable, so edits persist only through SaveConfig.
	/// </summary>
	public KeyConfig mKeyConfig;

	/// <summary>
	/// Inactive template row set by Attach_ListItem and cloned once per dictionary entry.
	/// </summary>
	private GameObject mListItemObj;
	private UIGrid mGrid;
	private UIScrollView mScrollView;
	private GameObject mSelectItemObj;

	/// <summary>
	/// Set by OnEnable or startControll only when empty, and cleared in destroyControll.
	/// </summary>
	private static OtherKeyConfigTop instance;
	public static OtherKeyConfigTop Instance
	{
		get
		{
			return instance;
		}
		set
		{
			instance = value;
		}
	}

	/// <summary>
	/// Key codes whose display name comes from the text resource "Input.&lt;KeyCode&gt;" in
	/// GetKeyName rather than from the enum name.
	/// </summary>
	private readonly KeyCode[] Replace_Code = new KeyCode[]
	{
		KeyCode.JoystickButton0,
		KeyCode.JoystickButton1,
		KeyCode.JoystickButton2,
		KeyCode.JoystickButton3,
		KeyCode.JoystickButton4,
		KeyCode.JoystickButton5,
		KeyCode.JoystickButton6,
		KeyCode.JoystickButton7,
		KeyCode.JoystickButton8,
		KeyCode.JoystickButton9,
		KeyCode.JoystickButton10,
		KeyCode.JoystickButton11,
		KeyCode.JoystickButton12,
		KeyCode.JoystickButton13,
		KeyCode.JoystickButton14,
		KeyCode.JoystickButton15,
		KeyCode.JoystickButton16,
		KeyCode.JoystickButton17,
		KeyCode.JoystickButton18,
		KeyCode.JoystickButton19,
		KeyCode.Return,
		KeyCode.UpArrow,
		KeyCode.DownArrow,
		KeyCode.LeftArrow,
		KeyCode.RightArrow,
		KeyCode.LeftShift,
		KeyCode.RightShift,
		KeyCode.LeftAlt,
		KeyCode.RightAlt,
		KeyCode.LeftControl,
		KeyCode.RightControl,
	};

	/// <summary>
	/// Keyboard keys that InputCheck never binds.
	/// </summary>
	private readonly KeyCode[] excludeKeys = new KeyCode[]
	{
		KeyCode.LeftCommand,
		KeyCode.RightCommand,
		KeyCode.Pause
	};

	/// <summary>
	/// True once all three attach handlers have run and the config exists; updateControll leaves
	/// Load only then.
	/// </summary>
	public bool IsLoadEnd
	{
		get
		{
			return mListItemObj != null && mGrid != null && mScrollView != null && mKeyConfig != null;
		}
	}

	/// <summary>
	/// Rows currently in the grid; ClearListItem and OnEnable destroy them, and the Create methods
	/// empty the list before refilling it.
	/// </summary>
	List<GameObject> mSettingList = new List<GameObject>();

	#region MonoBehaviour methods
	void OnEnable()
	{
		if (Instance == null)
		{
			Instance = this;
		}

		mKeyConfig = new KeyConfig();
		mKeyConfig.LoadKeyConfigFile();

		mState = SceneState.Load;

		// 残っているリスト消す
		if (mSettingList != null)
		{
			// Destroys rows left from an earlier activation. The list itself is emptied later,
			// when CreateKeyboardConfigList runs.
			for (int i = 0; i < mSettingList.Count; i++)
			{
				GameObject obj = mSettingList[i];
				DestroyImmediate(obj);
			}
		}
	}
	#endregion

	/// <summary>
	/// キーコンフィグリスト生成（キーボード）
	/// </summary>
	void CreateKeyboardConfigList()
	{
		// Clear drops only the references, so the old rows must already have been destroyed by
		// ClearListItem or OnEnable.
		mSettingList.Clear();

		foreach(KeyValuePair<KeyConfigName, List<KeyCode>> item in mKeyConfig.keyconfigDic)
		{
			GameObject obj = (GameObject)Instantiate(mListItemObj);
			obj.SetParent(mGrid, false);
			obj.SetActive(true);
			// The row name is the enum name; Enum.Parse in the setters and GameObject.Find in
			// UpdateListItemLabelSwap depend on it.
			obj.name = item.Key.ToString();

			// 項目名を設定
			Transform Label = obj.transform.FindChild("Label");
			if (Label)
			{
				UILabel label = Label.GetComponent<UILabel>();
				string text = Messages.get(Lobby_OtherKeyConfig.getInstance().transform, item.Key.ToString());
				label.text = text;
			}

			// ボタンラベルにキーの名前を設定
			UILabel btnLabel = obj.GetComponentFromTarget<UILabel>("btn_Label");
			if(btnLabel)
			{
				// Shows only the first code. For a modifier pair stored by SetSameKeyCode, that is
				// the key that was actually pressed.
				btnLabel.text = GetKeyName(item.Value[0]);
			}
			mSettingList.Add(obj);
		}

		// Reposition lays out the new rows before the scroll view is reset to the top.
		mGrid.Reposition();
		mScrollView.ResetPosition();
		SetType = SettingType.Keyboard;
		mState = SceneState.Wait;
	}

	/// <summary>
	/// キーコンフィグリスト生成（PS3コントローラー）
	/// </summary>
	void CreatePadConfigList()
	{
		mSettingList.Clear();

		foreach (KeyValuePair<KeyConfigName, PadConfig> item in mKeyConfig.padConfigDic)
		{
			GameObject obj = (GameObject)Instantiate(mListItemObj);
			obj.SetParent(mGrid, false);
			obj.SetActive(true);
			obj.name = item.Key.ToString();

			Transform Label = obj.transform.FindChild("Label");
			if (Label)
			{
				UILabel label = Label.GetComponent<UILabel>();
				string text = Messages.get(Lobby_OtherKeyConfig.getInstance().transform, item.Key.ToString());
				label.text = text;
			}

			// ボタンラベルにキーの名前を設定
			UILabel btnLabel = obj.GetComponentFromTarget<UILabel>("btn_Label");
			if (btnLabel)
			{
				string name = string.Empty;
				// A pad entry is shown either as a button name or as an axis name; any other input
				// type leaves the label empty.
				if (item.Value._InputType == PadConfig.InputType.Key)
				{
					name = GetKeyName(item.Value._Key);
				}
				else if(item.Value._InputType == PadConfig.InputType.Axis)
				{
					name = GetAxisName(item.Value._Axis, item.Value._AxisBtnType);
				}
				btnLabel.text = name;
			}
			mSettingList.Add(obj);
		}
		mGrid.Reposition();
		mScrollView.ResetPosition();
		SetType = SettingType.Pad;
		mState = SceneState.Wait;
	}

	/// <summary>
	/// 入力チェック
	/// </summary>
	void InputCheck()
	{
		KeyCode code = KeyCode.None;

		if(SetType == SettingType.Keyboard)
		{
			if(mKeyConfig.GetAnyKey(ref code))
			{
				// In Unity's KeyCode ordering this keeps codes up to Menu, dropping mouse and
				// joystick buttons from keyboard binding.
				if (code <= KeyCode.Menu)
				{
					if (0 > Array.IndexOf(excludeKeys, code))
					{
						// On the keyboard a key already used by any action, including the selected
						// one, is ignored. No swap is done.
						if(CheckDuplicationKeyCode(SetType, code))
						{
							SetNewKeyConfigKeyCode(SetType, code);
						}
					}
				}
			}
		}
		else if(SetType == SettingType.Pad)
		{
			string axisName = string.Empty;
			AxisButtonType type = AxisButtonType.None;
			// Only JoystickButton0–19 count as pad buttons. Any other key press falls through to
			// the axis check below.
			if(mKeyConfig.GetAnyKey(ref code) && KeyCode.JoystickButton0 <= code && code <= KeyCode.JoystickButton19)
			{
				if (CheckDuplicationKeyCode(SetType, code))
				{
					SetNewKeyConfigKeyCode(SetType, code);
				}
				else
				{
					// The button is already bound, so the two actions exchange bindings.
					SwapKeyConfigKeyCode(code);
				}
			}
			else if(mKeyConfig.GetAnyAxis(ref axisName, ref type))
			{
				if(CheckDuplicationAxis(axisName, type))
				{
					SetNewKeyConfigAxis(axisName, type);
				}
				else
				{
					SwapKeyConfigAxis(axisName, type);
				}
			}
		}
	}

	/// <summary>
	/// 入力したキーコード、軸入力が重複しているか
	/// </summary>
	/// <param name="type">入力機器</param>
	/// <param name="code">入力ボタン</param>
	/// <returns>true:重複なし false:重複あり</returns>
	bool CheckDuplicationKeyCode(SettingType type, KeyCode code)
	{
		// Returns true when no entry uses the code. For the keyboard every element of each list is
		// checked, so the paired Shift, Ctrl or Alt counts too.
		bool ret = true;
		if (type == SettingType.Keyboard)
		{
			foreach (KeyValuePair<KeyConfigName, List<KeyCode>> item in mKeyConfig.keyconfigDic)
			{
				if (item.Value.Contains(code))
				{
					ret = false;
					break;
				}
			}
		}
		else if (type == SettingType.Pad)
		{
			foreach (KeyValuePair<KeyConfigName, PadConfig> item in mKeyConfig.padConfigDic)
			{
				if (item.Value._Key == code)
				{
					ret = false;
					break;
				}
			}
		}
		return ret;
	}

	/// <summary>
	/// An entry conflicts when it uses the same axis and either has type None or the same type. For
	/// example, an entry bound to an axis with None conflicts with any direction of that axis.
	/// </summary>
	bool CheckDuplicationAxis(string axisName, AxisButtonType type)
	{
		bool ret = true;
		foreach (KeyValuePair<KeyConfigName, PadConfig> item in mKeyConfig.padConfigDic)
		{
			if (item.Value._Axis == axisName)
			{
				if(item.Value._AxisBtnType == AxisButtonType.None || item.Value._AxisBtnType == type)
				{
					ret = false;
					break;
				}
			}
		}
		return ret;
	}

	/// <summary>
	/// 入力したボタンをキーコンフィグに新規設定する
	/// </summary>
	/// <param name="type">入力機器</param>
	/// <param name="code">入力したキーコード</param>
	void SetNewKeyConfigKeyCode(SettingType type, KeyCode code)
	{
		// Does nothing when no row is selected.
		if (mSelectItemObj == null)
		{
			return;
		}

		// Case-insensitive parse of the row name; it matches because rows are named from
		// KeyConfigName values.
		KeyConfigName enmConfigName = (KeyConfigName)Enum.Parse(typeof(KeyConfigName), mSelectItemObj.name, true);

		if (type == SettingType.Keyboard)
		{
			// Modifiers are stored together with their left or right twin. Every other key
			// replaces the list with that single code.
			switch(code)
			{
				case KeyCode.RightShift:
				case KeyCode.LeftShift:
				case KeyCode.RightControl:
				case KeyCode.LeftControl:
				case KeyCode.RightAlt:
				case KeyCode.LeftAlt:
					SetSameKeyCode(enmConfigName, code);
					break;

				default:
					mKeyConfig.keyconfigDic[enmConfigName] = new List<KeyCode> { code };
					break;
			}
		}
		else if(type == SettingType.Pad)
		{
			// A pad button binding always has type None.
			mKeyConfig.padConfigDic[enmConfigName] = new PadConfig(enmConfigName ,code, AxisButtonType.None);
		}

		string label = GetKeyName(code);
		UpdateListItemLabel(label);
	}

	/// <summary>
	/// Shift、Ctrl、Altに関しては、左右同一扱いで設定
	/// </summary>
	void SetSameKeyCode(KeyConfigName enmName, KeyCode code)
	{
		// Example: LeftShift stores {LeftShift, RightShift}. A code outside the six modifiers
		// leaves the entry unchanged.
		KeyCode sameCode = KeyCode.None;

		switch (code)
		{
			case KeyCode.LeftAlt:
				sameCode = KeyCode.RightAlt;
				break;
			case KeyCode.RightAlt:
				sameCode = KeyCode.LeftAlt;
				break;
			case KeyCode.LeftControl:
				sameCode = KeyCode.RightControl;
				break;
			case KeyCode.RightControl:
				sameCode = KeyCode.LeftControl;
				break;
			case KeyCode.LeftShift:
				sameCode = KeyCode.RightShift;
				break;
			case KeyCode.RightShift:
				sameCode = KeyCode.LeftShift;
				break;
		}

		if (sameCode != KeyCode.None)
		{
			mKeyConfig.keyconfigDic[enmName] = new List<KeyCode> { code, sameCode};
		}
	}

	/// <summary>
	/// 入力した軸入力をキーコンフィグに新規設定する
	/// </summary>
	/// <param name="axisName">入力軸名</param>
	/// <param name="type">軸入力ボタン種類</param>
	void SetNewKeyConfigAxis(string axisName, AxisButtonType type)
	{
		if (mSelectItemObj == null)
		{
			return;
		}

		KeyConfigName enmConfigName = (KeyConfigName)Enum.Parse(typeof(KeyConfigName), mSelectItemObj.name, true);
		// Replaces the selected action's pad entry with the axis and direction just read.
		mKeyConfig.padConfigDic[enmConfigName] = new PadConfig(enmConfigName, axisName, type);

		string label = GetAxisName(axisName, type);
		UpdateListItemLabel(label);
	}

	/// <summary>
	/// 既存に入力したキーコードがある場合は交換する
	/// </summary>
	/// <param name="code">入力したキーコード</param>
	void SwapKeyConfigKeyCode(KeyCode code)
	{
		// Finds the action holding the code, gives it the selected action's previous binding, then
		// gives the selected action the code. Example: row A has Button1 and row B has Button2;
		// pressing Button2 on A leaves B with Button1 and A with Button2.
		if (mSelectItemObj == null)
		{
			return;
		}

		KeyConfigName enmConfigName = (KeyConfigName)Enum.Parse(typeof(KeyConfigName), mSelectItemObj.name, true);
		foreach (KeyValuePair<KeyConfigName, PadConfig> item in mKeyConfig.padConfigDic)
		{
			if (item.Value._Key == code)
			{
				KeyConfigName name = item.Value._ConfigName;
				// Must be read before it is overwritten below, because it becomes the other
				// action's new binding.
				PadConfig current = mKeyConfig.padConfigDic[enmConfigName];
				if (current._InputType == PadConfig.InputType.Key)
				{
					PadConfig swap = new PadConfig(name, current._Key, AxisButtonType.None);
					mKeyConfig.padConfigDic[name] = swap;
				}
				else if (current._InputType == PadConfig.InputType.Axis)
				{
					PadConfig swap = new PadConfig(name, current._Axis, current._AxisBtnType);
					mKeyConfig.padConfigDic[name] = swap;
				}

				mKeyConfig.padConfigDic[enmConfigName] = new PadConfig(enmConfigName, code, AxisButtonType.None);

				string btnName = GetKeyName(code);
				UpdateListItemLabelSwap(btnName, name);

				// Stops at the first match, so the dictionary is not enumerated any further after
				// being written.
				break;
			}
		}
	}

	/// <summary>
	/// 既存に入力した軸入力がある場合は交換する
	/// </summary>
	/// <param name="axisName">入力軸名</param>
	/// <param name="type">軸入力ボタン種類</param>
	void SwapKeyConfigAxis(string axisName, AxisButtonType type)
	{
		if (mSelectItemObj == null)
		{
			return;
		}

		KeyConfigName enmConfigName = (KeyConfigName)Enum.Parse(typeof(KeyConfigName), mSelectItemObj.name, true);
		foreach (KeyValuePair<KeyConfigName, PadConfig> item in mKeyConfig.padConfigDic)
		{
			// The swap needs an exact axis and direction match.
			if (item.Value._Axis == axisName && item.Value._AxisBtnType == type)
			{
				KeyConfigName name = item.Value._ConfigName;

				PadConfig current = mKeyConfig.padConfigDic[enmConfigName];
				if (current._InputType == PadConfig.InputType.Key)
				{
					PadConfig swap = new PadConfig(name, current._Key, AxisButtonType.None);
					mKeyConfig.padConfigDic[name] = swap;
				}
				else if (current._InputType == PadConfig.InputType.Axis)
				{
					PadConfig swap = new PadConfig(name, current._Axis, current._AxisBtnType);
					mKeyConfig.padConfigDic[name] = swap;
				}

				mKeyConfig.padConfigDic[enmConfigName] = new PadConfig(enmConfigName, axisName, type);

				string btnName = GetAxisName(axisName, type);
				UpdateListItemLabelSwap(btnName, name);

				break;
			}
		}
	}

	/// <summary>
	/// 入力デバイスの値をボタンの値に反映
	/// </summary>
	void UpdateListItemLabel(string labelText)
	{
		if (mSelectItemObj == null)
		{
			return;
		}

		UILabel label = mSelectItemObj.GetComponentFromTarget<UILabel>("btn_Label");
		if (label)
		{
			label.text = labelText;
		}
	}

	/// <summary>
	/// Gives the selected row the new text and moves its previous text to the row named after
	/// configName. The lookup goes through GameObject.Find, so it relies on row names being unique
	/// in the scene.
	/// </summary>
	void UpdateListItemLabelSwap(string labelText, KeyConfigName configName)
	{
		if (mSelectItemObj == null)
		{
			return;
		}

		UILabel label = mSelectItemObj.GetComponentFromTarget<UILabel>("btn_Label");
		if (label)
		{
			string currentLabel = label.text;
			label.text = labelText;

			GameObject otherObj = GameObject.Find(Enum.GetName(typeof(KeyConfigName), configName));
			if(otherObj)
			{
				label = otherObj.GetComponentFromTarget<UILabel>("btn_Label");
				if (label)
				{
					label.text = currentLabel;
				}
			}
		}
	}

	/// <summary>
	/// ラベルに表示する都合上、ジョイスティックボタン等の特定のキーは、表記揺れないように
	/// テキストリソース参照し、何もなければ、Enum名を返す
	/// </summary>
	/// <param name="id">KeyCode</param>
	/// <returns>キー名</returns>
	string GetKeyName(KeyCode code)
	{
		// Example: JoystickButton0 looks up "Input.JoystickButton0" and falls back to
		// "JoystickButton0" when that is empty. Codes outside Replace_Code always use the enum
		// name.
		if (0 <= Array.IndexOf(Replace_Code, code))
		{
			string name = Messages.get(Lobby_OtherKeyConfig.getInstance().transform, "Input." + code.ToString());
			if (string.IsNullOrEmpty(name))
			{
				return code.ToString();
			}
			else
			{
				return name;
			}
		}
		else
		{
			return code.ToString();
		}
	}

	string GetAxisName(string axisName, AxisButtonType type)
	{
		// Builds the resource key "Input.<axis>.<type>" and has no fallback text.
		return Messages.get(Lobby_OtherKeyConfig.getInstance().transform, "Input." + axisName + "." + type.ToString());
	}

	/// <summary>
	/// Writes the file, then shows a dialog built from comma-separated resource text. Field 2 is
	/// the OK label; OK closes the dialog, restores the footer when needed and returns to the Other
	/// lobby state.
	/// </summary>
	public void SaveConfig()
	{
		mKeyConfig.SaveKeyConfigFile();

		// ダイアログ表示
		string s = Messages.get(Lobby_OtherKeyConfig.getInstance().transform, "KeyConfig.Save");
		if (!string.IsNullOrEmpty(s))
		{
			var commands = s.Split(',');
			Dictionary<DialogController.selector, DialogController.Customize> info
			   = new Dictionary<DialogController.selector, DialogController.Customize>() {
							{ DialogController.selector.OK, new DialogController.Customize(){text = commands[2], action = () => {
								DialogController.setActive(false);
								if(LobbyFooterController.IsFooterBackAndHomeOnly()){
									LobbyFooterController.Instance.ChangeParametor("IN");
								}
								APEvent_Lobby_ChildBase.changeState(typeof(LLState_Lobby_Other), true);
							}}}};
			DialogController.setActive(commands, info);
		}
	}

	/// <summary>
	/// Field 2 labels the No button, which resets the bindings; field 3 labels the Yes button,
	/// which only closes the dialog.
	/// </summary>
	public void InitConfigDialog()
	{
		// ダイアログ表示
		string s = Messages.get(Lobby_OtherKeyConfig.getInstance().transform, "KeyConfig.Init");
		if (!string.IsNullOrEmpty(s))
		{
			var commands = s.Split(',');
			Dictionary<DialogController.selector, DialogController.Customize> info
			   = new Dictionary<DialogController.selector, DialogController.Customize>() {
							{ DialogController.selector.No, new DialogController.Customize(){text = commands[2], action = () => {
								DialogController.setActive(false);
								InitConfig();
							}}},
							{ DialogController.selector.Yes, new DialogController.Customize(){text = commands[3], action = () => {
								DialogController.setActive(false);
							}}}};
			DialogController.setActive(commands, info);
		}
	}

	/// <summary>
	/// Resets only the device currently shown, then destroys and rebuilds its rows. The rebuild
	/// ends in Wait.
	/// </summary>
	void InitConfig()
	{
		switch(SetType)
		{
			case SettingType.Keyboard:
				mKeyConfig.InitKeybordConfig();

				ClearListItem();

				CreateKeyboardConfigList();
				break;
			case SettingType.Pad:
				mKeyConfig.InitPadConfig();

				ClearListItem();

				CreatePadConfigList();
				break;
		}
	}

	// トグル（ＰＳ３）を押下
	public void ChangeListPad()
	{
		// Ignored while the list is not yet built or is being rebuilt.
		if (mState == SceneState.Load || mState == SceneState.SetUp)
		{
			return;
		}

		// Pressing the toggle that is already active does nothing.
		if (SetType != SettingType.Pad)
		{
			if (mSelectItemObj != null)
			{
				// The selection is dropped because its row is about to be destroyed.
				mSelectItemObj = null;
			}

			ClearListItem();

			CreatePadConfigList();
		}
	}

	// トグル（キーボード）を押下
	public void ChangeListKeyboard()
	{
		if (mState == SceneState.Load || mState == SceneState.SetUp)
		{
			return;
		}

		if (SetType != SettingType.Keyboard)
		{
			if(mSelectItemObj != null)
			{
				mSelectItemObj = null;
			}

			ClearListItem();

			CreateKeyboardConfigList();
		}
	}

	/// <summary>
	/// Setting SetUp blocks the toggles until a Create method sets Wait. Immediate destruction
	/// removes the old rows, which share names with the new ones, before the new rows are made.
	/// </summary>
	void ClearListItem()
	{
		mState = SceneState.SetUp;

		// リスト削除
		for (int i = 0; i < mSettingList.Count; i++)
		{
			GameObject obj = mSettingList[i];
			DestroyImmediate(obj);
		}
	}

	/// <summary>
	/// キーコンフィグ設定項目が選択された時の動作
	/// </summary>
	/// <param name="obj">選択された項目</param>
	public void SelectItem(GameObject obj)
	{
		// Clicking the selected row again deselects it and returns to Wait. Clicking another row
		// moves the hover highlight there and keeps polling in Input.
		if(mSelectItemObj)
		{
			if(mSelectItemObj == obj)
			{
				// 自分が現在選択している項目を押下
				mState = SceneState.Wait;
				UIButton[] btns = mSelectItemObj.GetComponentsInChildren<UIButton>();
				if (btns != null)
				{
					for (int i = 0; i < btns.Length; i++)
					{
						btns[i].SetState(UIButtonColor.State.Normal, true);
					}
				}
				mSelectItemObj = null;
			}
			else
			{
				// 初期化
				UIButton[] btns = mSelectItemObj.GetComponentsInChildren<UIButton>();
				if (btns != null)
				{
					for (int i = 0; i < btns.Length; i++)
					{
						btns[i].SetState(UIButtonColor.State.Normal, true);
					}
				}

				// 設定
				btns = obj.GetComponentsInChildren<UIButton>();
				if (btns != null)
				{
					for (int i = 0; i < btns.Length; i++)
					{
						btns[i].SetState(UIButtonColor.State.Hover, true);
					}
				}
				mSelectItemObj = obj;
				mState = SceneState.Input;
			}
		}
		else
		{
			// 未選択から新たな選択項目を設定
			mSelectItemObj = obj;
			UIButton[] btns = mSelectItemObj.GetComponentsInChildren<UIButton>();
			if (btns != null)
			{
				for (int i = 0; i < btns.Length; i++)
				{
					btns[i].SetState(UIButtonColor.State.Hover, true);
				}
			}

			mState = SceneState.Input;
		}
	}

	#region ゲームオブジェクト探索時に行う処理
	/// <summary>
	/// Captures the template row, disables its buttons and hides it so it never appears in the list
	/// itself.
	/// </summary>
	void Attach_ListItem(VALVORIASendMessageTelegram arg)
	{
		mListItemObj = arg.gameObject;

		UIButton[] btns = mListItemObj.GetComponentsInChildren<UIButton>();
		for (int i = 0; i < btns.Length; ++i)
		{
			btns[i].enabled = false;
		}
		mListItemObj.SetActive(false);
	}

	void Attach_Grid(VALVORIASendMessageTelegram arg)
	{
		mGrid = arg.gameObject.GetComponent<UIGrid>();
	}

	void Attach_ScrollView(VALVORIASendMessageTelegram arg)
	{
		mScrollView = arg.gameObject.GetComponent<UIScrollView>();
	}

	/// <summary>
	/// Switches on the toggle found during the object search.
	/// </summary>
	void SetActiveToggle(VALVORIASendMessageTelegram arg)
	{
		UIToggle toggle = arg.gameObject.GetComponent<UIToggle>();
		if (toggle)
		{
			toggle.Set(true, true);
		}
	}
	#endregion

	protected override void startControll()
	{
		if (Instance == null)
		{
			Instance = this;
		}
	}

	/// <summary>
	/// From Load it moves to SetUp and builds the keyboard list, which ends in Wait. In Input it
	/// polls devices only while a row is selected.
	/// </summary>
	protected override void updateControll()
	{
		switch(mState)
		{
			case SceneState.Load:
				if(IsLoadEnd)
				{
					mState = SceneState.SetUp;
					CreateKeyboardConfigList();
				}
				break;
			case SceneState.Input:
				if(mSelectItemObj)
				{
					InputCheck();
				}
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// Clears the shared instance so a later screen can register itself.
	/// </summary>
	protected override void destroyControll()
	{
		Instance = null;
	}
}
