using UnityEngine;

public class GrowthPushManager : MonoBehaviour 
{
	/**
	 * GrowthPush のアプリケーションID
	 * GrowthPush の管理画面から取得してください。
	 */
	public string applicationId = "";
	
	/**
	 * GrowthPush のクレデンシャルID
	 * GrowthPush の管理画面から取得してください。
	 */
	public string credentialId = "credentialId";
	
	/**
	 * GrowthPush の環境
	 */
	public GrowthPush.Environment environment = GrowthPush.Environment.Development;
	
	/**
	 * プッシュ通知で使う送信元情報
	 * Android では[プロジェクトナンバー]で、iOS では[アプリのバンドルID]を指定してください。
	 */
	public string senderId = "senderId";

	private bool tokenSent = false;
	/// <summary>
	/// Initialize runs before every other GrowthPush call here, and the device token is requested
	/// on every launch.
	/// </summary>
	void Awake () 
	{
		// Initialization
		GrowthPush.GetInstance ().Initialize (this.applicationId, this.credentialId, this.environment);
		
		// Register
		GrowthPush.GetInstance ().RequestDeviceToken (this.senderId);
		
		// 最初に内部バッジを0に設定
		// Configure internal badge to 0
		GrowthPush.GetInstance ().ClearBadge ();
		
		// 最初に起動通知を送信
		// Track launch
		GrowthPush.GetInstance ().TrackEvent ("Launch");

		//GrowthPush の機種情報を初期化
		GrowthPush.GetInstance ().SetDeviceTags ();
		// The tag is sent only when the saved setting has push on. Nothing here sends an OFF
		// value.
		if( BackGroundFrame.data_other_settings.on_push ){
			GrowthPush.GetInstance ().SetTag("PushNotification" , "ON");
		}
	}
	
	void Update () 
	{
	}
}
