/*
 * Drives one row of the friend UI: it shows a friend's icon, name, LP, a day count and a rank
 * emblem, and runs the confirm-then-send flows for that friend. awakeControll finds child nodes
 * and wires the three buttons, the owner supplies the menu through SetFriendMenu, and
 * SetFriendData stores the data and type and then redraws through UpdateUI. Each button opens a
 * confirmation dialog. Its confirm button starts a coroutine that sets the menu's Step to Wait,
 * polls a request component until it has loaded, and then runs an end action. The end action
 * reloads the owner profile, refreshes the menu and closes the dialog.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FriendListItem : UIControllBase {
	
	/// <summary>
	/// Set through SetFriendMenu. Every confirmation dialog returns early while this is null. Its
	/// Step also acts as a busy flag: the coroutines set it to Wait, and the dialogs refuse to open
	/// while it is Wait.
	/// </summary>
	private FriendMenu m_FriendMenu = null; //!< フレンド機能Obj
	/// <summary>
	/// This field and the six below it are filled by awakeControll from child nodes. Any of them
	/// stays null when its node or component is missing, so UpdateUI checks each one before use.
	/// </summary>
	private UISprite m_TelmerioIconSprite = null; //!< ゾイドアイコンスプライト
	private UILabel m_NameLabel = null; //!< 名前テキスト
	private UILabel m_LpLabel = null; //!< LPテキスト
	private UILabel m_DateLabel = null; //!< 日数テキスト
	private UISprite m_EmblemSprite = null; //!< ランクアイコンスプライト
	private UILabel m_ReleaseButtonLabel = null; //!< 解除ボタンラベル
	/// <summary>
	/// Only stored and handed back through the getter; nothing else in this class reads it.
	/// </summary>
	private PanelVertexLimitet m_PanelVertexLimitet = null; //!< 描画負荷削減用パネル

	/// <summary>
	/// Stays null until SetFriendData gets a non-null value. The handlers and UpdateUI all return
	/// early while it is null.
	/// </summary>
	private FriendData m_FriendData = null; //!< フレンドアイテムのデータ
	/// <summary>
	/// Chooses which dialog the release button opens, what the release label says, and which date
	/// the day label counts from.
	/// </summary>
	private eType m_Type = eType.FriendList; //!< フレンドアイテムのタイプ
	/// <summary>
	/// FriendList rows open a release dialog, Request rows open the request dialog, and Approval
	/// rows use the release button for reject plus a separate approve button.
	/// </summary>
	public enum eType
	{
		FriendList,
		Request,
		Approval
	}
	
	/// <summary>
	/// フレンド一覧オブジェクトをセットする.
	/// </summary>
	public void SetFriendMenu(FriendMenu f)
	{
		m_FriendMenu = f;
	}

	/// <summary>
	/// 描画負荷削減用パネルをセットする.
	/// </summary>
	public void SetPanelVertexLimitet(PanelVertexLimitet p)
	{
		m_PanelVertexLimitet = p;
	}

	/// <summary>
	/// 描画負荷削減用パネルを取得する.
	/// </summary>
	public PanelVertexLimitet GetPanelVertexLimitet()
	{
		return m_PanelVertexLimitet;
	}
	
	/// <summary>
	/// コンポーネントの取得など初期化を行う.
	/// </summary>
	protected override void awakeControll()
	{
		// ゾイドアイコンスプライト
		Transform tempIcon_Telmerio = transform.Find("btn_player/icon");
		// Each lookup is optional. A missing node leaves its field null or its button unwired, and
		// no error is raised.
		if (null != tempIcon_Telmerio) {
			m_TelmerioIconSprite = tempIcon_Telmerio.GetComponent<UISprite>();
		}
		
		// 名前テキスト
		Transform tempLabel_Name = transform.Find("btn_player/Label_name");
		if (null != tempLabel_Name) {
			m_NameLabel = tempLabel_Name.GetComponent<UILabel>();
		}
		
		// LPテキスト
		Transform tempLabel_Lp = transform.Find("btn_player/lp_base/Label_point");
		if (null != tempLabel_Lp) {
			m_LpLabel = tempLabel_Lp.GetComponent<UILabel>();
		}
		
		// 日数テキスト
		Transform tempLabel_Date = transform.Find("btn_player/Label_num");
		if (null != tempLabel_Date) {
			m_DateLabel = tempLabel_Date.GetComponent<UILabel>();
		}
		
		// ランクアイコンスプライト
		Transform tempIcon_Emblem = transform.Find("btn_player/emblem");
		if (null != tempIcon_Emblem) {
			m_EmblemSprite = tempIcon_Emblem.GetComponent<UISprite>();
		}
		
		// 解除ボタンラベル
		Transform tempLabel_ReleaseButton = transform.Find("btn_release/Label");
		if (null != tempLabel_ReleaseButton) {
			m_ReleaseButtonLabel = tempLabel_ReleaseButton.GetComponent<UILabel>();
		}
		
		// 解除ボタン
		Transform tempButton_Release = transform.Find("btn_release");
		if (null != tempButton_Release) {
			// Handlers are passed by name as strings, so renaming OnReleaseRequestRejectButton,
			// OnApprovalButton or OnProfileButton also requires changing these strings.
			AddEventTrigger(tempButton_Release.gameObject, this, "OnReleaseRequestRejectButton", "onClick");
		}

		// 承認ボタン
		Transform tempButton_Approval = transform.Find("btn_approval");
		if (null != tempButton_Approval) {
			AddEventTrigger(tempButton_Approval.gameObject, this, "OnApprovalButton", "onClick");
		}
		
		// ゾイドアイコン or 名前 or LP or ランクアイコンボタン
		Transform tempButton_PlayerInfo = transform.Find("btn_player");
		if (null != tempButton_PlayerInfo) {
			AddEventTrigger(tempButton_PlayerInfo.gameObject, this, "OnProfileButton", "onClick");
		}
	}
	
	/// <summary>
	/// 解除/申請取消/却下ボタン処理.
	/// </summary>
	private void OnReleaseRequestRejectButton()
	{
		// One button, three meanings chosen by m_Type. There is no default case, so any other
		// value does nothing.
		switch (m_Type)
		{
		// 解除確認ダイアログ生成
		case eType.FriendList:
			ShowConfirmFriendReleaseDialog();
			break;
		// 申請取消ダイアログを生成
		case eType.Request:
			ShowConfirmFriendRequestDialog();
			break;
		// 却下ダイアログを生成
		case eType.Approval:
			ShowConfirmFriendRejectDialog();
			break;
		}
	}

	/// <summary>
	/// 承認ボタン処理.
	/// </summary>
	private void OnApprovalButton()
	{
		ShowConfirmFriendApprovalDialog(); // 承認ダイアログを生成
	}
	
	/// <summary>
	/// 選択フレンドのプロフィールダイアログ表示.
	/// </summary>
	private void OnProfileButton()
	{
		if (m_FriendData == null)
			return;

		// Opens the profile dialog for the friend currently shown in this row.
		FriendProfileDialog.SetActive(true, m_FriendData);
	}

	/// <summary>
	/// フレンド情報をセットして、UIに反映する.
	/// </summary>
	public void SetFriendData(FriendData data, eType type)
	{
		// A null argument is ignored outright, so the previous data and type stay on screen.
		if (data == null)
			return;
		m_FriendData = data;
		m_Type = type; // 必ずm_FriendDataを代入してからにすること！
		// UpdateUI reads both m_FriendData and m_Type, so it has to run after both assignments.
		UpdateUI();
	}
	
	/// <summary>
	/// 解除確認ダイアログ.
	/// </summary>
	private void ShowConfirmFriendReleaseDialog()
	{
		if (m_FriendData == null)
			return;
		// No dialog opens without a menu, or while a request has put the menu in Wait. This stops
		// a second request from starting before the first one ends.
		if ((null == m_FriendMenu) || (FriendMenu.eStep.Wait == m_FriendMenu.Step))
			return;

		// Runs after the server call finishes, or at once when the coroutine finds no user id. It
		// reloads the owner profile, refreshes the menu and closes the open dialog.
		System.Action endAct = delegate {
			OwnerProfileManager.Reload(OwnerProfileManager.reloadtype.ownerprofile_noachive);
			m_FriendMenu.Refresh();
			DialogController.setActive(false);
		};

		// The message is split on commas into title, body, cancel label and confirm label, with
		// the nickname passed as the format argument. Fewer than four fields makes the indexing
		// throw.
		string[] contents = Messages.get(LocationEntityBase<Lobby_FriendMenu>.getInstance().transform, "FriendMenu.ConfirmFriendRelease", new object[] { m_FriendData.nickname }).Split(',');
		// SELECTOR_1 only closes the dialog. SELECTOR_0 starts FriendRelease with endAct, so the
		// close and refresh happen when the coroutine ends.
		DialogController.setActive(contents[0], contents[1],
		                           new Dictionary<DialogController.selector, DialogController.Customize>
		                           {
			{ DialogController.selector.SELECTOR_1, new DialogController.Customize( contents[2], delegate { DialogController.setActive(false); } ) },
			{ DialogController.selector.SELECTOR_0, new DialogController.Customize( contents[3], delegate { StartCoroutine(FriendRelease(endAct)); } ) }
		});
	}

	/// <summary>
	/// フレンド解除を行う.
	/// </summary>
	private IEnumerator FriendRelease(System.Action endAct)
	{
		// Without a user id no request is sent, but endAct still runs so the dialog closes and the
		// list refreshes.
		if ((m_FriendData == null) ||
		    string.IsNullOrEmpty(m_FriendData.gameuserId))
		{
			if (endAct != null)
				endAct();
			yield break;
		}
		
		// Marked busy before the request so that the guards in the Show methods reject new
		// dialogs.
		m_FriendMenu.Step = FriendMenu.eStep.Wait;
		
		// Code 150007 swaps in the no-friend error dialog and -1 runs endAct. Any other code is
		// ignored here.
		System.Action<int> onError = delegate(int state) {
			switch(state)
			{
			// フレンド解除エラー（フレンド情報はありません）
			case 150007:
				ShowErrorDialog("FriendMenu.FriendReleaseErrorNoFriend");
				break;
			// フレンド解除エラー（その他）※画面更新のみ行う
			case -1:
				if (endAct != null)
					endAct();
				break;
			}
		};

		// フレンド解除を行う
		var loadJson = gameObject.ReAddingComponent<LoadJsons_FriendRelease>();
		loadJson.GameuserId = m_FriendData.gameuserId;
		loadJson.onError = onError;
		while (!loadJson.isLoaded()) {
			yield return 0;
		}
		
		// Runs whether or not onError fired, so with code -1 endAct is called twice.
		if (endAct != null)
			endAct();
	}

	/// <summary>
	/// 申請取消確認ダイアログ.
	/// </summary>
	private void ShowConfirmFriendRequestDialog()
	{
		if (m_FriendData == null)
			return;
		if ((null == m_FriendMenu) || (FriendMenu.eStep.Wait == m_FriendMenu.Step))
			return;
		
		System.Action endAct = delegate {
			OwnerProfileManager.Reload(OwnerProfileManager.reloadtype.ownerprofile_noachive);
			m_FriendMenu.Refresh();
			DialogController.setActive(false);
		};
		
		// Same comma-split layout as the release dialog, using the ConfirmFriendRequest message,
		// and its confirm button starts FriendRequest.
		string[] contents = Messages.get(LocationEntityBase<Lobby_FriendMenu>.getInstance().transform, "FriendMenu.ConfirmFriendRequest", new object[] { m_FriendData.nickname }).Split(',');
		DialogController.setActive(contents[0], contents[1],
		                           new Dictionary<DialogController.selector, DialogController.Customize>
		                           {
			{ DialogController.selector.SELECTOR_1, new DialogController.Customize( contents[2], delegate { DialogController.setActive(false); } ) },
			{ DialogController.selector.SELECTOR_0, new DialogController.Customize( contents[3], delegate { StartCoroutine(FriendRequest(endAct)); } ) }
		});
	}

	/// <summary>
	/// フレンド申請を行う.
	/// </summary>
	private IEnumerator FriendRequest(System.Action endAct)
	{
		// Same early exit as FriendRelease: no user id means no request, but the end action still
		// runs.
		if ((m_FriendData == null) ||
		    string.IsNullOrEmpty(m_FriendData.gameuserId))
		{
			if (endAct != null)
				endAct();
			yield break;
		}
		
		m_FriendMenu.Step = FriendMenu.eStep.Wait;
		
		System.Action<int> onError = delegate(int state) {
			switch(state)
			{
			// Codes 150001 to 150004 each open their own error dialog and -1 runs endAct. Any
			// other code is ignored.
			case 150001:
				// フレンド申請エラー（自分の情報はフレンドデータMAXです）
				ShowErrorDialog("FriendMenu.FriendRequestErrorMyDataMax");
				break;
			case 150002:
				// フレンド申請エラー（相手の情報はフレンドデータMAXです）
				ShowErrorDialog("FriendMenu.FriendRequestErrorDataMax");
				break;
			case 150003:
				// フレンド申請エラー（すでにフレンドです）
				ShowErrorDialog("FriendMenu.FriendRequestErrorAlreadyFriend");
				break;
			case 150004:
				// フレンド申請エラー（すでに申請済みです）
				ShowErrorDialog("FriendMenu.FriendRequestErrorAlreadyRequest");
				break;
			// フレンド申請エラー（その他）※画面更新のみ行う
			case -1:
				if (endAct != null)
					endAct();
				break;
			}
		};
		
		// フレンド申請を行う
		var loadJson = gameObject.ReAddingComponent<LoadJsons_RequestFriend>();
		loadJson.GameuserId = m_FriendData.gameuserId;
		loadJson.onError = onError;
		while (!loadJson.isLoaded()) {
			yield return 0;
		}
		
		if (endAct != null)
			endAct();
	}

	/// <summary>
	/// エラーダイアログ.
	/// </summary>
	private void ShowErrorDialog(string textContentId)
	{
		// Error messages use three comma-separated fields: title, body and close-button label. No
		// format arguments are passed.
		string[] contents = Messages.get(LocationEntityBase<Lobby_FriendMenu>.getInstance().transform, textContentId).Split(',');
		// Only SELECTOR_2 is given, so the dialog has a single button that closes it.
		DialogController.setActive(contents[0], contents[1],
		                           new Dictionary<DialogController.selector, DialogController.Customize>
		                           {
			{ DialogController.selector.SELECTOR_2, new DialogController.Customize( contents[2], delegate { DialogController.setActive(false); } ) }
		});
	}

	/// <summary>
	/// 承認確認ダイアログ.
	/// </summary>
	private void ShowConfirmFriendApprovalDialog()
	{
		if (m_FriendData == null)
			return;
		if ((null == m_FriendMenu) || (FriendMenu.eStep.Wait == m_FriendMenu.Step))
			return;
		
		System.Action endAct = delegate {
			OwnerProfileManager.Reload(OwnerProfileManager.reloadtype.ownerprofile_noachive);
			m_FriendMenu.Refresh();
			DialogController.setActive(false);
		};
		
		string[] contents = Messages.get(LocationEntityBase<Lobby_FriendMenu>.getInstance().transform, "FriendMenu.ConfirmFriendApproval", new object[] { m_FriendData.nickname }).Split(',');
		// The confirm button passes consent 1, which marks the request as approve. The reject
		// dialog passes 0 to the same coroutine.
		DialogController.setActive(contents[0], contents[1],
		                           new Dictionary<DialogController.selector, DialogController.Customize>
		                           {
			{ DialogController.selector.SELECTOR_1, new DialogController.Customize( contents[2], delegate { DialogController.setActive(false); } ) },
			{ DialogController.selector.SELECTOR_0, new DialogController.Customize( contents[3], delegate { StartCoroutine(FriendApprovalOrReject(1, endAct)); } ) }
		});
	}

	/// <summary>
	/// 承認or却下を行う.
	/// </summary>
	private IEnumerator FriendApprovalOrReject(int consent, System.Action endAct)
	{
		// Same early exit as the other coroutines, shared by approve and reject.
		if ((m_FriendData == null) ||
		    string.IsNullOrEmpty(m_FriendData.gameuserId))
		{
			if (endAct != null)
				endAct();
			yield break;
		}
		
		m_FriendMenu.Step = FriendMenu.eStep.Wait;
		
		// Unlike the other two handlers, this one has a default branch. Every code other than -1
		// and 150001 to 150003 shows the no-pending-request dialog.
		System.Action<int> onError = delegate(int state) {
			switch(state)
			{
			case 150001:
				// フレンド承認エラー（レスポンスの自分の情報はフレンドデータＭＡＸです）
				ShowErrorDialog("FriendMenu.FriendApprovalErrorMyDataMax");
				break;
			case 150002:
				// フレンド承認エラー（レスポンスの相手の情報はフレンドデータＭＡＸです）
				ShowErrorDialog("FriendMenu.FriendApprovalErrorDataMax");
				break;
			case 150003:
				// フレンド承認エラー（すでにフレンドです）
				ShowErrorDialog("FriendMenu.FriendApprovalErrorAlreadyFriend");
				break;
			// フレンド申請エラー（その他）※画面更新のみ行う
			case -1:
				if (endAct != null)
					endAct();
				break;
			default:
				// フレンド承認エラー（フレンド申請がありません）
				ShowErrorDialog("FriendMenu.FriendApprovalErrorNoFriendRequest");
				break;
			}
		};
		
		// フレンド承認or却下を行う
		var loadJson = gameObject.ReAddingComponent<LoadJsons_ReplyRequestFriend>();
		loadJson.GameuserId = m_FriendData.gameuserId;
		// Consent is 1 from the approval dialog and 0 from the reject dialog; nothing else calls
		// this coroutine.
		loadJson.Consent = consent;
		loadJson.onError = onError;
		while (!loadJson.isLoaded()) {
			yield return 0;
		}
		
		if (endAct != null)
			endAct();
	}

	/// <summary>
	/// 却下ダイアログ.
	/// </summary>
	private void ShowConfirmFriendRejectDialog()
	{
		if (m_FriendData == null)
			return;
		if ((null == m_FriendMenu) || (FriendMenu.eStep.Wait == m_FriendMenu.Step))
			return;
		
		System.Action endAct = delegate {
			OwnerProfileManager.Reload(OwnerProfileManager.reloadtype.ownerprofile_noachive);
			m_FriendMenu.Refresh();
			DialogController.setActive(false);
		};
		
		string[] contents = Messages.get(LocationEntityBase<Lobby_FriendMenu>.getInstance().transform, "FriendMenu.ConfirmFriendReject", new object[] { m_FriendData.nickname }).Split(',');
		// Identical to the approval dialog except for the message key and consent 0.
		DialogController.setActive(contents[0], contents[1],
		                           new Dictionary<DialogController.selector, DialogController.Customize>
		                           {
			{ DialogController.selector.SELECTOR_1, new DialogController.Customize( contents[2], delegate { DialogController.setActive(false); } ) },
			{ DialogController.selector.SELECTOR_0, new DialogController.Customize( contents[3], delegate { StartCoroutine(FriendApprovalOrReject(0, endAct)); } ) }
		});
	}
	
	/// <summary>
	/// 更新UI.
	/// </summary>
	private void UpdateUI()
	{
		if (m_FriendData == null)
			return;
		
		// ゾイドアイコン
		if(null != m_TelmerioIconSprite)
		{
			// The monster is looked up from useInventoryId. When no match is found, the sprite
			// name is cleared so no stale icon stays.
			MstMonster _mst = MonsterManager.getMonster(m_FriendData.useInventoryId);
			if (null != _mst) {
				UtilityUI.SetMstMonsterIcon(m_TelmerioIconSprite, _mst.index);
			} else {
				m_TelmerioIconSprite.spriteName = string.Empty;
			}
		}
		// 名前
		if(null != m_NameLabel)
		{
			m_NameLabel.text = m_FriendData.nickname;
		}
		// LP
		if(null != m_LpLabel)
		{
			m_LpLabel.text = m_FriendData.leaguePoint.ToString();
		}
		// 日数
		if(null != m_DateLabel)
		{
			// Approval rows count days from requestDate and all other rows from lastLoginDate. For
			// example, a Days value of 3 fills "{0}日前" as "3日前". A null date leaves the label's
			// previous text unchanged.
			if (m_Type == eType.Approval) {
				if(null != m_FriendData.requestDate)
				{
					m_DateLabel.text = StringExtension.Replacement("{0}日前", new object[]{m_FriendData.requestDate.elapsedTime.Days.ToString()});
				}
			} else {
				if(null != m_FriendData.lastLoginDate)
				{
					m_DateLabel.text = StringExtension.Replacement("{0}日前", new object[]{m_FriendData.lastLoginDate.elapsedTime.Days.ToString()});
				}
			}
		}
		// ランクアイコン
		if(null != m_EmblemSprite)
		{
			// The rank info is looked up with leagueRank as a string key. When none is found, the
			// emblem keeps its current sprite.
			var tempInfo = ILoadJsonUserDefault<LeagueRankInfo>.GetInstance().Get(m_FriendData.leagueRank.ToString());
			if (null != tempInfo) {
				m_EmblemSprite.spriteName = tempInfo.iconImage;
			}
		}

		// 解除ボタンラベル
		if (null != m_ReleaseButtonLabel) {
			// Approval has no case here, so on those rows the label keeps whatever text it already
			// had.
			switch(m_Type)
			{
			// 表示ボタン遷移先解除確認ダイアログ
			case eType.FriendList:
				m_ReleaseButtonLabel.text = "解除";
				break;
			// 表示ボタン遷移先申請取消ダイアログ
			case eType.Request:
				m_ReleaseButtonLabel.text = "申請";
				break;
			}
		}
	}
}
