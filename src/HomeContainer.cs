/*
 * Shows the home screen's battle-container status: a sprite for the type of the container being
 * unlocked, a countdown label, four slot icons and a special-container icon, all read from
 * ParameterUserProfile. awakeControll caches the widgets and the Animator. startControll runs from
 * OnEnable, so the display is rebuilt each time the object is enabled. updateControll recomputes
 * the remaining time every frame and fires the animator once it reaches zero. The static pause
 * timestamp lets OnApplicationPause pass the seconds spent in the background to
 * ParameterUserProfile.ForceUpdate_ContainerRemainingTime.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using AndApp.Packet;

/// <summary>
/// ホームコンテナ管理メソッド
/// </summary>
public class HomeContainer : UIControllBase
{
	/// <summary>
    /// 空の画像ファイル名
    /// </summary>
    const string containerIconNothing = "container_icon_00";
	
	/// <summary>
    /// flag_01画像ファイル名
    /// </summary>
    const string containerIconClose   = "container_icon_01";

	/// <summary>
    /// flag_02画像ファイル名
    /// </summary>
	const string containerIconOpen    = "container_icon_02";

	/// <summary>
    /// スペシャルコンテナ画像ファイル名
    /// </summary>
	const string containerIconSupport = "container_icon_03";

	private UISprite containerSprite; // クラス名  弾箱残り時間
	private UILabel  containerLabel;  // クラス名  弾箱残り時間
	private UISprite dot01;           // クラス名  コンテナ01
	private UISprite dot02;           // クラス名  コンテナ02
	private UISprite dot03;           // クラス名  コンテナ03
	private UISprite dot04;           // クラス名  コンテナ04
	private UISprite dot05;           // クラス名  スペシャルコンテナ

	/// <summary>
    /// 残り時間
    /// </summary>
	private float remainingTime;
	/// <summary>
	/// Holds the "ON" trigger played when the countdown reaches zero; it is fetched in
	/// awakeControll and is not null-checked in updateControll.
	/// </summary>
	private Animator animator;
	/// <summary>
	/// Set once the trigger has fired and never cleared here, so the animation plays at most once
	/// for this instance.
	/// </summary>
	private bool isPlayAnim;

	public virtual void OnEnable()
	{
		startControll();
	}

	/// <summary>
	/// Awake制御
	/// </summary>
	protected override void awakeControll()
	{
		containerSprite = getWidget<UISprite> ("container");
		containerLabel = getWidget<UILabel> ("Label_time");

		dot01 = getWidget<UISprite> ("dot01");
		dot02 = getWidget<UISprite> ("dot02");
		dot03 = getWidget<UISprite> ("dot03");
		dot04 = getWidget<UISprite> ("dot04");
		dot05 = getWidget<UISprite> ("dot05");

		animator = GetComponent<Animator> ();
	}

	/// <summary>
	/// Start制御
	/// </summary>
	protected override void startControll()
	{
		SetContainerSpriteAndLabel ();
		SetContainerIcon ();

		remainingTime = 0f;
		// The support-box time applies only when no special container is held. A positive
		// battle-container unlock time then overrides it: with a count of 0, support time 120 and
		// unlock time 30, remainingTime ends as 30.
		if ( ParameterUserProfile.OwnerProfile.spContainerCnt == 0 )
		{
			// サポート箱の残り時間
			remainingTime = ParameterUserProfile.SC_RemainingTime;
		}

		if ( ParameterUserProfile.OwnerProfile.battleContainer.unlockRemainingTime > 0 )
		{
			// コンテナの残り時間
			remainingTime = ParameterUserProfile.OwnerProfile.battleContainer.unlockRemainingTime;
		}
	}

	/// <summary>
    /// 高確率コンテナの画像を設定
    /// </summary>
	void SetContainerSpriteAndLabel()
	{
		// 対象となっているコンテナが何か取得、ゲーム開始直後は1
		int unlockTargetNum = ParameterUserProfile.OwnerProfile.battleContainer.unlockTargetNum;
		// Stays 0 when unlockTargetNum is outside 1 to 4 or the chosen slot is empty, which
		// triggers the fallback search below.
		int gachaId = 0;
		switch( unlockTargetNum )
		{
		case 1:
			gachaId = ParameterUserProfile.OwnerProfile.battleContainer.battleContainer_1;
			break;
		case 2:
			gachaId = ParameterUserProfile.OwnerProfile.battleContainer.battleContainer_2;
			break;
		case 3:
			gachaId = ParameterUserProfile.OwnerProfile.battleContainer.battleContainer_3;
			break;
		case 4:
			gachaId = ParameterUserProfile.OwnerProfile.battleContainer.battleContainer_4;
			break;
		}

		// The checks run from slot 4 down to slot 1, and each match overwrites the last, so the
		// lowest-numbered slot with status 1 wins. For example, if slots 2 and 4 are both
		// openable, slot 2 is used.
		if ( gachaId == 0 )
		{
			// 開封可能なコンテナのうち、番号の小さいものを優先
			if ( ParameterUserProfile.OwnerProfile.battleContainer.battleContainerStatus_4 == 1 )
			{
				gachaId = ParameterUserProfile.OwnerProfile.battleContainer.battleContainer_4;
			}
			if ( ParameterUserProfile.OwnerProfile.battleContainer.battleContainerStatus_3 == 1 )
			{
				gachaId = ParameterUserProfile.OwnerProfile.battleContainer.battleContainer_3;
			}
			if ( ParameterUserProfile.OwnerProfile.battleContainer.battleContainerStatus_2 == 1 )
			{
				gachaId = ParameterUserProfile.OwnerProfile.battleContainer.battleContainer_2;
			}
			if ( ParameterUserProfile.OwnerProfile.battleContainer.battleContainerStatus_1 == 1 )
			{
				gachaId = ParameterUserProfile.OwnerProfile.battleContainer.battleContainer_1;
			}
		}

		if ( gachaId == 0 )
		{
			// 解放中のボックスが無く、残りも無い場合はコモンを設定
			gachaId = 1;
		}

		// Stays 0 when no GachaSetting row has this gachaId, which sends the switch below to its
		// default branch.
		int containerType = 0; // 1:コモン、2:ノーマル、3:レア、4:シークレット

		// コモンかどうか?
		// gachaId = 1 がコモン と 決められている
		if ( gachaId == 1 )
		{
			containerType = 1;
		}
		else
		{
			// コモンで無い場合
			// GachaSettingデータテーブルから、containerTypeを取得
			List<KeyValuePair<string, GachaSettingData>> gachaSetting = 
						ISettingGetter<JsonData_Gachasetting, GachaSettingData>.GetAll()
						           .Where( c => c.Value.gachaId == gachaId ).ToList();
			// If several rows share the gachaId, only the first one in GetAll order is used.
			if( 0 < gachaSetting.Count ) {
				containerType = gachaSetting[0].Value.containerType;
			}
		}

		// 高確率コンテナのオブジェクト、高確率コンテナの時間を直にアクセスして値まで入れている
		if ( null != containerSprite
			 && null != containerLabel )
		{
			// Values 1 to 6 map to sprite names. Any other value, including 0, deactivates both
			// the sprite and the label. updateControll checks GetActive, so it then stops writing
			// the label.
			switch( containerType )
			{
			case 1: 
				containerSprite.spriteName = "support_container_00";
				break;
			case 2: 
				containerSprite.spriteName = "normal_container_00"; // 通常コンテナ
				break;
			case 3: 
				containerSprite.spriteName = "rare_container_00";
				break;
			case 4: 
				containerSprite.spriteName = "black_container_00";
				break;
			case 5: 
				containerSprite.spriteName = "suparea_container_00"; // スーパーレア
				break;
			case 6: 
				containerSprite.spriteName = "premium_container_00"; // プレミアム
				break;
			default:
				containerSprite.gameObject.SetActive (false);
				containerLabel.gameObject.SetActive (false);
				break;
			}
		}
	}

	/// <summary>
    /// 通常コンテナのアイコン画像を設定
    /// </summary>
	void SetContainerIcon()
	{
		// Each of the four slots gets its icon from its own id and status through
		// SetContainerIcon_.
		SetContainerIcon_(dot01, 
		                  ParameterUserProfile.OwnerProfile.battleContainer.battleContainer_1,
		                  ParameterUserProfile.OwnerProfile.battleContainer.battleContainerStatus_1);
		SetContainerIcon_(dot02, 
		                  ParameterUserProfile.OwnerProfile.battleContainer.battleContainer_2,
		                  ParameterUserProfile.OwnerProfile.battleContainer.battleContainerStatus_2);
		SetContainerIcon_(dot03, 
		                  ParameterUserProfile.OwnerProfile.battleContainer.battleContainer_3,
		                  ParameterUserProfile.OwnerProfile.battleContainer.battleContainerStatus_3);
		SetContainerIcon_(dot04, 
		                  ParameterUserProfile.OwnerProfile.battleContainer.battleContainer_4,
		                  ParameterUserProfile.OwnerProfile.battleContainer.battleContainerStatus_4);

		// スペシャルコンテナ
		if ( null != dot05 )
		{
			// A count of zero or less shows the closed icon, and any positive count shows the
			// support icon.
			if ( ParameterUserProfile.OwnerProfile.spContainerCnt <= 0 )
			{
				// 無い場合は閉じたボックスのアイコンを表示
				dot05.spriteName = containerIconClose;
			}
			else
			{
				// ある場合はサポートのアイコンを表示
				dot05.spriteName = containerIconSupport;
			}
		}
	}

	/// <summary>
    /// helperのコンテナのアイコン設定
    /// </summary>
	void SetContainerIcon_(UISprite _dot, int _battleContainer_ID, int _battleContainer_Status)
	{
		if( _dot == null ) {
			return;
		}

		// An id of 0 takes priority over the status. A non-zero id with status 0 shows the closed
		// icon, and any other status shows the open icon.
		if( _battleContainer_ID == 0 ) {
			// コンテナが解放されていない場合
			_dot.spriteName = containerIconNothing;
		} else if( _battleContainer_Status == 0 ) {
			// コンテナ開放中の場合
			_dot.spriteName = containerIconClose;
		} else {
			// コンテナ開封可能の場合
			_dot.spriteName = containerIconOpen;
		}
	}

	/// <summary>
	/// 残り時間
	/// </summary>
	protected override void updateControll()
	{
		// 残り時間が無ければ更新
		remainingTime = 0f;
		// Uses ParameterUserProfile.BC_RemainingTime, not the OwnerProfile unlock time read in
		// startControll, so the per-frame value comes from the shared timer.
		if ( ParameterUserProfile.OwnerProfile.spContainerCnt == 0 )
		{
			// If neither condition holds, remainingTime stays zero.
			remainingTime = ParameterUserProfile.SC_RemainingTime;
		}

		if ( ParameterUserProfile.BC_RemainingTime > 0 )
		{
			remainingTime = ParameterUserProfile.BC_RemainingTime;
		}

		// 高確率コンテナの時間を更新
		if ( null != containerLabel
			 && containerLabel.gameObject.GetActive() )
		{
			// Exactly 0 shows the placeholder. Otherwise the seconds are truncated to int and
			// formatted as H:MM:SS, so 3725 seconds shows as "1:02:05".
			if ( remainingTime == 0 )
			{
				containerLabel.text = "--:--:--";
			}
			else
			{
				TimeSpan ts = new TimeSpan(0, 0, (int)remainingTime);
				containerLabel.text = string.Format("{0}:{1:d2}:{2:d2}", ts.Hours, ts.Minutes, ts.Seconds);
			}

			// Zero or less triggers the animation, and the isPlayAnim guard keeps it from firing
			// again every frame.
			if( !isPlayAnim && remainingTime <= 0 )
			{
				animator.SetTrigger( "ON" );
				isPlayAnim = true;
			}
		}
	}

	/// <summary>
	/// Static, so it is shared by every instance. Its default DateTime.MinValue makes a resume with
	/// no recorded pause do nothing.
	/// </summary>
	static DateTime startTime;

	/// <summary>
	/// On pause, the wall-clock time is stored. On resume, the elapsed seconds are converted to
	/// float and passed on; for example, a 90-second pause passes 90.
	/// </summary>
	private void OnApplicationPause(bool _pause)
	{
		// アプリケーション一時停止処理
		if (_pause)
		{
			// 一時停止する時は計測を開始させる
			startTime = DateTime.Now;
		}
		else if (startTime != DateTime.MinValue)
		{
			// 再開した時は停止した時間分の計測
			double pauseTime = (DateTime.Now - startTime).TotalSeconds;

			// その値分を加算又は減算する
			ParameterUserProfile.ForceUpdate_ContainerRemainingTime( (float)pauseTime );
		}
	}
}
