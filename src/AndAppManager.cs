/*
 * Wraps the AndApp SDK for the game as a singleton: the session ID token, the notification token,
 * purchases, consumption, tracking events and storage-path persistence. Setup requests tokens and
 * hooks the payment events; IsInitialized becomes true only when the ID token callback runs.
 * Update then polls the purchase list whenever isUpdatePurchases is set and no payment is in
 * flight. The purchase, consume and clear methods raise isUpdatePurchases again. Every SDK error
 * goes through checkErrorCode, which dispatches to AndAppErrorCode's handlers.
 */
using UnityEngine;
using System.Collections.Generic;

using AndApp;

public class AndAppManager : SingletonByMonoBehaviour<AndAppManager> 
{
	bool isEnable = false;
	public bool Enable { get { return isEnable; } set { isEnable = value; } }
	bool isInit = false;
	public bool IsInitialized { get { return isInit; } }
	public bool InitCheck()
	{
		return true;
	}

	private static AndApp.Error initError;
	private bool isPayment = false;
	public bool Payment { get { return isPayment; } }
	/// <summary>
	/// True while a purchase, consume or purchase-list fetch is outstanding, or while a refresh is
	/// queued.
	/// </summary>
	public bool Processing { get { return isPayment || isUpdatePurchases; } }
	private bool isPurchaseCancel = false;
	public bool PurchaseCancel { get { return isPurchaseCancel; } }
	private bool isPurchaseError = false;
	public bool PurchaseError { get { return isPurchaseError; } }
	private List<string> purchaseErrorMsg = new List<string>();
	public void AddPurchaseErrorMsg(string msg){
		purchaseErrorMsg.Add (msg);
	}

	[SerializeField]
	private string PlayerID;
	private UserSession userSession;
	[SerializeField]
	private string userIdToken;
	public string UserIdToken{ get{ return userIdToken;} }
	[SerializeField]
	private string notificationToken = string.Empty;
	public string NotificationToken{ get{ return notificationToken;} }

	void Start ()
	{
	}

	public static void StaticInitialize(System.Action callback){
		callback ();
	}

	/// <summary>
	/// Prefers the SDK storage path and saves it locally whenever it changes. If the SDK reports
	/// nothing, it falls back to the saved path and then to Unity's path. For example, an empty SDK
	/// path with a saved "/a" gives "/a"; if both are empty, Unity's persistentDataPath is used.
	/// CacheClear runs before the final path is set.
	/// </summary>
	public static string StoragePathInitialize(){

		string storagePath = AndApp.Storage.persistentDataPath;
		string persistentPath = UnityEngine.Application.persistentDataPath;

		LoaderSetting.persistentDataPath = persistentPath;

		if (!string.IsNullOrEmpty (storagePath) && getAndAppStorage.path != storagePath) {
			Savedata_AndAppStorage saveData = getAndAppStorage;
			saveData.path = storagePath;
			saveInstance.Store (saveData);
			Debug.LogWarning ("AndApp StoragePathSave : writelocal... {0}" , storagePath);
		}

		if (string.IsNullOrEmpty (storagePath)) {
			storagePath = getAndAppStorage.path;
			Debug.LogWarning ("AndApp StoragePathSave : readlocal... {0}" , storagePath);
			
			if (string.IsNullOrEmpty (storagePath)) {
				storagePath = persistentPath;
			}
		}
		saveInstance.CacheClear ();
		LoaderSetting.persistentDataPath = storagePath;

		Debug.Log ("AndApp StoragePathSave : persistentDataPath... {0}" , storagePath);

		return storagePath;
	}

	private static SaveGame _saveInstance = null;
	private static SaveGame saveInstance { 
		get { 
			if (_saveInstance == null)
				_saveInstance = new SaveGame ("BackGroundFrame", "AndApp"); 
			return _saveInstance;
		} 
	}

	/// <summary>
	/// Reads from the save instance on every access. When nothing is stored it returns a fresh
	/// object with an empty path, so callers must Store any changes themselves.
	/// </summary>
	public static Savedata_AndAppStorage getAndAppStorage{
		get{ 
			Savedata_AndAppStorage storageData = saveInstance.Read<Savedata_AndAppStorage>();
			
			if (storageData == null)
				storageData = new Savedata_AndAppStorage();
			
			return storageData;
		}
	}

	/// <summary>
	/// A stored init error blocks setup until checkErrorCode reports 0 for it. Setup also runs only
	/// after the SDK itself reports that it is initialized.
	/// </summary>
	public void Initialize()
	{
		if (initError != null) {
			if (checkErrorCode (initError) != 0) {
				return;
			} else {
				initError = null;
			}
		}
		if (AndApp.SDK.IsInitialized) {
			Setup ();
		}
	}

	/// <summary>
	/// isUpdatePurchases is set to true here, so the first Update after the ID token arrives
	/// fetches the purchase list.
	/// </summary>
	public void Setup()
	{
		System.Action end = delegate() {
			isInit = true;
		};
		System.Action idToken = delegate() {
			RequestIdToken(end);
		};
		idToken ();
		RequestNotificationToken (null);

		isPayment = false;
		isPurchaseCancel = false;
		isPurchaseError = false;
		isUpdatePurchases = true;

		AndApp.Payment.PurchaseSucceededEvent += OnPurchaseSucceeded;
		AndApp.Payment.PurchaseFailedEvent += OnPurchaseFailed;
	}

	/// <summary>
	/// When there is no current session, the callback is never called, so Setup's end delegate does
	/// not run and IsInitialized stays false.
	/// </summary>
	public void RequestIdToken(System.Action callback)
	{
		UserSession userSession = UserSession.GetCurrent ();
		if (userSession == null) {
			Debug.LogWarning ("AndApp get user failed.");
			PlayerID = string.Empty;
			userIdToken = string.Empty;
			return;
		}

		PlayerID = userSession.PlayerID;

		userSession.GetIDToken (
			delegate ( Error error, string token ){
				if ( checkErrorCode ( error ) != 0 ) {
					return;
				}

				userIdToken = token;

				if ( callback != null ) {
					callback();
				}
			});
	}
	
	public void RequestNotificationToken( System.Action callback)
	{
		AndApp.NotificationServices.RegisterForNotifications (delegate(Error registerError, string token) {
			if(checkErrorCode(registerError) != 0){
				Debug.LogWarning ("RegisterForNotifications Error.");
				return;
			}
			notificationToken = token;
			
			if(callback != null){
				callback();
			}
		});
	}
	
	private List<AndApp.Purchase> activePurchases;
	
	private bool isUpdatePurchases = false;
	private List<string> soldOuts = new List<string>();
	/// <summary>
	/// isPayment is set right after GetPurchases is called and acts as an in-flight guard; the
	/// callback clears it. On error, isUpdatePurchases is raised again, so the next frame retries.
	/// </summary>
	void Update()
	{
		if(IsInitialized == false) return;
		
		if (isUpdatePurchases && !isPayment) {
			AndApp.Payment.GetPurchases(delegate(Error error, List<AndApp.Purchase> purchases) {
				if ( checkErrorCode ( error ) != 0 ) {
					isUpdatePurchases = true;
					isPayment = false;
					return;
				}

				activePurchases = purchases;

				// Removes the first fetched purchase whose transaction ID was consumed through
				// FinishTransaction, then clears soldOuts.
				for(;soldOuts.Count > 0;){
					for(int i=0;i<activePurchases.Count;i++){
						AndApp.Purchase p = activePurchases[i];

						if(soldOuts.Contains(p.TransactionId)){
							soldOuts.Remove(p.TransactionId);
							activePurchases.Remove(p);
							Debug.LogWarning("purchase ID : {0} soldOut." , p.TransactionId);
							break;
						}
					}
					break;
				}
				soldOuts.Clear ();

				isPayment = false;
			});
			isUpdatePurchases = false;
			isPayment = true;
		}
	}
	
	public void OnDestroy()
	{
		AndApp.Payment.PurchaseSucceededEvent -= OnPurchaseSucceeded;
		AndApp.Payment.PurchaseFailedEvent -= OnPurchaseFailed;
	}

	/// <summary>
	/// Returns 0 for a null error and the raw code otherwise, so callers treat any nonzero value as
	/// failure. For -21011, it logs, finds an entry with a null action and returns -21011.
	/// </summary>
	public int checkErrorCode(AndApp.Error err)
	{
		if ( err == null) {
			return 0;
		} else {
			int code = err.Code;
			if (code != 0) {
				Debug.LogWarning("AndAppError : result_code@ {0}\n{1}" , code , err.Message);

				if(AndAppErrorCode.List.ContainsKey(code)){
					AndAppErrorInfo info = AndAppErrorCode.List[code];
					if(info.action != null){
						info.action(code,info);
					}
				}
			}

			return ( code );
		}
	}

	
	public string getAppVersion(){
		return AndApp.SDK.AppVersionName;
	}
	
	public int getAppVersionCode(){
		return AndApp.SDK.AppVersionCode;
	}
	
	public bool CanMakePurchases()
	{
		return IsInitialized && AndApp.Payment.IsBillingSupported;
	}

	public bool RequestProductData(string productId)
	{
		if (string.IsNullOrEmpty(productId)) return false;

		// Marks a payment in flight. OnPurchaseSucceeded or OnPurchaseFailed clear the flag, and a
		// success also queues a purchase-list refresh.
		AndApp.Payment.RequestPurchase (productId, null);
		isPayment = true;
		return true;
	}
	
	private void OnPurchaseSucceeded(AndApp.Purchase purchase)
	{
		isPayment = false;
		isUpdatePurchases = true;
	}
	
	private void OnPurchaseFailed(Error error, string productId)
	{
		if( checkErrorCode (error) != 0 ) {
			switch (error.Code) {
			case -20001:
			case -30005:
				break;
			case -21011:
				isPurchaseCancel = true;
				break;
			default:
				isPurchaseError = true;
				break;
			}
		}

		isPayment = false;
	}

	/// <summary>
	/// Also queues a refresh, so receipts are fetched again once the error has been acknowledged.
	/// </summary>
	public bool ClearLastError(){
		isPurchaseError = false;
		isUpdatePurchases = true;
		purchaseErrorMsg.Clear ();
		return true;
	}
	
	public bool ClearLastCancel(){
		isPurchaseCancel = false;
		isUpdatePurchases = true;
		return true;
	}
	
	public bool RequestProductDetails(string[] productIds)
	{
		if (productIds == null) return false;
		
		
		AndApp.Payment.GetProducts(productIds, delegate(Error error, List<Product> products, List<string> invalidProductIds) {
			if(checkErrorCode (error) != 0){
				for (int i = 0; i < invalidProductIds.Count; i++) {
					Debug.LogWarning ("RequestProductDetails Id not found : {0}" , invalidProductIds[i]);
				}
			}
		});
		return true;
	}

	/// <summary>
	/// Queues the ID for removal from the next fetched purchase list and schedules that fetch, even
	/// if the consume call reported an error.
	/// </summary>
	public bool FinishTransaction(string transactionId)
	{
		AndApp.Payment.ConsumePurchase (transactionId, delegate(Error consumeError) {
			checkErrorCode (consumeError);
			isUpdatePurchases = true;
			isPayment = false;

			soldOuts.Add(transactionId);
		});
		isPayment = true;
		return true;
	}
	
	public int GetTransactionCount()
	{
		if (activePurchases == null) return 0;
		
		return activePurchases.Count;
	}
	
	/// <summary>
	/// Same count as GetTransactionCount; both read the last fetched purchase list.
	/// </summary>
	public int GetReceiptListSize()
	{
		if (activePurchases == null) return 0;
		
		return activePurchases.Count;
	}
	
	public string GetReceiptListAtIndex_TransactionId(int index)
	{
		if (activePurchases == null || index >= activePurchases.Count) return null;
		
		return activePurchases[index].TransactionId;
	}
	public string GetReceiptListAtIndex_ReceiptStr(int index)
	{
		if (activePurchases == null || index >= activePurchases.Count) return null;
		
		return activePurchases[index].Receipt;
	}

	public int GetLastErrorTransactionListSize()
	{
		if (purchaseErrorMsg == null) return 0;
		
		return purchaseErrorMsg.Count;
	}
	
	public string GetLastErrorTransactionListAtIndex(int index)
	{
		if (purchaseErrorMsg == null || index >= purchaseErrorMsg.Count) return null;
		
		return purchaseErrorMsg[index];
	}

	public bool OpenApplicationDetail(){
		if (IsInitialized == false) return false; 
		AndAppClient.OpenAppDetailPage ();
		return true;
	}

	public enum TrackId
	{
		IdConnect,
		CreateAccount,
		EndTutorial,
	}
	
	/// <summary>
	/// Maps each TrackId to the event name sent by SendTrackerEvent.
	/// </summary>
	static Dictionary<TrackId,string> trackList = new Dictionary<TrackId,string> ()
	{
		{ TrackId.IdConnect     , "aaevt_datalink"},
		{ TrackId.CreateAccount , "aaevt_newdata"},
		{ TrackId.EndTutorial   , "aaevt_tutorial"},
	};
	
	/// <summary>
	/// end runs whether or not the event is sent, and it ignores any send error.
	/// </summary>
	public void SendTrackerEvent(TrackId id,System.Action end = null)
	{
		if (IsInitialized && trackList.ContainsKey (id)) {
			Tracker.Send (new EventBuilder (trackList [id]).Build (), delegate(Error error) {
				if(end != null) end();
			});
		} else {
			if(end != null) end();
		}
	}
}
