/*
 * Drives the lab screen where parts are equipped onto a character, levelled up or sold, and
 * switches its panels by the static SceneKind mode. Panels and prefabs arrive one at a time
 * through Attach. Update waits until IsReadyPrefab holds, then runs InitializeList once to set up
 * the catalogs for the current mode and hook up their click handlers. Sale, level-up and Ex
 * level-up each replace a LoadJsons component on this object to send a request, then optionally
 * play an animated effect and call back to reopen the parts catalog. The Show methods switch which
 * panel is visible and, outside Equipment mode, reset the back button.
 */
using UnityEngine;
using System.Collections;

using Parts3DContainer = LobbyCharacterController;

public class LabEquipParts : SingletonByMonoBehaviour<LabEquipParts>
{
	/// <summary>
	/// Attach turns a telegram's Parameter text into one of these values to decide which field
	/// receives the sent object.
	/// </summary>
	public enum AttachKind
	{
		ListView,
		PartsCatalog,
		PartsDetail,
		PartsSort,
		TelmerioSort,
		PartsLevelUp,
		PartsExLevelUp,
		LabEquipMent,
		LabEquipMentList,
		LabWeapon,
		LevelUpEffect,
		ExLevelUpEffect,
	}

	/// <summary>
	/// Update advances WaitPrefabLoad to ListInit, ListInit to ListInitWait, and InitializeList
	/// sets PartsSelect when it ends; OnDisable sends it back to WaitPrefabLoad.
	/// </summary>
	public enum EquipStep
	{
		WaitPrefabLoad,
		ListInit,
		ListInitWait,
		PartsSelect,
	}

	/// <summary>
	/// InitializeList reads the mode to pick the active panels, the detail button kind and the
	/// catalog frame type.
	/// </summary>
	public enum SceneProcessKind
	{
		Equipment,
		PartsUpgrade,
		Sale,
	}
	/// <summary>
	/// Static, so the mode can be chosen before an instance exists and carries over to the next
	/// instance.
	/// </summary>
	static private SceneProcessKind _SceneKind;
	static public SceneProcessKind SceneKind
	{
		get { return _SceneKind; }
		set
		{
			// Only a real change counts: with an instance present the step goes back to ListInit
			// so the next Update rebuilds the lists for the new mode, and SceneChange is raised;
			// this class never lowers that flag, so the public setter is how it is cleared.
			if (_SceneKind != value)
			{
				_SceneKind = value;
				if (HasInstance()) Instance._Step = EquipStep.ListInit;
				_SceneChange = true;
			}
		}
	}

	static private bool _SceneChange;
	static public bool SceneChange
	{
		get { return _SceneChange; }
		set { _SceneChange = value; }
	} 
	/// <summary>
	/// ShowPartsExLevel sets this to true and ShowPartsLevel sets it to false, so it tells which
	/// level-up panel was opened last.
	/// </summary>
	static private bool _ExLevelUp;
	static public bool ExLevelUp{get{return _ExLevelUp;}}


	/// <summary>
	/// Serialized so the current step shows in the Inspector; Update acts only on WaitPrefabLoad
	/// and ListInit.
	/// </summary>
	[SerializeField] private EquipStep _Step;
	// カタログ
	[SerializeField] private LabPartsCatalog _PartsCatalog;
	[SerializeField] private LabTelmerioCatalog _TelmerioCatalog;
	[SerializeField] private LabTelmerioSkinCatalog _TelmerioSkinCatalog;
	// 詳細
	[SerializeField] private LabPartsDetail _PartsDetail;
	[SerializeField] private LabPartsLevelUp _PartsLevelUp;
	[SerializeField] private LabPartsExLevelUp _PartsExLevelUp;
	[SerializeField] private LabWeapon _LabWeapon;
	// 装着
	[SerializeField] private LabEquipment _LabEquipment;
	[SerializeField] private LabEquipmentList _LabEquipmentList;
	// プレファブ
	[SerializeField] private GameObject _PartsListView;
	[SerializeField] private GameObject _TelmerioListView;
	[SerializeField] private GameObject _TelmerioSkinListView;
	[SerializeField] private GameObject _PartSort;
	[SerializeField] private GameObject _TelmerioSort;
	// 演出
	[SerializeField] private GameObject _PartLevelUpEffect;
	[SerializeField] private GameObject _PartExLevelUpEffect;
	// カメラ調整用
	private static int _CameraAdjustType;

	/// <summary>
	/// Write-once until reset: a value is taken only while the current one is 0, so setting 2 and
	/// then 5 leaves 2 until ResetCameraAdjustType puts it back to 0.
	/// </summary>
	public static int CameraAdjustType
	{
		get { return _CameraAdjustType; }
		set
		{
			if (_CameraAdjustType == 0)
			{
				_CameraAdjustType = value;
			}
		}
	}

	public static void ResetCameraAdjustType()
	{
		_CameraAdjustType = 0;
	}

	public bool IsReadyPrefab
	{
		get
		{
			// Each check uses Unity's object truth test, which is false for unassigned or
			// destroyed objects. The telmerio and skin catalogs and list views are assigned in the
			// same Attach cases as _PartsCatalog and _PartsListView, so those two checks stand for
			// them.
			return
				_PartsCatalog &&
				_PartsDetail &&
				_PartsListView &&
				_PartSort &&
				_PartsLevelUp &&
				_PartsExLevelUp &&
				_LabEquipment &&
				_LabEquipmentList &&
				_LabWeapon &&
				_PartLevelUpEffect &&
				_PartExLevelUpEffect;
		}
	}

	public int EquipmentSelectParts
	{
		get
		{
			// The slot currently selected in the equipment panel; EquipmentParts and
			// RemoveEquipmentParts act on this same value.
			return _LabEquipment.SelectParts;
		}
	}

	IEnumerator InitializeList()
	{
		// removeButton and isDedicated stay false except in Equipment mode and are passed to the
		// parts catalog's SetUp.
		var removeButton = false;
		// デフォルトは非表示
		_PartsCatalog.SetActive(false);
		_TelmerioCatalog.SetActive(false);
		_TelmerioSkinCatalog.SetActive(false);
		_LabEquipment.SetActive(false);
		_LabEquipmentList.SetActive(false);
		_LabWeapon.SetActive(false);
		_PartsDetail.SetActive(false);

		// 戻るボタン設定
		APEvent_Lobby_ChildBase.SetBackButtonAction
		(delegate () {
			// The back button restores the header and footer to "IN" when they are in their
			// reduced state, then returns to the lab lobby state.
			if (ParameterUserProfile.IsHeaderOnly())
			{
				ParameterUserProfile.instance.ChangeParametor("IN");
			}
			if (LobbyFooterController.IsFooterBackAndHomeOnly())
			{
				LobbyFooterController.Instance.ChangeParametor("IN");
			}
			APEvent_Lobby_ChildBase.changeState(typeof(LLState_Lobby_Lab), true);
		}, true);
		// 1F待つ
		yield return 0;

		// Waiting one frame before this point lets the panels hidden above settle before the
		// mode-specific ones are enabled.
		var isDedicated = false;
		switch (_SceneKind)
		{
			// Equipment mode shows the equipment panel and list instead of the weapon panel and
			// leaves the parts catalog hidden; ShowEquipInfoWindow then hides the other panels and
			// opens the info window.
			case SceneProcessKind.Equipment:
				// 装着モードは全て専用フレーム
				_PartsDetail.ButtonKind = LabPartsDetail.DetailButtonKind.Set;
				// 有効化
				_LabEquipment.SetActive(true);
				_LabEquipmentList.SetActive(true);

				// The equipment list receives the detail panel and all three catalogs, since in
				// this mode it is the list that opens them.
				_LabEquipmentList.Setup(_PartsDetail, _PartsCatalog, _TelmerioCatalog, _TelmerioSkinCatalog);
				_LabEquipment.Initialized();
				// 他の画面に合わせて調整
				_PartsCatalog.FrameChangeType = UICardControllEquip.IconFrameChangeType.ShowTelmerioEquip;
				// 装着ウィンドが出るのでリセットしておく
				ShowEquipInfoWindow();
				// リストから取り外しボタンを削除する
				removeButton = true;
				isDedicated = true;

				break;
			// PartsUpgrade and Sale share the weapon panel setup and differ only in the detail
			// button kind and the catalog frame type.
			case SceneProcessKind.PartsUpgrade:
				// レベルアップ画面は強化ボタン表示
				_PartsDetail.ButtonKind = LabPartsDetail.DetailButtonKind.LevelUp;
				// 有効化
				_PartsCatalog.SetActive(true);
				_LabWeapon.SetActive(true);

				_LabWeapon.Setup(_PartsDetail, _PartsCatalog);
				// 他の画面に合わせて調整
				_PartsCatalog.FrameChangeType = UICardControllEquip.IconFrameChangeType.ShowTelmerioEquip;
				break;
			case SceneProcessKind.Sale:
				// 売却画面は売却ボタン表示
				_PartsDetail.ButtonKind = LabPartsDetail.DetailButtonKind.Sell;
				// 有効化
				_PartsCatalog.SetActive(true);
				_LabWeapon.SetActive(true);

				_LabWeapon.Setup(_PartsDetail, _PartsCatalog);
				// 武器売却は全てのフレームを有効化する
				_PartsCatalog.FrameChangeType = UICardControllEquip.IconFrameChangeType.All;
				break;
		}
		// 並べ替え初期化
		_PartsCatalog.SetupSortWindow(_PartSort);
		// パーツリストセットアップ
		_PartsCatalog.SetUp(_PartsListView, isDedicated, removeButton);

		// The telmerio and skin catalogs are set up in every mode, not only in Equipment mode.
		_TelmerioCatalog.SetupSortWindow(_TelmerioSort);
		// パーツリストセットアップ
		_TelmerioCatalog.SetUp(_TelmerioListView, false);

		_TelmerioSkinCatalog.SetUp(_TelmerioSkinListView);

		// 1F待つ
		yield return 0;

		// 武器リストのクリックイベント登録
		_PartsCatalog.OnPartsClick = delegate(UICardControllEquip parts)
		{
			// A part click opens its detail; in Equipment mode the camera also moves to the mount
			// node that the character manager returns for the part's master index.
			ShowPartsDetail(parts.equipJoin);
			if (_SceneKind == SceneProcessKind.Equipment)
			{
				SingletonByMonoBehaviour<LobbyBackGround3D>.Instance.MoveCamera(SingletonByMonoBehaviour<LobbyCharacterManager>.Instance.GetPartsMountNode(parts.equipJoin.mst.index));
			}
		};

		// ゾイド選択時処理
		_TelmerioCatalog.OnTelmerioClick = delegate(UICardControllTelmerio telmerio)
		{
			// The character is loaded asynchronously; only when it is ready does the callback
			// update the skin catalog to that character, mark the clicked icon, and in Equipment
			// mode rerun the equipment panel's Initialized for the new character.
			SingletonByMonoBehaviour<LobbyCharacterManager>.Instance
				.ShowCharacter(telmerio.monsterJoin.trn.userInventoryId, delegate (Parts3DContainer chara) {
					_TelmerioSkinCatalog.ChangeTelmerio(chara.MstData);
					_TelmerioCatalog.ChangeTelmerioIconSelected(telmerio.gameObject);
					if (_SceneKind == SceneProcessKind.Equipment)
						_LabEquipment.Initialized();
				});
		};

		// ゾイド選択時処理
		_TelmerioSkinCatalog.OnTelmerioClick = delegate(UICardControllTelmerioSkin telmerio)
		{
			// Skin clicks are ignored while the character manager is loading, so a skin change
			// can't start during a character switch.
			if (!SingletonByMonoBehaviour<LobbyCharacterManager>.Instance.IsLoading)
			{
				SingletonByMonoBehaviour<LobbyCharacterManager>.Instance.ChangeSkin(telmerio.SkinId);
				_TelmerioSkinCatalog.ChangeTelmerioSkinIconSelected(telmerio.gameObject);
			}
		};


		// The step is set only after every click handler is registered; Update does nothing in
		// PartsSelect, and the loading indicator keyed "LabMenuLoading" is cleared next.
		_Step = EquipStep.PartsSelect;

		// リスト扱い
		LoadBase.isLoading(false, "LabMenuLoading");
		yield return 0;
	}

	/// <summary>
	/// PartsSale starts this on the BackGroundFrame instance, so it is not stopped when this object
	/// is disabled.
	/// </summary>
	IEnumerator SendPartsSaleCoroutine(EquipJoin equip)
	{
		var json = this.gameObject.GetComponent<LoadJsons_SellEquipment>();
		// An earlier sale request still in flight is waited out before its component is replaced
		// below.
		while (json != null && !json.isLoaded())
		{
			yield return 0;
		}
		var loadJson = gameObject.ReAddingComponent<LoadJsons_SellEquipment>();
		LoadBase.isLoading(true, loadJson);

		loadJson.onFinish = delegate(SellEquipmentResult data)
		{
			// Logs -1 as the points when the result is null.
			Debug.Log("sale : " + (data == null ? -1 : data.point));
			PartsSaleResult(data, loadJson);
		};
		// The request carries the part's master id taken from trn.mstId, one id for each sale.
		loadJson.equip_ids.Add(equip.trn.mstId);

		while (!loadJson.isLoaded())
		{
			yield return 0;
		}
		LoadBase.isLoading(false, loadJson);
		Debug.Log("SaleEnd");
	}

	void PartsSaleResult(SellEquipmentResult result, LoadJsons_SellEquipment loadJson)
	{
		// A null result takes the error path, which shows data_status from the request component.
		if( result != null )
		{
			// 正常時
			var text = Messages.get(LocationEntityBase<Lobby_LabEquip>.getInstance().transform, "Lobby_LabParts.PartsSaleResult", new object[]{result.point}).Split(',');
			// The localized text is split on commas into title, body and button label, so the
			// message must have at least three comma-separated pieces; both paths call Resetting
			// on the parts catalog when their dialog closes.
			DialogController.setActive(new string[]{text[0], text[1]}, new System.Collections.Generic.Dictionary<DialogController.selector, DialogController.Customize>()
				{
					{DialogController.selector.ok, new DialogController.Customize(){text = text[2], action = delegate(){
						
						DialogController.setActive(false);
						_PartsCatalog.Resetting();
						} }}
				}, DialogRequestManager.Request.RequestType.message);

		}else
		{
			// エラー時
			DialogController.setActive(new string[]{"ERROR", "ERROR CODE:" + loadJson.data_status.ToString(), "OK"}, delegate(){
				
				DialogController.setActive(false);
				_PartsCatalog.Resetting();
			});
		}
	}

	IEnumerator ExLevelUpPartsCoroutine(EquipJoin equip, System.Action finishedCallback, int itemId, int addLevel = 1)
	{
		// The mask is keyed by name, and every exit below releases it with this same key.
		ScreenMaskController.setActive(true, "ExLevelUpCoroutine");

		int result = 0;

		{
			var json = this.gameObject.GetComponent<LoadJsons_UserEffectItem>();
			// Waits for an earlier item request on this object to finish before its component is
			// replaced.
			while (json != null && !json.isLoaded())
			{
				yield return 0;
			}
		}

		{
			// The request carries the item id, the part's master id and the number of Ex levels to
			// add, 1 by default.
			var loadJson = gameObject.ReAddingComponent<LoadJsons_UserEffectItem>();
			LoadBase.isLoading(true, loadJson);
			loadJson.ItemId = itemId;
			loadJson.EquipId = equip.trn.mstId;
			loadJson.AddExlv = addLevel;

			while (!loadJson.isLoaded())
			{
				yield return 0;
			}
			LoadBase.isLoading(false, loadJson);
		}

		if(result != 0)
		{
			ScreenMaskController.setActive(false, "ExLevelUpCoroutine");
			yield break;
		}

		// The Ex level-up panel closes before the effect plays, with one frame's wait in between.
		_PartsExLevelUp.SetActive(false);
		yield return true;

		// エフェクト実行
		var PartsLevelUpEffectTmp = (GameObject)Instantiate(_PartExLevelUpEffect);
		// The clone takes the template's parent, then its local position and scale are copied,
		// because assigning parent keeps the world transform and would otherwise place the clone
		// elsewhere.
		PartsLevelUpEffectTmp.transform.parent = _PartExLevelUpEffect.transform.parent;
		PartsLevelUpEffectTmp.transform.localPosition = _PartExLevelUpEffect.transform.localPosition;
		PartsLevelUpEffectTmp.transform.localScale = _PartExLevelUpEffect.transform.localScale;
		PartsLevelUpEffectTmp.SetActive(true);

		var anim = PartsLevelUpEffectTmp.GetComponent<Animator>();
		AudioManager2.Instance.ReqSE("FANFARE_S", "SE_Default");

		// トリガー初期化
		anim.Rebind();
		// Rebind and clearing the VIEW trigger start the animator from a clean state before IN is
		// fired.
		anim.ResetTrigger("VIEW");
		// エフェクト開始
		anim.SetTrigger("IN");
		while (anim.GetCurrentAnimatorStateInfo(0).IsName("levelup@disable") && InputByTouch.GetMouseButton(0) != 0)
		{
			yield return true;
		}
		anim.SetTrigger("OUT");
		while (!anim.GetCurrentAnimatorStateInfo(0).IsName("levelup@disable") && InputByTouch.GetMouseButton(0) != 0)
		{
			yield return true;
		}
		PartsLevelUpEffectTmp.SetActive(false);
		// The clone is destroyed after each run; the template stays inactive for the next
		// level-up.
		Destroy(PartsLevelUpEffectTmp);

		if (LocationEntityBase<OwnerProfileManager>.getInstance() == null || !LocationEntityBase<OwnerProfileManager>.getInstance().isFinishReload())
		{
			yield return true;
		}
		// The callback runs before the mask is released, so the panels it reopens appear while
		// input is still blocked.
		if (finishedCallback != null) { finishedCallback(); }

		ScreenMaskController.setActive(false, "ExLevelUpCoroutine");
	}

	IEnumerator LevelUpPartsCoroutine(EquipJoin equip, System.Action finishedCallback, int addLevel = 1)
	{
		// Same flow as the Ex version, but the request sends a plain level increase and the
		// level-up panel and effect are used, under the mask key "LevelUpCoroutine".
		ScreenMaskController.setActive(true, "LevelUpCoroutine");

		int result = 0;
		{
			var json = this.gameObject.GetComponent<LoadJsons_TuneUpEquipmentLevel>();
			while (json != null && !json.isLoaded())
			{
				yield return 0;
			}
		}
		{
			var loadJson = gameObject.ReAddingComponent<LoadJsons_TuneUpEquipmentLevel>();
			LoadBase.isLoading(true, loadJson);
			// The request carries the part's master id and the number of levels to add, 1 by
			// default.
			loadJson.EquipId = equip.trn.mstId;
			loadJson.AddLevel = addLevel;
			while (!loadJson.isLoaded())
			{
				yield return 0;
			}
			LoadBase.isLoading(false, loadJson);
		}

		if(result != 0)
		{
			ScreenMaskController.setActive(false, "LevelUpCoroutine");
			yield break;
		}

		_PartsLevelUp.SetActive(false);
		yield return true;

		// エフェクト実行
		var PartsLevelUpEffectTmp = (GameObject)Instantiate(_PartLevelUpEffect);
		PartsLevelUpEffectTmp.transform.parent = _PartLevelUpEffect.transform.parent;
		PartsLevelUpEffectTmp.transform.localPosition = _PartLevelUpEffect.transform.localPosition;
		PartsLevelUpEffectTmp.transform.localScale = _PartLevelUpEffect.transform.localScale;
		PartsLevelUpEffectTmp.SetActive(true);

		var anim = PartsLevelUpEffectTmp.GetComponent<Animator>();
		AudioManager2.Instance.ReqSE("FANFARE_S", "SE_Default");

		// トリガー初期化
		anim.Rebind();
		anim.ResetTrigger("VIEW");
		// エフェクト開始
		anim.SetTrigger("IN");
		while (anim.GetCurrentAnimatorStateInfo(0).IsName("levelup@disable") && InputByTouch.GetMouseButton(0) != 0)
		{
			yield return true;
		}
		anim.SetTrigger("OUT");
		while (!anim.GetCurrentAnimatorStateInfo(0).IsName("levelup@disable") && InputByTouch.GetMouseButton(0) != 0)
		{
			yield return true;
		}
		PartsLevelUpEffectTmp.SetActive(false);
		Destroy(PartsLevelUpEffectTmp);

		if (LocationEntityBase<OwnerProfileManager>.getInstance() == null || !LocationEntityBase<OwnerProfileManager>.getInstance().isFinishReload())
		{
			yield return true;
		}
		if (finishedCallback != null) { finishedCallback(); }

		ScreenMaskController.setActive(false, "LevelUpCoroutine");
	}

	// Update is called once per frame
	public void Update()
	{
		switch (_Step)
		{
			case EquipStep.WaitPrefabLoad:
				// Stays in this step until every prefab required by IsReadyPrefab has arrived
				// through Attach.
				if (IsReadyPrefab)
				{
					_Step = EquipStep.ListInit;
				}
				break;
			case EquipStep.ListInit:
				// The step moves on in the same frame, so the coroutine is started only once until
				// SceneKind or OnDisable resets the step.
				StartCoroutine(InitializeList());
				_Step = EquipStep.ListInitWait;
				break;
			case EquipStep.ListInitWait:
				break;
			case EquipStep.PartsSelect:
				break;
		}
	}

	protected void OnDisable()
	{
		// Re-enabling the object waits for the prefabs again and then rebuilds the lists.
		_Step = EquipStep.WaitPrefabLoad;
	}

	public void Attach(VALVORIASendMessageTelegram arg)
	{
		// Telegrams with no parameter are ignored. Cases ending in break hide the sent object at
		// the end; ListView, PartsSort and TelmerioSort return early and leave it as it is.
		if (string.IsNullOrEmpty(arg.Parameter)) { return; }
		var kind = MyRefretion.parseEnum<AttachKind>(arg.Parameter);
		switch (kind)
		{
			case AttachKind.ListView:
				// One list view prefab is cloned three times: parts, telmerio and skins each get
				// their own instance.
				_PartsListView = FactoryPrefab.Create(arg.gameObject, gameObject.GetRoot());
				_TelmerioListView = FactoryPrefab.Create(arg.gameObject, gameObject.GetRoot());
				_TelmerioSkinListView = FactoryPrefab.Create(arg.gameObject, gameObject.GetRoot());
				_PartsListView.SetActive(false);
				_TelmerioListView.SetActive(false);
				_TelmerioSkinListView.SetActive(false);
				return;
			case AttachKind.PartsCatalog:
				// The catalog prefab is cloned twice for the telmerio and skin catalogs, and the
				// original serves as the parts catalog.
				var telmerioCatalog = FactoryPrefab.Create(arg.gameObject);
				var telmerioSkinCatalog = FactoryPrefab.Create(arg.gameObject);
				// The names tell the two clones apart in the hierarchy.
				telmerioCatalog.name = "TelmerioCatalog";
				telmerioSkinCatalog.name = "TelmerioSkinCatalog";

				_PartsCatalog = arg.gameObject.GetComponentSafe<LabPartsCatalog>();
				_TelmerioCatalog = telmerioCatalog.GetComponentSafe<LabTelmerioCatalog>();
				_TelmerioSkinCatalog = telmerioSkinCatalog.GetComponentSafe<LabTelmerioSkinCatalog>();
				// デフォルトは非表示
				_PartsCatalog.SetActive(false);
				_TelmerioSkinCatalog.SetActive(false);
				_TelmerioCatalog.SetActive(false);
				break;
			case AttachKind.PartsDetail:
				_PartsDetail = arg.gameObject.GetComponentSafe<LabPartsDetail>();
				break;
			case AttachKind.PartsSort:
				_PartSort = arg.gameObject;
				return;
			case AttachKind.TelmerioSort:
				_TelmerioSort = arg.gameObject;
				return;
			case AttachKind.PartsLevelUp:
				_PartsLevelUp = arg.gameObject.GetComponentSafe<LabPartsLevelUp>();
				break;
			case AttachKind.PartsExLevelUp:
				_PartsExLevelUp = arg.gameObject.GetComponentSafe<LabPartsExLevelUp>();
				break;
			case AttachKind.LabEquipMent:
				_LabEquipment = arg.gameObject.GetComponentSafe<LabEquipment>();
				break;
			case AttachKind.LabEquipMentList:
				_LabEquipmentList = arg.gameObject.GetComponentSafe<LabEquipmentList>();
				break;
			case AttachKind.LabWeapon:
				_LabWeapon = arg.gameObject.GetComponentSafe<LabWeapon>();
				break;
			case AttachKind.LevelUpEffect:
				_PartLevelUpEffect = arg.gameObject;
				break;
			case AttachKind.ExLevelUpEffect:
				_PartExLevelUpEffect = arg.gameObject;
				break;
		}
		// For the PartsCatalog case this hides the parts catalog itself, which was already hidden
		// above.
		arg.gameObject.SetActive(false);
	}

	// パーツ売却イベント
	public void PartsSale(EquipJoin equip)
	{
		Debug.Log("PartsSale");
		AudioManager2.Instance.ReqSE("BUY", "SE_Default");
		// The detail panel closes at once, without waiting for the sale result.
		LocationEntityBase<BackGroundFrame>.getInstance().StartCoroutine(SendPartsSaleCoroutine(equip));

		// 詳細ウィンドを閉じる
		_PartsDetail.SetActive(false);
	}

	// パーツレベルアップイベント
	public void PartsLevelUp(EquipJoin equip, int addLevel = 1)
	{
		// The detail is reset before the request; when the level-up ends, the callback reopens the
		// parts catalog, reloads the level-up panel and hides it.
		_PartsDetail.Reset();
		StartCoroutine(LevelUpPartsCoroutine(equip, delegate {
			SingletonByMonoBehaviour<LabEquipParts>.Instance.ShowPartsCatalog();
			_PartsLevelUp.Reload();
			_PartsLevelUp.SetActive(false);
		}, addLevel));
	}

	// パーツExレベルアップイベント
	public void PartsExLevelUp(EquipJoin equip, int itemId, int addLevel = 1)
	{
		// Same as PartsLevelUp, but sends the chosen item id and works on the Ex level-up panel.
		_PartsDetail.Reset();
		StartCoroutine(ExLevelUpPartsCoroutine(equip, delegate
		{
			SingletonByMonoBehaviour<LabEquipParts>.Instance.ShowPartsCatalog();
			_PartsExLevelUp.Reload();
			_PartsExLevelUp.SetActive(false);
		},itemId, addLevel));
	}

	// パーツレベルアップウィンドウ表示
	public void ShowPartsLevel(EquipJoin equip)
	{
		// Hides the catalogs and detail and hands the part to the level-up panel; outside
		// Equipment mode the back button leads to the parts catalog instead of leaving the lab.
		_PartsCatalog.SetActive(false);
		_PartsDetail.SetActive(false);
		_TelmerioCatalog.SetActive(false);
		_TelmerioSkinCatalog.SetActive(false);
		_ExLevelUp = false;

		_PartsLevelUp.CurrentEquip = equip;

		if (_SceneKind != SceneProcessKind.Equipment)
		{
			APEvent_Lobby_ChildBase.SetBackButtonAction(delegate()
				{
					SingletonByMonoBehaviour<LabEquipParts>.Instance.ShowPartsCatalog();
				}, false
			);
		}
	}

	// パーツExレベルアップウィンドウ表示
	public void ShowPartsExLevel(EquipJoin equip)
	{
		// Same as ShowPartsLevel, but for the Ex panel, and it marks the Ex mode.
		_PartsCatalog.SetActive(false);
		_PartsDetail.SetActive(false);
		_TelmerioCatalog.SetActive(false);
		_TelmerioSkinCatalog.SetActive(false);
		_ExLevelUp = true;

		_PartsExLevelUp.CurrentEquip = equip;

		if (_SceneKind != SceneProcessKind.Equipment)
		{
			APEvent_Lobby_ChildBase.SetBackButtonAction(delegate()
				{
					SingletonByMonoBehaviour<LabEquipParts>.Instance.ShowPartsCatalog();
				}, false
			);
		}
	}

	// 装着パーツリストウィンドウ表示
	public void ShowPartsCatalog(bool setBackAction = true)
	{
		// 起動くるの怖いのでチェック
		var needReset = !_PartsCatalog.gameObject.activeInHierarchy;

		// カタログ切り替え
		_PartsDetail.SetActive(false);
		// needReset is read before any activation below; Resetting is called only when the catalog
		// was hidden, so reopening a catalog that is already visible keeps its state.
		_PartsLevelUp.SetActive(false);
		_PartsExLevelUp.SetActive(false);
		_TelmerioCatalog.SetActive(false);
		_TelmerioSkinCatalog.SetActive(false);

		_PartsCatalog.SetActive(true);
		if (needReset)
		{
			_PartsCatalog.Resetting();
		}

		// The equipment info window is closed whenever the parts catalog is shown.
		_LabEquipment.SetActiveInfoWindow(false);

		// The back button is replaced only outside Equipment mode and only when the caller asks
		// for it.
		if (_SceneKind != SceneProcessKind.Equipment)
		{
			if (setBackAction)
			{
				APEvent_Lobby_ChildBase.SetBackButtonAction(delegate() {
					if (ParameterUserProfile.IsHeaderOnly())
					{
						ParameterUserProfile.instance.ChangeParametor("IN");
					}
					if (LobbyFooterController.IsFooterBackAndHomeOnly())
					{
						LobbyFooterController.Instance.ChangeParametor("IN");
					}
					APEvent_Lobby_ChildBase.changeState(typeof(LLState_Lobby_Lab), true);
				}, true);
			}
		}
	}

	public void ShowPartsDetail(EquipJoin equip)
	{
		// Does nothing if the detail panel has not been attached yet or no part is given; the
		// panel is activated before it receives the part.
		if (_PartsDetail == null)
		{
			return;
		}

		if (equip == null) { return; }
		_PartsDetail.SetActive(true);
		_PartsDetail.CurrentEquip = equip;
	}

	/// <summary>
	/// Reopens the detail for the part it already holds and reloads it, doing nothing when there is
	/// none.
	/// </summary>
	public void ShowPartsDetail()
	{
		if (_PartsDetail == null)
		{
			return;
		}

		if (_PartsDetail.CurrentEquip == null) { return; }
		_PartsDetail.SetActive(true);
		_PartsDetail.Reload();
	}

	// 装着ウィンドウの表示
	public void ShowEquipInfoWindow()
	{
		// Only has an effect in Equipment mode; InitializeList calls it in that mode to start from
		// the info window.
		if (_SceneKind != SceneProcessKind.Equipment)
		{
			return;
		}

		// カタログ切り替え
		_PartsDetail.SetActive(false);
		_PartsLevelUp.SetActive(false);
		_PartsExLevelUp.SetActive(false);
		_TelmerioCatalog.SetActive(false);
		_TelmerioSkinCatalog.SetActive(false);
		_PartsCatalog.SetActive(false);

		// カタログを右に切り替える
		SingletonByMonoBehaviour<LobbyBackGround3D>.Instance.MoveCamera(null);
		// 選択中装着を開放
		_LabEquipment.ResetPartsSelect();
		_LabEquipment.SetActiveInfoWindow(true);
	}

	#region legacy
	// 装着ウィンドウの非表示
	public void HideEquipParts()
	{
		// In Equipment mode the equipment panel stays visible; in the other modes it is hidden.
		if (_SceneKind == SceneProcessKind.Equipment)
		{
			return;
		}

		_LabEquipment.SetActive(false);
	}

	// ゾイドリストウィンドウ表示
	public void ShowTelmerioCatalog(bool setBackAction = true)
	{
		// カタログ切り替え
		_PartsDetail.SetActive(false);
		// Shows only the telmerio catalog, closes the info window and clears the selected slot,
		// since a character switch changes every slot.
		_PartsLevelUp.SetActive(false);
		_PartsExLevelUp.SetActive(false);
		_PartsCatalog.SetActive(false);
		_TelmerioSkinCatalog.SetActive(false);
		_TelmerioCatalog.SetActive(true);

		// 詳細を消して、装着リストを呼ぶので、ここから削除しない
		_LabEquipment.SetActiveInfoWindow(false);

		// カタログを右に切り替える
		SingletonByMonoBehaviour<LobbyBackGround3D>.Instance.MoveCamera(null);
		// ゾイド切り替えは全部切る
		_LabEquipment.ResetPartsSelect();

		if (_SceneKind != SceneProcessKind.Equipment)
		{
			if (setBackAction)
			{
				APEvent_Lobby_ChildBase.SetBackButtonAction(delegate() {
					if (ParameterUserProfile.IsHeaderOnly())
					{
						ParameterUserProfile.instance.ChangeParametor("IN");
					}
					if (LobbyFooterController.IsFooterBackAndHomeOnly())
					{
						LobbyFooterController.Instance.ChangeParametor("IN");
					}
					APEvent_Lobby_ChildBase.changeState(typeof(LLState_Lobby_Lab), true);
				}, true);
			}
		}
	}

	// ゾイドスキンウィンドウ表示
	public void ShowTelmerioSkinCatalog(bool setBackAction = true)
	{
		// カタログ切り替え
		_PartsDetail.SetActive(false);
		// Same as ShowTelmerioCatalog, but opens the skin catalog instead.
		_PartsLevelUp.SetActive(false);
		_PartsExLevelUp.SetActive(false);
		_PartsCatalog.SetActive(false);
		_TelmerioCatalog.SetActive(false);
		_TelmerioSkinCatalog.SetActive(true);

		// 詳細を消して、装着リストを呼ぶので、ここから削除しない
		_LabEquipment.SetActiveInfoWindow(false);

		// カタログを右に切り替える
		SingletonByMonoBehaviour<LobbyBackGround3D>.Instance.MoveCamera(null);
		// ゾイド切り替えは全部切る
		_LabEquipment.ResetPartsSelect();

		if (_SceneKind != SceneProcessKind.Equipment)
		{
			if (setBackAction)
			{
				APEvent_Lobby_ChildBase.SetBackButtonAction(delegate () {
					if (ParameterUserProfile.IsHeaderOnly())
					{
						ParameterUserProfile.instance.ChangeParametor("IN");
					}
					if (LobbyFooterController.IsFooterBackAndHomeOnly())
					{
						LobbyFooterController.Instance.ChangeParametor("IN");
					}
					APEvent_Lobby_ChildBase.changeState(typeof(LLState_Lobby_Lab), true);
				}, true);
			}
		}
	}
	#endregion

	// 装着
	public void EquipmentParts(EquipJoin equip)
	{
		// Equips the part's master id into the selected slot; when the character manager finishes,
		// the slot button and catalog are refreshed and the tutorial step is recorded if
		// Account.IsLabTelmerioPartsSet is true. The detail closes at once.
		SingletonByMonoBehaviour<LobbyCharacterManager>.Instance.EquipmentParts(_LabEquipment.SelectParts, equip.trn.mstId,
			delegate {
				_LabEquipment.UpdatePartsButton(equip);
				_PartsCatalog.Resetting();

				// チュートリアル終了
				if (Account.IsLabTelmerioPartsSet)
				{
					Account.AddTutorialStep(Account.TutorialStep.LabTelmerioPartsSet);
				}
			}
		);

		_PartsDetail.SetActive(false);
	}

	// 取り外し
	public void RemoveEquipmentParts()
	{
		// Removes whatever is in the selected slot, and passing null to UpdatePartsButton shows
		// that slot as empty.
		AudioManager2.Instance.ReqSE("PARTS_REMOVE", null);

		SingletonByMonoBehaviour<LobbyCharacterManager>.Instance.RemoveParts(_LabEquipment.SelectParts);
		_LabEquipment.UpdatePartsButton(null);
		_PartsCatalog.Resetting();
	}

    // 他シーンに移行する際
    public void Hidden()
    {
        // Hides the panels of the current mode first, then the catalogs, the parts list view and
        // the detail, which every mode shares.
        switch (_SceneKind)
        {
            case SceneProcessKind.Equipment:
                _LabEquipment.SetActive(false);
                _LabEquipmentList.SetActive(false);
                break;
            case SceneProcessKind.PartsUpgrade:
                _LabWeapon.SetActive(false);
                break;
            case SceneProcessKind.Sale:
                _LabWeapon.SetActive(false);
                break;
        }
        _PartsCatalog.SetActive(false);
        _TelmerioCatalog.SetActive(false);
        _TelmerioSkinCatalog.SetActive(false);
        _PartsListView.SetActive(false);
        _PartsDetail.SetActive(false);
    }
}
