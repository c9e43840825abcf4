/*
 * Debug entries for the lobby's other-screen menu. Most of them either flip a static or singleton
 * flag and report its new value in a dialog, or add a LoadJsons_* component filled with ids,
 * counts or point amounts and leave the request to that component. Several handlers read an
 * integer from the menu item's param and fall back to a fixed default when it is missing or not
 * numeric. Input-driven handlers run in three steps: create an input-field object, hook each
 * input's submit to a named _Execute method 0.4 s later, then read input1 and input2 when
 * submitted. Dialog texts are often built as one comma-separated string and split into title,
 * message and button text.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


/// <summary>
/// その他画面でのイベント
/// </summary>
class APEvent_Lobby_OtherDebug : APEvent_Lobby_Other
{
	/// <summary>
	/// Values are cast to int and sent as a category, so the numbers matter, not the names; 1, 3
	/// and 5 have no member here.
	/// </summary>
	private enum ItemCategory {
		Telmerio = 0,				// 所持ゾイド
		ChargePoint = 2,		// チャージポイント
		Item = 4,				// 強化パーツ
		EquipParts = 6,			// 装備パーツ
		EvolutionMaterial = 7,	// 進化素材
		ResourcePoint = 8,		// 決められたポイント
		GeneralTelmerio = 9,		// 汎用ゾイド
		SubPilot = 10,			// 男性オペレータ
		Title = 11,				// 称号
		TelmerioSkin = 12,			// ゾイドスキン
		Stamp = 13,				// スタンプ
	};

	/// <summary>
	/// TrialBattle
	/// </summary>
	void Event_Debug_SetContainer()
	{
		LobbyOtherMenuItemDebug menuItem = base.gameObject.GetComponent<LobbyOtherMenuItemDebug>();
		LoadJsons_SetBattleContainer bc = gameObject.ReAddingComponent<LoadJsons_SetBattleContainer>();

		// A missing menu item or an empty param selects container type 2. Otherwise the param is
		// parsed, so "5" gives 5 and "abc" falls back to 2.
		if (menuItem == null || string.IsNullOrEmpty(menuItem.debugitem.param))
		{
			bc.ContainerType = 2;
		}
		else
		{
			int containerType = 0;
			if (int.TryParse(menuItem.debugitem.param, out containerType))
			{
				bc.ContainerType = containerType;
			}
			else
			{
				bc.ContainerType = 2;
			}
		}

		bc.onFinish = delegate(SetBattleContainerResult result) {
		};
	}

	/// <summary>
	/// コロシアム
	/// </summary>
	void Event_Debug_SetContainer2()
	{
		LoadJsons_SetBattleContainer bc = gameObject.ReAddingComponent<LoadJsons_SetBattleContainer>();
		LobbyOtherMenuItemDebug menuItem = base.gameObject.GetComponent<LobbyOtherMenuItemDebug>();


		// Same param rule as Event_Debug_SetContainer, with 3 as the default for both missing and
		// unparsable input.
		if (menuItem == null || string.IsNullOrEmpty(menuItem.debugitem.param))
		{
			bc.ContainerType = 3;	// [03] コロシアム
		}
		else
		{
			int containerType = 0;
			if (int.TryParse(menuItem.debugitem.param, out containerType))
			{
				bc.ContainerType = containerType;
			}
			else
			{
				bc.ContainerType = 3;   // [03] コロシアム
			}
		}
	}

	/// <summary>
	/// フレンド
	/// </summary>
	void Event_Debug_SetContainer3()
	{
		LoadJsons_SetBattleContainer bc = gameObject.ReAddingComponent<LoadJsons_SetBattleContainer>();
		LobbyOtherMenuItemDebug menuItem = base.gameObject.GetComponent<LobbyOtherMenuItemDebug>();

		// Same param rule, with 4 as the default.
		if (menuItem == null || string.IsNullOrEmpty(menuItem.debugitem.param))
		{
			bc.ContainerType = 4;	// [04] フレンド
		}
		else
		{
			int containerType = 0;
			if (int.TryParse(menuItem.debugitem.param, out containerType))
			{
				bc.ContainerType = containerType;
			}
			else
			{
				bc.ContainerType = 4;   // [04] フレンド
			}
		}
	}

	/// <summary>
	/// クラン
	/// </summary>
	void Event_Debug_SetContainer4()
	{
		LoadJsons_SetBattleContainer bc = gameObject.ReAddingComponent<LoadJsons_SetBattleContainer>();
		LobbyOtherMenuItemDebug menuItem = base.gameObject.GetComponent<LobbyOtherMenuItemDebug>();

		// Same param rule, with 8 as the default.
		if (menuItem == null || string.IsNullOrEmpty(menuItem.debugitem.param))
		{
			bc.ContainerType = 8;	// [08] クラン
		}
		else
		{
			int containerType = 0;
			if (int.TryParse(menuItem.debugitem.param, out containerType))
			{
				bc.ContainerType = containerType;
			}
			else
			{
				bc.ContainerType = 8;   // [08] クラン
			}
		}
	}

	void Event_Debug_SetContainer5()
	{
		LoadJsons_SetBattleContainer bc = gameObject.ReAddingComponent<LoadJsons_SetBattleContainer>();
		LobbyOtherMenuItemDebug menuItem = base.gameObject.GetComponent<LobbyOtherMenuItemDebug>();

		// Same param rule, with 6 as the default.
		if (menuItem == null || string.IsNullOrEmpty(menuItem.debugitem.param))
		{
			bc.ContainerType = 6;	// [06] イベント戦
		}
		else
		{
			int containerType = 0;
			if (int.TryParse(menuItem.debugitem.param, out containerType))
			{
				bc.ContainerType = containerType;
			}
			else
			{
				bc.ContainerType = 6;   // [06] イベント戦
			}
		}
	}
	
	/// <summary>
	/// GameUserId を表示する
	/// </summary>
	void Event_Show_GameUserId()
	{
		// The array holds title, message and button text; the button callback only closes the
		// dialog.
		DialogController.setActive(new string[]{"ユーザーID",
			string.Format("ID:{0}", ParameterUserProfile.OwnerProfile.gameuserId),
			"OK"},
			delegate {
				DialogController.setActive(false, null);
			});
	}

	/// <summary>
	/// paid を 1 増やす
	/// </summary>
	void Event_Select_Debug_SetPoint_paid_1()
	{
		LoadJsons_SetPoint jsonLoad = base.gameObject.AddComponent<LoadJsons_SetPoint>();
		jsonLoad.set_paid = 1;
	}

	/// <summary>
	/// paid を 100 増やす
	/// </summary>
	void Event_Select_Debug_SetPoint_paid100()
	{
		LoadJsons_SetPoint jsonLoad = base.gameObject.AddComponent<LoadJsons_SetPoint>();
		jsonLoad.set_paid = 100;
	}

	/// <summary>
	/// paid を 10000 増やす
	/// </summary>
	void Event_Select_Debug_SetPoint_paid_10000()
	{
		LoadJsons_SetPoint jsonLoad = base.gameObject.AddComponent<LoadJsons_SetPoint>();
		jsonLoad.set_paid = 10000;
	}

	/// <summary>
	/// paid を 0 にする
	/// </summary>
	void Event_Select_Debug_SetPoint_paid_ZERO()
	{
		LoadJsons_SetPoint jsonLoad = base.gameObject.AddComponent<LoadJsons_SetPoint>();
		// set_paid becomes the negative of the profile's current freePoint, so a freePoint of 250
		// gives -250.
		jsonLoad.set_paid = ParameterUserProfile.OwnerProfile.freePoint * -1;
	}

	/// <summary>
	/// rare を 0 にする
	/// </summary>
	void Event_Select_Debug_SetPoint_rare_ZERO()
	{
		LoadJsons_SetPoint jsonLoad = base.gameObject.AddComponent<LoadJsons_SetPoint>();
		// set_rare becomes the negative of the current rarePoint, so a rarePoint of 40 gives -40.
		jsonLoad.set_rare = ParameterUserProfile.OwnerProfile.rarePoint * -1;
	}

	/// <summary>
	/// レアな通貨を増やす
	/// </summary>
	void Event_Select_SetPoint()
	{
		LoadJsons_SetPoint jsonLoad = gameObject.ReAddingComponent<LoadJsons_SetPoint>();
		LobbyOtherMenuItemDebug menuItem = base.gameObject.GetComponent<LobbyOtherMenuItemDebug>();

		// Defaults to 3 when the param is missing or not an integer; a signed param such as "-10"
		// parses and is passed on as -10.
		if (menuItem == null || string.IsNullOrEmpty(menuItem.debugitem.param))
		{
			jsonLoad.set_rare = 3;
		}
		else
		{
			int add = 0;
			if (int.TryParse(menuItem.debugitem.param, out add))
			{
				jsonLoad.set_rare = add;
			}
			else
			{
				jsonLoad.set_rare = 3;
			}
		}
	}

	/// <summary>
	/// rare を 1000 増やす
	/// </summary>
	void Event_Select_Debug_SetPoint_friend()
	{
		LoadJsons_SetPoint jsonLoad = base.gameObject.AddComponent<LoadJsons_SetPoint>();
		jsonLoad.set_rare = 1000;
	}

	/// <summary>
	/// rare を増やす
	/// </summary>
	void Event_Select_Debug_SetPoint_rare()
	{
		LoadJsons_SetPoint jsonLoad = base.gameObject.AddComponent<LoadJsons_SetPoint>();
		jsonLoad.set_rare = 1000;
	}

	/// <summary>
	/// rare を 1000 増やす
	/// </summary>
	void Event_Select_Debug_SetPoint_money()
	{
		LoadJsons_SetPoint jsonLoad = base.gameObject.AddComponent<LoadJsons_SetPoint>();
		jsonLoad.set_rare = 1000;
	}

	/// <summary>
	/// rare を 1000000 増やす
	/// </summary>
	void Event_Select_Debug_SetPoint_money_1000000()
	{
		LoadJsons_SetPoint jsonLoad = base.gameObject.AddComponent<LoadJsons_SetPoint>();
		jsonLoad.set_rare = 1000000;
	}

	/// <summary>
	/// Looks up children named input1, input2 and input3, and adds a submit handler to each one
	/// that is present. The handler calls the named method on this component by its name string, so
	/// renaming an _Execute method means updating the string its caller passes. Missing children
	/// are skipped, so a field with two inputs gets two handlers.
	/// </summary>
	void SetInputEventDelegete(string method)
	{
		Debug.Log("call SetInputEvent");

		Transform objInput1 = base.transform.Find("input1");
		if(objInput1){
			UIInput input1 = objInput1.GetComponentInChildren<UIInput>();
			input1.onSubmit.Add(new EventDelegate(this, method));
		}

		Transform objInput2 = base.transform.Find("input2");
		if (objInput2)
		{
			UIInput input2 = objInput2.GetComponentInChildren<UIInput>();
			input2.onSubmit.Add(new EventDelegate(this, method));
		}


		Transform objInput3 = base.transform.Find("input3");
		if (objInput3)
		{
			UIInput input3 = objInput3.GetComponentInChildren<UIInput>();
			input3.onSubmit.Add(new EventDelegate(this, method));
		}

	}

	void Event_Select_Debug_SetInventory()
	{
		LoaderAttatch.CreateAutoComponentObjectFromIndex(base.gameObject, ".inputfield.inventory");
		// Handlers are hooked 0.4 s after the field is created. If the inputs are not under this
		// object by then, SetInputEventDelegete finds nothing and submitting does nothing.
		Invoke("SetInventory", 0.4f);
	}

	void SetInventory()
	{
		SetInputEventDelegete("Event_Select_Debug_SetInventory_Execute");
	}


	void Event_Select_Debug_SetInventory_Execute()
	{
		// Both input children must exist when submit fires. Non-empty text must be a valid
		// integer, because int.Parse throws otherwise; empty fields default both id and count to
		// 1.
		UIInput input1 = base.transform.Find("input1").GetComponentInChildren<UIInput>();
		UIInput input2 = base.transform.Find("input2").GetComponentInChildren<UIInput>();

		LoadJsons_SetCompensatePresent subPilot = base.gameObject.AddComponent<LoadJsons_SetCompensatePresent>();
		// Category 10 (SubPilot) is sent along with the entered id and count.
		subPilot.category = (int)ItemCategory.SubPilot;
		subPilot.item_id = string.IsNullOrEmpty(input1.value)? 1 : int.Parse(input1.value);
		subPilot.count = string.IsNullOrEmpty(input2.value) ? 1 : int.Parse(input2.value);
	}


	// 戦闘バナー解放
	void Event_Select_ClearChallengeInfoData()
	{
		LoadJsons_DebugClearChallengeInfoData jsonLoad = base.gameObject.AddComponent<LoadJsons_DebugClearChallengeInfoData>();
	}

	/// <summary>
	/// ログインボーナス受け取り済みの日時を改竄する
	/// </summary>
	void Event_Select_ChangeLastLoginBonusDate()
	{
		LoadJsons_DebugChangeLastLoginBonusDate jsonLoad = base.gameObject.AddComponent<LoadJsons_DebugChangeLastLoginBonusDate>();

		// ログインボーナス取得後の通知関連を再表示するため設定に指定している日時との再比較をする
		LoginWorkFlow.IsAlreadyCheckSkip = false;
		// The flag was just cleared, so this toggle sets it back to true and the dialog reports
		// True.
		Event_LoginWorkFlow_IsAlreadyCheckSkip();
	}


	void Event_Select_SetEquipmentUserData()
	{
		LoaderAttatch.CreateAutoComponentObjectFromIndex(base.gameObject, ".inputfield");
		Invoke("SetEquipmentUserData", 0.4f);
	}

	void SetEquipmentUserData()
	{
		SetInputEventDelegete("Event_Select_Debug_SetEquipmentUserData_Execute");
	}

	void Event_Select_Debug_SetEquipmentUserData_Execute()
	{
		UIInput input1 = base.transform.Find("input1").GetComponentInChildren<UIInput>();
		UIInput input2 = base.transform.Find("input2").GetComponentInChildren<UIInput>();

		LoadJsons_SetCompensatePresent equipmentParts = base.gameObject.AddComponent<LoadJsons_SetCompensatePresent>();
		equipmentParts.category = (int)ItemCategory.EquipParts;
		// An empty id field defaults to 12001 and an empty count to 1. Category 6 (EquipParts) is
		// sent with them.
		equipmentParts.item_id = string.IsNullOrEmpty(input1.value) ? 12001 : int.Parse(input1.value);
		equipmentParts.count = string.IsNullOrEmpty(input2.value) ? 1 : int.Parse(input2.value);
	}

	void Event_Select_SetItemUserData()
	{
		LoaderAttatch.CreateAutoComponentObjectFromIndex(base.gameObject, ".inputfield.num");
		Invoke("SetItemUserData", 0.4f);
	}

	void SetItemUserData()
	{
		SetInputEventDelegete("Event_Select_Debug_SetItemUserData_Execute");
	}


	void Event_Select_Debug_SetItemUserData_Execute()
	{
		UIInput input1 = base.transform.Find("input1").GetComponentInChildren<UIInput>();
		UIInput input2 = base.transform.Find("input2").GetComponentInChildren<UIInput>();

		// Uses a separate request type whose fields are item_id and num, each defaulting to 1, and
		// which takes no category.
		LoadJsons_SetItemUserData items = base.gameObject.AddComponent<LoadJsons_SetItemUserData>();
		items.item_id = string.IsNullOrEmpty(input1.value) ? 1 : int.Parse(input1.value);
		items.num = string.IsNullOrEmpty(input2.value) ? 1 : int.Parse(input2.value);
	}

	void Event_Select_SetEvoMaterialUserData()
	{
		LoaderAttatch.CreateAutoComponentObjectFromIndex(base.gameObject, ".inputfield.num");
		Invoke("SetEvoMaterialUserData", 0.4f);
	}

	void SetEvoMaterialUserData()
	{
		SetInputEventDelegete("Event_Select_Debug_SetEvoMaterialUserData_Execute");
	}

	void Event_Select_Debug_SetEvoMaterialUserData_Execute()
	{
		UIInput input1 = base.transform.Find("input1").GetComponentInChildren<UIInput>();
		UIInput input2 = base.transform.Find("input2").GetComponentInChildren<UIInput>();

		LoadJsons_SetCompensatePresent evolutionMaterial = base.gameObject.AddComponent<LoadJsons_SetCompensatePresent>();
		// Category 7 (EvolutionMaterial) with entered id and count, each defaulting to 1.
		evolutionMaterial.category = (int)ItemCategory.EvolutionMaterial;
		evolutionMaterial.item_id = string.IsNullOrEmpty(input1.value) ? 1 : int.Parse(input1.value);
		evolutionMaterial.count = string.IsNullOrEmpty(input2.value) ? 1 : int.Parse(input2.value);
	}

	void Event_Select_Debug_SetEvolutionMaterials()
	{
		// Adds one request per id from 1 through 15, so a single call adds 15 components, each
		// granting 50.
		for(int item_id = 1; item_id <= 15; item_id++)
		{
			LoadJsons_SetCompensatePresent evolutionMaterial = base.gameObject.AddComponent<LoadJsons_SetCompensatePresent>();
			evolutionMaterial.category = (int)ItemCategory.EvolutionMaterial;	// 進化素材
			evolutionMaterial.item_id = item_id;
			evolutionMaterial.count = 50;
		}
	}

	void SetEvolutionMaterials()
	{
		// Hooks submission to the variant below that takes its count from input1.
		SetInputEventDelegete("Event_Select_Debug_SetEvolutionMaterials_Execute");
	}

	void Event_Select_Debug_SetEvolutionMaterials_Execute()
	{
		UIInput input1 = base.transform.Find("input1").GetComponentInChildren<UIInput>();

		// Covers ids 0 through 9, ten requests, all using the count from input1. For example "20"
		// gives 20 of each, and an empty field gives 1.
		for (int item_id = 0; item_id < 10; item_id++)
		{
			LoadJsons_SetCompensatePresent evolutionMaterial = base.gameObject.AddComponent<LoadJsons_SetCompensatePresent>();
			evolutionMaterial.category = (int)ItemCategory.EvolutionMaterial;	// 進化素材
			evolutionMaterial.item_id = item_id;
			evolutionMaterial.count = string.IsNullOrEmpty(input1.value) ? 1 : int.Parse(input1.value);
		}
	}

	void Event_Debug_Use_DummyBattleStage()
	{
		// Flips the dummy-stage flag and shows its new value in an info dialog.
		LoaderSetting.instance.Debug_Use_DummyBattleStage = !LoaderSetting.instance.Debug_Use_DummyBattleStage;


		DialogController.setActive(new string[]{"info",
			string.Format("Event_Debug_Use_DummyBattleStage @ {0}", LoaderSetting.instance.Debug_Use_DummyBattleStage),
			"OK"},
			delegate {
				DialogController.setActive(false, null);
			});
	}

	void Event_GetDeviceToken()
	{
		// Splits into a title and the "OK" text used by the single close button.
		string[] str = string.Format("debug@{0},OK", "デバイストークン取得").Split(new char[]{','});
		var _dict = new Dictionary<DialogController.selector, DialogController.Customize>{
			{DialogController.selector.t2o, 
					new DialogController.Customize(){text = str[1],action = delegate {DialogController.setActive(false, null); }}
				}
			};
		byte[] deviceToken = PluginInterface.GetDeviceToken();
		// The token bytes are shown as uppercase hex without dashes, so bytes 0x0A, 0xFF appear as
		// "0AFF"; a null token shows an empty line.
		string letter = string.Format("あなたのデバイストークンは\n{0}\nです。", deviceToken != null ? BitConverter.ToString(deviceToken).Replace("-", "") : string.Empty);
		DialogController.setActive(str[0], letter, _dict);
	}

	void Event_Chara_TouchResponse()
	{
		// Flips the touch-motion flag and shows its new value.
		DevelopPlayerSettings.instance.isTouchMotions = !DevelopPlayerSettings.instance.isTouchMotions;

		DialogController.setActive(new string[]{"info",
			string.Format("Event_Chara_TouchResponse @ {0}", DevelopPlayerSettings.instance.isTouchMotions),
			"OK"},
			delegate {
				DialogController.setActive(false, null);
			});
	}


	void Event_Reload_Minimum()
	{
		// Sets the banner, gacha and asset-bundle check intervals to 5 seconds, then queues a
		// login-check state with ProcessMode.None as the next background state.
		float minTime = 5f;

		LoaderSetting.instance.BannerReloadInterval = minTime;
		LoaderSetting.instance.GachaReloadInterval = minTime;
		LoaderSetting.instance.setting_AssetBundleLoad.ASSETBUNDLE_CHECK_INTERVALTIME = minTime;

		BackGroundFrame.next_state = new LLState_LoginCheck(LLState_LoginCheck.ProcessMode.None);
	}
	//端末の空き容量をチェック
	void Event_FreeSpaceCheck()
	{
		// This failure text is replaced by the storage reading on the next line before it is used.
		string letter = "取得失敗";
		//空き容量を取得
		letter = AvailableStorageMB.ToString() + " MByte";
		//空き容量をメッセージ表示用に成形
		string str = string.Format("空き容量チェック,空き容量は [ {0} ] です。,閉じる", letter);

		if (!string.IsNullOrEmpty(str))
		{
			// The string is split on commas into title, message and close-button text, so the
			// message itself must contain no comma.
			string[] split = str.Split(new char[]{','});
			var _dict = new Dictionary<DialogController.selector, DialogController.Customize>{
			{DialogController.selector.t2o, 
					new DialogController.Customize(){text = split[2],action = delegate {DialogController.setActive(false, null); }}
				}
			};
			DialogController.setActive(split, _dict, DialogRequestManager.Request.RequestType.message);
		}
	}

	/// <summary>
	/// Free space under the app's temporary cache path in whole megabytes, read through Android's
	/// StatFs. For example 250,000 available blocks of 4,096 bytes are 1,024,000,000 bytes, and
	/// integer division by 1,048,576 truncates that to 976.
	/// </summary>
	public static int AvailableStorageMB
	{
		get
		{
			long availableSpace = 0;
            int megabyte = 1024 * 1024;
			
			try
			{
				//Appの「一時フォルダ」にアクセスする設定に
				var stat = new AndroidJavaObject("android.os.StatFs", UnityEngine.Application.temporaryCachePath);
				if (stat != null)
				{
					var availableBlocks = stat.Call<int>("getAvailableBlocks");
					var blockSize = stat.Call<int>("getBlockSize");
					// blockSize is widened to long before multiplying; 1,000,000 blocks of 4,096
					// bytes is 4,096,000,000, past int's range.
					availableSpace = availableBlocks * (long)blockSize;
				}
            }
            catch (Exception)
            {
            	// Any exception from the Java calls makes the result
            	// Define._need_storage_capacity_mb + 1, one megabyte more than that constant.
            	availableSpace = (Define._need_storage_capacity_mb + 1) * megabyte;
            }
			return (int)(availableSpace / megabyte);
		}
	}

	void Event_LocalPushDebug_LoginAlert()
	{
		LocalNotificationHelper.NotificationCycleDebug = !LocalNotificationHelper.NotificationCycleDebug;
		// The unit text follows the flag after toggling: 日 when it is off, 分 when it is on.
		var message = string.Format("debug,未ログイン通知サイクル : {0}刻み,OK", !LocalNotificationHelper.NotificationCycleDebug ? "日" : "分");
		string[] split = message.Split(new char[] { ',' });
		var _dict = new Dictionary<DialogController.selector, DialogController.Customize>{
			{DialogController.selector.t2o, 
					new DialogController.Customize(){text = split[2],action = delegate {DialogController.setActive(false, null); }}
				}
			};

		DialogController.setActive(split, _dict, DialogRequestManager.Request.RequestType.message);
	}

	void Event_Select_DebugQuestPlayData()
	{
		LoaderAttatch.CreateAutoComponentObjectFromIndex(base.gameObject, ".inputfield.clearCount");
		Invoke("DebugQuestPlayData", 0.4f);
	}

	void DebugQuestPlayData()
	{
		SetInputEventDelegete("Event_Select_DebugQuestPlayData_Execute");
	}

	void Event_Select_DebugQuestPlayData_Execute()
	{
		UIInput input1 = base.transform.Find("input1").GetComponentInChildren<UIInput>();

        int part_id = 1;
        int quest_id = 1;
        int inventory_id = 0;
        // Input1 is read as part.quest.inventory. For example "3.12.5" gives 3, 12, 5; "3" gives
        // 3, 1, 0; "3..7" gives 3, 1, 7. An empty field keeps 1, 1, 0.
        if (!string.IsNullOrEmpty(input1.value)) {
            var stage = input1.value.Split('.');
            part_id = string.IsNullOrEmpty(stage[0]) ? 1 : int.Parse(stage[0]);
            quest_id = stage.Length < 2 ? 1 : string.IsNullOrEmpty(stage[1]) ? 1 : int.Parse(stage[1]);
            inventory_id = stage.Length < 3 ? 0 : string.IsNullOrEmpty(stage[2]) ? 0 : int.Parse(stage[2]);
        }

		UIInput input2 = base.transform.Find("input2").GetComponentInChildren<UIInput>();

		LoadJsons_DebugQuestPlayData questPlayData = base.gameObject.AddComponent<LoadJsons_DebugQuestPlayData>();
		questPlayData.part_id = part_id;
		questPlayData.quest_id = quest_id;
		// count has no default, so input2 must hold an integer.
		questPlayData.count = int.Parse(input2.value);
		questPlayData.inventory_id = inventory_id;
	}

	void Event_Select_DebugWarsRoundData()
	{
		LoaderAttatch.CreateAutoComponentObjectFromIndex(base.gameObject, ".inputfield.round");
		Invoke("DebugWarsRoundData", 0.4f);
	}

	void DebugWarsRoundData()
	{
		SetInputEventDelegete("Event_Select_DebugWarsRoundData_Execute");
	}

	void Event_Select_DebugWarsRoundData_Execute()
	{
		UIInput input1 = base.transform.Find("input1").GetComponentInChildren<UIInput>();

		var wars = base.gameObject.AddComponent<LoadJsons_DebugWarsRoundData>();
		// An empty field sends round 1.
		wars.round = string.IsNullOrEmpty(input1.value)? 1 : int.Parse(input1.value);
		wars.actionOnLoad += delegate() {
		};
	}

	void Event_Select_DebugExtendInventory()
	{
		var message = string.Format("debug,所持ユニット枠を限界まで拡張します,はい,いいえ");
		string[] split = message.Split(new char[] { ',' });

		// t2l is the yes button (split[2]) and t2r is the no button (split[3]), which only closes
		// the dialog.
		var _dictYesNo = new Dictionary<DialogController.selector, DialogController.Customize>{
			{DialogController.selector.t2l, 
					new DialogController.Customize(){text = split[2],action = delegate {
						// Yes adds 1 paid point and one extension request whose finish callback is
						// ExtendInventoryDelegate.
						LoadJsons_SetPoint jsonLoad = base.gameObject.AddComponent<LoadJsons_SetPoint>();
						jsonLoad.set_paid = 1;

						LoadJsons_ExtendInventory extend = base.gameObject.AddComponent<LoadJsons_ExtendInventory>();
						extend.onFinish = ExtendInventoryDelegate;
						DialogController.setActive(false, null); }}
				},
			{DialogController.selector.t2r, 
				new DialogController.Customize(){text = split[3],action = delegate { DialogController.setActive(false, null); }}
			}
		};
		DialogController.setActive(split[0], split[1], _dictYesNo);
		
	}

	/// <summary>
	/// Runs after each extension request. A non-null result starts another round of 1 paid point
	/// plus one extension, so the chain repeats until a null result ends it with an owner-profile
	/// reload without items.
	/// </summary>
	void ExtendInventoryDelegate(ExtendInventory result)
	{
		if (result != null)
		{
			LoadJsons_SetPoint jsonLoad = base.gameObject.AddComponent<LoadJsons_SetPoint>();
			jsonLoad.set_paid = 1;
			LoadJsons_ExtendInventory extend = base.gameObject.AddComponent<LoadJsons_ExtendInventory>();
			extend.onFinish = ExtendInventoryDelegate;
			
		}
		else
		{
			// 所持枠が拡張限界に達した
			OwnerProfileManager.Reload(OwnerProfileManager.reloadtype.ownerprofile_noitem);
		}
	}


	// vSequenceイベント発生をオンオフ
	void Event_Select_SetVSequenceIsfirsttimesave()
	{
		// The dialog shows the negation of the flag, so toggling it to false reports True for
		// forced conversation events.
		APEvent_Lobby_Home.VSequenceIsfirsttimesave = !APEvent_Lobby_Home.VSequenceIsfirsttimesave;
		DialogController.setActive(new string[]{string.Empty,
			string.Format("会話イベント強制発生：　{0}", !APEvent_Lobby_Home.VSequenceIsfirsttimesave),
			"ok"},
		delegate {
			DialogController.setActive(false, null);
		});
	}


	// 通常ミッションクリア
	void Event_NormalMissionClear()
	{
		// Any earlier reset component on this object is destroyed before a new one with type 1 is
		// added. The next two handlers use the same pattern with type 2 for event missions and
		// type 5 for gacha history.
		LoadJsons_DebugUserDataReset rs = base.gameObject.GetComponent<LoadJsons_DebugUserDataReset>();
		if (rs) Destroy(rs);

		LoadJsons_DebugUserDataReset mission = base.gameObject.AddComponent<LoadJsons_DebugUserDataReset>();
		mission.type = 1;
	}

	// イベントミッションクリア
	void Event_EventMisiionClear()
	{
		LoadJsons_DebugUserDataReset rs = base.gameObject.GetComponent<LoadJsons_DebugUserDataReset>();
		if (rs) Destroy(rs);

		LoadJsons_DebugUserDataReset mission = base.gameObject.AddComponent<LoadJsons_DebugUserDataReset>();
		mission.type = 2;
	}

	// ガチャ履歴クリア
	void Event_GachaPlayInfoClear()
	{
		LoadJsons_DebugUserDataReset rs = base.gameObject.GetComponent<LoadJsons_DebugUserDataReset>();
		if (rs) Destroy(rs);

		LoadJsons_DebugUserDataReset gacha = base.gameObject.AddComponent<LoadJsons_DebugUserDataReset>();
		gacha.type = 5;	// ガチャ経過
	}

	//ログイン後通知を強制的に表示させる
	void Event_LoginWorkFlow_IsAlreadyCheckSkip()
	{
		// Flips the post-login notification flag and shows its new value.
		LoginWorkFlow.IsAlreadyCheckSkip = !LoginWorkFlow.IsAlreadyCheckSkip;
		DialogController.setActive(new string[]{string.Empty,
			string.Format("ログイン後通知の強制ON：　{0}", LoginWorkFlow.IsAlreadyCheckSkip),
			"ok"},
		delegate {
			DialogController.setActive(false, null);
		});
	}

	void Event_LocalPush_NextContainer() {
		// Does nothing when the LocalPush instance is absent. Otherwise it schedules the next
		// container notification 60 seconds after the device's local time.
		if (SystemBase<LocalPush>.Instance == null) return;
		// + 60秒
		SystemBase<LocalPush>.Instance.DebugLocalPushNextOpenContainer(System.DateTime.Now.AddSeconds(60));
	}

	#region << debug friend >>
	
	void Event_Select_SetFriend()
	{
		LoaderAttatch.CreateAutoComponentObjectFromIndex(base.gameObject, ".inputfield.num");
		Invoke("SetFriend", 0.4f);
	}

	void SetFriend()
	{
		SetInputEventDelegete("Event_Select_Debug_SetFriend_Execute");
	}

	void Event_Select_Debug_SetFriend_Execute()
	{
		UIInput input1 = base.transform.Find("input1").GetComponentInChildren<UIInput>();
		// Comma-separated game user ids, so "100,200" becomes two entries; an empty field sends
		// null.
		string[] gu_ids = string.IsNullOrEmpty(input1.value) ? null : input1.value.Split(',');

		LoadJsons_SetDebugFriendData items = base.gameObject.AddComponent<LoadJsons_SetDebugFriendData>();
		items.FriendGameUserId = gu_ids;
		items.Status = LoadJsons_SetDebugFriendData.FriendStatus.Frieded;
	}
	#endregion << debug friend >>
}
