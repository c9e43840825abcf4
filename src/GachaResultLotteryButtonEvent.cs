/*
 * Drives the single and ten-pull buttons for a ticket-based gacha. SetButton remembers the page in
 * the static LastData and takes the ticket id from the single-pull setting, then UpdateButton sets
 * each button's enable flag from isEnough. Because LastData is static, UpdateButton can later be
 * called with no argument to refresh from the last page set on any instance. The press handlers
 * re-read GachaTopMenu.NowPageData and call isEnough2 with isMax true, sending
 * Event_NotEnough_Inventry or Event_Select_Lottery to gachaResult.
 */
using UnityEngine;


/// <summary>
/// ガチャ: 選択ボタンのチケット有無
/// </summary>
public class GachaResultLotteryButtonEvent : GachaResultLotteryButton {
	private string _event_ticket_name;
	/// <summary>
	/// このガチャで使う必要のあるチケットの名前
	/// </summary>
	private string event_ticket_name {
		get {
			// The name is looked up once and cached; when the master item for event_tickeid is
			// missing, a placeholder MstItem named "チケット" supplies the name.
			if (string.IsNullOrEmpty(_event_ticket_name)) {
				_event_ticket_name = (ILoadJsonUserDefault<MstItem>.GetInstance().Get(event_tickeid.ToString()) ?? new MstItem{name = "チケット"}).name;
			}
			return _event_ticket_name;
		}
	}

	/// <summary>
	/// ボタンごとのガチャで使う必要のあるチケットのId
	/// </summary>
	[SerializeField] private int event_tickeid;

	/// <summary>
	/// 前回ガチャイメージ
	/// </summary>
	public static GachaTopMenu.PageData LastData;

	/// <summary>
	/// プレイヤーの所持チケットを取得
	/// </summary>
	private GetItemUserData event_ticket {
		get {
			// Searches the player's items for the entry whose mstId matches event_tickeid; null
			// when the player holds none.
			return GachaTopItem.itemList.Find(c => c.mstId == this.event_tickeid);
		}
	}

	/// <summary>
	/// プレイヤーの所持チケット枚数を取得
	/// </summary>
	private int event_ticketnum {
		get {
			// A missing ticket entry counts as zero tickets.
			return (this.event_ticket == null) ? 0 : this.event_ticket.num;
		}
	}

	#region Override Functions

	override protected bool isEnough( GachaSettingData setting ) {
		// The refresh path passes isMax false, while the press handlers call isEnough2 directly
		// with true.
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
			// With no argument the last page from SetButton is reused; before any SetButton call
			// there is nothing to refresh.
			if (LastData == null) return;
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
		// data is dereferenced here, before UpdateButton's null checks, so callers must pass a
		// non-null page.
		LastData = data;

		if (data.onceGacha != null) {
			// The ticket id follows the single-pull setting's itemId; a page without one keeps the
			// previous id.
			this.event_tickeid = data.onceGacha.itemId;
		}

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

		if ( ( nowSelectPage != null 	 ) &&
		     ( nowSelectPage.moreGacha != null )  ) {
			if (isEnough2(nowSelectPage.moreGacha, true) == true) {
				//For Error : not enough
				gachaResult.SendMessage("Event_NotEnough_Inventry");
			}else {
				gachaResult.SendMessage("Event_Select_Lottery", nowSelectPage.moreGacha);

			}

		}
	}

	#endregion


}
