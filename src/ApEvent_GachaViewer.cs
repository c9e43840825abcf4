/*
 * Drives a gacha preview screen: one "try" button repeatedly draws from the selected gacha, writes
 * the accumulated log into a dialog and auto-sells cards beyond a kept count, while Update
 * drag-scrolls a held list. A run starts in Event_Select_Try, which adds a
 * LoadJsons_GachaMainDebug component in GachaPreview_try. Its result or warning callback leads to
 * LoopFlag, which either starts the next draw or, once the try flag is cleared, finishes and runs
 * SaleWait. SaleCard_Result re-enters LoopFlag, so selling and drawing alternate until the try
 * flag is turned off. The GachaViewer location instance holds the shared flags, ID, counts and
 * log.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

internal class APEvent_GachaViewer : AttachPrefabEvent_Base
{
	GameObject LogText;
	/// <summary>
	/// Static so every instance's GachaIdUpdata writes to the label of the one object named
	/// "GachaID"; until that object has run Start it stays null.
	/// </summary>
	private static GameObject GachaIdText;//ガチャID編集用テキスト

	private bool isApiError = false;
	private bool finishFlag = false;

	[SerializeField]
	private GameObject isScrolling;

	private Transform rootObject
	{
		get {
			return LocationEntityBase<GachaViewer>.getInstance ().gameObject.GetComponentInChildren<UIPanel> ().transform;
		}
	}

	void Attach_Message_Label( VALVORIASendMessageTelegram args )
	{
	}

	void Start()
	{
		//インスタンス取得
		if (LocationEntityBase<GachaViewer>.getInstance ()) {
			//初期化が行われていなければ初期化
			if (!LocationEntityBase<GachaViewer>.getInstance ().InitFlag) {
				LocationEntityBase<GachaViewer>.getInstance ().InitFlag = false;
				// Init runs only when the viewer reports InitFlag as false, so each button's Start
				// does not re-initialize a viewer that is already set up.
				LocationEntityBase<GachaViewer>.getInstance ().Init ();
			}
		} else {
			Debug.LogError (" Not GachaViewerInstance ");
		}

		//ログインされていなければ操作不能に
		if(!ILoadJsonUserNlib<JsonData_OwnerProfile,UserProfile>.GetInstance() && gameObject.name == "try")   gameObject.SetActive(false);

		//UIオブジェクトの検索
		//ガチャID用入力
		if (gameObject.name == "GachaID")GachaIdText = gameObject;
	}

	//ガチャID更新(ガシャID用)
	void GachaIdUpdata()
	{
		if (LocationEntityBase<GachaViewer>.getInstance () != null) {
			GachaIdText.transform.GetComponent<UILabel> ().text = "ガシャID(選択) : " + LocationEntityBase<GachaViewer>.getInstance ().GachaID + " " + LocationEntityBase<GachaViewer>.getInstance().GachaName;
		}
	}

	//ダイアログの初期化（ログ用）
	void DailogUpData()
	{
		//ログ用表示オブジェクトの検索
		if(!LocationEntityBase<GachaViewer>.getInstance().Get_LogFlag() && GameObject.Find("dialog_message_text") != null){
			//インスタンス取得
			if (LocationEntityBase<GachaViewer>.getInstance ()) {
				// The dialog text object is looked up once; Change_LogFlag flips the viewer's log
				// flag so later calls skip the search until the flag is flipped back.
				LogText = GameObject.Find ("dialog_message_text");
				LocationEntityBase<GachaViewer>.getInstance ().Change_LogFlag ();
			} else {
				Debug.LogError ("No Instance (ダイアログ更新)");
			}
		}

		//ログデータがあればダイアログへ送る
		if (LocationEntityBase<GachaViewer>.getInstance () != null) {
			// Only the "try" instance copies the viewer's dialog text into the label; the scroll
			// view is then repositioned so the new text is shown from its start.
			if (gameObject.name == "try" && LogText!= null && LocationEntityBase<GachaViewer>.getInstance ().GetDialogText != null) {
				LogText.GetComponent<UILabel> ().text = LocationEntityBase<GachaViewer>.getInstance ().GetDialogText;
				LogText.GetComponent<UILabel> ().fontSize = 16;
				//スクロールリセット
				if (LogText.transform.parent != null) {
					if (LogText.transform.parent.GetComponent<UIScrollView>() != null) {
						LogText.transform.parent.GetComponent<UIScrollView> ().UpdatePosition ();
					} else {
						Debug.LogError("Null GetComponent<UIScrollView>()");
					}
				}
			}
		} else {
			Debug.LogError ("No instance (ダイアログ上書き)");
		}
	}

	void Update()
	{
		if (isScrolling && LocationEntityBase<GachaViewer>.getInstance ()) {
			//押されているUIが、マウスのあったUIと一致しているか?
			if(isScrolling.name == LocationEntityBase<GachaViewer>.getInstance().ObjectFlag){
				//ボタンを離した
				if(LocationEntityBase<GachaViewer>.getInstance().ScrollFlag){
					isScrolling.transform.localPosition = Vector3.zero;
					isScrolling = null;
					LocationEntityBase<GachaViewer>.getInstance ().SetScorllFlag();
				}else{
					//マウスの位置を取得
					Vector3 mousePos = Input.mousePosition;
					float scrollVal = 0;

					// Holding the pointer in the top fifth of the screen moves the list by -10 per
					// frame and in the bottom fifth by +10; elsewhere it stays still.
					if(mousePos.y > Screen.height*0.8f){
						scrollVal = -10;
					}else if(mousePos.y < Screen.height*0.2f){
						scrollVal = 10;
					}

					//系ラムダ式でスコープを変更
					var check = new System.Func<bool>( () =>
						{
							// The list is never left below y = 0: from y = 5, a step of -10 gives
							// -5, the second check fails and the position resets to zero.
							return isScrolling.transform.localPosition.y >= 0 ? true : false;
						}
					);

					//0以上の値なら
					if(check()){
						//移動処理 大きいリストを作らせて止まるようにする
						isScrolling.transform.localPosition += new Vector3(0, scrollVal,0);
						//再チェック
						if(!check()){
							//移動し過ぎていた場合に0に戻す
							isScrolling.transform.localPosition = Vector3.zero;
						}
					}
				}
			}else{//違うオブジェクトをドラッグ
				// When the pressed object is not the one held, the held list is reset and
				// released.
				isScrolling.transform.localPosition = Vector3.zero;
				isScrolling = null;
			}
		}
	}

	//スクロール入力の初期化
	void Event_Reset_Scroll()
	{
		if (LocationEntityBase<GachaViewer>.getInstance ()) {
			LocationEntityBase<GachaViewer>.getInstance ().SetScorllFlag ();
		}
	}

	//前に戻る
	void Event_Select_PrevScene()
	{
		BackGroundFrame.next_state = new LLState_BootFrame (true);
	}

	//カード検索入力用
	void Event_Load_Card_Input()
	{
		if (isScrolling != null) {
			isScrolling.transform.localPosition = Vector3.zero;
		}
		isScrolling = null;
	}

	//ガシャID入力用
	void Event_Load_GachaID_Input()
	{
		if (isScrolling != null) {
			isScrolling.transform.localPosition = Vector3.zero;
		}
		isScrolling = null;


		string idname = this.gameObject.GetComponentInChildren<UIPopupList>().value;
		// Debug.Log here is called with a format string and arguments, so it resolves to a Debug
		// type other than UnityEngine's.
		Debug.Log ("Event_Load_GachaID_Input : {0}, {1}", idname, name);

		//ガチャIDの分割
		string parseNum = idname.Substring (6);
		// The first three characters must parse as an integer, or int.Parse throws.
		string parseID = idname.Substring (0, 3);

		if (LocationEntityBase<GachaViewer> .getInstance ()) {
			//ガチャ名
			LocationEntityBase<GachaViewer> .getInstance ().GachaName = parseNum;
			//ガチャID
			LocationEntityBase<GachaViewer> .getInstance ().GachaID = int.Parse (parseID);
			//ガチャIDのテキスト更新
			GachaIdUpdata();
		}
	}

	void Event_Select_Try()
	{
		if (LocationEntityBase<GachaViewer>.getInstance ()) {
			if (LocationEntityBase<GachaViewer>.getInstance ().current == null) {
			}
		}
		
		// A second press while a run is active only clears the try flag; the loop then stops at
		// its next LoopFlag instead of being interrupted.
		if (LocationEntityBase<GachaViewer>.getInstance ().Get_TryFlag ()) {//実行中だったらキャンセル処理
			LocationEntityBase<GachaViewer>.getInstance ().Change_TryFlag ();
			//テキストを実行に
			gameObject.GetComponentInChildren<UILabel> ().text = "実行";
		}else if(LocationEntityBase<GachaViewer>.getInstance().havecard.Count >= LocationEntityBase<GachaViewer>.getInstance().maxinventry){
			// A new run is refused while the card count has reached the inventory limit.
			DialogController.setActive( new string[] { "エラー", "イベントリがいっぱいです。", "確認" }, () =>
				{
					DialogController.setActive ( false, null );
				}
			);
		} else {
			//フラグを切り替える
			LocationEntityBase<GachaViewer>.getInstance ().Change_TryFlag ();
			//テキストを実行中に
			gameObject.GetComponentInChildren<UILabel> ().text = "実行中";

			//全体の状態をリセット
			LocationEntityBase<GachaViewer>.getInstance ().Init_LoopCount ();
			LocationEntityBase<GachaViewer>.getInstance ().Init_CharaData ();

			//ダイアログの表示
			DialogController.setActive( new string[] { "ガチャ結果", "\n\n\n\n\n\n\n\n\n", "中断" }, () =>
				{
					//ダイアログの非アクティブで中断処理
					LocationEntityBase<GachaViewer>.getInstance().Change_LogFlag();
					//フラグを切り替える
					LocationEntityBase<GachaViewer>.getInstance().Change_TryFlag();
					//テキストを実行に
					gameObject.GetComponentInChildren<UILabel> ().text = "実行";
					DialogController.setActive( new string[] { "ガチャ結果", LocationEntityBase<GachaViewer>.getInstance().GetDialogText, "確認" }, () =>
						{
							//ダイアログの非アクティブで中断処理
							LocationEntityBase<GachaViewer>.getInstance().Change_LogFlag();
							DialogController.setActive ( false, null );
						}
					);
					DialogController.setActive ( false, null );
				}
			);
			StartCoroutine (GachaPreview_try ());
		}
	}

	IEnumerator GachaPreview_try()
	{
		// Any previous request component is removed before adding a new one, so only one draw
		// request and its callbacks live on this object at a time.
		var pre = gameObject.GetComponent<LoadJsons_GachaMainDebug>();
		if(pre)Destroy( pre );
		// Both flags are cleared for the new draw: isApiError would make GachaPreview_Result drop
		// its result, and finishFlag would stop SaleCard_Result from continuing the loop.
		if (isApiError)
			isApiError = false;
		if (finishFlag)
			finishFlag = false;

		var c = this.gameObject.AddComponent<LoadJsons_GachaMainDebug> ();
		if (LocationEntityBase<GachaViewer>.getInstance ()) {
			//ガチャID取得
			c.gacha_type = LocationEntityBase<GachaViewer>.getInstance().GachaID;
			//ガチャ実行
			c.onFinish = GachaPreview_Result;
			c.onWarning = GachaPreview_Warning;
		} else {
			Debug.LogError ("読み込みエラー ガチャID取得できません");
		}
		yield return true;
	}
	void GachaPreview_Warning(LoadJsons_GachaMain.DataStatus status)
	{
		// Set first so that a result arriving for this same draw is ignored.
		isApiError = true;

		switch(LoadJsons_GachaMainDebug.WariningProcess(status))
		{
			//エラー中断
			case LoadJsons_GachaMainDebug.ErrorPatrn.exit:
			// Clearing the try flag makes LoopFlag take its finishing branch instead of drawing
			// again.
			LocationEntityBase<GachaViewer>.getInstance().Change_TryFlag();
			StartCoroutine(LoopFlag());
			break;
			//チケット追加
			case LoadJsons_GachaMainDebug.ErrorPatrn.ticket:
			StartCoroutine(AddTicket());
			break;
			//売却せずに続行
			case LoadJsons_GachaMainDebug.ErrorPatrn.sell:
			MonsterManager.Reload(false);//(bool全カードの読み込み)
			// SaleWait then sells the surplus cards, and the sale callback resumes the loop.
			StartCoroutine(SaleWait());
			break;
		}
	}

	void GachaPreview_Result(GachaMainResult val)
	{
		if (isApiError)return;

		//インスタンス取得
		if (LocationEntityBase<GachaViewer>.getInstance ()) {
			//APIコール用にハッシュ値を初期化
			LocationEntityBase<GachaViewer>.getInstance().HashCode = ILoadJsonUserNlib<JsonData_AllUserDataList,AllUserDataList>.GetInstance().GetHashCode();
			//実行記録
			LocationEntityBase<GachaViewer>.getInstance ().LogDataManagement (DialogCallback);
			//連続実行のために毎回初期化
			LocationEntityBase<GachaViewer>.getInstance ().LoopCount = 1;
		}
		// LoopFlag either starts the next draw or, when the run was stopped, finishes it.
		StartCoroutine (LoopFlag ());
	}
	public void DialogCallback()
	{
		DailogUpData();
	}

	IEnumerator SaleWait()
	{
		// Waits one frame at a time until user data exists, is a different object from the one
		// recorded in HashCode, and has finished loading.
		while(
					!ILoadJsonUserNlib<JsonData_AllUserDataList,AllUserDataList>.GetInstance()
				|| ILoadJsonUserNlib<JsonData_AllUserDataList,AllUserDataList>.GetInstance().GetHashCode() == LocationEntityBase<GachaViewer>.getInstance().HashCode
				|| !ILoadJsonUserNlib<JsonData_AllUserDataList,AllUserDataList>.GetInstance().isLoaded()
			)
		{
			yield return true;
		}

		int count = 0;
		List<int> saleids = new List<int>();
		//格納直後のデータを参照するために必ずリスナーの後に参照する
		var mjs = MonsterManager.JoinOfHaving().ToList();

		foreach(var items in mjs)
		{
			count++;
			//売却判定
			if(LocationEntityBase<GachaViewer>.getInstance() && LocationEntityBase<GachaViewer>.getInstance().CardCount < count && count <= mjs.Count ) {
				saleids.Add (items.trn.userInventoryId);
			}
		}
		Debug.Log("<color=#fff000>売却配列 : {0}</color>",saleids.Count);
		// Nothing is sold when no card exceeds the kept count.
		if (saleids.Count > 0) {
			StartCoroutine (SaleCard(saleids.ToArray()));
		}
		//売却終了
		yield return true;
	}

	/// <summary>
	/// Replaces any earlier sell component so only one sale request is active, then hands it the
	/// inventory IDs to sell.
	/// </summary>
	IEnumerator SaleCard(int[] sale_inventory_ids) {
		var pre = gameObject.GetComponent<LoadJsons_SellInventory>();
		if( pre ) Destroy( pre );
		var sellInventory = this.gameObject.AddComponent<LoadJsons_SellInventory>();
		//通信終了イベントに売却後のカード削除を設定（台数を減らす事で動作変化）
		sellInventory.onFinish = SaleCard_Result;
		//売却IDを渡して売却開始
		sellInventory.inventory_ids.Clear();
		sellInventory.inventory_ids.AddRange(sale_inventory_ids);

		yield return true;
	}

	//通信終了イベントにしているので失敗時やエラー時に画面の動きがスリープを中断して動かしだすので
	//通信終了検知をフラグにする
	void SaleCard_Result(SellInventoryResult result) {
		// After a finished run, LoopFlag has already set finishFlag and started the last SaleWait,
		// so this sale result does not restart the loop.
		if(!finishFlag)StartCoroutine(LoopFlag());
	}

	//連続実行の終了検知
	IEnumerator LoopFlag() {
		//インスタンスがあるか?
		if (LocationEntityBase<GachaViewer> .getInstance ()) {
			//繰り返しフラグはどうか
			if (LocationEntityBase<GachaViewer> .getInstance().Get_TryFlag ()) {
				//ガチャの再実行処理
				LocationEntityBase<GachaViewer>.getInstance().DebugGC();
				StartCoroutine (GachaPreview_try ());
			} else {
				// Marks the run as ended so the sale started below does not continue the loop
				// through SaleCard_Result.
				finishFlag = true;
				//実行終了
				//マスターカードからの余剰データを削除しているが、SaleWaitでグレーアウトしているのでPopupListにも反映させる
				MonsterManager.Reload(false);
				LocationEntityBase<GachaViewer>.getInstance().DebugGC();
				//自動売却は可能か?
				StartCoroutine (SaleWait());
				yield return true;
			}
		}
	}

	/// <summary>
	/// Continues the loop just as a normal result would, with no further ticket handling.
	/// </summary>
	IEnumerator AddTicket()
	{
		StartCoroutine(LoopFlag());
		yield return true;
	}
}
