/*
 * Runs the boot and title screen state. Execute can first reset the boot-time managers and shared
 * loading, dialog and queue state, then shows a loading indicator and attaches work to the
 * inherited callback before calling the base Execute. That work starts a logo timer and a title
 * fade-in that waits for BootFrame progress. It also either loads the endpoint, profile and
 * monster data from scratch or reloads what exists, and destroys any leftover battle system
 * manager. The static helpers share LocationEntityBase slots and the loading-key strings, so their
 * order of calls matters.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq.Expressions;
using UnityEngine;

public class LLState_BootFrame : LLState_Base<BootFrame>
{
	/// <summary>
	/// When true, Execute clears the boot locations and runs ExecBootInitial, and the callback
	/// reloads the master data; when false only the logo, fade and battle cleanup run.
	/// </summary>
	public bool isInitialize;

	/// <summary>
	/// boot (back to the title after a failed request) and ErrorLocation (after an error dialog)
	/// always initialize.
	/// </summary>
	public LLState_BootFrame (bool initialize = true, bool boot = false, bool ErrorLocation = false)
	{
		// Only all three false gives false; for example new LLState_BootFrame(false, true) still
		// initializes.
		this.isInitialize = initialize || boot || ErrorLocation;
	}

	public static string skiphundler = "LLState_BootFrame.Execute.SkipBootFrame";

	/// <summary>
	/// Key that Execute passes to LoadBase.isLoading(true) and the timer action in
	/// OnBootLogoControll passes to isLoading(false), so both must use the same string.
	/// </summary>
	private string loading = "LLState_BootFrame.Execute.loading";

	public override bool isWaitChangeStateOfFadeTime(){
		return true;
	}

	public override float changeStateScreenTime(){
		return LLState_BootFrame.StaticChangeStateScreenTime;
	}

	/// <summary>
	/// The transition lasts one second, and ExecBootInitial uses the same static screen type to
	/// find the white fader to reset.
	/// </summary>
	private static float StaticChangeStateScreenTime{
		get{
			return 1.0f;
		}
	}

	public override BackGroundFrame.ScreenFilter changeStateScreenType(){
		return LLState_BootFrame.StaticChangeStateScreenType;
	}

	private static BackGroundFrame.ScreenFilter StaticChangeStateScreenType{
		get{
			return BackGroundFrame.ScreenFilter.ScreenWhite;
		}
	}

	public override void Close ()
	{
		// ExecBootInitial adds an entry to this hidden list to force the loading layer off, so
		// clearing it on close lets later states show the loading layer again.
		LoadBase.isLoadingObjectHiddenList.Clear ();
		LocationEntityBase<TitleDebugMenu>.ClearLocation ();
		base.Close ();
	}

	public override void Execute ()
	{
		// The locations are cleared before ExecBootInitial, so the null checks in the callback see
		// the cleared managers.
		if (this.isInitialize) {
			ClearBootLoacation ();
			ExecBootInitial ();
		}

		LoadBase.isLoading (true, loading);

		//画面暗転とプログレスが０になるのを待って、表示 開始
		this.callback += () => {
		
			// The logo timer and the fade queue both finish later, so the data loading below
			// starts without waiting for them.
			OnBootLogoControll ();

			this.fadeManualOpen ();

			// データベース更新

			if (this.isInitialize) {
				
				// If any of the three managers is missing, the full load runs after AndApp
				// initialization; otherwise the existing managers are reloaded in place.
				if (
					(LocationEntityBase<EndpointManager>.getInstance () == null)
					|| (OwnerProfileManager.getInstance () == null)
					|| (MonsterManager.getInstance () == null)
				) {
					ExecLoadEndpointAndBootLocation ();
				}

				else {
					ExecLoadBootLocationReload ();
				}

			}

			if (SingletonByMonoBehaviour<BattleSystemManager>.HasInstance ()) {
				SingletonByMonoBehaviour<BattleSystemManager>.DestorySelfImmediate ();
			}

			//チェック
			BootFrame.StartCheckInitializedFunc(()=>{
			});
		};

		base.Execute ();
	}

	/// <summary>
	/// Yields every frame until the banner list loader exists and reports that it is loaded.
	/// </summary>
	private IEnumerator checkBannerLunch(){
		
		while (!ILoadJsonUserNlib<JsonData_BannerList , BannerList>.GetInstance ()
			|| !ILoadJsonUserNlib<JsonData_BannerList , BannerList>.GetInstance ().isLoaded()
		){
			yield return true;
		}
	}


	/// <summary>
	/// Yields until no purchase is processing, then shows a resume dialog only if both the
	/// transaction count and the receipt list are above zero.
	/// </summary>
	private IEnumerator PurchaseResume()
	{
		Debug.Log("PurchaseResume 1 -------------------------------------------------------------------");
		while (PaymentPlugin.IsPurchaseProcessing())
			yield return true;

		Debug.Log("PurchaseProcessing 2 -------------------------------------------------------------------");

		//リクエストが処理されていなかった
		if(0 < PaymentPlugin.GetTransactionCount() && 0 < PaymentPlugin.GetReceiptListSize()){
				Debug.Log("PurchaseProcessing 3 -------------------------------------------------------------------");
				//アカウントを引き継いでいた場合
				if (Account.isAccount) {
					// The message is split on commas: entries 0 and 1 are the dialog body and
					// entry 2 is the button text. With an account the button moves to the login
					// workflow aimed at the purchase state; without one it only closes the dialog.
					var message = Messages.get (LocationEntityBase<BackGroundFrame>.getInstance().transform, "Purchase.AutoResume").Split (',');
					var setting = new Dictionary<DialogController.selector, DialogController.Customize> ();
					setting.Add(DialogController.selector.rigth, new DialogController.Customize () {
						text = message [2],
						action = () => {
							BackGroundFrame.next_state = new LLState_LoginWorkFlow(typeof(LLState_Purchase));
							DialogController.setActive(false);
						}
					});
					DialogController.setActive(new string[]{message[0], message[1]}, setting, DialogRequestManager.Request.RequestType.message);
				}
				//アカウントを引き継いでいなかった場合
				else {
					var message = Messages.get (LocationEntityBase<BackGroundFrame>.getInstance().transform, "Purchase.Resume").Split (',');
					var setting = new Dictionary<DialogController.selector, DialogController.Customize> ();

					setting.Add(DialogController.selector.rigth, new DialogController.Customize () {
						text = message [2],
						action = () => {
							DialogController.setActive(false);
						}
					});
					DialogController.setActive(new string[]{message[0], message[1]}, setting, DialogRequestManager.Request.RequestType.message);
				}

		}
	}

	public override void OnSetNextState ()
	{
		// Before leaving, ExecBootInitial runs again only if BackGroundFrame currently has a
		// state.
		if (LocationEntityBase<BackGroundFrame>.getInstance().state != null) {
			LLState_BootFrame.ExecBootInitial ();
		}

		base.OnSetNextState ();
	}

	//空き容量の調査や画面状態修復
	public static void ExecBootInitial(){
		Debug.Log ("<color=ff0000>++++++++++++++++++++++++ ExecBootInitial +++++++++++++++++++++++++++++</color>");

		// While the cache is being cleaned, the loading image and fader reset are skipped; every
		// step after this block runs in either case.
		if (!UtilityAssetBundleLoading.isCleanCache) {
			//ロード中イメージの修正
			LoadBase.Reset ();

			//ロード中レイヤの強制非表示
			LoadBase.isLoadingObjectHiddenList.Add ("ExecBootInitial");

			LoadBase.isLoadingTipsClear ();

			//スクリーン表示していたら削除
			var fader = BackGroundFrame.getScreenFader (LLState_BootFrame.StaticChangeStateScreenType);

			if (fader != null) {
				fader.toActionOfReset ();
			}

		}


		//ロードストリーム全部削除
		LoadStreamAccessManager.Clear ();

		//UtilityAssetBundleLoading関連初期化
		UtilityAssetBundleLoading.ClearLocation ();
		AssetBundleDLFromXML.ClearLoaderHundles ();

		//DialogRequestManagerを削除
		DialogRequestManager.Clear();
		DialogController.setActive(false);
		DialogLoadingController.setActive(false, null);
		ScreenMaskController.Clear();
		
		ThreadAction.Reset();

		//デバッグメニューを非表示 + 削除
		Singleton<QueboxCollection>.ClearInstance();
		OneTimeMaskManager.ClearMask ();

		FactoryPrefabFromUriElement.ClearLoadLimiter ();

	}

	//マスターデータ取得
	public static void ExecLoadEndpointAndBootLocation(){
		Debug.Log ("1. LLState_Bootframe.ExecLoadEndpointAndBootLocation");

		// Built here but only run by the queue below, once AndAppManager exists and its InitCheck
		// passes.
		var act = new Action (() => {
			//エンドポイントインスタンス作成してマスターデータ取得
			LocationEntityBase<EndpointManager>.ClearLocation ();
			LocationEntityBase<EndpointManager>.LoadLocation (() => {
				BootFrame.StartCheckFinishReload ();					
			});

		});


		//アンドアプリ初期化待ち
		OnBoot.instance.AndAppStart();

		// The queue key includes the BackGroundFrame hash code, so each frame instance gets its
		// own entry.
		string index = LocationEntityBase<BackGroundFrame>.getInstance().GetHashCode () + ".bootframe.precallback";

		QueboxCollection.createQueboxAndAddQue(
			index,
			() => {
				return (SingletonByMonoBehaviour<AndAppManager>.Instance != null && SingletonByMonoBehaviour<AndAppManager>.Instance.InitCheck ());
			},
			() => {
				act();
			}
		);
	}

	public static void ClearBootLoacation(){
		Debug.Log ("call ClearBootLoacation");
		LocationEntityBase<EndpointManager>.ClearLocation ();
		LocationEntityBase<OwnerProfileManager>.ClearLocation ();
		LocationEntityBase<MonsterManager>.ClearLocation ();
		LocationEntityBase<BootAssetManager>.ClearLocation ();
	}

	public static void ExecLoadBootLocationReload(){
		Debug.Log ("call ExecLoadBootLocation Reload");

		//エンドポイントインスタンス作成してマスターデータ取得
		LocationEntityBase<EndpointManager>.ClearLocation ();
		// The reload path passes an empty completion callback and calls StartCheckFinishReload
		// directly at the end, not after the endpoint load finishes.
		LocationEntityBase<EndpointManager>.LoadLocation (
			()=>{}
		);

		if ((LocationEntityBase<MonsterManager>.getInstance () != null)) {
			MonsterManager.Reload (true);
		}

		if ((LocationEntityBase<OwnerProfileManager>.getInstance () != null)) {
			OwnerProfileManager.Reload (OwnerProfileManager.reloadtype.allreload);
		}

		BootFrame.StartCheckFinishReload ();
	}

	public static void ExecLoadBootAssets(System.Action _entried,System.Action _precallback, System.Action _callback){

		if(Account.isAccount && Account.IsTutorial){
		}

		//バックグラウンド読み込み
		if(LoaderSetting.instance.ASSETBUNDLE_USE_BACKGROUNDLOAD_ONBOOT){
			AssetBundleDLFromXML.instance.OnBootIsLoaded = false;
			UtilityAssetBundleLoading.BackgroundLoadFromCache (_entried, _precallback, _callback);
		}
	}

	public override void OnBackButton ()
	{
		// While a Takeover exists, the back button closes the LLState_Takeover addition instead of
		// asking to quit.
		if (LocationEntityBase<Takeover>.getInstance () != null) {
			var addition = LocationEntityBase<BackGroundFrame>.getInstance().
				getAdditionStateInstance<LLState_Takeover> ();
			LocationEntityBase<BackGroundFrame>.RemoveLocation (addition);
		} else {
			// Split on commas into dialog text; the first action quits the application and the
			// second only closes the dialog.
			string[] message = Messages.get( LocationEntityBase<BackGroundFrame>.getInstance ().transform,"LLState_BootFrame.OnBackButton").Split(',');

			DialogController.setActive( message, () => {
				Application.Quit ();
			}, () => {
				DialogController.setActive (false);
			});
		}
	}

	/// <summary>
	/// Adds a Timer to the OnBoot object. After log_viewTime it marks BootFrame ready, deletes the
	/// awake prefab and hides the loading indicator that Execute showed.
	/// </summary>
	public void OnBootLogoControll ()
	{
		var act = new Action (() => {
			if (LocationEntityBase<BootFrame>.getInstance () != null) {
				LocationEntityBase<BootFrame>.getInstance ().IsLocationReady = true;
			}
		
			OnBoot onBoot = OnBoot.instance;

			if (onBoot) {
				onBoot.DeleteAwakePrefab ();
			}
			LoadBase.isLoading (false,loading);
		});

		OnBoot.instance.gameObject.AddComponent<Timer>().setTaskName(
				this.GetHashCode() + ".bootframe.execute.callback"
		).WaitForCallback(
			OnBoot.instance.log_viewTime,
			act
		);
	}

	private void fadeManualOpen(){
		var act = new Action (() => {


			// Restarts audio with the title BGM when OnBoot has BGM enabled.
			if (OnBoot.instance != null && OnBoot.instance.bgm) {
				SystemBase<AudioManager2>.Instance.StopAll();
				SystemBase<AudioManager2>.Instance.ReqBGM("M01_title", true, null, "UI_Preload");
			}


			// Only without a logo instance and with a title animator does the IN trigger wait. The
			// condition needs at least 3 seconds of accumulated deltaTime, about 180 frames at 60
			// fps, and returns false for as long as BootFrame is gone.
			if (OnBoot.instance.logoinstance == null) {
				if(LocationEntityBase<BootFrame>.getInstance() != null){
					if(LocationEntityBase<BootFrame>.getInstance()._TitleAnimator != null){

						float waitTime = 3;
						QueboxCollection.createQueboxAndAddQue(
							"Wait TimeAnimator Loaded",
							() => {

								waitTime -= Time.deltaTime;

								if(LocationEntityBase<BootFrame>.getInstance() == null){
									return false;
								}

								return (
									(
										(LocationEntityBase<BootFrame>.getInstance()._TitleAnimator != null)
										&& (waitTime <= 0)
									) ? (
										true
									) : (
										false
									)

								);
							},
							() => {
								LocationEntityBase<BootFrame>.getInstance()._IsTileAnime = true;

								LocationEntityBase<BootFrame>.getInstance()._TitleAnimator.SetTrigger("IN");

								// バナー表示時BGM変更
								if(SystemBase<AudioManager2>.Instance.GetCurrentBGMName() != "M01_title"){
									SystemBase<AudioManager2>.Instance.StopAll();
									SystemBase<AudioManager2>.Instance.ReqBGM("M01_title", true, null, "UI_Preload");
								}
							}
						);
					}
				}
			}

			// ドドーンと画面上に表示されます。
			ACIFader fader = BackGroundFrame.getScreenFader (
				this.changeStateScreenType ()
			);

			// Setting toChange starts the white screen transition away.
			if (fader) {
				fader.toChange = true;
			}

		});


		// The whole fade-in waits until BootFrame exists and reports isProgressFinish.
		QueboxCollection.createQueboxAndAddQue(
			this.GetHashCode () + ".bootframe.execute.callback",
			() => {
				return (
					LocationEntityBase<BootFrame> .getInstance() != null 
					&& LocationEntityBase<BootFrame> .getInstance().isProgressFinish
				);
			},
			() => {
				act();
			}
		);
	}


}
