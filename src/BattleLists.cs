/*
 * Drives a lobby catalog screen that lists the player's units in a scrolling three-column grid and
 * shows details for the chosen one. updateControll runs a step machine. Wait retries scene lookups
 * each frame until the required objects exist, Init creates and configures the list controller,
 * Setup fills the list and the detail panel, and Select idles. OnEnable points the lobby
 * background at this location and sends Select back to Setup, so each re-show rebuilds the list
 * around the unit currently shown in the lobby. Tapping or long-tapping a card shows that unit in
 * the lobby and moves the highlight and the detail panel to it.
 */
using UnityEngine;

public class BattleLists : UIControllBase
{
	/// <summary>
	/// Declaration order matters: OnEnable compares steps with &gt;, so only Select is sent back to
	/// Setup, while Wait and Init carry on normally.
	/// </summary>
	enum Step {
		Wait = 0,
		Init,
		Setup,
		Select,
	}
	
	private ListControllerTelmerio ItemListTelmerio;//ゾイドリストクラス

	private GameObject TelmerioListView;		//ゾイドListコントローラー
	private GameObject TelmerioCatalogDetail;	//ゾイドデティールコントローラー
	private GameObject TelmerioListItemBase;	//ゾイドListitemプールベース
	private GameObject TelmerioCatalogSort;	//ゾイドソートコントローラー
	private GameObject CurrentTelmerioIcon;	//タッチ中のゾイドIcon
	
	private MonsterJoin Telmerio;//表示するゾイド情報
	private Step eStep;
	
	void OnEnable ()
	{
		SingletonByMonoBehaviour<LobbyBackGround3D>.Instance.SetCameraRootPos(Vector3.zero);
		SingletonByMonoBehaviour<LobbyBackGround3D>.Instance.ChangeLocation( LocationKind.battle02);
		
		//リセット
		if (eStep > Step.Setup)
		{
			eStep = Step.Setup;
		}
	}
	
	protected override void awakeControll ()
	{
		eStep = Step.Wait;
	}
	
	protected override void startControll ()
	{
	}
	
	protected override void updateControll ()
	{
		// Each frame makes at most one step change, so Init and Setup run on separate frames after
		// the objects are found.
		switch (eStep) {
		case Step.Wait:
			// Lookups are retried only for fields that are still null. TelmerioCatalogSort is not
			// among the required ones, so a missing sort panel does not hold the machine in Wait.
			if (TelmerioCatalogDetail == null) {
				TelmerioCatalogDetail = gameObject.FindGameObject ("zoid_detail_window/TelmerioCatalogDetail");	
			}
			if (TelmerioListView == null )
			{
				TelmerioListView = transform.root.gameObject.FindGameObject ("TelmerioListView");	
			}
			if (TelmerioListItemBase == null )
			{
				TelmerioListItemBase = TelmerioListView.FindGameObject ("DragRoot/Offset/size_grid/UI_parts_zoid_icon");
			}
			if (TelmerioCatalogSort == null)
			{
				TelmerioCatalogSort = transform.parent.gameObject.FindGameObject ("TelmerioCatalogSort");
			}
			if (TelmerioCatalogDetail == null || 
			    TelmerioListView == null || 
			    TelmerioListItemBase == null)
			{
				break;
			}
			eStep = Step.Init;
			break;
		case Step.Init:
			Init ();
			eStep = Step.Setup;
			break;
		case Step.Setup:
			SetupTelmerioCatalog ();
			eStep = Step.Select;
			break;
		case Step.Select:
				break;
		}
	}
	
	protected override void destroyControll ()
	{
	}
	
	private void Init ()
	{
		// 収集物一覧エリアのサイズを算出するコンポーネントの取得領域
		UIWidget collectionAreaWidget = gameObject.GetComponentFromTarget<UIWidget>("collection_area");
		
		// スクロールバーエリアのサイズを算出するコンポーネントの取得領域
		UIWidget barAreaWidget = gameObject.GetComponentFromTarget<UIWidget>("bar_area");
		
		// The item template is moved to the origin before it is handed to the list controller as
		// its base.
		TelmerioListItemBase.transform.localPosition = Vector3.zero;
		// Init is reached only once, after Wait, so exactly one ListControllerTelmerio is added.
		ItemListTelmerio = TelmerioListView.AddComponent<ListControllerTelmerio>();
		TelmerioListView.SetActive(true);
		// Three per line and nine per page means one page holds three rows.
		ItemListTelmerio.MaxPerLine = 3;  //３列
		ItemListTelmerio.MaxPerPage = 9;  //9個スクロール毎に表示する
		ItemListTelmerio.Init(TelmerioListItemBase);
		
		// The view area is sized from the collection_area widget, and the viewport is moved to
		// that widget's world position so the list and the area line up.
		ItemListTelmerio.SetViewArea(new Vector4(0,0, (float)collectionAreaWidget.width, (float)collectionAreaWidget.height));
		
		TelmerioListView.FindGameObject ("ViewRoot/viewport").transform.position = collectionAreaWidget.gameObject.transform.position;
		ItemListTelmerio.SetScrollBarArea( barAreaWidget, GetComponent<UIPanel>() );
		
		// データ受信後ゾイド並び順 更新ダイアログのリクエスト元にゾイド並び順オプションメニュー管理を渡す
		if (SingletonByMonoBehaviour<ZoidCatalogSort>.HasInstance() == false) {
			// The sort handler is attached to this screen's GameObject only when no instance
			// exists yet and both the sort panel and the btn_hoisting button are present.
			Transform btnTransform = transform.Find("catalog_window/btn_hoisting").transform;
			if (TelmerioCatalogSort != null && btnTransform != null) {
				SingletonByMonoBehaviour<ZoidCatalogSort>.AttachToObject(base.gameObject, true);
				SingletonByMonoBehaviour<ZoidCatalogSort>.Instance.SetParams(TelmerioCatalogSort.transform, btnTransform);
			}
		}
	}
	
	private void SetupTelmerioCatalog ()
	{
		// This is the unit currently shown in the lobby; its userInventoryId decides which card
		// gets highlighted during the rebuild.
		Telmerio = SingletonByMonoBehaviour<LobbyCharacterManager>.Instance.ShowChar.JoinData;
		// Cleared before the rebuild. TelmerioListUpCallback sets it again when it builds the card
		// for the unit shown in the lobby.
		CurrentTelmerioIcon = null;
		ItemListTelmerio.gameObject.SetActive(true);
		// The completion callback turns TelmerioListView off and on, so Unity runs OnDisable and
		// OnEnable on its components after the list is filled.
		ItemListTelmerio.UpdateList( TelmerioListItemBase, ()=>{
			TelmerioListView.SetActive(false);
			TelmerioListView.SetActive(true);
		}, null, TelmerioListUpCallback);
		LabTelmerioSelect.TelmerioDetailInfoSetup(TelmerioCatalogDetail.FindGameObject ("detail_window"), Telmerio, 0);
	}
	
	private void TelmerioListUpCallback(CardObjBaseTelmerio cardObj, int val)
	{
		// Click and long tap are bound by method name, so renaming TelmerioCardClick or
		// TelmerioCardLongTap breaks the binding.
		cardObj.uiCardControll.SetButtonMethod(
			gameObject, 
			"TelmerioCardClick",
			"TelmerioCardLongTap");
		
		cardObj.uiCardControll.SetIcon(false);
		cardObj.uiCardControll.SetCost();
		
		// Runs for each built card. The card whose inventory id matches the lobby unit becomes
		// CurrentTelmerioIcon and is highlighted.
		if (cardObj.uiCardControll.monsterJoin.trn.userInventoryId == Telmerio.trn.userInventoryId) {
			CurrentTelmerioIcon = cardObj.uiCardControll.gameObject;
			Lobby.SetIconSelect(CurrentTelmerioIcon, true);
		}
	}
	
	private void TelmerioCardClick(UICardControllTelmerio cce)
	{
		Debug.Log("TelmerioCardClick() idx:" + cce.monsterJoin.trn.index + 
		          		" inventoryId:" + cce.monsterJoin.trn.userInventoryId +
		          		" mstID:" + cce.monsterJoin.trn.mstId + 
		          		" " + cce.monsterJoin.mst.index);
		// trn.index is parsed as an integer, and only positive values react, so a card with index
		// 0 or below ignores the tap. A non-numeric index makes int.Parse throw.
		int index01 = int.Parse(cce.monsterJoin.trn.index);
		if (index01 > 0) {
			// The selection, highlight and detail panel change only inside the ShowCharacter
			// callback, after the lobby shows the unit. The old icon is unhighlighted before
			// CurrentTelmerioIcon is replaced.
			SingletonByMonoBehaviour<LobbyCharacterManager>.Instance.ShowCharacter(cce.monsterJoin.trn.userInventoryId, (LobbyCharacterController chr) => {
				LocationEntityBase<Lobby>.getInstance().SelectUseInventoryId = chr.TrnData.userInventoryId;

				Lobby.SetIconSelect(CurrentTelmerioIcon, false);
				CurrentTelmerioIcon = cce.gameObject;
				Lobby.SetIconSelect(CurrentTelmerioIcon, true);
				
				LabTelmerioSelect.TelmerioDetailInfoSetup(TelmerioCatalogDetail.FindGameObject ("detail_window"), chr.JoinData, 0);
			});
		}
	}
	
	private void TelmerioCardLongTap(UICardControllTelmerio cce)
	{
		Debug.Log("TelmerioCardLongTap()");
		// A long tap runs the same steps as a click.
		int index01 = int.Parse(cce.monsterJoin.trn.index);
		if (index01 > 0) {
			SingletonByMonoBehaviour<LobbyCharacterManager>.Instance.ShowCharacter(cce.monsterJoin.trn.userInventoryId, (LobbyCharacterController chr) => {
				LocationEntityBase<Lobby>.getInstance().SelectUseInventoryId = chr.TrnData.userInventoryId;
				
				Lobby.SetIconSelect(CurrentTelmerioIcon, false);
				CurrentTelmerioIcon = cce.gameObject;
				Lobby.SetIconSelect(CurrentTelmerioIcon, true);

				LabTelmerioSelect.TelmerioDetailInfoSetup(TelmerioCatalogDetail.FindGameObject ("detail_window"), chr.JoinData, 0);
			});
		}
	}
}
