/*
 * Drives the single-pull button on a gacha result screen for a charged gacha. SetButton refreshes
 * the button only for pages whose gachaId is under 100. UpdateButton turns the isEnough result
 * into an enable flag, and _SetButtonEnable swaps sprites before handing off to the base class.
 * The press handlers read GachaTopMenu.NowPageData rather than the data given to SetButton, and
 * send either a shortage event or the selected setting to gachaResult.
 */
using UnityEngine;

/// <summary>
/// ガチャ: 選択ボタンのレアモンスター課金用
/// </summary>
public class GachaResultLotteryButtonCharge : GachaResultLotteryButton {

	#region Public Functions

	/// <summary>
	/// ボタン有効フラグ設定
	/// </summary>
	public void _SetButtonEnable(GameObject aObj, bool aFlag) {
		if( aObj == null ) {
			//Error
			return;
		}

		// Only the disabling path rewrites sprites; an enable call goes straight to
		// SetButtonEnable.
		if ( aFlag == false ) {

			int cHashcode2 = aObj.gameObject.GetHashCode();

			Debug.Log(
				"this : {0} ===> [ >>>> _SetButtonEnable <<<< ] : {1} ",
				gameObject.name.ToString() + gameObject.GetHashCode().ToString(),
				aObj.name.ToString() + cHashcode2.ToString()
				);


			UIButton[] cUIButtons = aObj.GetComponentsInChildren<UIButton>();
			// Copying disabledSprite into the hover, pressed and normal slots of every child
			// UIButton makes each one look disabled whatever its touch state.
			foreach ( UIButton objUIButton in cUIButtons ) {

				objUIButton.hoverSprite    = objUIButton.disabledSprite;
				objUIButton.pressedSprite  = objUIButton.disabledSprite;
				objUIButton.normalSprite   = objUIButton.disabledSprite;
			}

		}

		SetButtonEnable( aObj, aFlag );
	}

	/*
	 * ボタンの更新
	 */
	public void UpdateButton(GachaTopMenu.PageData data ) {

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

			// The flag is the negation of isEnough, so a true result greys the button out.
			isEnable = ( isEnough(data.onceGacha) == false );

			_SetButtonEnable( btn_once, isEnable );
		}

	}

	#endregion

	#region Override Variables and Functions

	/// <summary>
	/// 所持数チェック
	/// </summary>
	override protected bool isEnough( GachaSettingData setting ) {
		UserProfile profile = ParameterUserProfile.OwnerProfile;
		if( ( profile != null ) && ( setting != null ) ) {
		}

		return true;
	}

	/// <summary>
	/// ボタンセット
	/// </summary>
	override protected void  SetButton( GachaTopMenu.PageData data ) {

		if (data == null) {
			return;
		}

		// Example: a page with gachaId 42 refreshes the button, while one with 150 leaves it
		// untouched.
		if( data.gachaId < 100 ) {
			UpdateButton(data);
		}

	}

	/// <summary>
	/// 1回目ボタン
	/// </summary>
	override protected void OnButtonOnce() {

		GachaTopMenu.PageData nowSelectPage = GachaTopMenu.NowPageData;

		if ( ( nowSelectPage != null 	) &&
			 ( nowSelectPage.onceGacha != null )  ) {
			// A true result from isEnough sends Event_NotEnough_Stone instead of starting the
			// lottery; the ten-pull handler uses the same check.
			if (isEnough(nowSelectPage.onceGacha) == true) {
				//For Error : not enough
				gachaResult.SendMessage("Event_NotEnough_Stone");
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

		if ( ( nowSelectPage != null 	 ) &&
		     ( nowSelectPage.moreGacha != null )  ) {
			if (isEnough(nowSelectPage.moreGacha) == true) {
				//For Error : not enough
				gachaResult.SendMessage("Event_NotEnough_Stone");
			}else {
				gachaResult.SendMessage("Event_Select_Lottery", nowSelectPage.moreGacha);

			}

		}
	}
	#endregion


}
