/*
 * Runs a lobby screen that lists equipment parts and shows the stats and 3D model or icon of the
 * part that is picked. A step machine in updateControll drives it: SetLabSelectTelmerioInit moves
 * it to WaitPrefabLoad, and once IsReadyPrefab holds it goes to ListInit. ListInit calls
 * TelmerioSelectSetup, which builds m_EquipList and then calls TelmerioCatalogSetup to build the
 * card grid once and fill the detail panel through PartsDetailCatalogInfoSetup. Card taps,
 * horizontal flicks and the sort buttons change the shared m_EquipIndex and m_equipJoin or re-sort
 * the grid, and then refresh the same panel. The touch positions and the model-loading coroutine
 * handle are static, so every instance of the class shares them.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;

public class OtherCatalog_PartsSelect : LabMenuRoot
{
	/// <summary>
	/// Screen states. Only WaitPrefabLoad and ListInit do work in updateControll; the other states
	/// just mark which setup method ran last.
	/// </summary>
	public enum LabTelmerioSelectStep
	{
		None,
		WaitPrefabLoad,
		ListInit,
		TelmerioSelect,
		TelmerioDetail,
		TelmerioCatalog,
	}

	/// <summary>
	/// Number of stat rows in the detail panel; the label arrays and SetStatusLabel's range check
	/// both use it.
	/// </summary>
	const int StatusCount = 5;
	/// <summary>
	/// Filled on the first PartsDetailCatalogInfoSetup call from labels text_01 to text_05 and
	/// their "num" children, then reused on later calls.
	/// </summary>
	UILabel[] _StatusNameLabel = null;
	UILabel[] _StatusValueLabel = null;

	/// <summary>
	/// Starts at None, so updateControll does nothing until SetLabSelectTelmerioInit is called.
	/// </summary>
	protected LabTelmerioSelectStep step = LabTelmerioSelectStep.None;
	/// <summary>
	/// Makes sure the arrow touch area is built once. OnEnable clears it, but the build code checks
	/// for existing components, so it does not add duplicates.
	/// </summary>
	protected bool TelmerioSelectSetuped = false;
	protected bool TelmerioDetailSetuped = false;
	protected bool TelmerioCatalogSetuped = false;

	protected ListControllerPartsCatalog ItemListTelmerio;
	protected GameObject TelmerioListItemBase;
	protected GameObject TelmerioListView;

	/// <summary>
	/// Position of the shown part in m_EquipList. Flicks and card taps move it, and ListInit and
	/// ZoidDetailSetup reset it to 0.
	/// </summary>
	protected int m_EquipIndex = 0;
	/// <summary>
	/// Parts from the library whose index appears in the saved equip library settings, in library
	/// order. TelmerioSelectSetup rebuilds it each time it runs.
	/// </summary>
	protected List<WeaponStatus> m_EquipList;
	/// <summary>
	/// The grid card that is highlighted now. It is unselected before the next card is selected.
	/// </summary>
	protected GameObject CurrentTelmerioIcon;

	private GameObject _ResultItemObj;
	private GameObject _ResultPartsRareObj;
	[SerializeField]
	GameObject             _ResultPartsRareObj_model;
    [SerializeField]
	GameObject             _ResultPartsRareObj_weapon;
	private GameObject _UIPartsItemIcon;
	/// <summary>
	/// Blocks a second reverse sort until the list refresh started by the first one finishes.
	/// </summary>
	private bool ReverseFlag = false;

	/// <summary>
	/// Static, so one running model load is shared by every instance; a new detail request stops
	/// the one before it.
	/// </summary>
	private static Coroutine mCorutine_CharaBody = null;
	/// <summary>
	/// Touch start position saved by OnPress. posLast is updated every frame in updateControll, and
	/// OnRelease turns the two into a flick.
	/// </summary>
	private static Vector2 posOrg = Vector2.zero;
	private static Vector2 posLast = Vector2.zero;
	private static Vector2 move = Vector2.zero;
		
	/// <summary>
	/// Puts the screen in its idle state. Nothing is built until SetLabSelectTelmerioInit is
	/// called.
	/// </summary>
	protected override void awakeControll()
	{
		step = LabTelmerioSelectStep.None;
	}

	// ステータスの表示を設定
	// Activeかどうかで、多重でのSetActive除外判定はしない。めんどいから
	private void SetStatusLabel(int number, string statusName, string value)
	{
		// An index outside 0 to StatusCount-1 is ignored without any message.
		if (number < 0 || StatusCount <= number)
		{
			// 警告出そうと思ったけどしらねー
			return;
		}

		// An empty name hides both labels of the row. Part types with fewer than five stats use
		// this for the rows they do not need.
		if (statusName.IsNullOrEmpty())
		{
			_StatusNameLabel[number].SetActive(false);
			_StatusValueLabel[number].SetActive(false);
			return;
		}

		_StatusNameLabel[number].SetActive(true);
		_StatusValueLabel[number].SetActive(true);

		// 上下の半角空白全角空白の除外を行う
		_StatusNameLabel[number].text = statusName.Trim();
		_StatusValueLabel[number].text = value.Trim();
	}

	private GameObject m_CatalogDetailWindow { get; set; }         //< 詳細ウィンドウ
	public MstSubPilot m_subPilot { get; private set; }
	public WeaponStatus m_equipJoin { get; private set; }
	public GameObject m_CatalogWindow { get; private set; } // Catalog, TelmerioCatalog, TelmerioCatalogDetailのときのウィンドウ
	public WeaponStatus m_revMsp  { get; private set; }
	public GameObject m_TelmerioDetail_window { get; private set; }
	UISprite m_GetSprite_ItemIcon { get; set; }
	UISprite m_GetSprite_Rare { get; set; }
	UISprite m_GetSprite_PartsRare { get; set; }

	/// <summary>
	/// Toggles the detail window. If it is visible, the alpha tween plays in reverse and a one-shot
	/// handler hides the window when the tween ends. If it is hidden, the window is only activated,
	/// and no tween is started here.
	/// </summary>
	internal void ZoidDetailWindowOn_Off()
	{
		TweenAlpha tw = TelmerioCatalogDetail.GetComponentInChildren<TweenAlpha>();
		if (TelmerioCatalogDetail.GetActive())
		{
			tw.PlayReverse();
		EventDelegate.Add(tw.onFinished, 
			delegate()
			{ 
				TelmerioCatalogDetail.SetActive(false);
			}, true);
		} else {
			TelmerioCatalogDetail.SetActive(true);
		}
	}
	/// <summary>
	/// Same fade-out as ZoidDetailWindowOn_Off, but it does nothing when the window is already
	/// hidden.
	/// </summary>
	internal void ZoidDetailWindowClose()
	{
		TweenAlpha tw = TelmerioCatalogDetail.GetComponentInChildren<TweenAlpha>();
		if (TelmerioCatalogDetail.GetActive())
		{
			tw.PlayReverse();
			EventDelegate.Add(tw.onFinished, 
			delegate()
			{ 
				TelmerioCatalogDetail.SetActive(false);
			}, true);
		}
	}

	/// <summary>
	/// The list is restarted only if the screen has been started before. On first enable, step is
	/// None and stays so until SetLabSelectTelmerioInit.
	/// </summary>
	protected virtual void OnEnable() 
	{
		// Runs on every enable, including the first one, so the lobby character is hidden before
		// the list appears.
		LobbyCharacterManager.Instance.HideCharacter();
		if (step == LabTelmerioSelectStep.None)
		{
			return;
		}
		// Starting again from ListInit makes the next update rebuild the part list from index 0.
		step = LabTelmerioSelectStep.ListInit;
		TelmerioSelectSetuped = false;
	}

	/// <summary>
	/// Rebuilds the part list, sets up the full-screen flick area once, and then goes on to the
	/// catalog view. Flick handlers call it again after they change m_EquipIndex.
	/// </summary>
	public void TelmerioSelectSetup()
	{
		step = LabTelmerioSelectStep.TelmerioSelect;
		if (ItemListTelmerio != null)
		{
			ItemListTelmerio.gameObject.SetActive(false);
		}
		// Keeps each library entry whose mst.index equals the index of any saved setting. If a
		// setting index repeats, the part is added once for each match.
		var dList = EquipManager.JoinOfLibrary().ToList();
		var deckEquipIndexList = ISettingGetter<JsonData_EquipLibrary, EquipLibrary>.GetAll();
		// デッキに入っているもの
		m_EquipList = new List<WeaponStatus>();
		foreach (var deck in dList)
		{
			foreach (var equip in deckEquipIndexList)
			{
				if (deck.mst.index == equip.Value.index)
				{
					m_EquipList.Add(deck.mst);
				}
			}
		}
		// The index set by the caller is kept, so flicks move to another part. The ListInit step
		// resets it to 0, and an index past the end of the rebuilt list falls back to 0.
		if (m_EquipIndex >= m_EquipList.Count)
		{
			m_EquipIndex = 0;
		}
		// Needs at least one matching part; with an empty list there is no element 0 to read.
		m_equipJoin = m_EquipList[m_EquipIndex];
		LobbyCharacterManager.Instance.HideCharacter();
		if (!TelmerioSelectSetuped)
		{
			TelmerioSelectSetuped = true;
			// ゾイドの回転させてくれるEventTriggerの設定
			Transform arrowTra = TelmerioSelect.transform.FindChild("arrow");
			UIWidget arrowWid = arrowTra.gameObject.GetComponent<UIWidget>();
			if (arrowWid != null)
			{
				arrowWid.width = 1280;
				arrowWid.height = 720;
				arrowWid.depth = 19;
			}
			// The collider is only sized when it is newly added. An existing collider keeps the
			// size it already has.
			BoxCollider arrowBox = arrowTra.gameObject.GetComponent<BoxCollider>();
			if (arrowBox == null)
			{
				arrowBox = arrowTra.gameObject.AddComponent<BoxCollider>();
				arrowBox.size = new Vector3(1280,720,0);
			}
			UIEventTrigger trigger = arrowTra.gameObject.GetComponent<UIEventTrigger>();
			// The press and release handlers are added only when the trigger component is created,
			// so running this again never adds them twice.
			if (trigger == null)
			{
				trigger = arrowTra.gameObject.AddComponent<UIEventTrigger>();
				EventDelegate.Add(trigger.onPress, new EventDelegate.Callback(OnPress));
				EventDelegate.Add(trigger.onRelease, new EventDelegate.Callback(OnRelease));
			}
		}
		// 表示の設定
		TelmerioDetail.SetActive(true);
		m_TelmerioDetail_window = TelmerioDetail.FindGameObject ("detail_window");
		m_TelmerioDetail_window.SetActive (false);
		TelmerioSelect.SetActive(false);
		// TelmerioCatalogSetup is called from here, so step ends at TelmerioCatalog rather than
		// TelmerioSelect.
		TelmerioCatalogSetup();

		// The first back press shows the character again, removes the loaded model, slides the
		// profile and footer out and returns to the OtherCatalog state. It then installs a second
		// back action that slides them back in and goes to the Other state. ReturnToOtherCatalog
		// repeats these steps.
		APEvent_Lobby_ChildBase.SetBackButtonAction (()=> {
			LobbyCharacterManager.Instance.ShowCharacter();

			if (_ResultPartsRareObj_weapon != null) {
				_ResultPartsRareObj_weapon.RemoveSelfImmediate ();
				_ResultPartsRareObj_weapon = null;
			}
		ParameterUserProfile.instance.ChangeParametor("OUT");
			SystemBase<LobbyFooterController>.Instance.ChangeParametor ("OUT");			// header_footer/Footer/DynamicAnchorがOutだとFooterが消えるので、専用の関数で対応。
			APEvent_Lobby_ChildBase.changeState (typeof(LLState_Lobby_OtherCatalog),true); 		// 通常 Bottom -> onlyBack

			APEvent_Lobby_ChildBase.SetBackButtonAction (()=> {
				ParameterUserProfile.instance.ChangeParametor("IN");
				SystemBase<LobbyFooterController>.Instance.ChangeParametor("IN");				// header_footer/Footer/DynamicAnchorがOutだとFooterが消えるので、専用の関数で対応。
				APEvent_Lobby_ChildBase.changeState (typeof(LLState_Lobby_Other),true); 
			});

		});
	}
	/// <summary>
	/// Builds the grid list view and detail panel on the first call, then refreshes the grid and
	/// shows the detail of m_equipJoin. It needs m_equipJoin to be set first, which
	/// TelmerioSelectSetup does.
	/// </summary>
	public void TelmerioCatalogSetup()
	{
		step = LabTelmerioSelectStep.TelmerioCatalog;
		// Built once. The list view is parented to the hierarchy root and is found again by the
		// name "TelmerioListView" here and in CatalogSortShow, so that name must stay.
		if (!TelmerioCatalogSetuped)
		{
			TelmerioCatalogSetuped = true;
			Transform baseTra = TelmerioCatalog.transform;
			UIWidget scollWid = baseTra.gameObject.GetComponentFromTarget<UIWidget>("collection_area");
			UIWidget barWid = baseTra.gameObject.GetComponentFromTarget<UIWidget>("bar_area");

			// The list view is parented to the hierarchy root, outside this object, so it does not
			// follow this object's transform.
			TelmerioListView = GameObject.Instantiate(prefabListView) as GameObject;
			TelmerioListView.name = "TelmerioListView";
			TelmerioListView.transform.parent = this.gameObject.transform.root;

			TelmerioListItemBase = TelmerioListView.FindGameObject("DragRoot/Offset/size_grid/UI_parts_item_icon");
			TelmerioListItemBase.transform.localPosition = Vector3.zero;


			ItemListTelmerio = TelmerioListView.AddComponent<ListControllerPartsCatalog>();
			// With 3 cards per line and 12 per page, a page shows 4 rows.
			ItemListTelmerio.MaxPerLine = 3;
			ItemListTelmerio.MaxPerPage = 12;

			ItemListTelmerio.Init(TelmerioListItemBase);
			ItemListTelmerio.SetViewArea(new Vector4(0, 0, scollWid.width, scollWid.height));
			// Looked up through the scene by path, so it depends on the name given above.
			GameObject.Find ("TelmerioListView/ViewRoot/viewport").transform.position =  scollWid.gameObject.transform.position;
			ItemListTelmerio.SetScrollBarArea (barWid,TelmerioCatalog.GetComponent<UIPanel>());

		
			// The prefab reference itself is reparented under "parts_detail_window"; no copy is
			// made.
			TelmerioCatalogDetail = prefabTelmerioCatalogDetail;
			TelmerioCatalogDetail.transform.parent = TelmerioCatalog.transform.FindChild("parts_detail_window");
			TelmerioCatalogDetail.transform.localScale = Vector3.one;
			TelmerioCatalogDetail.transform.localPosition = Vector3.zero;
			prefabPartsDetail.SetActive(true);

			prefabPartsDetail = prefabPartsDetail;
			_ResultItemObj									 = prefabPartsDetail.FindGameObject( "item01/item");
			_ResultPartsRareObj                              = prefabPartsDetail.FindGameObject( "item01/parts_rare");
			// Replaces the serialized value with the pivot inside the detail prefab.
			_ResultPartsRareObj_model          = prefabPartsDetail.FindGameObject( "item01/parts_rare/model/pivot");

			GameObject item = _ResultItemObj.FindGameObject("UI_parts_item_icon");
			// The icon copy is for display only, so its button and button-scale components are
			// turned off to stop taps on it.
			_UIPartsItemIcon = FactoryPrefab.Initialize (MonsterManager.getObject (MonsterManager.ui_parts.UI_parts_item_icon), item);
			UIButton[] buttons = _UIPartsItemIcon.GetComponents<UIButton> ();
			foreach (UIButton btn in buttons) {
				btn.enabled = false;
			}
			UIButtonScale[] buttonScales = _UIPartsItemIcon.GetComponents<UIButtonScale> ();
			foreach (UIButtonScale btn in buttonScales) {
				btn.enabled = false;
			}
			GameObject icon = _UIPartsItemIcon.FindGameObject ("icon");
			m_GetSprite_ItemIcon = icon.GetComponent<UISprite>();
			GameObject rare = _ResultItemObj.FindGameObject ("rarity");
			m_GetSprite_Rare = rare.GetComponent<UISprite>();
			GameObject partsRare = _ResultPartsRareObj.FindGameObject ("rarity");
			m_GetSprite_PartsRare = partsRare.GetComponent<UISprite>();
			// Both the rarity mark and the flat icon start hidden. getPilotSprite shows one view
			// or the other depending on whether the part has a model.
			partsRare.SetActive (false);
			_ResultItemObj.SetActive (false);
		}


		// アイテム項目設定
		ItemListTelmerio.gameObject.SetActive (true);
		// When the refresh ends, the sort overlay is hidden and the list view is turned off and on
		// again. This makes Unity run its disable and enable handlers once more.
		ItemListTelmerio.UpdateList(TelmerioListItemBase, () =>
			{
				OnFinishTelmerioSort();
				TelmerioListView.SetActive(false);
				TelmerioListView.SetActive(true);
			}, null, TelmerioListUpCallback);



		TelmerioSelect.SetActive(false);
		TelmerioCatalog.SetActive(true);

		m_CatalogDetailWindow = TelmerioCatalogDetail.FindGameObject ("detail_window");
		PartsDetailCatalogInfoSetup (TelmerioCatalogDetail, m_equipJoin);
		m_CatalogWindow = TelmerioCatalog.FindGameObject ("catalog_window");
		m_CatalogWindow.SetActive(true);
		// The sort and hoisting buttons are hidden on this screen.
		m_CatalogWindow.FindGameObject ("btn_sort").SetActive (false);							// よくわからないので後回し。
		m_CatalogWindow.FindGameObject ("btn_hoisting").SetActive (false);
	}
	/// <summary>
	/// Runs for each card as the grid fills. The card that holds the current part gets the
	/// selection highlight.
	/// </summary>
	protected void TelmerioListUpCallback(CardObjBaseParts cardObj, int val)
	{
		// The card handlers are bound by method name. Renaming CardClick or TelmerioCardLongTap
		// silently breaks card taps.
		cardObj.uiCardControll.SetButtonMethod(this.gameObject, "CardClick", "TelmerioCardLongTap");
		cardObj.uiCardControll.SetIcon();
		if (cardObj.uiCardControll.m_SubPilot_Join.index == m_equipJoin.index)
		{
			CurrentTelmerioIcon = cardObj.uiCardControll.gameObject;
			Lobby.SetIconSelect(CurrentTelmerioIcon, true);
		}
	}
	/// <summary>
	/// Makes the tapped card's part current. m_EquipIndex is found by comparing with ==, and when
	/// nothing matches it keeps its old value, so later flicks go on from there.
	/// </summary>
	protected void CardClick(global::UICardControllParts ccp)
	{
		Debug.Log ("TelmerioCardClick() idx:" + ccp.m_SubPilot_Join.index + " name:" + ccp.m_SubPilot_Join.IconName);
		m_equipJoin = ccp.m_SubPilot_Join;
		int equipIndex = 0;
		foreach (var v in m_EquipList)
		{
			if (v == m_equipJoin)
			{
				m_EquipIndex = equipIndex;
				break;
			}
			equipIndex++;
		}
		Lobby.SetIconSelect(CurrentTelmerioIcon, false);
		CurrentTelmerioIcon = ccp.gameObject;
		Lobby.SetIconSelect(CurrentTelmerioIcon, true);
		PartsDetailCatalogInfoSetup (TelmerioCatalogDetail, m_equipJoin);
	}


	/// <summary>
	/// Resets the shown part to the first entry, refreshes the grid and panel, and hides the select
	/// and detail roots. Needs TelmerioCatalogSetup to have run, because it uses the list and
	/// detail objects built there.
	/// </summary>
	public void ZoidDetailSetup()
	{
		step = LabTelmerioSelectStep.TelmerioDetail;
		if (!TelmerioDetailSetuped)
		{
			TelmerioDetailSetuped = true;
		}

		m_EquipIndex = 0;
		m_equipJoin = m_EquipList[m_EquipIndex];
		LobbyCharacterManager.Instance.HideCharacter();
		ItemListTelmerio.gameObject.SetActive(true);
		ItemListTelmerio.UpdateList(TelmerioListItemBase, OnFinishTelmerioSort, null, TelmerioListUpCallback);

		PartsDetailCatalogInfoSetup (TelmerioCatalogDetail, m_equipJoin);
		// 表示の設定
		TelmerioSelect.SetActive(false);
		TelmerioDetail.SetActive(false);
	}


	private void PartsDetailCatalogInfoSetup(GameObject _Object, WeaponStatus parts)
	{
		// Any missing input or a missing "detail_window" logs a warning and leaves the panel as it
		// was.
		if (_Object == null) {
			Debug.LogWarning("PartsDetailCatalogInfoSetup() _Object == null");
			return;
		}

		if(parts == null)
		{
			Debug.LogWarning("PartsDetailCatalogInfoSetup() parts == null");
			return;
		}

		// ウィンドウorパネルっぽいもの
		GameObject subjectParentTransform = _Object.transform.FindGameObject("detail_window");
		if (subjectParentTransform == null)
		{
			Debug.LogWarning("PartsDetailCatalogInfoSetup() NotFind detail_window");
			return;
		}
		// The labels are cached from the first panel given. Later calls reuse them even when a
		// different _Object is passed.
		if (_StatusNameLabel == null || _StatusValueLabel == null)
		{
			_StatusNameLabel = new UILabel[StatusCount];
			_StatusValueLabel = new UILabel[StatusCount];

			for (int i = 0; i < StatusCount; i++)
			{
				_StatusNameLabel[i] = subjectParentTransform.FindComponent<UILabel>("text_0" + (i+1).ToString()); 
				_StatusValueLabel[i] = _StatusNameLabel[i].FindComponent<UILabel>("num"); 
			}
		}


		WeaponStatus _mstPartsData = parts;

		subjectParentTransform.FindComponent<UILabel>("parts_name").text = _mstPartsData.Name;											// 名前
		// The level is always shown as 1 and the EX label is hidden.
		subjectParentTransform.FindComponent<UILabel>("Lv/Lv_num").text = "1";		// レベル
		subjectParentTransform.FindComponent<UILabel>("EX").SetActive(false);									// ここで非表示
		subjectParentTransform.FindComponent<UILabel>("Label_note").text = _mstPartsData.AppropriateText;								// 解説部分だな
		subjectParentTransform.FindComponent<UISprite>("set_up_icon").spriteName = UtilityGame.GetEquipTypeSpriteName(_mstPartsData.EquipType, 1);
		subjectParentTransform.FindComponent<UISprite>("rarity_icon").spriteName = UtilityGame.GetEquipRareSpriteName(_mstPartsData.Rare);

		// -------------------------------------------UIの設定 
		string sAttackNote = Messages.get(LocationEntityBase<Lobby>.getInstance().transform, "PartsDetail.attack_mul_bullet", null).Trim();
		// Comma-separated row titles for this display type. It must have at least as many entries
		// as the rows its case fills.
		string[] disp_level = Messages.get(LocationEntityBase<Lobby>.getInstance().transform, "PartsDetail." + _mstPartsData.DispType.ToString()).Split(',');

		// powerMin is the largest of the three attack fields. For example, Attack 0, AttackBase
		// 120 and AttackTelmerio 0 give 120.
		int powerMin = Math.Max(_mstPartsData.Attack, Math.Max(_mstPartsData.AttackBase, _mstPartsData.AttackTelmerio));
		int powerMax = Math.Max(_mstPartsData.AttackMax, Math.Max(_mstPartsData.AttackBaseMax, _mstPartsData.AttackTelmerioMax));

		// Each case fills up to five rows. Types with fewer stats pass empty names to hide the
		// rows left over, while NONE leaves every row as it was.
		switch (_mstPartsData.DispType)
		{
		case DispType.Bullet:       //		バレットm
			SetStatusLabel(0, disp_level[0], string.Format(sAttackNote, powerMin, _mstPartsData.FiringCount));
			SetStatusLabel(1, disp_level[1], _mstPartsData.BulletCount.ToString());
			SetStatusLabel(2, disp_level[2], _mstPartsData.FiringRange.ToString());
			SetStatusLabel(3, disp_level[3], _mstPartsData.ReloadTime.ToString() + Messages.get(LocationEntityBase<Lobby>.getInstance().transform, "PartsDetail.sec_time"));
			SetStatusLabel(4, disp_level[4], _mstPartsData.EquipCost.ToString());
			break;
			case DispType.Energy:       // エネルギーm
			SetStatusLabel(0, disp_level[0], string.Format(sAttackNote, powerMin, _mstPartsData.FiringCount));
			SetStatusLabel(1, disp_level[1], _mstPartsData.Cost.ToString());
			SetStatusLabel(2, disp_level[2], _mstPartsData.FiringRange.ToString());
			// Energy parts with no moving force show reload time in seconds in row 3; otherwise
			// row 3 shows the moving force.
			if ( _mstPartsData.MovingForce == 0.0f ) {
				SetStatusLabel(3, disp_level[3], _mstPartsData.ReloadTime.ToString() + Messages.get(LocationEntityBase<Lobby>.getInstance().transform, "PartsDetail.sec_time"));
			} else {
				SetStatusLabel(3, disp_level[3], _mstPartsData.MovingForce.ToString());
			}
			SetStatusLabel(4, disp_level[4], _mstPartsData.EquipCost.ToString());
			break;
			case DispType.Reinforce:
			SetStatusLabel(0, disp_level[0], _mstPartsData.HitPoint.ToString());
			SetStatusLabel(1, disp_level[1], _mstPartsData.Energy.ToString());
			SetStatusLabel(2, disp_level[2], _mstPartsData.Attack.ToString());
			SetStatusLabel(3, disp_level[3], _mstPartsData.Defence.ToString());
			SetStatusLabel(4, disp_level[4], _mstPartsData.EquipCost.ToString());
			break;
			case DispType.Others:
			SetStatusLabel(0, disp_level[0], _mstPartsData.MovingForce.ToString());
			SetStatusLabel(1, disp_level[1], _mstPartsData.EnergyRecovery.ToString());
			SetStatusLabel(2, disp_level[2], _mstPartsData.Defence.ToString());
			SetStatusLabel(3, disp_level[3], _mstPartsData.EquipCost.ToString());
			SetStatusLabel(4, string.Empty, string.Empty);
			break;
			case DispType.Melee:        // 格闘とかそういうもん
			SetStatusLabel(0, disp_level[0], string.Format(sAttackNote, powerMin, _mstPartsData.FiringCount));
			SetStatusLabel(1, disp_level[1], _mstPartsData.Cost.ToString());
			SetStatusLabel(2, disp_level[2], _mstPartsData.FiringRange.ToString());
			SetStatusLabel(3, disp_level[3], _mstPartsData.ReloadTime.ToString() + Messages.get(LocationEntityBase<Lobby>.getInstance().transform, "PartsDetail.sec_time"));
			SetStatusLabel(4, disp_level[4], _mstPartsData.EquipCost.ToString());
			break;
			case DispType.Repair:       // リペア
			// Repair parts with AttackType 2 add the "times" suffix to the repair value.
			if (_mstPartsData.AttackType == 2) {
				SetStatusLabel(0, disp_level[0], _mstPartsData.AttackTelmerio.ToString() + Messages.get(LocationEntityBase<Lobby>.getInstance().transform, "PartsDetail.times"));
			} else {
				SetStatusLabel(0, disp_level[0], _mstPartsData.AttackTelmerio.ToString());
			}
			
			SetStatusLabel(1, disp_level[1], _mstPartsData.Cost.ToString());
			SetStatusLabel(2, disp_level[2], _mstPartsData.FiringRange.ToString());	// 射程で流用するというてぬき
			SetStatusLabel(3, disp_level[3], _mstPartsData.EquipCost.ToString());
			SetStatusLabel(4, string.Empty, string.Empty);
			break;
			case DispType.Shield:
			SetStatusLabel(0, disp_level[0], _mstPartsData.LifeTime.ToString());
			SetStatusLabel(1, disp_level[1], _mstPartsData.Cost.ToString());
			SetStatusLabel(2, disp_level[2], _mstPartsData.EquipCost.ToString());
			SetStatusLabel(3, string.Empty, string.Empty);
			SetStatusLabel(4, string.Empty, string.Empty);
			break;
			case DispType.Range:
			SetStatusLabel(0, disp_level[0], string.Format(sAttackNote, powerMin, _mstPartsData.FiringCount));
			SetStatusLabel(1, disp_level[1], _mstPartsData.Cost.ToString());
			SetStatusLabel(2, disp_level[2], _mstPartsData.FiringRange.ToString());
			SetStatusLabel(3, disp_level[3], _mstPartsData.ReloadTime.ToString() + Messages.get(LocationEntityBase<Lobby>.getInstance().transform, "PartsDetail.sec_time"));
			SetStatusLabel(4, disp_level[4], _mstPartsData.EquipCost.ToString());
			break;
			case DispType.MultiEnergy:
			SetStatusLabel(0, disp_level[0], string.Format(sAttackNote, powerMin, _mstPartsData.FiringCount));
			SetStatusLabel(1, disp_level[1], string.Format(sAttackNote, _mstPartsData.Cost, _mstPartsData.FiringCount));
			SetStatusLabel(2, disp_level[2], _mstPartsData.FiringRange.ToString());
			SetStatusLabel(3, disp_level[3], _mstPartsData.ReloadTime.ToString() + Messages.get(LocationEntityBase<Lobby>.getInstance().transform, "PartsDetail.sec_time"));
			SetStatusLabel(4, disp_level[4], _mstPartsData.EquipCost.ToString());
			break;
			case DispType.Dash:
			// DashForce is shown as a whole number: 1.5 becomes "150" plus the "times" suffix.
			SetStatusLabel(0, disp_level[0], (_mstPartsData.DashForce * 100f).ToString() + Messages.get(LocationEntityBase<Lobby>.getInstance().transform, "PartsDetail.times"));
			SetStatusLabel(1, disp_level[1], _mstPartsData.Defence.ToString());
			SetStatusLabel(2, disp_level[2], _mstPartsData.Cost.ToString() + Messages.get(LocationEntityBase<Lobby>.getInstance().transform, "PartsDetail.perSec"));
			SetStatusLabel(3, disp_level[3], _mstPartsData.EquipCost.ToString());
			SetStatusLabel(4, string.Empty, string.Empty);
			break;
			case DispType.MoveEnergy:
			SetStatusLabel(0, disp_level[0], string.Format(sAttackNote, powerMin, _mstPartsData.FiringCount));
			SetStatusLabel(1, disp_level[1], _mstPartsData.Cost.ToString() + Messages.get(LocationEntityBase<Lobby>.getInstance().transform, "PartsDetail.perSec"));
			SetStatusLabel(2, disp_level[2], _mstPartsData.FiringRange.ToString());
			SetStatusLabel(3, disp_level[3], _mstPartsData.ReloadTime.ToString() + Messages.get(LocationEntityBase<Lobby>.getInstance().transform, "PartsDetail.sec_time"));
			SetStatusLabel(4, disp_level[4], _mstPartsData.EquipCost.ToString());
			break;
			case DispType.SearchReinforce:
			SetStatusLabel(0, disp_level[0], _mstPartsData.HitPoint.ToString());
			SetStatusLabel(1, disp_level[1], _mstPartsData.SearchForce.ToString());
			SetStatusLabel(2, disp_level[2], _mstPartsData.EquipCost.ToString());
			SetStatusLabel(3, string.Empty, string.Empty);
			SetStatusLabel(4, string.Empty, string.Empty);
			break;
			case DispType.MoveShield:
			SetStatusLabel(0, disp_level[0], string.Format(sAttackNote, powerMin, _mstPartsData.FiringCount));
			SetStatusLabel(1, disp_level[1], _mstPartsData.Cost.ToString());
			SetStatusLabel(2, disp_level[2], _mstPartsData.DurationCost.ToString() + Messages.get(LocationEntityBase<Lobby>.getInstance().transform, "PartsDetail.perSec"));
			SetStatusLabel(3, disp_level[3], _mstPartsData.FiringRange.ToString());
			SetStatusLabel(4, disp_level[4], _mstPartsData.EquipCost.ToString());
			break;
			case DispType.Stealth:      // ステルス系
			SetStatusLabel(0, disp_level[0], _mstPartsData.LifeTime.ToString() + Messages.get(LocationEntityBase<Lobby>.getInstance().transform, "PartsDetail.sec_time"));
			SetStatusLabel(1, disp_level[1], _mstPartsData.Cost.ToString());
			SetStatusLabel(2, disp_level[2], _mstPartsData.Defence.ToString());
			SetStatusLabel(3, disp_level[3], _mstPartsData.CoolTime.ToString() + Messages.get(LocationEntityBase<Lobby>.getInstance().transform, "PartsDetail.sec_time"));
			SetStatusLabel(4, disp_level[4], _mstPartsData.EquipCost.ToString());
			break;
			case DispType.DashRam:		// ダッシュラム
			SetStatusLabel(0, disp_level[0], string.Format(sAttackNote, powerMin, _mstPartsData.FiringCount));
			SetStatusLabel(1, disp_level[1], _mstPartsData.LifeTime.ToString() + Messages.get(LocationEntityBase<Lobby>.getInstance().transform, "PartsDetail.sec_time"));
			SetStatusLabel(2, disp_level[2], _mstPartsData.Cost.ToString());
			SetStatusLabel(3, disp_level[3], _mstPartsData.EquipCost.ToString());
			SetStatusLabel(4, string.Empty, string.Empty);
			break;
		case DispType.NONE:
			break;
		}

		//ここでモデル(ゾイド)
		if (prefabPartsDetail != null) {
			if (mCorutine_CharaBody != null){
				StopCoroutine(mCorutine_CharaBody);
				mCorutine_CharaBody = null;
			}
			mCorutine_CharaBody = StartCoroutine(getPilotSprite(parts));
		} else {
			Debug.Log ("SetPilotProfile CharaBody non ---------------------------------- ");	
		}

	}
	// マスターデータに配した、間接で設定してる値を参照
	// Max値があるので、補完値求める。
	// 課金アイテムなら、超過分もあり得るが、考えない。
	// これはユーザーリストではなく、プレビュー用のマスターを参照するため、Levelは先に設定したものをそのまま使う
	private int CalcPartsGrowthRateLevel(WeaponStatus parts_mst, float valueBase, float valueMax, int level = 1){
		// MstEquipGrowthCoefTableが無い場合は係数0
		// 1の場合はそのまま
		int coeff = 0;
		// A null part or a level of 1 or less returns the base value cut to an int, with no table
		// lookup.
		if (parts_mst == null)
			return (int)valueBase;
		if (level <= 1)
			return (int)valueBase;

		// Key is rarity, growth type and level joined by underscores, so rarity 3 at level 10
		// gives "3_<GrowthType>_10".
		string growValueId = parts_mst.Rare.ToString() 
							+ "_"
							+ parts_mst.GrowthType.ToString()
							+ "_"
							+ level.ToString();
		MstEquipGrowthCoefTable mst = ILoadJsonUserDefault<MstEquipGrowthCoefTable>.GetInstance().Get (growValueId);
		// With no table entry, coeff stays 0 and the result is the base rounded up. The
		// coefficient is in ten-thousandths: base 100, max 200 and coeff 2500 give 100 + 100 ×
		// 0.25 = 125, and coeff 2501 gives 125.01, which rounds up to 126.
		if (mst != null) coeff = mst.value;
		//計算式　小数を丸める値[小数切り上げ] = ベースの値　＋　（　最大値ー最小値　）　×　MstEquipGrowthCoefTable　の値　÷　１００００
		int returnValue = Mathf.CeilToInt (valueBase + (valueMax - valueBase) * (float) coeff / 10000f);

		return returnValue;
	}

	// 上と同じ。intをfloatに
	private float CalcPartsGrowthRateLevelF(WeaponStatus parts_mst, float valueBase, float valueMax, int level = 1){
		// Same as CalcPartsGrowthRateLevel but without rounding. A null part or a level of 1 or
		// less returns valueBase unchanged.
		int coeff = 0;
		if (parts_mst == null)
			return valueBase;
		if (level <= 1)
			return valueBase;
		
		string growValueId = parts_mst.Rare.ToString() 
			+ "_"
				+ parts_mst.GrowthType.ToString()
				+ "_"
				+ level.ToString();
		MstEquipGrowthCoefTable mst = ILoadJsonUserDefault<MstEquipGrowthCoefTable>.GetInstance().Get (growValueId);
		if (mst != null) coeff = mst.value;
		//計算式　小数を丸める値 = ベースの値　＋　（　最大値ー最小値　）　×　MstEquipGrowthCoefTable　の値　÷　１００００
		float returnValue = valueBase + (valueMax - valueBase) * (float)coeff / 10000f;
		
		// Example: base 1.5, max 3 and coeff 5000 give 1.5 + 1.5 × 0.5 = 2.25.
		return returnValue;
	}

	/// <summary>
	/// Sets the icon and rarity sprite, then either loads the part's model under the pivot or shows
	/// the flat icon view instead.
	/// </summary>
	public IEnumerator getPilotSprite(WeaponStatus parts){
		// When the same part already has its model shown, nothing is reloaded. A part with no
		// ModelId is always refreshed.
		if (m_revMsp == parts && !parts.ModelId.IsNullOrEmpty() && _ResultPartsRareObj_weapon != null) {
			yield break;
		}
		m_revMsp = parts;

		UtilityUI.SetPartsIcon (m_GetSprite_ItemIcon, parts);
		m_GetSprite_Rare.enabled = true;
		// Rarity 2, 3 and 4 get R, SR and UR; 1 and any other value get N.
		switch (parts.Rare)
		{
		case 2: m_GetSprite_Rare.spriteName = "parts_rarity_R"; break;
		case 3: m_GetSprite_Rare.spriteName = "parts_rarity_SR"; break;
		case 4: m_GetSprite_Rare.spriteName = "parts_rarity_UR"; break;
		case 1:
		default: m_GetSprite_Rare.spriteName = "parts_rarity_N"; break;
		}

		//ここで武器ロード
		if (!parts.ModelId.IsNullOrEmpty ()) {
			_ResultItemObj.SetActive (false);
			_ResultPartsRareObj.SetActive (true);
			FactoryPrefabFromAssetBundle loader = new FactoryPrefabFromAssetBundle ();

			// The load runs on the BackGroundFrame instance's coroutine runner, so it keeps going
			// even if this coroutine is stopped.
			LocationEntityBase<BackGroundFrame>.getInstance().StartCoroutine (loader.loadAsync (parts.AsseBundle, parts.ModelId));
			TryLoop tryLoop = new TryLoop ();
			var loop = tryLoop.setMethod (() => {
				return loader.isLoaded == false;
			});
			// Waits one frame per pass while loader.isLoaded is false.
			while (loop.Next ()) {
				yield return true;
			}
			// When the load fails, the error is logged and any earlier model stays in place.
			if (loader.LoadAsyncResult == null) {
				Debug.LogError ("Not Find Weapon Medol Name:{0}".Replacement (parts.ModelId));
				yield break;
			}
			// The old model is destroyed before the new one is made, so at most one stays under
			// the pivot.
			if (_ResultPartsRareObj_weapon != null) {
				Destroy (_ResultPartsRareObj_weapon);
			}
			_ResultPartsRareObj_weapon = FactoryPrefab.Initialize (loader.LoadAsyncResult, _ResultPartsRareObj_model);
			_ResultPartsRareObj_weapon.transform.localEulerAngles = Vector3.zero;
			// Parts whose mount position contains "R" are mirrored on X.
			if (parts.MountPosition.Contains ("R")) {
				_ResultPartsRareObj_weapon.transform.SetLocalScaleX (-1);
			}
		} else {
			// スパーク等はここにはいるみたい
			_ResultItemObj.SetActive (true);
			_ResultPartsRareObj.SetActive (false);
		}
	}

	// ゾイドセレクトを始めるために必要なリソース群がそろっているかを調べる
	protected bool IsReadyPrefab
	{
		get
		{
			// Unity objects count as false when unassigned or destroyed, so all seven must exist
			// before the list can be built.
			return
					TelmerioCatalog
					&& TelmerioDetail
					&& TelmerioSelect
					&& prefabListView
					&& prefabPartsDetail
					&& prefabTelmerioCatalogDetail
					&& prefabTelmerioCatalogSort;
		}
	}

	/// <summary>
	/// ListInit runs only once per start, because TelmerioSelectSetup moves the step on to
	/// TelmerioCatalog.
	/// </summary>
	protected override void updateControll()
	{
		switch (step)
		{
		case LabTelmerioSelectStep.None:
			break;
		case LabTelmerioSelectStep.WaitPrefabLoad:
			if (IsReadyPrefab)
			{
				step = LabTelmerioSelectStep.ListInit;
			}
			break;
		case LabTelmerioSelectStep.ListInit:
			TelmerioDetail.SetActive(false);
			TelmerioCatalog.SetActive(false);
			m_EquipIndex = 0;
			TelmerioSelectSetup();
			break;
		case LabTelmerioSelectStep.TelmerioSelect:
			break;
		case LabTelmerioSelectStep.TelmerioDetail:
			break;
		case LabTelmerioSelectStep.TelmerioCatalog:
			break;
		}
		// Only touch input is read. With no touch the value is the zero vector.
		posLast = Input.touchCount <= 0 ? Vector2.zero : Input.touches[0].position;


	}
	protected override void SetDetailView(DetailMode mode)
	{
	}
	/// <summary>
	/// Starts the screen: the next updates wait for the prefabs and then build the list.
	/// </summary>
	public void SetLabSelectTelmerioInit()
	{
		step = LabTelmerioSelectStep.WaitPrefabLoad;
	}

	/// <summary>
	/// Saves the press point as both the start and latest position, so a press with no movement
	/// gives a zero move.
	/// </summary>
	public void OnPress()
	{
		Vector2 _pos = (Input.touchCount <= 0) ? Vector2.zero : Input.touches[0].position;
		
		posLast = _pos;
		posOrg = _pos;
	}
	/// <summary>
	/// A flick needs more horizontal than vertical movement and more than 10 pixels across. For
	/// example, a move of (-40, 12) is a left flick, while (8, 2) or (20, 20) does nothing.
	/// </summary>
	public void OnRelease()
	{
		move = posLast - posOrg;
		if (Mathf.Abs(move.x) > Mathf.Abs(move.y))
		{
			if (Mathf.Abs(move.x) > 10f)
			{
				if (move.x < 0f)
				{
					OnFlickLeft();
				}
				else
				{
					OnFlickRight();
				}
			}
		}
	}
	/// <summary>
	/// Moves to the next part and wraps around: with 3 parts, index 2 goes to 0.
	/// TelmerioSelectSetup then rebuilds the list and keeps this index.
	/// </summary>
	public void OnFlickLeft()
	{
		Debug.Log("OnFlickLeft()");
		SystemBase<AudioManager2>.Instance.ReqSE("SYS_CLICK", "UI_Preload");

		m_EquipIndex = m_EquipIndex < m_EquipList.Count() - 1 ?
				m_EquipIndex + 1 : 0;

		m_equipJoin = m_EquipList[m_EquipIndex];
		TelmerioSelectSetup ();
	}
	/// <summary>
	/// Moves to the previous part: index 0 goes to the last entry.
	/// </summary>
	public void OnFlickRight()
	{
		Debug.Log("OnFlickRight()");
		SystemBase<AudioManager2>.Instance.ReqSE("SYS_CLICK", "UI_Preload");
		
		m_EquipIndex = m_EquipIndex <= 0 ?
				m_EquipList.Count() - 1 : m_EquipIndex - 1;
		
		m_equipJoin = m_EquipList[m_EquipIndex];
		TelmerioSelectSetup ();
	}

	/// <summary>
	/// Waits for any skin request already running, puts a fresh request component in its place and
	/// shows the loading state. It then sets the inventory and skin ids, polls until the request is
	/// done, hides the loading state and calls the callback if one was given.
	/// </summary>
	private IEnumerator TelmerioSkinCommCoroutine(int userInventoryId, int skinId, Action callback)
	{
		var json = this.gameObject.GetComponent<LoadJsons_ChangeInventorySkin>();
		while (json != null && !json.isLoaded())
		{
			yield return 0;
		}
		var loadJson = this.gameObject.ReAddingComponent<LoadJsons_ChangeInventorySkin>();
		LoadBase.isLoading(true, loadJson);
		loadJson.UserInventoryId = userInventoryId;
		loadJson.SkinId = skinId;
		while (!loadJson.isLoaded())
		{
			yield return 0;
		}
		LoadBase.isLoading(false, loadJson);

		if (callback != null)
		{
			callback();
		}
	}

	/// <summary>
	/// Bound by name in TelmerioListUpCallback; it only logs.
	/// </summary>
	private void TelmerioCardLongTap(global::UICardControllParts cce)
	{
		Debug.Log ("TelmerioCardLongTap()");
	}

	public void OnTelmerioCatalogSort()
	{
		Debug.Log ("OnZoidCalatlogSort");
		CatalogSortShow (true);
	}

	/// <summary>
	/// Closes the sort overlay. If the weapon data is not loaded yet, it adds the loader component
	/// instead of refreshing. Otherwise it re-sorts the grid and saves the sort toggles.
	/// </summary>
	public void OnTelmerioCatalogSortOK()
	{
		Debug.Log ("OnZoidCalatlogSortOK");
		CatalogSortShow (false);

		// 並び替えボタンが押されたら
		if (ILoadJsonUserDefault<WeaponStatus>.GetInstance() == null) {
			this.gameObject.AddComponent<LoadJsons_WeaponSetting>();
		} else {
			ItemListTelmerio.UpdateList(TelmerioListItemBase, OnFinishTelmerioSort, null, TelmerioListUpCallback);
			SingletonByMonoBehaviour<ZoidCatalogSort>.Instance.GetSetting().StoreToggle();
		}
	}

	/// <summary>
	/// Closes the overlay and reads the saved toggles back, dropping any unsaved choices.
	/// </summary>
	public void OnTelmerioCatalogSortCancel()
	{
		Debug.Log ("OnZoidCalatlogSortCancel");
		CatalogSortShow (false);
		SingletonByMonoBehaviour<ZoidCatalogSort>.Instance.GetSetting().ReadToggle();
	}

	/// <summary>
	/// Flips the sort direction, refreshes the grid and saves the toggles. The flag is cleared only
	/// in the refresh callback.
	/// </summary>
	public void OnTelmerioCatalogSortReverse()
	{
		if (ReverseFlag)
			return;
		ReverseFlag = true;
		SingletonByMonoBehaviour<ZoidCatalogSort>.Instance.GetSetting().ReverseIsDescending();

		ItemListTelmerio.UpdateList(TelmerioListItemBase, () => {
			OnFinishTelmerioSort();
			ReverseFlag = false;
		}, null, TelmerioListUpCallback);
		SingletonByMonoBehaviour<ZoidCatalogSort>.Instance.GetSetting().StoreToggle();
	}

	/// <summary>
	/// When true, shows the sort panel and hides the grid view and turns off its drag camera so the
	/// grid takes no input; false does the opposite. The paths depend on the "TelmerioListView"
	/// name under the root.
	/// </summary>
	private void CatalogSortShow(bool flag)
	{
		this.gameObject.GetRoot().transform.FindChild("TelmerioListView/ViewRoot").gameObject.SetActive(!flag);
		this.gameObject.GetRoot().transform.FindChild("TelmerioListView/DragRoot/DragCamera").gameObject.GetComponent<UICamera>().enabled = !flag;
		prefabTelmerioCatalogSort.GetComponent<UIPanel>().alpha = !flag ? 0 : 1;
	}

	protected void OnFinishTelmerioSort()
	{
		// アイテム項目設定が終わったら呼ばれて、ソート画面を消してる
		CatalogSortShow(false);
	}

	/// <summary>
	/// Hides the detail root and shows the select root. The new back action moves the footer in
	/// only when it is in back-and-home mode, then returns to the OtherCatalog state.
	/// </summary>
	public void ZoidDetailClose()
	{
		// ゾイド詳細だったら、ゾイド選択に戻る
		if (TelmerioDetail )
		{
			TelmerioDetail.SetActive(false);
		}
		TelmerioSelect.SetActive(true);
		APEvent_Lobby_ChildBase.SetBackButtonAction (()=>{
			if( LobbyFooterController.IsFooterBackAndHomeOnly() ){

				SystemBase<LobbyFooterController>.Instance.ChangeParametor("IN");			// header_footer/Footer/DynamicAnchorがOutだとFooterが消えるので、専用の関数で対応。
			}
			APEvent_Lobby_ChildBase.changeState (typeof(LLState_Lobby_OtherCatalog),true); 		// 通常 Bottom -> onlyBack
		});

	}

	/// <summary>
	/// Shows the character, removes the loaded model and goes back to the OtherCatalog state. It
	/// then sets the next back press to slide the profile and footer back in and go to the Other
	/// state.
	/// </summary>
	void ReturnToOtherCatalog()
	{
		LobbyCharacterManager.Instance.ShowCharacter();
		
		if (_ResultPartsRareObj_weapon != null) {
			_ResultPartsRareObj_weapon.RemoveSelfImmediate ();
			_ResultPartsRareObj_weapon = null;
		}
		ParameterUserProfile.instance.ChangeParametor("OUT");
		SystemBase<LobbyFooterController>.Instance.ChangeParametor ("OUT");			// header_footer/Footer/DynamicAnchorがOutだとFooterが消えるので、専用の関数で対応。
		APEvent_Lobby_ChildBase.changeState (typeof(LLState_Lobby_OtherCatalog),true); 		// 通常 Bottom -> onlyBack
		
		APEvent_Lobby_ChildBase.SetBackButtonAction (()=> {
			ParameterUserProfile.instance.ChangeParametor("IN");
			SystemBase<LobbyFooterController>.Instance.ChangeParametor("IN");				// header_footer/Footer/DynamicAnchorがOutだとFooterが消えるので、専用の関数で対応。
			APEvent_Lobby_ChildBase.changeState (typeof(LLState_Lobby_Other),true); 
		});
		
	}

}
