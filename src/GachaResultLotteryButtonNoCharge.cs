/*
 * Drives the single and ten-pull buttons for a gacha with no charge. SetButton stores the page in
 * the static LastData and calls UpdateButton, which turns isEnough's result into each button's
 * enable flag. A later call without arguments refreshes from that stored page. _SetButtonEnable
 * repaints child UIButtons with their disabled sprite before passing the flag to the base
 * SetButtonEnable. The press handlers read GachaTopMenu.NowPageData, not LastData.
 */
using UnityEngine;

/// <summary>
/// ガチャ: 選択ボタン通常有無
/// </summary>
public class GachaResultLotteryButtonNoCharge : GachaResultLotteryButton {

	/// <summary>
	/// 前回ガチャイメージ
	/// </summary>
	public static GachaTopMenu.PageData LastData;

	#region Override Functions

	override protected bool isEnough( GachaSettingData setting ) {
		// Refresh calls pass isMax false; the single-pull handler calls isEnough2 with true.
		return isEnough2(setting, false);
	}

	protected bool isEnough2( GachaSettingData setting, bool isMax) {
		UserProfile profile = ParameterUserProfile.OwnerProfile;
		if( ( profile != null ) && ( setting != null ) ) {
		}

		return true;
	}

	/// <summary>
	/// ボタン有効フラグ設定
	/// </summary>
	public void _SetButtonEnable(GameObject aObj, bool aFlag) {
		if( aObj == null ) {
			//Error
			return;
		}

		// Disabling rewrites every child UIButton's hover, pressed and normal sprite to its
		// disabled sprite; enabling passes straight through without touching sprites.
		if ( aFlag == false ) {

			int cHashcode2 = aObj.gameObject.GetHashCode();

			Debug.Log(
				"this : {0} ===> [ >>>> _SetButtonEnable <<<< ] : {1} ",
				gameObject.name.ToString() + gameObject.GetHashCode().ToString(),
				aObj.name.ToString() + cHashcode2.ToString()
			);


			UIButton[] cUIButtons = aObj.GetComponentsInChildren<UIButton>();
			foreach ( UIButton objUIButton in cUIButtons ) {

				objUIButton.hoverSprite    = objUIButton.disabledSprite;
				objUIButton.pressedSprite  = objUIButton.disabledSprite;
				objUIButton.normalSprite   = objUIButton.disabledSprite;
			}

		}

		SetButtonEnable( aObj, aFlag );
	}

	/// <summary>
	/// ボタンの更新
	/// </summary>
	public void UpdateButton(GachaTopMenu.PageData data = null) {
		if (data == null) {
			// Null data falls back to LastData, which all instances of this class share; if none
			// has been stored yet, the call does nothing.
			if(LastData == null)return;
			data = LastData;
		}
		UserProfile profile = ParameterUserProfile.OwnerProfile;
		if (profile == null) {
			return;
		}
		if (data == null) {
			return;
		}

		//----------------------------------------------------------------------
		//1回ガチャ
		//----------------------------------------------------------------------
		if( ( data.onceGacha != null ) && ( btn_once ) ) {
			bool isEnable = true;

			// Negating isEnough means a true result disables the button.
			isEnable = ( isEnough(data.onceGacha) == false );

			_SetButtonEnable( btn_once, isEnable );
		}

		//----------------------------------------------------------------------
		//10回ガチャ
		//----------------------------------------------------------------------
		if (( data.moreGacha != null ) && ( btn_more_times )) {
			bool isEnable = true;

			isEnable = ( isEnough(data.moreGacha) == false );

			_SetButtonEnable( btn_more_times, isEnable );
		}

	}

	/// <summary>
	/// ボタンセット
	/// </summary>
	override protected void  SetButton( GachaTopMenu.PageData data ) {
		LastData = data;
		UpdateButton(data);
	}

	/// <summary>
	/// 1回目ボタン
	/// </summary>
	override protected void OnButtonOnce() {

		GachaTopMenu.PageData nowSelectPage = GachaTopMenu.NowPageData;

		if ( ( nowSelectPage != null 	) &&
			 ( nowSelectPage.onceGacha != null )  ) {
			if (isEnough2(nowSelectPage.onceGacha, true) == true) {
				//For Error : not enough
				gachaResult.SendMessage("Event_NotEnough_Inventry");
			}else {
				gachaResult.SendMessage("Event_Select_Lottery", nowSelectPage.onceGacha);

			}
		}

	}

	/// <summary>
	/// 10連目ボタン
	/// </summary>
	override protected void OnButtonMoreTimes() {
		GachaTopMenu.PageData nowSelectPage = GachaTopMenu.NowPageData;

		// Unlike the single-pull handler, the ten-pull press sends Event_Select_Lottery without
		// any isEnough2 check.
		if ( ( nowSelectPage != null 	 ) &&
		     ( nowSelectPage.moreGacha != null )  ) {
			gachaResult.SendMessage("Event_Select_Lottery", nowSelectPage.moreGacha);

		}
	}

	#endregion


}
