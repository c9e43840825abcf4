/*
 * Runs a Unity lab screen that lists the evolutions available for the character shown in the
 * lobby, carries out a chosen evolution through a server request with effects, and switches
 * between two catalog panels. Prefab pieces arrive through Attach telegrams and are stored in
 * fields. Update polls IsReadyPrefab until every required piece is present, then acts as a step
 * machine on _Step. Click handlers and callbacks mostly just set _Step, and Update applies the
 * change on a later frame. InitializeCoroutine fills the button labels and _EvolutionMaterails so
 * that button n maps to entry n-1, which OnClickEvolutionList reads; ExecuteEvolutionCoroutine
 * then uses that entry and ends by returning to the list.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LabTelmerioEvolutionList : SingletonByMonoBehaviour<LabTelmerioEvolutionList>
{
	protected void OnEnable()
	{
		// Every re-enable resets the step, so Update checks IsReadyPrefab again and then runs
		// Initialize again.
		_Step = ProcessStep.WaitPrefabLoad;
	}

	/// <summary>
	/// Attach parses the telegram's Parameter into one of these values to pick which field receives
	/// the sent object.
	/// </summary>
	public enum AttachPrefab
	{
		EvolutionList,
		Evolution,
		EvolutionEffect,
		EvolutionEffect3D,
		TelmerioList,
		TelmerioCatalog,
		ListView,
		TelmerioSort,

	}

	/// <summary>
	/// ViewUI, ViewCatalog, Evolution and NotEvolution are idle steps where Update does nothing;
	/// the other handled steps do their work and move on.
	/// </summary>
	public enum ProcessStep
	{
		None,
		WaitPrefabLoad,
		Initailize,
		ViewUI,
		ViewCatalog,
		InitailizeEvolution,
		Evolution,
		NotEvolution,
		ShowTelmerioCatalog,
		ShowTelmerioSkinCatalog,
		ShowTelmerioEvolution,
	}

	private void Attach(VALVORIASendMessageTelegram arg)
	{
		AttachPrefab attach = MyRefretion.parseEnum<AttachPrefab>(arg.Parameter);

		switch (attach)
		{
			case AttachPrefab.EvolutionList:
				_EvolutionList = arg.gameObject;
				break;
			case AttachPrefab.Evolution:
				// For Evolution, a LabTelmerioEvolution component is added to the sent object
				// rather than storing the object itself.
				_Evolution = arg.gameObject.AddComponent<LabTelmerioEvolution>();
				break;
			case AttachPrefab.EvolutionEffect:
				_EvolutionEffect = arg.gameObject;
				break;
			case AttachPrefab.EvolutionEffect3D:
				_EvolutionEffect3D = arg.gameObject;
				break;
			case AttachPrefab.TelmerioList:
				_TelmerioList = arg.gameObject;
				break;
			case AttachPrefab.TelmerioCatalog:
				{
					// The sent object serves as a template: one copy carries the plain catalog and
					// one the skin catalog, both start hidden, and the template is then removed
					// immediately.
					var telmerioCatalog = FactoryPrefab.Create(arg.gameObject);
					var telmerioSkinCatalog = FactoryPrefab.Create(arg.gameObject);
					telmerioCatalog.name = "TelmerioCatalog";
					telmerioSkinCatalog.name = "TelmerioSkinCatalog";
					_TelmerioCatalog = telmerioCatalog.GetComponentSafe<LabTelmerioCatalog>();
					_TelmerioSkinCatalog = telmerioSkinCatalog.GetComponentSafe<LabTelmerioSkinCatalog>();
					_TelmerioSkinCatalog.SetActive(false);
					_TelmerioCatalog.SetActive(false);
					arg.gameObject.RemoveSelfImmediate();
				}
				break;
			case AttachPrefab.ListView:
				// Two list views are created under this object's root, one for each catalog, and
				// both start hidden; the sent object is not removed here.
				_TelmerioListView = FactoryPrefab.Create(arg.gameObject, gameObject.GetRoot());
				_TelmerioSkinListView = FactoryPrefab.Create(arg.gameObject, gameObject.GetRoot());
				_TelmerioListView.SetActive(false);
				_TelmerioSkinListView.SetActive(false);
				break;
			case AttachPrefab.TelmerioSort:
				_TelmerioSort = arg.gameObject;
				break;
		}
	}

	protected void Update()
	{
		switch (_Step)
		{
			case ProcessStep.WaitPrefabLoad:
				if (IsReadyPrefab == true)
				{
					_Step = ProcessStep.Initailize;
				}
				break;
			case ProcessStep.Initailize:
				// Initialize does not change _Step; the step leaves Initailize only when
				// InitializeCoroutine sets it.
				Initialize();
				break;
			case ProcessStep.ViewUI:
				break;
			case ProcessStep.ViewCatalog:

				break;
			case ProcessStep.InitailizeEvolution:
				// Setup receives the material picked in OnClickEvolutionList, and moving to
				// Evolution makes this run only once per click.
				_Evolution.Setup(_CurrentMaterails);
				_Step = ProcessStep.Evolution;
				break;
			case ProcessStep.Evolution:

				break;

			case ProcessStep.ShowTelmerioCatalog:
				// The two catalogs are shown one at a time; ViewCatalog also makes
				// OnClickEvolutionList ignore clicks.
				_TelmerioSkinCatalog.SetActive(false);
				_TelmerioCatalog.SetActive(true);
				_Step = ProcessStep.ViewCatalog;
				break;
			case ProcessStep.ShowTelmerioSkinCatalog:
				_TelmerioCatalog.SetActive(false);
				_TelmerioSkinCatalog.SetActive(true);
				_Step = ProcessStep.ViewCatalog;
				break;
			// The skin catalog's click callback sets this step; it hides both catalogs, installs
			// the back action and returns to the plain list view.
			case ProcessStep.ShowTelmerioEvolution:
				_TelmerioSkinCatalog.SetActive(false);
				_TelmerioCatalog.SetActive(false);
				// The back action restores the footer (only when it is back/home only) and the
				// user profile with "IN", hides the catalog, and returns to the lab state.
				APEvent_Lobby_ChildBase.SetBackButtonAction(() =>
				{
					if (LobbyFooterController.IsFooterBackAndHomeOnly() == true)
					{
						SystemBase<LobbyFooterController>.Instance.ChangeParametor("IN");
					}
					ParameterUserProfile.instance.ChangeParametor("IN");
					if (_TelmerioCatalog != null)
					{
						_TelmerioCatalog.SetActive(false);
					}
					APEvent_Lobby_ChildBase.changeState(typeof(LLState_Lobby_Lab), true);
				}, false);
				_Step = ProcessStep.ViewUI;
				break;
		}
	}

	/// <summary>進化一覧を表示する</summary>
	/// <param name="review">アイコンの再表示を行うかどうか</param>
	public void ShowEvolutionList(bool review = false)
	{
		// Shows the list, hides the evolution panel and both catalogs, and shows the catalog
		// button again.
		_EvolutionList.SetActive(true);
		_Evolution.SetActive(false);
		_TelmerioCatalog.SetActive(false);
		_TelmerioSkinCatalog.SetActive(false);
		GameObject back = ComponentExtension.FindDeepest(transform, "btn_zoid_catalog", 20, true);
		if (back != null)
		{
			back.SetActive(true);
		}
		// With true, the data is refreshed directly while _Step is kept; with false, Update runs
		// Initialize again, which re-registers the back action and then starts the same coroutine.
		if (review == true)
		{
			SingletonByMonoBehaviour<LabTelmerioEvolutionList>.Instance.StartCoroutine(InitializeCoroutine());
		}
		else
		{
			_Step = ProcessStep.Initailize;
		}
		APEvent_Lobby_ChildBase.SetBackButtonAction(() =>
		{
			if (LobbyFooterController.IsFooterBackAndHomeOnly() == true)
			{
				SystemBase<LobbyFooterController>.Instance.ChangeParametor("IN");
			}
			ParameterUserProfile.instance.ChangeParametor("IN");
			if (_TelmerioCatalog != null)
			{
				_TelmerioCatalog.SetActive(false);
			}
			APEvent_Lobby_ChildBase.changeState(typeof(LLState_Lobby_Lab), true);
		}, true);
	}

	#region UI用イベント
	/// <summary>進化を実行します</summary>
	public void ExecuteEvolution()
	{
		StartCoroutine(ExecuteEvolutionCoroutine());
	}

	private void OnClickEvolutionList(int index)
	{
		// Clicks are ignored while a catalog is on screen.
		if (_Step == ProcessStep.ViewCatalog) { return; }
		_EvolutionList.SetActive(false);
		_Evolution.SetActive(true);
		// Buttons are numbered from 1, so button_02 passes 2 and reads _EvolutionMaterails[1].
		_CurrentMaterails = _EvolutionMaterails[index - 1];
		// The catalog button is hidden while the evolution panel is shown, and ShowEvolutionList
		// shows it again.
		GameObject back = ComponentExtension.FindDeepest(transform, "btn_zoid_catalog", 20, true);
		if (back != null)
		{
			back.SetActive(false);
		}
		// Update calls _Evolution.Setup on the next frame.
		_Step = ProcessStep.InitailizeEvolution;
	}

	private void OnClickTelmerioCatalog()
	{
		_Step = ProcessStep.ShowTelmerioCatalog;
	}

	private void OnClickSkinCatalog()
	{
		_Step = ProcessStep.ShowTelmerioSkinCatalog;
	}
	#endregion

	/// <summary>
	/// One entry per button_NN found in Initialize, in scan order, so list index i belongs to
	/// button number i+1.
	/// </summary>
	public List<GameObject> _EvolutionButtons = new List<GameObject>();
	/// <summary>
	/// Filled by InitializeCoroutine in step with the visible buttons; an entry may be null.
	/// </summary>
	private List<MstInventoryEvolutionMaterial> _EvolutionMaterails = new List<MstInventoryEvolutionMaterial>();

	[SerializeField]
	private LabTelmerioEvolution _Evolution;
	[SerializeField]
	private MstInventoryEvolution _EvolutionData = null;
	/// <summary>
	/// Set by OnClickEvolutionList, read by Setup and by ExecuteEvolutionCoroutine for
	/// evolved_inventory_id, and cleared on each data refresh.
	/// </summary>
	private MstInventoryEvolutionMaterial _CurrentMaterails = null;
	[SerializeField]
	private ProcessStep _Step = ProcessStep.None;

	private GameObject _EvolutionList;
	[SerializeField]
	private GameObject _EvolutionEffect;
	[SerializeField]
	private GameObject _EvolutionEffect3D;
	[SerializeField]
	private LabTelmerioCatalog _TelmerioCatalog;
	[SerializeField]
	private LabTelmerioSkinCatalog _TelmerioSkinCatalog;
	[SerializeField]
	private GameObject _TelmerioList;
	[SerializeField]
	private GameObject _TelmerioListView;
	[SerializeField]
	private GameObject _TelmerioSkinListView;
	[SerializeField]
	private GameObject _TelmerioSort;

	/// <summary>各Prefabが設定されているか</summary>
	public bool IsReadyPrefab
	{
		get
		{
			// Unity's Object bool conversion is false for null or destroyed objects; the two
			// effect fields are not part of this check.
			return _EvolutionList && _Evolution && _TelmerioCatalog && _TelmerioSkinCatalog && _TelmerioList && _TelmerioListView && _TelmerioSkinListView && _TelmerioSort;
		}
	}

	/// <summary>初期化処理</summary>
	private void Initialize()
	{
		// Starting at 1 makes the scanned names begin at button_01.
		int i = 1;
		APEvent_Lobby_ChildBase.SetBackButtonAction(() =>
		{
			if (LobbyFooterController.IsFooterBackAndHomeOnly() == true)
			{
				SystemBase<LobbyFooterController>.Instance.ChangeParametor("IN");
			}
			ParameterUserProfile.instance.ChangeParametor("IN");
			if (_TelmerioCatalog != null)
			{
				_TelmerioCatalog.SetActive(false);
			}
			APEvent_Lobby_ChildBase.changeState(typeof(LLState_Lobby_Lab), true);
		}, false);

		//ボタン登録の処理は一回だけ通す
		if (_EvolutionButtons != null && _EvolutionButtons.Count != 0)
		{
			// After the first pass the buttons and catalog wiring already exist, so later passes
			// only refresh the data.
			StartCoroutine(InitializeCoroutine());
			return;
		}

		GameObject tmp = null;
		GameObject table = gameObject.FindGameObject("EvolutionList/Table");

		// The "{0:00}" pattern gives two-digit names (button_01, button_02, ...), and the scan
		// stops at the first missing number, so a gap ends it.
		while ((tmp = table.FindDeep("button_{0:00}".Replacement(i), true)) != null)
		{
			UIEventTrigger trigger = tmp.GetComponentSafe<UIEventTrigger>();
			EventDelegate onClick = new EventDelegate(this, "OnClickEvolutionList");
			// The delegate's first parameter is fixed to i, so OnClickEvolutionList receives this
			// button's number.
			EventDelegate.Parameter prameter = onClick.parameters[0];
			prameter.value = i;
			EventDelegate.Add(trigger.onClick, onClick);
			++i;
			_EvolutionButtons.Add(tmp);
		}

		tmp = _TelmerioList.FindGameObject("btn_zoid_catalog");
		GameObject skinTmp = _TelmerioList.FindGameObject("btn_zoid_color");
		GameObject page = _TelmerioList.FindGameObject("zoid_window");

		_TelmerioCatalog.SetParent(page, false);
		_TelmerioSkinCatalog.SetParent(page, false);
		// Each catalog gets its own list view copy made in Attach.
		_TelmerioCatalog.SetUp(_TelmerioListView, false);
		_TelmerioSkinCatalog.SetUp(_TelmerioSkinListView);
		_TelmerioCatalog.SetupSortWindow(_TelmerioSort);
		LPDNGUI.AddEventTrigger(tmp, this, "OnClickTelmerioCatalog", "onClick");
		LPDNGUI.AddEventTrigger(skinTmp, this, "OnClickSkinCatalog", "onClick");

		// Selecting a character asks the manager to show it; once that character is loaded, the
		// skin catalog and icon highlight are updated, while the list refresh starts at once.
		_TelmerioCatalog.OnTelmerioClick = (telmerio) =>
		{
			SingletonByMonoBehaviour<LobbyCharacterManager>.Instance.ShowCharacter(telmerio.monsterJoin.trn.userInventoryId, (chara) =>
			{
				_TelmerioSkinCatalog.ChangeTelmerio(chara.MstData);
				_TelmerioCatalog.ChangeTelmerioIconSelected(telmerio.gameObject);
			});
			ShowEvolutionList(true);
		};
		_TelmerioSkinCatalog.OnTelmerioClick = (telmerio) =>
		{
			// The skin changes only when the manager is not loading, but the step changes either
			// way.
			if (SingletonByMonoBehaviour<LobbyCharacterManager>.Instance.IsLoading == false)
			{
				SingletonByMonoBehaviour<LobbyCharacterManager>.Instance.ChangeSkin(telmerio.SkinId);
				_TelmerioSkinCatalog.ChangeTelmerioSkinIconSelected(telmerio.gameObject);
			}
			_Step = ProcessStep.ShowTelmerioEvolution;
		};

		StartCoroutine(InitializeCoroutine());
	}

	private IEnumerator InitializeCoroutine()
	{
		// Waits while either master is missing or not yet loaded. The loop ends only when both
		// exist and have loaded.
		while (ILoadJsonUserDefault<MstInventoryEvolution>.GetInstance() == null || ILoadJsonUserDefault<MstInventoryEvolution>.GetInstance().isLoaded() == false || ILoadJsonUserDefault<MstInventoryEvolutionMaterial>.GetInstance() == null || ILoadJsonUserDefault<MstInventoryEvolutionMaterial>.GetInstance().isLoaded() == false)
		{
			yield return 0;
		}

		// The base character and its inventory id come from ShowChar, so this waits until one with
		// join data is shown.
		while (SingletonByMonoBehaviour<LobbyCharacterManager>.HasInstance() == false || SingletonByMonoBehaviour<LobbyCharacterManager>.Instance.ShowChar == null || SingletonByMonoBehaviour<LobbyCharacterManager>.Instance.ShowChar.JoinData == null)
		{
			yield return 0;
		}

		// Clearing here keeps entries for the previous character from surviving a character
		// change.
		_CurrentMaterails = null;
		_EvolutionMaterails.Clear();
		MstMonster telmerio = SingletonByMonoBehaviour<LobbyCharacterManager>.Instance.ShowChar.MstData;
		// A character without an evolution entry gets NotEvolution, and the loop below then hides
		// every button.
		if (ILoadJsonUserDefault<MstInventoryEvolution>.GetInstance().Contains(telmerio.inventory_id) == false)
		{
			_EvolutionData = null;
			_Step = ProcessStep.NotEvolution;
		}
		else
		{
			_EvolutionData = ILoadJsonUserDefault<MstInventoryEvolution>.GetInstance().Get(telmerio.inventory_id);
			// An open catalog keeps ViewCatalog so that list clicks stay blocked.
			if (_TelmerioCatalog.gameObject.activeInHierarchy == true || _TelmerioSkinCatalog.gameObject.activeInHierarchy == true)
			{
				_Step = ProcessStep.ViewCatalog;
			}
			else
			{
				_Step = ProcessStep.ViewUI;
			}
		}

		for (int i = 0; i < _EvolutionButtons.Count; ++i)
		{
			// Buttons beyond the evolvedIds count are hidden: with 3 buttons and 2 ids, button_03
			// is hidden and the list gets two entries.
			if (_EvolutionData == null || _EvolutionData.evolvedIds.Count() <= i)
			{
				_EvolutionButtons[i].SetActive(false);
			}
			else
			{
				_EvolutionButtons[i].SetActive(true);
				// The material key is the base inventory_id, "_", then the evolved id.
				MstInventoryEvolutionMaterial mat = ILoadJsonUserDefault<MstInventoryEvolutionMaterial>.GetInstance().Get(telmerio.inventory_id + "_" + _EvolutionData.evolvedIds[i]);
				// With no material, the button is hidden and an empty entry keeps the list aligned
				// with the button numbers.
				_EvolutionMaterails.Add(mat);
				if (mat == null)
				{
					_EvolutionButtons[i].SetActive(false);
					continue;
				}
				// The button label shows the evolved monster's name.
				MstMonster evolvedTelmerio = ILoadJsonUserDefault<MstMonster>.GetInstance().Get(mat.evolved_inventory_id);
				UILabel typeName = _EvolutionButtons[i].FindComponent<UILabel>("type_name");
				typeName.text = evolvedTelmerio.name;
			}
		}

		// Ends the loading indicator registered under this name.
		LoadBase.isLoading(false, "LabMenuLoading");
	}

	private IEnumerator ExecuteEvolutionCoroutine()
	{
		// The mask stays on until the error path or the final dialog releases it.
		ScreenMaskController.setActive(true, "TelmerioUpgradeCoroutine");

		// Waits for any earlier request on this object to finish before replacing the component.
		LoadJsons_EvolveInventory json = gameObject.GetComponent<LoadJsons_EvolveInventory>();
		while (json != null && json.isLoaded() == false)
		{
			yield return 0;
		}

		// A fresh component is used for each request; int.Parse throws if evolved_inventory_id is
		// not numeric.
		LoadJsons_EvolveInventory loadJson = gameObject.ReAddingComponent<LoadJsons_EvolveInventory>();
		LoadBase.isLoading(true, loadJson);
		loadJson.BaseUserInventoryId = SingletonByMonoBehaviour<LobbyCharacterManager>.Instance.ShowChar.TrnData.userInventoryId;
		loadJson.EvolvedInventoryId = int.Parse(_CurrentMaterails.evolved_inventory_id);

		while (loadJson.isLoaded() == false)
		{
			yield return 0;
		}
		LoadBase.isLoading(false, loadJson);

		// A non-zero data_status counts as failure: the mask is released, an error dialog is
		// shown, and the coroutine ends with the evolution panel still open.
		if (loadJson.data_status != 0)
		{
			Debug.LogError("data_status : {0}", loadJson.data_status);
			ScreenMaskController.setActive(false, "TelmerioUpgradeCoroutine");
			DialogController.setActive(new string[] { "ERROR", "ERROR CODE:" + loadJson.data_status, "OK" },
				() => { DialogController.setActive(false); }
				);
			yield break;
		}

		// Waits one frame before hiding the evolution panel.
		yield return true;
		_Evolution.SetActive(false);

		// Each effect wait lasts until a touch begins, up to 1 s here and 3 s below. After a tap,
		// SkipFlag stays set and the later waits end at once.
		bool SkipFlag = false;
		float delta = 0.0f;
		//before effect
		while (delta < 1.0f && InputByTouch.GetMouseButton(0) != 0)
		{
			delta += Time.deltaTime;
			yield return true;
		}
		//フリックされた
		if (InputByTouch.GetMouseButton(0) == 0)
		{
			SkipFlag = true;
		}

		//eff生成
		GameObject go = FactoryPrefab.Create(_EvolutionEffect3D, ModelJointCashier.GetJoint(SingletonByMonoBehaviour<LobbyCharacterManager>.Instance.ShowChar.Model, "X_j001", 10));
		go.transform.localPosition = Vector3.zero;
		go.transform.localScale = Vector3.one;

		delta = 0.0f;
		//before effect
		while (delta < 3.0f && InputByTouch.GetMouseButton(0) != 0 && SkipFlag == false)
		{
			delta += Time.deltaTime;
			yield return true;
		}
		//フリックされた
		if (InputByTouch.GetMouseButton(0) == 0)
		{
			SkipFlag = true;
		}

		// Ends the 3D effect, reloads the shown character, and starts the 2D effect with a
		// fanfare.
		go.GetComponent<Animator>().SetTrigger("OUT");
		SingletonByMonoBehaviour<LobbyCharacterManager>.Instance.ReloadCharacter();
		GameObject TelmerioUpgradeEffectTmp = FactoryPrefab.Create(_EvolutionEffect);
		Animator anim = TelmerioUpgradeEffectTmp.GetComponent<Animator>();
		SystemBase<AudioManager2>.Instance.ReqSE("FANFARE_L", "SE_Default");
		anim.SetTrigger("IN");

		// Waits while the animator is still in upgrade@disable after IN, unless the effect is
		// skipped.
		while (anim.GetCurrentAnimatorStateInfo(0).IsName("upgrade@disable") == true && InputByTouch.GetMouseButton(0) != 0 && !SkipFlag)
		{
			yield return true;
		}
		anim.SetTrigger("OUT");

		// After OUT, waits for the animator to return to upgrade@disable.
		while (anim.GetCurrentAnimatorStateInfo(0).IsName("upgrade@disable") == false && InputByTouch.GetMouseButton(0) != 0 && SkipFlag == false)
		{
			yield return true;
		}

		TelmerioUpgradeEffectTmp.SetActive(false);
		Destroy(TelmerioUpgradeEffectTmp);
		Destroy(go);

		// Waits until both managers exist and have finished reloading before telling the user the
		// evolution is done.
		while (LocationEntityBase<OwnerProfileManager>.getInstance() == null || LocationEntityBase<OwnerProfileManager>.getInstance().isFinishReload() == false
				|| LocationEntityBase<MonsterManager>.getInstance() == null || LocationEntityBase<MonsterManager>.getInstance().isFinishReload() == false)
		{
			yield return true;
		}

		// Closing the dialog calls ShowEvolutionList with the default false, so the list is
		// rebuilt through Initialize, and releases the mask.
		DialogController.setActive(new string[] { string.Empty, Messages.get(transform, "Lobby_LabTelmerioUpgrade.Finish_Upgrade"), "OK" }, () =>
		{
			ShowEvolutionList();
			ScreenMaskController.setActive(false, "TelmerioUpgradeCoroutine");
			DialogController.setActive(false);
		});
	}
}
