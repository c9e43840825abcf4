// ------------------------------------------------------
//
//  attach event of [ APEvent_PlayerGuide ] 
//
//
// ------------------------------------------------------

#define EXTEND_COMMAND_ENABLE

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

public class APEvent_PlayerGuide : AttachPrefabEvent_Base
{
	public static int  mMaxPage = 0; // 登録ページ数
	public static int  mCurrentPage = 0; // 現在のページ数
	public	 static PlayerGuideItemContainer mCurrentObj = null;
	private static string mCurrentCode = null;

	[UnityEngine.ContextMenu("Touch [Call>Touch2NextPage] ")]
	void playParameterName(){
		Touch2NextPage();
	}

	/* ------------------------------------------------------
	 * get name of "playerguide" attribute value
	 */
	public static string getIndexName( Transform trn )
	{
		if( trn == null) { return string.Empty;}

		var	tmp = UriPrefabs.getConfigure( trn , "/*");
		if ( tmp == null ){ return string.Empty; }
		return MyXmls.XmlAttributeValue( tmp , LoaderSetting.XmlKeys.playerguide.ToString() );
	}

	[SerializeField]
	public	 static List<PlayerGuideItemContainer> mObjList = null;
	private static bool mIsMoving = false;
	private static bool mIsAddPage = false;
	private static LoadPrefabs mGuideReadPrefab = null;
	private static Action mEndAction = null;
	private static bool read2PushOk = false;
	private static bool readWaitFlag = false;

	/* ------------------------------------------------------
	 * PlayerGuide save status get/set
	 */
	public static List<PlayerGuideData> mSaveWork {
		set{
			var aSave		    = new SavePlayerGuideData();
			aSave.mBuff			= value.ToArray();
			LocationDefault<BackGroundFrame>.getSaveInstance().Store(aSave);
		}
		get {
			var data = LocationDefault<BackGroundFrame>.getSaveInstance().Read<SavePlayerGuideData>();
			if( data == null ) { return new List<PlayerGuideData>();}
			var result = data.mBuff.ToList();
			return result;
		}
	}
	
	public static GameObject mRootObj {set;get;}

	public static bool _isExecLock = false;
	public static bool isExecLock {
		get{ return _isExecLock;}
		set{ _isExecLock = value;}
	}

	/* ------------------------------------------------------
	 * EntryPoint
	 * 
	 * 初期化
	 */
	public static void InitialList()
	{
		if (mObjList == null) {
			mObjList = new List<PlayerGuideItemContainer> ();
		}
		mObjList.Clear ();
		mMaxPage = 0;
		mCurrentPage = 0;	
	}

	/* ------------------------------------------------------
	 * EntryPoint
	 * 
	 * リストへ新規プレイヤーガイドオブジェクトを追加し、ページ数を足す
	 */
	public static void AddList( PlayerGuideItemContainer guide  )
	{
		if (mMaxPage == 0) {
			guide.ViewGuide ();
			mCurrentObj = guide;
		} else {
			guide.HideGuide();	
		}
		mObjList.Add(guide );
		mMaxPage++;
	}

	private static bool mOnClickMove = false;

	/* ------------------------------------------------------
	 * EntryPoint
	 *
	 * メッセージページをスキップする上げ以下要素を行う
	 * ・メッセージカードのスキップ
	 * ・メッセージ送りが出来たら必要な情報を送り終了
	 * 
	 * <return>nodata</return>
	 */
	public static System.Collections.IEnumerator coroutine_NextPage()
	{
		//----------------------------------------------------------------
		// では、メッセージタイプの終了待ちフラグが有効か判定 
		if(readWaitFlag && IsLoading()){
			read2PushOk = readWaitFlag = false;
			while(true){
				if (read2PushOk) {
					yield return new WaitForSeconds(0.2f);
					break;
				}
				yield return true;			
			}		
		}
		//----------------------------------------------------------------

		//----------------------------------------------------------------
		// タイプ中であれば、一気表示する.
		if( mCurrentObj.IsTypewriterActive){
			mCurrentObj.TypewriterFinish();
			mOnClickMove = false;
			yield break;
		}
		//----------------------------------------------------------------

		if (mMaxPage <= mCurrentPage) {
			mIsMoving = false;
			mOnClickMove = false;
			yield break;
		} 

		if (mCurrentObj != null) 
		{
			mCurrentObj.Dispose();
			mCurrentObj = null;
		}else {
			Debug.Log("---------------- [ coroutine_NextPage ] mObjList[0] is null !!");
		}

		if (mMaxPage > (mCurrentPage+1)) {
			mCurrentObj = mObjList[1];
			if (mCurrentObj != null) {
				 mCurrentObj.ViewGuide();
			} else {
				Debug.Log("---------------- [ coroutine_NextPage ] mObjList[1] is null !!");
			}
			mCurrentPage++;		// 加算
		} else {
			// 最終ページなので guideEnd を叩く為、coroutine_NextPage は叩かない。
			guideEnd (mCurrentCode,mMaxPage);
			mIsMoving = false;

			// mObjList[0]の終了処理実行
			if (mCurrentObj != null)
			{
				mCurrentObj.Dispose();
				mCurrentObj = null;
			}
		}

		// リスト削除
		mObjList.RemoveAt (0);
		
		mOnClickMove = false;
	}

	private void ToXml_SetCamera( VALVORIASendMessageTelegram args)
	{
		mRootObj = gameObject;
	}

	/* ------------------------------------------------------
	 * EntryPoint
	 * 
	 * パラメータを "メッセージ,コマンド" として受け取る。
	 *  ・"Label_explanation" の場合：PlayerGuideItemContainerを生成し、AddListでリストへ追加してメッセージを設定
	 *  ・コマンド指定がある場合    ：戦闘チュートリアル用のポーズ・入力状態を設定
	 */
	public void ToXml_Find( VALVORIASendMessageTelegram args)
	{
		// メッセージ設定
		var param = args.Parameter.Split(',');
		string message = null;
		string command = null;
		if( param.Length > 0){
			message = param[0];
		}
		if( param.Length > 1){
			command = param[1];
		}

		// リストへ追加
		if (args.gameObject.name == "Label_explanation") {
			PlayerGuideItemContainer guideItem = new PlayerGuideItemContainer();
			guideItem.Initialize(args.gameObject);
			
			AddList(guideItem);
			if ((bool)guideItem.Label) {
				if (args.Parameter != null) {
					guideItem.Label.text = message;
				}
				// 次ページへ送るを許可する
				read2PushOk = true;
			}
		}

#if EXTEND_COMMAND_ENABLE
		//----------------------------------------------------------------
		// 戦闘チュートリアルの文章とコマンド読み込み
		if(string.IsNullOrEmpty(command)==false){
			Debug.Log("==== <color=#FF0040>[PlayerGuide : Battile Tutorial Command ]  => [{0}] </color> ====",command );

			switch (command) {
			case "PGB_Command_0_00":
				APEvent_QuestMainMenu.Change_BattlePause_Release();
				LocationEntityBase<QuestMainMenu>.getInstance().fieldInput = true;
				LocationEntityBase<QuestMainMenu>.getInstance().menuInput  = false;
				break;
			case "PGB_Command_0_01":
				break;
			case "PGB_Command_1_00":
				LocationEntityBase<QuestMainMenu>.getInstance().menuInput  = true;
				LocationEntityBase<QuestMainMenu>.getInstance().fieldInput = true;
				LocationEntityBase<QuestMainMenu>.getInstance().isNotChange = false;
				break;
			case "PGB_Command_1_01":
				APEvent_QuestMainMenu.Change_BattlePause_Release();
				LocationEntityBase<QuestMainMenu>.getInstance().fieldInput = true;
				LocationEntityBase<QuestMainMenu>.getInstance().isNotChange = false;
				break;
			case "PGB_Command_1_02":
				APEvent_QuestMainMenu.Change_BattlePause_Set();
				LocationEntityBase<QuestMainMenu>.getInstance().fieldInput = false;
				LocationEntityBase<QuestMainMenu>.getInstance().isNotChange = true;
				break;
			case "PGB_Command_1_03":
				LocationEntityBase<QuestMainMenu>.getInstance().menuInput  = true;
				LocationEntityBase<QuestMainMenu>.getInstance().fieldInput = true;
				LocationEntityBase<QuestMainMenu>.getInstance().isNotChange = false;
				break;
			case "PGB_Command_1_04":
				APEvent_QuestMainMenu.Change_BattlePause_Release();
				LocationEntityBase<QuestMainMenu>.getInstance().fieldInput = true;
				LocationEntityBase<QuestMainMenu>.getInstance().isNotChange = false;
				break;
			case "PGB_Command_1_05":
				APEvent_QuestMainMenu.Change_BattlePause_Set();
				LocationEntityBase<QuestMainMenu>.getInstance().fieldInput = false;
				LocationEntityBase<QuestMainMenu>.getInstance().isNotChange = true;
				break;
			case "PGB_Command_1_06":
				break;
			case "PGB_Command_2_Base":
				break;
			case "PGB_Command_2_Init":
				APEvent_QuestMainMenu.Change_BattlePause_Set();
				LocationEntityBase<QuestMainMenu>.getInstance().menuInput = true;
				LocationEntityBase<QuestMainMenu>.getInstance().fieldInput = false;
				LocationEntityBase<QuestMainMenu>.getInstance().isNotChange = true;
				break;
			case "PGB_Command_2_01":
				APEvent_QuestMainMenu.Change_BattlePause_Set();
				LocationEntityBase<QuestMainMenu>.getInstance().isNotChange = true;
				break;
			case "PGB_Command_2_00":
				LocationEntityBase<QuestMainMenu>.getInstance().menuInput  = true;
				LocationEntityBase<QuestMainMenu>.getInstance().fieldInput = true;
				LocationEntityBase<QuestMainMenu>.getInstance().isNotChange = false;
				break;
			case "PGB_Command_2_02":
				LocationEntityBase<QuestMainMenu>.getInstance().menuInput  = true;
				LocationEntityBase<QuestMainMenu>.getInstance().fieldInput = false;
				LocationEntityBase<QuestMainMenu>.getInstance().isNotChange = false;
				break;
			case "PGB_Command_3_00":
				LocationEntityBase<QuestMainMenu>.getInstance().menuInput  = true;
				LocationEntityBase<QuestMainMenu>.getInstance().isNotChange = false;
				break;
			case "PGB_Command_3_01":
				LocationEntityBase<QuestMainMenu>.getInstance().menuInput  = true;
				LocationEntityBase<QuestMainMenu>.getInstance().isNotChange = false;
				break;
			case "PGB_Command_4_00":
				LocationEntityBase<QuestMainMenu>.getInstance().isNotChange = false;
				LocationEntityBase<QuestMainMenu>.getInstance().menuInput  = true;
				break;
			case "PGB_Command_4_01":
				LocationEntityBase<QuestMainMenu>.getInstance().menuInput  = true;
				LocationEntityBase<QuestMainMenu>.getInstance().isNotChange = false;
				break;
			}
		}
		//----------------------------------------------------------------
#endif

	}
	
	/* ------------------------------------------------------
	 * 名前を設定
	 */
	public void ToXml_SetTitle( VALVORIASendMessageTelegram args)
	{
		args.gameObject.GetComponent<UILabel>().text = args.Parameter;
	}

	/* ------------------------------------------------------
	 * アイコン差し替え
	 */
	public void ToXml_SetCharaImg( VALVORIASendMessageTelegram args)
	{
		var icon = args.gameObject.GetComponent<UISprite>();
		var parts= args.gameObject.FindDeep("chara_parts").GetComponent<UISprite>();

		UtilityUI.SetMstPilotIcon(icon, args.Parameter,1);
		UtilityUI.SetMstPilotPartsIcon(parts, args.Parameter,1);
	}

	/* ------------------------------------------------------
	 * クリックされた場合、次ページへ送る処理を実行
	 * ページが最大ページだと終了処理
	 */
	public void Event_Touch(){
		if (LocationEntityBase<PlayerGuide>.getInstance()) {
			LocationEntityBase<PlayerGuide>.getInstance().Call_NGUI_Touch();
		}
	}

	/* ------------------------------------------------------
	 * EntryPoint
	 * 
	 * ラベルをページジャンプさへ
	 */
	public static void Touch2NextPage()
	{
		// プレイヤーガイドが動いているか判定
		if (IsPlayerGuideExec () == false) {
			return;
		}
		// ラベルに進行を許可しているか判定
		if (mCurrentObj == null || mCurrentObj.IsViewOfLabel == false) {
			return;
		}		
		// ページ追加済みで、ページを移動中ではない時に次ページへ進める。
		if (mIsAddPage && !mOnClickMove) {
			mOnClickMove = true;
			if( PlayerGuide.CorutineRoot){
				PlayerGuide.CorutineRoot.StartCoroutine (coroutine_NextPage ());
			}
		}
	}

	//  プレイヤーガイドを終了済みとして保存
	public static void SetGuideSaveFlag(string aCode,int aMaxPage=1 ,bool aSaveFlag=true)
	{
		guideCreateFlagSave (aCode,aSaveFlag);
		guideSetFlagSave (aCode, aMaxPage);
	}

	public static Dictionary <string	,int > mResurrectionCodeDick = new Dictionary<string	,int >();
	public static int mResurrectionCodeCount = 0;

	public static void ResurrectionEntryCode( string aCode)
	{
		if (string.IsNullOrEmpty (aCode)) {
			return;
		}

		if (!mResurrectionCodeDick.ContainsKey (aCode)) {
			mResurrectionCodeDick.Add(aCode ,mResurrectionCodeCount++);
		}
	}

	public static bool ResurrectionFindCodeList(string aCode)
	{

		if (string.IsNullOrEmpty (aCode)) {
			return false;
		}

		return mResurrectionCodeDick.ContainsKey( aCode);
	}

	public static void ResurrectionRemoveCode( string aCode)
	{
		if (mResurrectionCodeDick.ContainsKey (aCode)) {
			mResurrectionCodeDick.Remove (aCode);
		}
	}

	public class ResumeStruct
	{
		public int step;
		public string name;
	};

	public static int SetHomeTutorialPlayerGuide(  )
	{
		var BattleResumeTable = new Dictionary<int, ResumeStruct>(){
			{  0, new ResumeStruct(){ step = 0, name = ".PGuide_BattleContainer" } },
			{  1, new ResumeStruct(){ step = 1, name = ".PGuide_BattleContainer2" } },
			{  2, new ResumeStruct(){ step = 2, name = ".PGuide_BattleContainer3" } },
			{  3, new ResumeStruct(){ step = 3, name = ".PGuide_Home_tutorial_00" } },
			{  4, new ResumeStruct(){ step = 4, name = ".PGuide_Home_tutorial_01" } },
			{  5, new ResumeStruct(){ step = 4, name = ".PGuide_Home_tutorial_02" } },
			{  6, new ResumeStruct(){ step = 4, name = ".PGuide_Home_tutorial_03" } },
			{  7, new ResumeStruct(){ step = 5, name = ".PGuide_Home_tutorial_04" } },
			{  8, new ResumeStruct(){ step = 5, name = ".PGuide_Home_tutorial_05" } },
			{  9, new ResumeStruct(){ step = 5, name = ".PGuide_Home_tutorial_06" } },
			{ 10, new ResumeStruct(){ step = 5, name = ".PGuide_Home_tutorial_07" } },
			{ 11, new ResumeStruct(){ step = 6, name = ".PGuide_Home_tutorial_08" } },
			{ 12, new ResumeStruct(){ step = 6, name = ".PGuide_Home_tutorial_09" } },
			{ 13, new ResumeStruct(){ step = 6, name = ".PGuide_Home_tutorial_10" } },
			{ 14, new ResumeStruct(){ step = 6, name = ".PGuide_Home_tutorial_11" } },
			{ 15, new ResumeStruct(){ step = 6, name = ".PGuide_Home_tutorial_12" } },
		};

		// テーブルから過去にクリアしているものをクリア済みに設定する。
		Action<int> ResetBattleResult = (int Step)=>{

			foreach( var item in BattleResumeTable ){
				if( item.Value.step <= Step) {
					SetGuideSaveFlag( item.Value.name);
				}
			}
		};


		if (IsHomeTutorial () == false) {
			return 0;
		}

		int resume = 0;
		if (Account.IsBattleContainer == true) {
			resume = 0;
		} else {
			if ( Account.IsBattleContainerUnLock == true) {
				resume = 2;
			}else {
				if( isClear(".PGuide_Home_tutorial_00") == false){
					resume = 3;
				}else{
					if (Account.IsLabTelmerioLevelup ) {
						resume = 4;
					} else if (Account.IsLabTelmerioPartsSet ) {
						resume = 5;
					} else if( Account.IsEndBattleTutorial_2 == true){
						resume = 6;
					}
				}
			}
		}
		ResetBattleResult (resume - 1);

		if ( resume != 6 && resume >= 4) {
			ResurrectionEntryCode(".PGuide_Home_tutorial_00");
		}

		foreach( var item in BattleResumeTable ){
			if( item.Value.step >= resume ) {
				ResurrectionEntryCode( item.Value.name);
			}
		}
		return resume;
	}

	public static void DbgNextOn(string aCode)
	{
	}

	public static void DbgSetList()
	{
	}

	public static bool isClear(string aCode)
	{
		if (ResurrectionFindCodeList (aCode) == true) {
			return false;
		}

		if (LocationEntityBase<OwnerProfileManager>.getInstance() && LocationEntityBase<OwnerProfileManager>.getInstance ().achieveStates != null &&  LocationEntityBase<OwnerProfileManager>.getInstance ().achieveStates.Contains (aCode)) {
			return true;
		}

		int idx = mSaveWork.FindIndex( (PlayerGuideData c)=>{ return c.mName == aCode;});
		if (idx == -1) {
			return false;
		}
		return mSaveWork [idx].mClear;
	}

	// プレイヤーガイドの開始処理
	public static void guideBegin( string aCode , bool aSave)
	{
		guideCreateFlagSave(aCode,aSave);

		mIsMoving = true;
		mIsAddPage = false;
		readWaitFlag = false;
	}

	// プレイヤーガイドのメッセージ読み込み完了判定
	public static bool IsLoading()
	{
		if( mIsMoving == false){ return false;}
		if (((bool)mGuideReadPrefab) == false) {
			return false;
		}
		return ((mGuideReadPrefab.isProgressFinish != false)? 0 : 1) != 0;
	}

	// プレイヤーガイドが実行中か判定
	public static bool IsPlayerGuideExec()
	{
		if (mIsMoving == false) {
			if (IsLoading () == true) {
				return mIsMoving;
			}
			if (mMaxPage > 0) {
				return mIsMoving;
			}

			if (mCurrentCode == null) {
				return mIsMoving;
			}

			mIsMoving = false;
		}
		return mIsMoving;
	}

	// プレイヤーガイドの終了処理
	public static void guideEnd(string aCode, int aMaxPage)
	{
		guideSetFlagSave(aCode, aMaxPage);
		if ( mEndAction != null ) {
			mEndAction ();
		}
		mIsMoving = false;
	}


	// 作成済みプレイヤーガイドの保存処理
	public static void guideCreateFlagSave( string aCode , bool aSave)
	{
		// プレイヤーガイド開始文字列に登録
		ResurrectionRemoveCode ( aCode);

		// セーブテーブルに登録されているか判定
		int idx = mSaveWork.FindIndex( (PlayerGuideData c)=>{ return c.mName == aCode;});
		if (idx != -1) {
			// 登録済み
		} else {
			if(aSave){
				// 未登録
				PlayerGuideData buff = new PlayerGuideData();
				buff.mName = aCode;
				List<PlayerGuideData> userData = mSaveWork;
				userData.Add(buff);
				mSaveWork = userData;
			}
		}
	}

	// クリア済みプレイヤーガイドの保存処理
	public static void guideSetFlagSave(string aCode, int aMaxPage)
	{
		// セーブテーブルに登録されているか判定
		int idx = mSaveWork.FindIndex( (PlayerGuideData c)=>{ return c.mName == aCode;});
		if ( idx != -1) {
			// 登録済み
			// クリアフラグを更新する。
			List<PlayerGuideData> userData = mSaveWork;
			userData[idx].mClear = true;
			userData[idx].mMaxPage = aMaxPage;
			mSaveWork	= userData;

			// サーバーに送る。
			if( LocationEntityBase<PlayerGuide>.getInstance()){
				var	loadJson = LocationEntityBase<PlayerGuide>.getInstance().gameObject.AddComponent<LoadJsons_SetUserAcieveState>();
				if( loadJson != null){
					loadJson.achieve_state = aCode;
				}
				Account.AddTutorialStep( aCode);
			}
		}
	}

	// メッセージ読み込みの制限判定
	public static bool InterCheckFunc(LoadPrefabs aLP, UriElement aElement)
	{
		if (aLP.name == ":LoadPrefabs") {
			mIsAddPage = true;
			if (!readWaitFlag) {
				readWaitFlag = true;
				return false;
			}
			return true;
		}
		return false;
	}

	// プレイヤーガイドの開始処理のコルーチン（メッセージ読み込みの待機処理）
	public static System.Collections.IEnumerator coroutine_StartWait_OnPlayerGuide(bool aSave)
	{
		// ロードプレハブが終了していない場合は終了するまで待機
		while (LoadBase.isLoading ()) {
			yield return true;
		}
		NGUITools.SetActive (mRootObj, true);

		//-------------------------------------------------------------------------------------
		mGuideReadPrefab = LoaderAttatch.CreateAutoComponentObjectFromIndex (mRootObj, mCurrentCode);

		//-------------------------------------------------------------------------------------
		if (mGuideReadPrefab == null) {
			Debug.Log("----- coroutine_StartWait_OnPlayerGuide :: Not found [{0}] Prefab ",mCurrentCode);
			mIsMoving = false;
			yield break;
		}
		mGuideReadPrefab.setCustomLimier(InterCheckFunc);

		guideBegin(mCurrentCode ,aSave);
	}

	// プレイヤーガイドの開始処理
	public static bool OnPlayerGuide(string aCode , bool aSave=true , Action aEndAction=null , bool isForced = false  )
	{
		// ログインしてない場合は終了（ログイン成功したときに継続する）
		if (Account.isLogin == false) {
			return false;
		}
		if (aCode == null) {
			return false;
		}
		if (aCode == string.Empty) {
			return false;
		}


		// すでに見たことがあるプレイヤーガイドの場合は終了
		if ( isClear (aCode) && !isForced) {
			return false;
		}
		// すでに開始されている場合は終了
		if (IsPlayerGuideExec () == true) {
			Debug.Log("---------- OnPlayerGuide [{0}] is Moving  : [{1}] -----------" , mCurrentCode , aCode );
			return false;
		}
		// 開始フラグがロックされている場合は終了
		if (isExecLock == true) {
			Debug.Log("---------- OnPlayerGuide is Locked [{0}] -----------" , aCode );
			return false;
		}
		Debug.Log("----- OnPlayerGuide [{0}] is started " , aCode);
		mCurrentCode = aCode;
		mEndAction = aEndAction;

		// リストとカウントを初期化
		InitialList();

		mIsMoving = true;

		if( PlayerGuide.CorutineRoot){
			PlayerGuide.CorutineRoot.StartCoroutine( coroutine_StartWait_OnPlayerGuide(aSave));
		}
		
		return true;
	}

	/* ------------------------------------------------------
	 * プレイヤーガイドプレハブがアタッチしている
	 * ゲームオブジェクトから親子関係を辿り、アタッチされた
	 * NGUIのトランスフォームを探索しプレイヤーガイドプレハブを生成する。
	 */
	public static bool CallPlayerGuide( ILocationEntity aLocat)
	{
		if ((aLocat as UnityEngine.Object) == null) {
			return false;
		}

		var val = getIndexName(((Component)aLocat).transform);

		return OnPlayerGuide( val);
	}

	//メッセージ終了処理
	public static void _destroyProc()
	{
		if( PlayerGuide.CorutineRoot){
			PlayerGuide.CorutineRoot.StopAllCoroutines();
		}


		// リスト初期化
		if( mObjList != null) {
			mObjList.Clear();
		}
		
		if (mRootObj != null) { 
			for(int i=0;i<mRootObj.transform.childCount;i++){
				Transform	obj = mRootObj.transform.GetChild(i);
				if( obj ) {UnityEngine.Object.Destroy( obj.gameObject);}
			}
		}

		if( mGuideReadPrefab != null) {
			mGuideReadPrefab.StopAllCoroutines();
			UnityEngine.Object.Destroy( mGuideReadPrefab.gameObject);
		}

		if( mRootObj != null){
			NGUITools.SetActive(mRootObj, false);
		}
		
		// カウント初期化
		mMaxPage = 0;
		mCurrentPage = 0;
		mIsMoving = false;
		mOnClickMove = false;
	}

	/* ------------------------------------------------------
	 * EntryPoint
	 */
	static public System.Collections.IEnumerator coroutine_Destroy()
	{
		_destroyProc();
		yield break;
	}

	/* ------------------------------------------------------
	 * EntryPoint
	 */
	static public void	Destroy()
	{
		if( LocationEntityBase<PlayerGuide>.getInstance() ){
			_destroyProc();
		}
	}

	[ContextMenu("callDestroy")]
	void callDestroy(){
		Destroy();
	}



	/* ------------------------------------------------------
	 * ユニット入手直後の遷移後
	 */
	public static bool mUnitGuideOff {set;get;}

	/* ------------------------------------------------------
	 * ユニット入手直後の結果
	 */
	public static bool mUnitGuideResultFlag{set;get;}

	public static void onPlayerGuide_GetUnit( MonsterJoin mj)
	{
		mUnitGuideOff		 = false;
		mUnitGuideResultFlag = false;
	}

	/* ------------------------------------------------------
	 * チュートリアルステージ（１−１−１）判定
	 */
	public static bool isTutorialStage()
	{
		if (LocationEntityBase<Quest>.getInstance() == null || LocationEntityBase<Quest>.getInstance().questInfo == null) {
			return false;
		}

		QuestInfo info = LocationEntityBase<Quest>.getInstance().questInfo;
		if ( Account.IsTutorial && string.Format("{0}-{1}-{2}", info.mapId, info.partId, info.questId) == "1-1-1") {
			return true;
		}

		return false;
	}



	/* ------------------------------------------------------
	 * チュートリアルのエントリー種別
	 */
	public static EntryNum _mTutorialEntryNum = EntryNum.None;
	public static void TutorialEntryClear()
	{
		_mTutorialEntryNum = EntryNum.None;
	}
	public static EntryNum mTutorialEntryNum{
		set{
			if ( _mTutorialEntryNum == EntryNum.None) {
				_mTutorialEntryNum = value;
			}
		}
		get {return _mTutorialEntryNum;}
	}
	public enum EntryNum{
		None = 0,
		type_BattleKeyEnemy,
		type_BattleBasicWave2Key,
		type_BattleBasicWave3,
	}


	public static bool IsHomeTutorial()
	{
		return Account.IsHomeTutorial;
	}

	//--------------------------------------------
	// 未クリアのプレイヤーガイドがあるか判定
	public	static bool IsIntoWindow()
	{
		string[] list = {
			".PGuide_Gacha",
			".PGuide_Mission",
			".PGuide_HomeMune",
			".PGuide_Home_tutorial_End",

			".PGuide_BattleContainer",
			".PGuide_BattleSetting",
			".PGuide_Battle",

			".PGuide_Lab",

			".PGuide_Home",
		};
		foreach(string chk in list){
			if( isClear( chk) == false){
				return true;
			}
		}
		return false;
	}

	//--------------------------------------------
	// ホーム画面ののチュートリアル処理が終わったか判定
	public static bool isHomeTutorial_BattleEnd()
	{
		return true;
	}
}
