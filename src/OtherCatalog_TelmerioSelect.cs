/*
 * Builds and drives the catalog list and detail panels for selectable Telmerio entries.
 * TelmerioSelectSetup gathers the MonsterJoin entries that match library records into TelmerioList
 * and selects the first one. It then calls TelmerioCatalogSetup, which builds the scrolling list
 * once and refreshes it on every call. A card click or ZoidDetailSetup changes Telmerio, and both
 * then redraw the detail windows through TelmerioDetailCatalogInfoSetup. That helper fills text
 * labels and scales five stats against maxima into the static radarChart. The back-button handlers
 * are chained: the first press leaves for the catalog state and installs a second handler that
 * leads to the Other state.
 */
using UnityEngine;
using System.Collections.Generic;
using Andapp;
using System;
using System.Linq;

public class OtherCatalog_TelmerioSelect : LabTelmerioSelect
{

	/// <summary>
	/// Static, so every instance shares the one chart; it is created in the first
	/// TelmerioCatalogSetup run and stays null until then, which is why each use checks for null.
	/// </summary>
	private static RadarChart	radarChart;

	/// <summary>
	/// 特化したパーツ類
	/// </summary>
	private GameObject m_ZoidDetailWindow { get; set; }

	/// <summary>
	/// Set and hidden by TelmerioSelectSetup; while hidden, TelmerioDetailCatalogInfoSetup skips
	/// this window because it is not active in the hierarchy.
	/// </summary>
	public GameObject m_TelmerioDetail_DetailWindow { get; private set; }

	/// <summary>
	/// プレハブ類がリンクされているか
	/// </summary>
	/// <value><c>true</c> if is ready prefab; otherwise, <c>false</c>.</value>
	protected override bool IsReadyPrefab
	{
		// Unlike the check in OtherCatalog_Telmerio, this one requires the sort prefab and does
		// not check the icon prefab.
		get{ return TelmerioCatalog && TelmerioDetail && prefabListView && prefabTelmerioCatalogDetail && prefabTelmerioCatalogSort; }
	}

	protected virtual void Awake()
	{
	}

	protected virtual void OnEnable()
	{
		// Turns the radar chart off only once m_ZoidDetailWindow has been assigned by
		// TelmerioCatalogSetup.
		ZoidDetailWindowClose();
	}

	protected virtual void OnDisable()
	{
		ZoidDetailWindowClose();
	}

	public override void TelmerioSelectSetup()
	{
		step = LabTelmerioSelectStep.TelmerioSelect;

		if (ItemListTelmerio != null)
		{
			ItemListTelmerio.gameObject.SetActive(false);
		}

		// Builds TelmerioList in library order, adding each join once per library entry whose index
		// equals its library_id; int.Parse throws on a non-numeric index or inventory_id.
		var catalogs = ISettingGetter<JsonData_TrnMonsterLibrary, TrnMonsterLibrary>.GetAll();

		var monsterjoins = MonsterManager.JoinOfLibrary().ToList();
		// A new list is built on each call, so entries from an earlier setup are dropped.
		TelmerioList = new List<MonsterJoin>();

		foreach (var catalog in catalogs)
		{
			foreach (var join in monsterjoins)
			{
				if (join.mst.library_id == int.Parse(catalog.Value.index))
				{
					// Replaces the join's trn with a fresh record: skin 0, index "0", and mstId
					// parsed from inventory_id.
					join.trn = new TrnMonster();
					join.trn.skinId = 0;
					join.trn.index = 0.ToString();
					join.trn.mstId = int.Parse(join.mst.inventory_id);
					TelmerioList.Add(join);
				}
			}
		}

		TelmerioIndex = 0;
		// Throws if no join matched any library entry, because index 0 then does not exist.
		Telmerio = TelmerioList[TelmerioIndex];

		SingletonByMonoBehaviour<LobbyCharacterManager>.Instance.ShowModel(Telmerio.mst.index);

		TelmerioDetail.SetActive(true);
		m_TelmerioDetail_DetailWindow = TelmerioDetail.FindGameObject("detail_window");
		// Hidden before TelmerioCatalogSetup runs, so the later fill of this window in that method
		// returns early.
		m_TelmerioDetail_DetailWindow.SetActive(false);

		TelmerioCatalogSetup();

		// The first back press hides the model, resets the radar chart and profile/footer to
		// "OUT", and switches to the catalog state. It then replaces itself with a handler that
		// restores "IN" and switches to the Other state.
		APEvent_Lobby_ChildBase.SetBackButtonAction(()=>
			{
				SingletonByMonoBehaviour<LobbyCharacterManager>.Instance.HideModel();
				SingletonByMonoBehaviour<LobbyCharacterManager>.Instance.ShowCharacter();
				if(radarChart != null)
				{
					radarChart.RadarChartOff();
				}
				ParameterUserProfile.instance.ChangeParametor("OUT");
				SystemBase<LobbyFooterController>.Instance.ChangeParametor("OUT");

				APEvent_Lobby_ChildBase.changeState(typeof(LLState_Lobby_OtherCatalog),true);

				APEvent_Lobby_ChildBase.SetBackButtonAction(
					()=>
					{
						ParameterUserProfile.instance.ChangeParametor("IN");
						SystemBase<LobbyFooterController>.Instance.ChangeParametor("IN");
						APEvent_Lobby_ChildBase.changeState(typeof(LLState_Lobby_Other),true);
					}
				,true);
				
			}, true);
	}

	internal void ZoidDetailWindowClose()
	{
		//ゾイドの詳細ウィンドウが開いていたら閉じる
		if (m_ZoidDetailWindow && radarChart != null)
		{
			radarChart.RadarChartOff();
		}
	}

	internal void ZoidDetailWindowOn_Off()
	{
		if(m_ZoidDetailWindow)
		{
			// The background location changes only when the window is about to open, not when it
			// closes.
			if (!m_ZoidDetailWindow.GetActive())
			{
				SingletonByMonoBehaviour<LobbyBackGround3D>.Instance.ChangeLocation(LocationKind.battle02);
			}

			m_ZoidDetailWindow.SetActive(!m_ZoidDetailWindow.GetActive());

			// Both windows are refilled with waitflg false, so the radar chart starts with 0f
			// instead of 0.5f.
			TelmerioDetailCatalogInfoSetup(TelmerioCatalogDetail.FindGameObject("detail_window"), Telmerio, false);
			TelmerioDetailCatalogInfoSetup(TelmerioDetail.FindGameObject("detail_window"), Telmerio, false);
		}
	}

	/// <summary>
	/// ゾイズカードを長押し
	/// </summary>
	public override void TelmerioCardLongTap(UICardControllTelmerio cce)
	{
		Debug.Log("TelmerioCardLongTap()");
	}

	/// <summary>
	/// ゾイズ図鑑
	/// </summary>
	public override void TelmerioCatalogSetup()
	{

		step = LabTelmerioSelectStep.TelmerioCatalog;

		// Called on every setup; the guarded block below attaches again with true and calls
		// SetParams only if no ZoidCatalogSort instance exists after this call.
		SingletonByMonoBehaviour<ZoidCatalogSort>.AttachToObject(gameObject, false);

		// The list view, detail parenting and radar chart are built once per component; later
		// calls only refresh the list and the detail windows.
		if (!TelmerioCatalogSetuped)
		{
			TelmerioCatalogSetuped = true;
			// スライドアウトパネルのUIパネル
			Transform pnlTelmerioDetail = TelmerioCatalog.transform;
			GameObject obj			 = pnlTelmerioDetail.gameObject;
			UIWidget pnl1 = obj.GetComponentFromTarget<UIWidget>("collection_area");
			UIWidget pnl2 = obj.GetComponentFromTarget<UIWidget>("bar_area");

			// 一覧を作成
			TelmerioListView = GameObject.Instantiate(prefabListView);
			TelmerioListView.name = "TelmerioListView";
			TelmerioListView.transform.parent = gameObject.transform.root;
			TelmerioListItemBase = TelmerioListView.FindGameObject("DragRoot/Offset/size_grid/UI_parts_zoid_icon");
			TelmerioListItemBase.transform.localPosition = Vector3.zero;
			ItemListTelmerio = TelmerioListView.AddComponent<ListControllerTelmerioCatalog>();
			// Three items per line and nine per page gives three rows of three per page.
			ItemListTelmerio.MaxPerLine = 3;
			ItemListTelmerio.MaxPerPage = 9;
			ItemListTelmerio.Init(TelmerioListItemBase);
			// The view area takes the size of the collection_area widget, and the viewport is
			// moved onto that widget's position so the two overlap.
			ItemListTelmerio.SetViewArea(new Vector4(0,0,pnl1.width,pnl1.height));
			TelmerioListView.FindGameObject("ViewRoot/viewport").transform.position = pnl1.gameObject.transform.position;
			ItemListTelmerio.SetScrollBarArea(pnl2, TelmerioCatalog.GetComponent<UIPanel>());

			// The prefab reference itself is reparented under zoid_detail_window, not
			// instantiated.
			TelmerioCatalogDetail = prefabTelmerioCatalogDetail;
			TelmerioCatalogDetail.transform.parent = TelmerioCatalog.transform.Find("zoid_detail_window");
			TelmerioCatalogDetail.transform.localScale = Vector3.one;
			TelmerioCatalogDetail.transform.localPosition = Vector3.zero;


			// Any existing RadarChart is destroyed and a new one is added. Unity defers Destroy to
			// the end of the frame, so both can exist briefly.
			RadarChart rc = TelmerioCatalogDetail.GetComponent<RadarChart>();
			if(rc)
			{
				UnityEngine.Object.Destroy(rc);
			}
			radarChart = TelmerioCatalogDetail.AddComponent<RadarChart>();


			//----------------
			//最下ボタンを再配置
			//----------------
			

			if (SingletonByMonoBehaviour<ZoidCatalogSort>.Instance == null)
			{
				Transform tagBtn = TelmerioCatalog.transform.Find("catalog_window/btn_hoisting").transform;
				if (prefabTelmerioCatalogSort != null  && tagBtn != null && SingletonByMonoBehaviour<ZoidCatalogSort>.Instance == null)
				{
					//プレハブをコピー
					SingletonByMonoBehaviour<ZoidCatalogSort>.AttachToObject(gameObject, true);
					SingletonByMonoBehaviour<ZoidCatalogSort>.Instance.SetParams(prefabTelmerioCatalogSort.transform, tagBtn);
				}
			}

		}

		// Runs on every call, including after the one-time build, to reshow and refill the list.
		ItemListTelmerio.gameObject.SetActive(true);
		ItemListTelmerio.UpdateList(TelmerioListItemBase, ()=>{
			OnFinishTelmerioSort();
			TelmerioListView.SetActive(false);
			TelmerioListView.SetActive(true);
		}, null, TelmerioListUpCallback);

		TelmerioDetail.SetActive(true);
		TelmerioCatalog.SetActive(true);
		// Assigning this enables ZoidDetailWindowClose and ZoidDetailWindowOn_Off, which do
		// nothing while it is null.
		m_ZoidDetailWindow = TelmerioCatalogDetail.FindGameObject("detail_window");
		TelmerioDetailCatalogInfoSetup(TelmerioCatalogDetail.FindGameObject("detail_window"), Telmerio,true);
		TelmerioDetailCatalogInfoSetup(TelmerioDetail.FindGameObject("detail_window"), Telmerio);
	}

	protected override void TelmerioCardClick(UICardControllTelmerio cce)
	{
		Debug.Log("TelmerioCardClick() idx:" + cce.monsterJoin.trn.index + 
			" inventoryId:" + cce.monsterJoin.trn.userInventoryId +
			" mstID:" + cce.monsterJoin.trn.mstId +
			" " + cce.monsterJoin.mst.index);
		Telmerio = cce.monsterJoin;

		SingletonByMonoBehaviour<LobbyCharacterManager>.Instance.ShowModel(Telmerio.mst.index);

		// Position counter for the reference search; for example, if the clicked join is the third
		// list entry, TelmerioIndex becomes 2.
		int setIndex = 0;
		// Reference search; TelmerioIndex keeps its old value if the card's join is not in TelmerioList.
		foreach(var telmerioJoin in TelmerioList)
		{
			if(telmerioJoin == Telmerio)
			{
				TelmerioIndex = setIndex;
				break;
			}
			setIndex++;
		}

		// Clears the highlight on the previously selected icon before moving the selection to the
		// clicked card.
		Lobby.SetIconSelect(CurrentTelmerioIcon, false);
		CurrentTelmerioIcon = cce.gameObject;
		Lobby.SetIconSelect(CurrentTelmerioIcon, true);

		TelmerioDetailCatalogInfoSetup(TelmerioCatalogDetail.FindGameObject("detail_window"), Telmerio);
		TelmerioDetailCatalogInfoSetup(TelmerioDetail.FindGameObject("detail_window"), Telmerio);

	}

	/// <summary>
	/// ゾイズ詳細
	/// </summary>
	public override void ZoidDetailSetup()
	{
		step = LabTelmerioSelectStep.TelmerioDetail;

		if (!TelmerioDetailSetuped)
		{
			TelmerioDetailSetuped = true;
		}
		// Always resets to the first entry; TelmerioList and ItemListTelmerio must already be built.
		TelmerioIndex = 0;
		Telmerio = TelmerioList[TelmerioIndex];

		SingletonByMonoBehaviour<LobbyCharacterManager>.Instance.ShowModel(Telmerio.mst.index);

		ItemListTelmerio.gameObject.SetActive(true);
		ItemListTelmerio.UpdateList(TelmerioListItemBase, OnFinishTelmerioSort, null, TelmerioListUpCallback);

		TelmerioDetailCatalogInfoSetup(TelmerioCatalogDetail.FindGameObject("detail_window"), Telmerio,true);
		TelmerioDetailCatalogInfoSetup(TelmerioDetail.FindGameObject("detail_window"), Telmerio);

		// Installs the same two-stage back handler as TelmerioSelectSetup.
		APEvent_Lobby_ChildBase.SetBackButtonAction(()=>
			{
				SingletonByMonoBehaviour<LobbyCharacterManager>.Instance.HideModel();
				SingletonByMonoBehaviour<LobbyCharacterManager>.Instance.ShowCharacter();
				if(radarChart != null)
				{
					radarChart.RadarChartOff();
				}
				ParameterUserProfile.instance.ChangeParametor("OUT");
				SystemBase<LobbyFooterController>.Instance.ChangeParametor("OUT");

				APEvent_Lobby_ChildBase.changeState(typeof(LLState_Lobby_OtherCatalog),true);

				APEvent_Lobby_ChildBase.SetBackButtonAction(
					()=>
					{
						ParameterUserProfile.instance.ChangeParametor("IN");
						SystemBase<LobbyFooterController>.Instance.ChangeParametor("IN");
						APEvent_Lobby_ChildBase.changeState(typeof(LLState_Lobby_Other),true);
					}
				,true);
				
			}, true);
	}

	private void TelmerioDetailCatalogInfoSetup(GameObject detail_window, MonsterJoin telmerio, bool waitflg = true)
	{
		// Returns without change for a missing window or entry, and for a window that is inactive
		// in the hierarchy.
		if (detail_window == null || telmerio == null)
			return;

		if(!detail_window.activeInHierarchy)
			return;

		detail_window.FindComponent<UILabel>("zoid_name").text = telmerio.mst.disp_name;
		detail_window.FindComponent<UILabel>("attribute_icon").text = Lobby.GetChrRollText(telmerio.mst.main_roll);
		detail_window.FindComponent<UISprite>("attribute_icon/icon").spriteName = "icon_" + telmerio.mst.main_roll.ToString().ToLower() + "_00";
		detail_window.FindComponent<UILabel>("type_name").text = telmerio.mst.type_name;

		var values = new float[5];
		// ゾイドのグラフデータ作成
		string[] values2		= Messages.get(LocationEntityBase<Lobby_Shop>.getInstance().transform, "APEvent_Lobby_Shop.RadarChartMaxPoint").Split(',');
		float fMaxHP			= float.Parse(values2[0]);
		float fMaxEnergy		= float.Parse(values2[1]);
		float fMaxDefence		= float.Parse(values2[2]);
		float fMaxMoveSpeed		= float.Parse(values2[3]);
		float fMaxAttack		= float.Parse(values2[4]);

		// Each stat becomes a fraction of its maximum; for example, hit_point_max 600 with fMaxHP
		// 1200 gives 0.5.
		values[0] = telmerio.mst.hit_point_max  /fMaxHP;
		values[1] = telmerio.mst.energy_max /fMaxEnergy;
		values[2] = telmerio.mst.defence_max /fMaxDefence;
		values[3] = telmerio.mst.move_speed_max /fMaxMoveSpeed;
		values[4] = telmerio.mst.attack_max /fMaxAttack;

		if(radarChart != null)
		{
			radarChart.SetRadarChartNum(0,values[0]);
			radarChart.SetRadarChartNum(1,values[1]);
			radarChart.SetRadarChartNum(2,values[2]);
			radarChart.SetRadarChartNum(3,values[3]);
			radarChart.SetRadarChartNum(4,values[4]);

			// waitflg chooses the first RadarChartInit argument: 0.5f by default, 0f when the
			// caller passes false.
			if(waitflg)
			{
				radarChart.RadarChartInit(0.5f, 15f);
			}
			else
			{
				radarChart.RadarChartInit(0f, 15f);
			}
		}
	}
}
