/*
 * Runs the lab screen where the currently shown creature can be upgraded with an attachment, and
 * its catalog and skin catalog panels. Prefabs arrive through Attach, and Update drives a step
 * machine: it waits until IsReadyPrefab holds, then Initialize wires the buttons and catalogs and
 * starts InitializeCoroutine, which fills the attachment buttons from the master data and sets the
 * next step. A button click stores the chosen material, and Update passes it to
 * LabTelmerioAttachment.Setup. ExecuteAttachment then runs the server request, the effect sequence
 * and the result dialog, whose OK returns to the list through ShowAttachmentList.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using System.Linq;
using System;

public class LabTelmerioAttachmentList : SingletonByMonoBehaviour<LabTelmerioAttachmentList>
{
	/// <summary>
	/// Values that Attach parses from a telegram's Parameter string, one for each prefab slot this
	/// class fills.
	/// </summary>
	public enum AttachPrefab
	{
		AttachmentList,
		Attachment,
		AttachmentEffect,
		AttachmentEffect3D,
		TelmerioList,
		TelmerioCatalog,
		ListView,
		TelmerioSort,
	}
	/// <summary>
	/// States read by Update; the click handlers, the catalog callbacks and InitializeCoroutine
	/// change state only by setting _Step, and Update carries out the change on the next frame.
	/// </summary>
	public enum ProcessStep
	{
		None,


		WaitPrefabLoad,

		Initailize,

		//	待機画面
		ViewUI,
		ViewCatalog,

		InitailizeAttachment,
		Attachment,

		NotAttachment,

		ShowTelmerioCatalog,
		ShowTelmerioSkinCatalog,
		ShowTelmerioAttachment
	}
	#region [Serialize]

	[SerializeField]
	LabTelmerioAttachment _Attachment = null;

	[SerializeField]
	MstInventoryAttachment _AttachmentData = null;
	/// <summary>
	/// Material chosen by the last attachment button click; InitializeCoroutine resets it to null
	/// and Update passes it to _Attachment.Setup.
	/// </summary>
	MstInventoryEvolutionMaterial _CurrentMaterails = null;
	/// <summary>
	/// Holds one entry for each button whose index is below the attachment id count, in button
	/// order, with null where no material matched, so a button's number minus one is its index
	/// here.
	/// </summary>
	List<MstInventoryEvolutionMaterial> _AttachmentMaterails = new List<MstInventoryEvolutionMaterial>();

	[SerializeField]
	private ProcessStep _Step = ProcessStep.None;

	GameObject _AttachmentList = null;

	[SerializeField]
	GameObject _AttachmentEffect = null;

	[SerializeField]
	GameObject _AttachmentEffect3D = null;

	[SerializeField]
	LabTelmerioCatalog _TelmerioCatalog = null;
	[SerializeField]
	LabTelmerioSkinCatalog _TelmerioSkinCatalog = null;
	[SerializeField]
	GameObject _TelmerioList = null;

	[SerializeField]
	GameObject _TelmerioListView = null;
	[SerializeField]
	GameObject _TelmerioSkinListView = null;

	[SerializeField]
	GameObject _TelmerioSort = null;

	[SerializeField]
	UILabel _ExplanationLabel = null;

	[SerializeField]
	UILabel _WarningLabel = null;
	#endregion

	/// <summary>
	/// Filled once, in button-number order, by the first Initialize call; a non-empty list is what
	/// tells later Initialize calls to skip the wiring.
	/// </summary>
	public List<GameObject> _AttachmentButtons = new List<GameObject>();


	/// <summary>
	/// プレハブがロードできているか
	/// </summary>
	public bool IsReadyPrefab
	{
		get
		{
			// The two effect prefabs are not part of this check, so they may still be null when
			// initialization starts.
			return _AttachmentList && _Attachment && _TelmerioCatalog && _TelmerioSkinCatalog && _TelmerioList && _TelmerioListView && _TelmerioSkinListView && _TelmerioSort;
		}
	}

	void OnClickAttachmentList(int index)
	{
		// Clicks are ignored while a catalog panel is showing.
		if (_Step == ProcessStep.ViewCatalog)
		{
			return;
		}

		_AttachmentList.SetActive(false);
		_Attachment.SetActive(true);

		// Buttons are numbered from 1 and the list from 0, so button 1 passes index 1 and reads
		// entry 0.
		_CurrentMaterails = _AttachmentMaterails[index - 1];//リストの入る配列は０からなので合わせる

		GameObject telmerioCatalogButton = transform.FindDeepest("btn_zoid_catalog");

		if(telmerioCatalogButton != null)
		{
			telmerioCatalogButton.SetActive(false);
		}

		// Update calls _Attachment.Setup for this step on the next frame, then switches to
		// Attachment.
		_Step = ProcessStep.InitailizeAttachment;
	}

	void Initialize()
	{
		// バックキー制御
		APEvent_Lobby_ChildBase.SetBackButtonAction(()=>{
			if (LobbyFooterController.IsFooterBackAndHomeOnly())
			{
				SystemBase<LobbyFooterController>.Instance.ChangeParametor("IN");
			}

			ParameterUserProfile.instance.ChangeParametor("IN");
			if(_TelmerioCatalog != null) _TelmerioCatalog.SetActive(false);
			APEvent_Lobby_ChildBase.changeState(typeof(LLState_Lobby_Lab), true);
		}, false);

		// Buttons and callbacks are wired only on the first run; a later run, such as after
		// OnEnable or ShowAttachmentList resets the step, only rebuilds the button contents.
		if (_AttachmentButtons != null && _AttachmentButtons.Count != 0)
		{
			StartCoroutine(InitializeCoroutine());
			return;//初期化済みのため
		}

		int i = 1;
		var _table = this.gameObject.FindGameObject("AttachmentList/Table");
		// Collects the numbered buttons under AttachmentList/Table; the loop ends at the first
		// number with no matching object, so the buttons must be numbered without gaps.
		while (true)
		{
			GameObject Att = _table.FindDeep("button_{0:00}".Replacement(i), true);
			if (Att == null)
			{
				break;
			}

			var eventTriga = Att.GetComponentSafe<UIEventTrigger>();
			// Builds an NGUI delegate for OnClickAttachmentList and sets its single int parameter
			// to the button number, so each button reports its own number.
			EventDelegate _ed = new EventDelegate(this, "OnClickAttachmentList");
			EventDelegate.Parameter _ep = _ed.parameters[0];
			_ep.value = i;
			EventDelegate.Add(eventTriga.onClick, _ed);

			i++;//連番IDなので

			_AttachmentButtons.Add(Att);
		}
		_ExplanationLabel = this.gameObject.GetComponentFromTarget<UILabel>("Label_explanation");
		_WarningLabel = this.gameObject.GetComponentFromTarget<UILabel>("Label_warning");

		GameObject telmerioCatalogButton = _TelmerioList.FindGameObject("btn_zoid_catalog");
		GameObject telmerioColorButton = _TelmerioList.FindGameObject("btn_zoid_color");
		var telmerioList = _TelmerioList.FindGameObject("zoid_window");

		// Both catalogs are placed under the same zoid_window and each gets its own list view made
		// in Attach.
		_TelmerioCatalog.SetParent(telmerioList, false);
		_TelmerioSkinCatalog.SetParent(telmerioList, false);

		_TelmerioCatalog.SetUp(_TelmerioListView);
		_TelmerioSkinCatalog.SetUp(_TelmerioSkinListView);


		_TelmerioCatalog.SetupSortWindow(_TelmerioSort);

		telmerioCatalogButton.AddEventTrigger(this, "OnClickTelmerioCatalog");
		telmerioColorButton.AddEventTrigger(this, "OnClickSkinCatalog");

		// Choosing a creature in the catalog loads it in the lobby; once loaded, the skin catalog
		// switches to its data and the icon is marked selected, while the attachment list is
		// rebuilt at once with review set to true.
		_TelmerioCatalog.OnTelmerioClick = (telmerio) =>
			{
				SingletonByMonoBehaviour<LobbyCharacterManager>.Instance.ShowCharacter(telmerio.monsterJoin.trn.userInventoryId, (chara) =>
					{
						_TelmerioSkinCatalog.ChangeTelmerio(chara.MstData);
						_TelmerioCatalog.ChangeTelmerioIconSelected(telmerio.gameObject);
					});

				ShowAttachmentList(true);
			};

		// Choosing a skin is skipped while a character is still loading, but the step still moves
		// to ShowTelmerioAttachment, so the catalogs are hidden either way.
		_TelmerioSkinCatalog.OnTelmerioClick = (telmerio) =>
		{
			//ロード中だったら何もしない
			if (!SingletonByMonoBehaviour<LobbyCharacterManager>.Instance.IsLoading)
			{
				SingletonByMonoBehaviour<LobbyCharacterManager>.Instance.ChangeSkin(telmerio.SkinId);
				_TelmerioSkinCatalog.ChangeTelmerioSkinIconSelected(telmerio.gameObject);
			}

			_Step = ProcessStep.ShowTelmerioAttachment;
		};

		StartCoroutine(InitializeCoroutine());
		return;
	}

	/// <summary>
	/// 初期化コルーチン
	/// </summary>
	/// <returns>The coroutine.</returns>
	IEnumerator InitializeCoroutine()
	{
		// Waits one frame at a time until both master tables report loaded; a table whose instance
		// is null does not hold up the wait.
		while ((ILoadJsonUserDefault<MstInventoryAttachment>.GetInstance() != null && !ILoadJsonUserDefault<MstInventoryAttachment>.GetInstance().isLoaded())
		|| (ILoadJsonUserDefault<MstInventoryEvolutionMaterial>.GetInstance() != null && !ILoadJsonUserDefault<MstInventoryEvolutionMaterial>.GetInstance().isLoaded())
		)
		{
			yield return 0;
		}

		//キャラクターがロードされていない場合存在しない
		//キャラクターロード組み待ち（SingletonMustに変えると治るけど初期化されるの遅くなるので）
		while (!SingletonByMonoBehaviour<LobbyCharacterManager>.HasInstance() ||
			SingletonByMonoBehaviour<LobbyCharacterManager>.Instance.ShowChar == null || SingletonByMonoBehaviour<LobbyCharacterManager>.Instance.ShowChar.JoinData == null)
		{
			yield return 0;
		}

		// Clears the previous selection before refilling so that list indexes match the current
		// buttons.
		_CurrentMaterails = null;
		_AttachmentMaterails.Clear();

		//キャラクターロード完了したらそのキャラクターを取得する
		MstMonster telmerio = SingletonByMonoBehaviour<LobbyCharacterManager>.Instance.ShowChar.MstData;
		// A creature with no attachment entry gets NotAttachment; every button is then hidden by
		// the loop below and the warning label is shown.
		if (!ILoadJsonUserDefault<MstInventoryAttachment>.GetInstance().Contains(telmerio.inventory_id))
		{

			_AttachmentData = null;
			_Step = ProcessStep.NotAttachment;
		}
		else
		{


			_AttachmentData = ILoadJsonUserDefault<MstInventoryAttachment>.GetInstance().Get(telmerio.inventory_id);
			//NGUIisLoadCompleteではカタログがアクティブ出ない状態でActiveをfalseにするため対応
			if (_TelmerioCatalog.gameObject.activeInHierarchy || _TelmerioSkinCatalog.gameObject.activeInHierarchy)
			{
				_Step = ProcessStep.ViewCatalog;
			}
			else
			{
				_Step = ProcessStep.ViewUI;
			}
		}
		bool foundAttachment = false;
		for (int i = 0; i < _AttachmentButtons.Count; i++)
		{
			// Buttons beyond the number of attachment ids are hidden; for example, with two ids
			// and four buttons, buttons 3 and 4 are hidden.
			if (_AttachmentData != null && _AttachmentData.AttachmentIds.Count() > i)
			{
				_AttachmentButtons[i].SetActive(true);

				// Each material is keyed by the creature's inventory_id and the attachment id
				// joined with "_", e.g. inventory_id 100 and id 3 give "100_3". A button with no
				// matching material stays hidden and adds a null entry to _AttachmentMaterails.
				var material = ILoadJsonUserDefault<MstInventoryEvolutionMaterial>.GetInstance().Get(telmerio.inventory_id + "_" + _AttachmentData.AttachmentIds[i]);
				if (material == null)
				{
					_AttachmentButtons[i].SetActive(false);
					_AttachmentMaterails.Add(null);
					continue;
				}

				_AttachmentMaterails.Add(material);

				// The button shows the name, type and icon of the creature the material evolves
				// into, not of the current creature.
				var InvAttTelmerio = ILoadJsonUserDefault<MstMonster>.GetInstance().Get(material.evolved_inventory_id);

				UILabel _title = _AttachmentButtons[i].FindComponent<UILabel>("zoid_name");
				UILabel _desc = _AttachmentButtons[i].FindComponent<UILabel>("type_name");
				UISprite _icon = _AttachmentButtons[i].FindComponent<UISprite>("icon");

				_title.text = InvAttTelmerio.disp_name;
				_desc.text = InvAttTelmerio.type_name;

				UtilityUI.SetMstMonsterIcon(_icon, InvAttTelmerio);
				foundAttachment = true;
			}
			else
			{
				_AttachmentButtons[i].SetActive(false);
			}
		}

		// The explanation is shown only when at least one button got a material; otherwise the
		// warning is shown.
		if (foundAttachment)
		{
			_WarningLabel.SetActive(false);
			_ExplanationLabel.SetActive(true);
		}
		else
		{
			_WarningLabel.SetActive(true);
			_ExplanationLabel.SetActive(false);
		}

		LoadBase.isLoading(false, "LabMenuLoading");
	}








	/// <summary>
	/// アタッチメント実行コルーチン
	/// </summary>
	/// <returns>The attachment coroutine.</returns>
	IEnumerator ExecuteAttachmentCoroutine()
	{
		#region [初期化]
		// The screen mask stays on until the error dialog or the OK button of the result dialog
		// turns it off.
		ScreenMaskController.setActive(true, "TelmerioAttachmentCoroutine");

		// データセットアップ受信待機
		LoadJsons_EvolveInventory json = this.gameObject.GetComponent<LoadJsons_EvolveInventory>();
		// Waits for any loader left from a previous run to finish before it is replaced.
		while (json != null && !json.isLoaded())
		{
			yield return 0;
		}



		// データセットアップ調整役 Destroy&Add
		LoadJsons_EvolveInventory loadJson = this.gameObject.ReAddingComponent<LoadJsons_EvolveInventory>();
		LoadBase.isLoading(true, loadJson);

		// The request takes the shown character's user inventory id and the evolved inventory id
		// of the chosen material, parsed from its string field.
		loadJson.BaseUserInventoryId = SingletonByMonoBehaviour<LobbyCharacterManager>.Instance.ShowChar.TrnData.userInventoryId;
		loadJson.EvolvedInventoryId = int.Parse(_CurrentMaterails.evolved_inventory_id);


		while (!loadJson.isLoaded())
		{
			yield return 0;
		}
		LoadBase.isLoading(false, loadJson);






		// A non-zero data_status stops the sequence after the mask is removed and an error dialog
		// with the code is shown.
		if (loadJson.data_status != 0)//エラー表示
		{
			Debug.LogError("data_status : {0}", loadJson.data_status);
			ScreenMaskController.setActive(false, "TelmerioAttachmentCoroutine");
			DialogController.setActive(new string[] { "ERROR", "ERROR CODE:" + loadJson.data_status.ToString(), "OK" },
				() =>
				{
					DialogController.setActive(false);
				});
			yield break;//error
		}
		#endregion

		yield return true;//1frame
		#region [演出開始]

		// Hides the attachment panel so it does not cover the effects.
		_Attachment.SetActive(false);//重なっていると演出見えない

		#region skip
		bool SkipFlag = false;

		float timing = 0;
		// Waits up to one second and breaks early once GetMouseButton(0) returns 0; if it returns
		// 0 after the wait, SkipFlag is set and the later waits are cut short.
		while (timing < 1)
		{
			timing += Time.deltaTime;
			if (InputByTouch.GetMouseButton(0) == 0)
				break;//cancel
			yield return true;
		}
		if (InputByTouch.GetMouseButton(0) == 0)
			SkipFlag = true;
		#endregion

		// The 3D effect is attached to joint X_j001 of the shown model and reset to its local
		// origin and unit scale.
		var go = FactoryPrefab.Create(_AttachmentEffect3D, SingletonByMonoBehaviour<LobbyCharacterManager>.Instance.ShowChar.Model.GetJoint("X_j001", 10));
		go.transform.localPosition = Vector3.zero;
		go.transform.localScale = Vector3.one;

		timing = 0;
		// Plays the 3D effect for up to three seconds, ending early when skipping or when
		// GetMouseButton(0) returns 0.
		while (timing < 3 && InputByTouch.GetMouseButton(0) != 0 && !SkipFlag)
		{
			timing += Time.deltaTime;
			yield return true;
		}
		if (InputByTouch.GetMouseButton(0) == 0)
			SkipFlag = true;

		go.GetComponent<Animator>().SetTrigger("OUT");




		var TelmerioUpgradeEffectTmp = FactoryPrefab.Create(_AttachmentEffect);

		var anim = TelmerioUpgradeEffectTmp.GetComponent<Animator>();
		SystemBase<AudioManager2>.Instance.ReqSE("FANFARE_L", "SE_Default");
		anim.SetTrigger("IN");
	// Waits until the 2D effect reaches the Base Layer.white state and has played it through once,
	// with normalizedTime at 1 or more.
	while (anim.GetCurrentAnimatorStateInfo(0).fullPathHash != Animator.StringToHash("Base Layer.white") || anim.GetCurrentAnimatorStateInfo(0).normalizedTime < 1)
		{
			yield return true;
		}


		// The character is reloaded only after that wait, so the upgraded model is loaded behind
		// the finished white state.
		SingletonByMonoBehaviour<LobbyCharacterManager>.Instance.ReloadCharacter();

		anim.SetTrigger("READY");

		// Holds until the loop state is reached, unless a skip or a release ends the wait first.
		while (anim.GetCurrentAnimatorStateInfo(0).fullPathHash != Animator.StringToHash("Base Layer.loop") && InputByTouch.GetMouseButton(0) != 0 && !SkipFlag)
		{
			yield return true;
		}

		anim.SetTrigger("OUT");

		TelmerioUpgradeEffectTmp.SetActive(false);
		UnityEngine.Object.Destroy(TelmerioUpgradeEffectTmp);
		UnityEngine.Object.Destroy(go);

		#endregion
		//----------------------------------------------------------------
		#region [ダイアログ]

		//パラメータのリロード待ち
		while (OwnerProfileManager.getInstance() == null || !OwnerProfileManager.getInstance().isFinishReload() || MonsterManager.getInstance() == null || !MonsterManager.getInstance().isFinishReload())
		{
			yield return true;
		}
		DialogController.setActive(new string[] { string.Empty, Messages.get(transform, "Lobby_LabTelmerioAttachment.FinishAttachment"), "OK" },
			() =>
			{
				// OK goes back to the list without review, which sets the step to Initailize so
				// the buttons are rebuilt for the new creature.
				ShowAttachmentList();
				ScreenMaskController.setActive(false, "TelmerioAttachmentCoroutine");
				DialogController.setActive(false);
			});

		#endregion
	}

	void OnClickTelmerioCatalog()
	{
		_Step = ProcessStep.ShowTelmerioCatalog;
	}
	void OnClickSkinCatalog()
	{
		_Step = ProcessStep.ShowTelmerioSkinCatalog;
	}


	void Attach(VALVORIASendMessageTelegram arg)
	{
		// The telegram's Parameter string picks the slot that the sending object fills.
		AttachPrefab enumName = MyRefretion.parseEnum<AttachPrefab>(arg.Parameter);

		switch (enumName)
		{
			case AttachPrefab.AttachmentList:
				_AttachmentList = arg.gameObject;

				break;

			case AttachPrefab.Attachment:
				// Adds a new LabTelmerioAttachment to the received object instead of reading an
				// existing one.
				_Attachment = arg.gameObject.AddComponent<LabTelmerioAttachment>();
				break;

			case AttachPrefab.AttachmentEffect:
				_AttachmentEffect = arg.gameObject;
				break;

			case AttachPrefab.AttachmentEffect3D:
				_AttachmentEffect3D = arg.gameObject;
				break;

			case AttachPrefab.TelmerioList:
				_TelmerioList = arg.gameObject;
				break;

			case AttachPrefab.TelmerioCatalog:
			
				// The catalog and skin catalog are two copies of one prefab, told apart by name
				// and by the component read from each; both start hidden and the source object is
				// removed.
				var TelmerioCatalogTMP = FactoryPrefab.Create(arg.gameObject);
				var TelmerioSkinCatalogTMP = FactoryPrefab.Create(arg.gameObject);
				TelmerioCatalogTMP.name = "TelmerioCatalog";
				TelmerioSkinCatalogTMP.name = "TelmerioSkinCatalog";
				_TelmerioCatalog = TelmerioCatalogTMP.GetComponentSafe<LabTelmerioCatalog>();
				_TelmerioSkinCatalog = TelmerioSkinCatalogTMP.GetComponentSafe<LabTelmerioSkinCatalog>();
				_TelmerioSkinCatalog.SetActive(false);
				_TelmerioCatalog.SetActive(false);
				arg.gameObject.RemoveSelfImmediate();
				break;
			case AttachPrefab.ListView:
				// Makes two list views under the root, one for each catalog, both hidden until
				// SetUp uses them.
				_TelmerioListView = FactoryPrefab.Create(arg.gameObject, this.gameObject.GetRoot());
				_TelmerioSkinListView = FactoryPrefab.Create(arg.gameObject, this.gameObject.GetRoot());
				_TelmerioListView.SetActive(false);
				_TelmerioSkinListView.SetActive(false);
				break;
			case AttachPrefab.TelmerioSort:
				_TelmerioSort = arg.gameObject;
				break;
		}
	}
	protected void OnEnable()
	{
		// Every enable starts the step machine again, so the screen waits for the prefabs and runs
		// Initialize again.
		_Step = ProcessStep.WaitPrefabLoad;
	}
	protected void Update()
	{
		switch (_Step)
		{
			//全てのプレハブを読み込んで、一回だけ初期化を行う
			case ProcessStep.WaitPrefabLoad:
				if (IsReadyPrefab)
				{
					_Step = ProcessStep.Initailize;
				}
				break;
			case ProcessStep.Initailize:
				Initialize();
				break;
			//全てUI初期化後は待機状態
			case ProcessStep.ViewUI:
				break;
			case ProcessStep.ViewCatalog:
				break;

			case ProcessStep.InitailizeAttachment:

				_Attachment.Setup(_CurrentMaterails);
				_Step = ProcessStep.Attachment;

				break;

			case ProcessStep.Attachment:
				// 合体中は何もしない

				break;

			case ProcessStep.ShowTelmerioCatalog:
				// Shows only one catalog at a time, then waits in ViewCatalog, where attachment
				// clicks are ignored.
				_TelmerioSkinCatalog.SetActive(false);
				_TelmerioCatalog.SetActive(true);
				_Step = ProcessStep.ViewCatalog;
				break;

			case ProcessStep.ShowTelmerioSkinCatalog:
				_TelmerioCatalog.SetActive(false);
				_TelmerioSkinCatalog.SetActive(true);
				_Step = ProcessStep.ViewCatalog;
				break;

			// After a skin is chosen, both catalogs are hidden, the back action is set again and
			// the screen returns to the list view.
			case ProcessStep.ShowTelmerioAttachment:
				_TelmerioSkinCatalog.SetActive(false);
				_TelmerioCatalog.SetActive(false);
				APEvent_Lobby_ChildBase.SetBackButtonAction(()=>{
					if (LobbyFooterController.IsFooterBackAndHomeOnly())
					{
						SystemBase<LobbyFooterController>.Instance.ChangeParametor("IN");
					}

					ParameterUserProfile.instance.ChangeParametor("IN");
					if(_TelmerioCatalog != null) _TelmerioCatalog.SetActive(false);
					APEvent_Lobby_ChildBase.changeState(typeof(LLState_Lobby_Lab), true);
				}, false);

				_Step = ProcessStep.ViewUI;
				break;
		}
	}

	/// <summary>
	/// 進化リストを表示
	/// </summary>
	public void ShowAttachmentList(bool review = false)
	{
		_AttachmentList.SetActive(true);
		_Attachment.SetActive(false);
		_TelmerioCatalog.SetActive(false);
		_TelmerioSkinCatalog.SetActive(false);
		// Shows the catalog button again after OnClickAttachmentList hid it.
		GameObject telmerioCatalogButton = transform.FindDeepest("btn_zoid_catalog");

		if (telmerioCatalogButton != null)
		{
			telmerioCatalogButton.SetActive(true);
		}

		if (review)
		{
			//ボタンの属性が変わらないためUI再構築処理
			SingletonByMonoBehaviour<LabTelmerioAttachmentList>.Instance.StartCoroutine(InitializeCoroutine());
		}
		else
		{
			_Step = ProcessStep.Initailize;
		}

		// バックキー制御
		APEvent_Lobby_ChildBase.SetBackButtonAction(()=>{
			if (LobbyFooterController.IsFooterBackAndHomeOnly())
			{
				SystemBase<LobbyFooterController>.Instance.ChangeParametor("IN");
			}

			ParameterUserProfile.instance.ChangeParametor("IN");
			if(_TelmerioCatalog != null) _TelmerioCatalog.SetActive(false);
			APEvent_Lobby_ChildBase.changeState(typeof(LLState_Lobby_Lab), true);
		}, true);
	}

	/// <summary>
	/// ゾイド進化を実行
	/// </summary>
	public void ExecuteAttachment()
	{
		// Expects _CurrentMaterails to be set by a button click, because the coroutine reads its
		// evolved inventory id.
		StartCoroutine(ExecuteAttachmentCoroutine());
	}
}
