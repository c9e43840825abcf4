/*
 * Runs the mission list screen through a MissionListStep state machine that updateControll
 * advances every frame. In ListView, a requestList flag on the lobby state leads to
 * ReqGetMissionList. That step adds a LoadJsons_GetMissionList whose onFinish calls
 * SetMissionListData, which starts a coroutine. The coroutine filters the server data against
 * master MissionDetail entries for the current missiontype, sorts it, and builds or reuses row
 * objects. Afterward the step goes through SettingList and WaitReposition back to ListView. Reward
 * claims are accepted only in ListView and move the step to WaitReceiptReward. Their callback
 * reloads the profile and shows a dialog whose button either returns to ListView or requests the
 * list again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

/// <summary>
/// ミッションリスト制御クラス.
/// </summary>
public class MissionList : UIControllBase, IPanelVertexLimitet
{
	/// <summary>
	/// ミッションリスト制御オペレータ.
	/// </summary>
	public enum MissionListStep {
		/// <summary>
		/// WaitGetMissionList and WaitReceiptReward have no case in updateControll, so they hold
		/// until a callback or dialog button changes the step.
		/// </summary>
		ReqGetMissionList,		//!< ミッションリストデータ要求.
		WaitGetMissionList,		//!< ミッションリストデータ応答待ち.
		WaitReceiptReward,		//!< ミッション報酬受け取り応答待ち.
		SettingList,			//!< 設定.
		WaitReposition,			//!< 配置待ち.
		ListReset,				//!< リスト再取得.
		ListView,				//!< リスト表示.
		ListWait,				//!< サービスストップ等待機
	};
	public MissionListStep missionListStep;			//!< 状態制御.


	public UIPanel listPanel;				//!< リストパネル
	public UIGrid listGrid;					//!< グリッド
	/// <summary>
	/// Rows by list position. They are reused across rebuilds, and rows beyond the current data are
	/// hidden rather than destroyed.
	/// </summary>
	[SerializeField] List<MissionListItem> items;
	[SerializeField] LoadJsons_GetMissionList ljGetMissionList;
	/// <summary>
	/// Set by OnDataStatus and read by OnResetList to choose the failure or success dialog.
	/// </summary>
	[SerializeField] bool bReceivesFailure;

	/// <summary>
	/// The filtered, sorted server entries currently shown, and the source for ReceiptRewardAll.
	/// </summary>
	[SerializeField] List<MissionDetailData> missionListData;
	[SerializeField] UIScrollView scrollview;

	[SerializeField] Transform item_00;
	[SerializeField] Transform item_01;
	[SerializeField] Transform item_02;

	/// ミッション通常NEWマーク.
	[SerializeField] UISprite item00NewFlag;
	/// ミッションスペシャルNEWマーク.
	[SerializeField] UISprite item01NewFlag;
	/// ミッションイベントNEWマーク.
	[SerializeField] UISprite item02NewFlag;

	[SerializeField] bool IsInitListFinished;					//!< ミッションタイプタブ選択

	/// <summary>
	/// Handle of the running list build, so a new build can stop the previous one.
	/// </summary>
	Coroutine lastCreateListItemCoroutine;

	/// <summary>
	/// ミッションタイプ情報へのアクセッサ
	/// </summary>
	[SerializeField] public static MissionDetail.MissionType missiontype
	{
		// Falls back to normal when no Lobby instance exists. In that case the setter discards the
		// value.
		get { return ! LocationEntityBase<Lobby>.getInstance() ? MissionDetail.MissionType.normal : LocationEntityBase<Lobby>.getInstance().missiontype; }
		set { if ( LocationEntityBase<Lobby>.getInstance() ) { LocationEntityBase<Lobby>.getInstance().missiontype = value; } }
	}

	/// <summary>
	/// ミッション報酬を受け取る.
	/// <param name="data">							ミッションデータ		</param>
	/// <param name="RewardName">					報酬内容				</param>
	/// </summary>
	public void ReceiptReward(MissionDetailData data, string RewardName)
	{
		// 待機
		if ( missionListStep != MissionListStep.ListView ) { return; }

		// クリアチェック
		if ( data.status != MissionDetailData.MissionStatus.Cleared ) { return; }

		// 受け取り実行.
		LoadJsons_ReceiptMissionReward ljReceiptMissionReward = gameObject.AddComponent<LoadJsons_ReceiptMissionReward>();
		// Round-tripping through int.Parse normalizes the index text, so "007" becomes "7". A
		// non-numeric index throws.
		ljReceiptMissionReward.mission_detail_id = int.Parse(data.index).ToString();
		ljReceiptMissionReward.reward_name = RewardName;
		ljReceiptMissionReward.onFinish = OnResetList;
		ljReceiptMissionReward.onDataStatus = OnDataStatus;
		// 受け取り途中状態へ更新.
		bReceivesFailure = false;
		// Leaving ListView blocks further claims until the dialog button in OnResetList sets a
		// step again.
		missionListStep = MissionListStep.WaitReceiptReward;
	}

	/// <summary>
	/// 報酬の受け取りができるミッションの報酬をすべて受け取る
	/// </summary>
	public void ReceiptRewardAll() 
	{
		// 待機
		if ( missionListStep != MissionListStep.ListView ) { return; }

		// 受け取り可能なミッション
		List<MissionDetailData> missionReceiptableData = missionListData.Where( c => c.status == MissionDetailData.MissionStatus.Cleared ).ToList();
		// Nothing is sent when no mission is in the Cleared state.
		if( missionReceiptableData.Count == 0 ) { return; }

		// 受け取り実行.
		LoadJsons_ReceiptMissionReward ljReceiptMissionReward = gameObject.AddComponent<LoadJsons_ReceiptMissionReward>();
		// All claimable ids go in one request joined by "*", so indices 3 and 5 become "3*5".
		// Their reward texts are joined by newlines for the result message.
		ljReceiptMissionReward.mission_detail_id = string.Join( "*", missionReceiptableData.Select( c => c.index.ToString() ).ToArray() );
		ljReceiptMissionReward.reward_name = string.Join( "\n",
		                                                  missionReceiptableData.Select( c => MissionDetailGetter.GetMissionDetail( c.index ).reward ).ToArray() );
		ljReceiptMissionReward.onFinish = OnResetList;
		ljReceiptMissionReward.onDataStatus = OnDataStatus;
		// 受け取り途中状態へ更新.
		bReceivesFailure = false;
		missionListStep = MissionListStep.WaitReceiptReward;
	}

	/// <summary>
	/// パネルの最大値固定.
	/// </summary>
	void UIPanelStatic(bool value)
	{
	}

	/// <summary>
	/// リストの再配置.
	/// </summary>
	void UIReposition()
	{
		// With sorting None the grid does not reorder rows by name, so the order built by the
		// coroutine is kept.
		listGrid.sorting = UIGrid.Sorting.None;
		listGrid.onReposition = OnRepositionGrid;
		listGrid.repositionNow = true;
		listGrid.Reposition();
	}

	/// <summary>
	/// Registered as the grid's onReposition callback and does nothing when called.
	/// </summary>
	void OnRepositionGrid()
	{
		// 配置終了の割込み用.
	}

	/// <summary>
	/// リストのスクロールパネルのリセット.
	/// </summary>
	void UIUpdateposition(bool isResetPosition = false)
	{
		// Recalculates the scroll bounds, and when asked also scrolls back to the start position.
		scrollview.UpdatePosition();
		if (isResetPosition == true)
		{
			scrollview.ResetPosition();
		}
	}

	/// <summary>
	/// no_reward and received_reward both count as failure, and any other status counts as success.
	/// </summary>
	void OnDataStatus(int status)
	{
		switch ((LoadJsons_ReceiptMissionReward.DataStatus)status)
		{
		case LoadJsons_ReceiptMissionReward.DataStatus.no_reward:
			// 報酬をもらえなかった.
			bReceivesFailure = true;
			break;
		case LoadJsons_ReceiptMissionReward.DataStatus.received_reward:
			// 報酬を受取済み.
			bReceivesFailure = true;
			break;
		default:
			// 報酬を正常に受け取れた.
			bReceivesFailure = false;
			break;
		}
	}

	/// <summary>
	/// ミッション完了処理後のリスト再取得処理.
	/// <param name="ljReceiptMissionReward">	報酬受け取りJsons処理情報	</param>
	/// </summary>
	void OnResetList(LoadJsons_ReceiptMissionReward ljReceiptMissionReward, string RewardName)
	{
		// The profile is reloaded before either dialog, whether the claim succeeded or not.
		OwnerProfileManager.Reload(OwnerProfileManager.reloadtype.ownerprofile_noitem);

		// テキストメッセージ表示用ウィンドウを開く
		if ( bReceivesFailure )
		{
			// The message text is comma-separated, and its third field becomes the button label.
			string[] message = Messages.get(transform, "MissionList.bReceivesFailure").Split(',');
			if ( message != null )
			{
				Dictionary<DialogController.selector, DialogController.Customize> setting
					= new Dictionary<DialogController.selector, DialogController.Customize>
				{
					{ 
						DialogController.selector.positive, new DialogController.Customize()
						{ 
							text = message[2],
							action = () => {
								DialogController.setActive(false);
								// A failed claim returns to ListView without fetching the list
								// again.
								missionListStep = MissionListStep.ListView;
							}
						}
					},
				};
				DialogController.setActive(message, setting, DialogRequestManager.Request.RequestType.message);
			}
			return;
		}

		// テキストメッセージ表示用ウィンドウを開く.
		string[] arr = Messages.get(transform, "MissionList.Release", RewardName).Split(',');
		if ( arr != null )
		{
			Dictionary<DialogController.selector, DialogController.Customize> setting
				= new Dictionary<DialogController.selector, DialogController.Customize>
			{
				{ 
					DialogController.selector.positive, new DialogController.Customize()
					{ 
						text = arr[2],
						action = () => {
							DialogController.setActive(false);
							// A successful claim fetches the list again, so claimed missions show
							// their new status.
							missionListStep = MissionListStep.ReqGetMissionList;
						}
					}
				},
			};
			DialogController.setActive(arr, setting, DialogRequestManager.Request.RequestType.message);
		}
	}

	/// <summary>
	/// GameObjectのアイテムを返す.
	/// <param name="missino">	ミッション詳細マスターデータ	</param>
	/// </summary>
	GameObject getOriginItem(MissionDetail missino)
	{
		// day 7 or more uses item_01, days 1 to 6 use item_02, and anything lower uses item_00. A
		// mission with day 3 therefore gets item_02.
		if (missino.day >= 7)
		{// 特別↓.
			return item_01 ? item_01.gameObject : null;			//!< 特別アイテム.
		}
		if (missino.day >= 1)
		{// 通常↓.
			return item_02 ? item_02.gameObject : null;			//!< 通常アイテム.
		}
		return item_00 ? item_00.gameObject : null;			//!< イベントアイテム.
	}

	/// <summary>
	/// 新規にミッションを表示へ
	/// <param name="type">		ミッションタイプ	</param>
	/// </summary>
	public void SetMissionType( MissionDetail.MissionType type )
	{
		// Returns if the type is unchanged or both types are positive, since all positive types
		// share one tab. It also returns before the first ListView frame has set
		// IsInitListFinished.
		if( missiontype == type
		    || ((int)missiontype > 0 && (int)type > 0)
		    || !IsInitListFinished ) {
			return;
		}

		// While MissionTypeFree is set, the stored type is left as it is but the list is still
		// rebuilt, and the flag is then cleared.
		if( LocationEntityBase<Lobby>.getInstance() && !LocationEntityBase<Lobby>.getInstance().MissionTypeFree ) {
			// タイプ更新
			missiontype = type;
		}

		LocationEntityBase<Lobby>.getInstance ().MissionTypeFree = false;

		// リストを更新
		if (ILoadJsonUserNlib<JsonData_MissionList, MissionDetailData>.GetInstance()) {
			// Rebuilds from the data the loader already holds, without a new server request.
			SetMissionListData( ILoadJsonUserNlib<JsonData_MissionList, MissionDetailData>.GetInstance().GetAll() );
		}
		else {
			Debug.LogError("missing LoadJsons_GetMissionList.GetInstance()!");
		}
	}

	/// <summary>
	/// ミッション一覧項目追加処理未完了時
	/// スクリプト破棄時の停止処理用
	/// </summary>
	void SetMissionListData( Dictionary<string, MissionDetailData> dic ) 
	{
		// Stops an unfinished build so two coroutines never edit items at the same time.
		if( lastCreateListItemCoroutine != null ) {
			StopCoroutine( lastCreateListItemCoroutine );
		}

		lastCreateListItemCoroutine = StartCoroutine( SetMissionListDataCoroutine( dic, false ) );
	}

	/// <summary>
	/// 表示対象のミッションか判定.
	/// </summary>
	bool IsPeriodMission(MissionDetail m)
	{
		// 期間判定
		var inTimePeriod =
			! string.IsNullOrEmpty(m.end_date) && m.end_date_datetime.Ticks != 0
			? m.end_date_datetime > ParameterUserProfile.OwnerProfile.NowDateTime
			: true;

		// old shows non-normal types and expired missions. normal shows type 0 within its period.
		// Under campaign, any positive mission_type in period matches; for example, type 3 shows.
		// Any other tab needs an exact type match within the period.
		switch(missiontype) {
		case MissionDetail.MissionType.old:
			return
				m.mission_type < 0 // トレーニング以外
				|| !inTimePeriod; // ミッション期間外
		case MissionDetail.MissionType.normal:
			return 
				m.mission_type == 0 // 通常   
				&& inTimePeriod; // ミッション期間内
		default:
			return (
				(m.mission_type > 0 && missiontype == MissionDetail.MissionType.campaign ) // キャンペーンがセットされていれば、キャンペーンmission前置換.
				||
				m.mission_type == (int)missiontype
				)
				&& inTimePeriod // ミッション期間内
				;
		}
	}

	/// <summary>
	/// ミッションリスト項目を設定.
	/// <param name="dic">		ミッションリスト項目配列	</param>
	/// <param name="fromLoadJson">	インベントリ情報云々は置いといて、ロードジェイソンから来たか	</param>
	/// </summary>
	IEnumerator SetMissionListDataCoroutine( Dictionary<string, MissionDetailData> dic, bool fromLoadJson = true)
	{
		// Syncs the three tabs: index 0 for normal, 1 for any positive type, 2 for old. This is
		// skipped when fewer than three toggles exist.
		if(LocationEntityBase<Lobby_MissionList>.getInstance().toggleButtons.Count >= 3)
		{
			LocationEntityBase<Lobby_MissionList>.getInstance().toggleButtons[0].value = (missiontype == MissionDetail.MissionType.normal);
			LocationEntityBase<Lobby_MissionList>.getInstance().toggleButtons[1].value = ((int)missiontype > 0);
			LocationEntityBase<Lobby_MissionList>.getInstance().toggleButtons[2].value = (missiontype == MissionDetail.MissionType.old);
		}

		// Filtered master data. Entries are matched by Value.index below, but row details are
		// looked up by key, so a missing key falls back to an empty MissionDetail.
		var mst
			= ISettingGetter<LitJson.JsonData, MissionDetail>.GetAll()
			.Where( c => IsPeriodMission( c.Value ) )
			.ToDictionary( c => c.Key, c => c.Value );

		// LINQ's OrderBy is stable, so status becomes the primary key and the descending numeric
		// index breaks ties. Claimable missions come first, then uncleared, then received, each
		// with higher indices first.
		missionListData	
	      = dic.Values.Where( c => mst.Any( cc => cc.Value.index == c.index ) )
		   .OrderByDescending( c => int.Parse( c.index ) ).OrderBy( c => CheckMissionStatus( c ) ).ToList();
		UIUpdateposition(true);
		// Runs until both the data and the existing rows are covered, reusing row slots by
		// position.
		for (int index = 0;; index++)
		{
			bool isActive = index < missionListData.Count;
			bool isCreate = false;
			MissionDetailData data = missionListData.Count > index ? missionListData[index] : null;
			// A row with no data or no master entry uses an empty MissionDetail, which still picks
			// a template through getOriginItem.
			MissionDetail mstmission = data == null || !mst.ContainsKey( data.index ) ? new MissionDetail() : (mst[ data.index ]);

			if( mstmission == null ) {
			} else {
				// リスト要素が増えていたら追加/リスト要素のクラスが変わっていたら違うものを生成して変更する.
				if (items.Count <= index)
				{
					// 要素の追加.
					PanelVertexLimitet returnPanelVertex = PanelVertexLimitet.Create(this, getOriginItem(mstmission), listGrid.gameObject ,index);
					// The new row's component keeps its PanelVertexLimitet so the row can later be
					// toggled or destroyed through it.
					MissionListItem itemContainer = returnPanelVertex.item.AddComponent<MissionListItem>();
					itemContainer.panelVertex =returnPanelVertex;
					items.Add(itemContainer);
					isCreate = true;
				}
				else if (items[index]._missionDetail == null || items[index]._missionDetail.day != mstmission.day)
				{
					// 要素の置き換え.
					PanelVertexLimitet returnPanelVertex = PanelVertexLimitet.Create(this, getOriginItem(mstmission), listGrid.gameObject ,index);
					MissionListItem itemContainer = returnPanelVertex.item.AddComponent<MissionListItem>();
					itemContainer.panelVertex =returnPanelVertex;
					// The old row object is destroyed at once, and the new row is inserted at the
					// same index so positions stay aligned with the data.
					DestroyImmediate(items[index].panelVertex.gameObject);
					items.RemoveAt(index);
					items.Insert(index, itemContainer);
					isCreate = true;
				}
			}

			// Received missions keep their slot but are hidden. Statuses outside the three listed
			// leave the row as it was.
			if (isActive)
			{
				switch (data.status)
				{
				case MissionDetailData.MissionStatus.NotClear:
				case MissionDetailData.MissionStatus.Cleared:
					if( mstmission != null ) {
						items[index].SetMissionDetail(mstmission, data);
						items[index].panelVertex.systemWidgetEnabled = true;
					}
					break;
				case MissionDetailData.MissionStatus.Received:
					// A reused row is hidden without calling SetMissionDetail.
					items[index].panelVertex.systemWidgetEnabled = false;
					break;
				}
			}
			else
			{
				// Rows beyond the data count are hidden. With 5 entries and 8 rows, indices 5 to 7
				// are disabled.
				items[index].panelVertex.systemWidgetEnabled = false;
			}

			UIReposition();
			
			// 大量のインスタンス生成を行う時、UIScrollPanelのscronView.UpdateScrollbars();のUIEvent経由では応答なしの状態異常が発生する事が判明、ゆえに強制Invokeを装備.
			if (index % 20 == 0) { UIUpdateposition(); }
			
			// Ends once index + 1 reaches both counts. With no data and no rows, index 0 still
			// creates one row, hides it, then stops.
			if (missionListData.Count <= index + 1 && items.Count <= index + 1) 
			{ 
				// データと要素を全て処理したら終了.
				break; 
			}
			// Yields a frame only after creating a row, so updates to reused rows finish in the
			// same frame.
			if (isCreate)
			{
				yield return true;
			}

		}
		UIUpdateposition();
		UIReposition();


		// Runs as its own coroutine so this build can finish while the dialog waits for the screen
		// mask.
		if ( missionListData.Count <= 0 ) {
			// リストが空の場合、メッセージ表示
			StartCoroutine( OpenListEmptyWindow() );
		}


		// The step then passes through SettingList and WaitReposition, taking one update frame
		// each before reaching ListView.
		missionListStep = MissionListStep.SettingList;
		lastCreateListItemCoroutine = null;
	}


	/// <summary>
	/// ミッションリストパネルを設定.
	/// <returns>	ミッションリストパネル情報	</returns>
	/// </summary>
	public  UIPanel GetUiPanel()
	{
		return listPanel;
	}
	
	
	/// <summary>
	/// ミッションリストのソート用優先順番へ変換.
	/// <param name="data"> ミッションリストデータ </param>
	/// <returns>			int型の優先順位値     </returns>
	/// </summary>
	int CheckMissionStatus(MissionDetailData data)
	{
	    // Sort key that puts Cleared first (1), then NotClear (2), then Received (3), with any
	    // other status last (4).
	    switch (data.status)
	    {
	        case MissionDetailData.MissionStatus.NotClear:
	            return  2;
	        case MissionDetailData.MissionStatus.Cleared:
	            return  1;
	        case MissionDetailData.MissionStatus.Received:
	            return  3;
	    }
	    return 4;
	}

	IEnumerator OpenListEmptyWindow()
	{
		// Waits each frame until the screen mask is hidden before opening the dialog.
		while( ScreenMaskController.getInstance().gameObject.activeSelf ) {
			yield return true;
		}
		// The first two comma-separated fields go to DialogController.setActive, and the third
		// labels the button.
		string[] message = Messages.get( LocationEntityBase<BackGroundFrame>.getInstance().transform, "MissionList.NoMission" ).Split(',');
		Dictionary<DialogController.selector, DialogController.Customize> setting
			= new Dictionary<DialogController.selector, DialogController.Customize>
		{
			{ 
				DialogController.selector.positive, new DialogController.Customize()
				{ 
					text = message[2],
					action = () => {
						DialogController.setActive( false );
					}
				}
			},
		};
		DialogController.setActive(message[0], message[1], setting);
		yield break;
	}

	
	/// <summary>
	/// Awake制御
	/// </summary>
	protected override void awakeControll()
	{
		// Registers itself on the Lobby_MissionList instance when one exists.
		if ( LocationEntityBase<Lobby_MissionList>.getInstance() )
		{
			LocationEntityBase<Lobby_MissionList>.getInstance().missionlist = this;
		}

		// The row list starts empty, so the first build creates every row.
		items = new List<MissionListItem>();
		// item取得
		item_00 = getWidgetContainerTransform<UIButton>("btn_01");
		item_01 = getWidgetContainerTransform<UIButton>("btn_02");
		item_02 = getWidgetContainerTransform<UIButton>("btn_03");


		// NEWマークを取得
		item00NewFlag = item_00.GetComponentFromTarget<UISprite> ("new", false, true);
		item01NewFlag = item_01.GetComponentFromTarget<UISprite> ("new", false, true);
		item02NewFlag = item_02.GetComponentFromTarget<UISprite> ("new", false, true);
		
		Transform charaTransform = transform.FindChild("chara");
		if( charaTransform != null )
		{
			//pilotKind	パイロットマスターIDが、そのまま画像IDと紐付く
			string pilotKind = "10";
			UtilityUI.SetMstPilotIcon(charaTransform.GetComponent<UISprite>(), pilotKind, 1);

			Transform transformPlarts = charaTransform.FindChild("chara_parts");
			if ( transformPlarts != null )
			{
				UtilityUI.SetMstPilotPartsIcon(transformPlarts.GetComponent<UISprite>(), pilotKind, 1);
			}
		}
		// Starts in the list step, where the screen's state asks for the list (requestList).
		missionListStep = MissionListStep.ListView;

	}

	/// <summary>
	/// Update制御
	/// </summary>
	protected override void updateControll()
	{
		// NewMarkの表示を更新
		if (
			ParameterUserProfile.OwnerProfile != null && 
			item00NewFlag != null &&
			item01NewFlag != null
		) {
			// Only the first two NEW marks are updated here, from the profile's clear flags.
			UserProfile of = ParameterUserProfile.OwnerProfile;

			if( of.IsClearNormalMission ) {
				// NEWマーク表示
				item00NewFlag.SetActive( true );
			} else {
				// NEWマーク非表示
				item00NewFlag.SetActive( false );
			}

			if( of.IsClearSpecialMission ) {
				// NEWマーク表示
				item01NewFlag.SetActive( true );
			} else {
				// NEWマーク非表示
				item01NewFlag.SetActive( false );
			}
		}

	    switch (missionListStep)
	    {// メインループ.
	        case MissionListStep.ReqGetMissionList:
			{
				// Removes any earlier loader before adding a new one. The new loader's onFinish
				// calls SetMissionListData.
				if ( ljGetMissionList != null ) {
					Destroy ( ljGetMissionList );
				}
					ljGetMissionList = gameObject.AddComponent<LoadJsons_GetMissionList>();
					ljGetMissionList.onFinish = SetMissionListData;
					missionListStep = MissionListStep.WaitGetMissionList;
			}
				break;
	        case MissionListStep.SettingList:
				missionListStep = MissionListStep.WaitReposition;	// リポジション待ち.
	            break;
			case MissionListStep.WaitReposition:
				missionListStep = MissionListStep.ListView;	// リストの表示状態へ
				break;
	        case MissionListStep.ListView:
				if ( LocationEntityBase<BackGroundFrame>.getInstance() )
				{
					LLState_Lobby_MissionList state = 
						LocationEntityBase<BackGroundFrame>.getInstance().getAdditionStateInstance<LLState_Lobby_MissionList>();
					if ( state != null )
					{
						if ( state.requestList )
						{
							missionListStep = MissionListStep.ReqGetMissionList;
							state.requestList = false;
						}
					}
					// Set on the first ListView frame where a BackGroundFrame exists. Until then
					// SetMissionType ignores requests.
					IsInitListFinished = true;
				}
	            break;
	        // Holds the machine idle; no branch here leaves this step.
	        case MissionListStep.ListWait:
	            break;
	    }
	}
}
