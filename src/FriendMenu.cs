/*
 * Runs a lobby friend screen as a per-frame state machine held in m_Step. A coroutine fetches the
 * friend list, and a completion delegate sorts it and picks the next Init step. Each Init step
 * rebuilds the list rows from a hidden template, filtered by friend status, then settles in a
 * display step. The user switches among three menus and sort orders through toggles that are
 * polled each frame, and a search fetches users by keyword. awakeControll must run first, since it
 * finds the widgets and starts the first fetch; Refresh re-arms the fetch so that it lands on the
 * current menu's Init step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
public class FriendMenu : UIControllBase, IPanelVertexLimitet
{
	/// <summary>
	/// Exposes the state machine step so other code can force a transition; updateControll acts on
	/// the new value in its next frame.
	/// </summary>
	public FriendMenu.eStep Step
	{
		get
		{
			return this.m_Step;
		}
		set
		{
			this.m_Step = value;
		}
	}
	/// <summary>
	/// Returns the scroll view's panel found in awakeControll, or null if none was found there.
	/// </summary>
	public UIPanel GetUiPanel()
	{
		return this.m_ListPanel;
	}
	private void UIScrollviewResetposition()
	{
		if (null == this.m_Scrollview)
		{
			return;
		}
		this.m_Scrollview.ResetPosition();
	}
	private void UIScrollviewUpdatescrollbar()
	{
		if (null == this.m_Scrollview)
		{
			return;
		}
		this.m_Scrollview.UpdateScrollbars(true);
	}
	/// <summary>
	/// Sorting is set to None so the grid keeps the rows in the order they were created, which is
	/// the order of the sorted data; Reposition then lays them out at once.
	/// </summary>
	private void UIGridReposition()
	{
		if (null == this.m_ListGrid)
		{
			return;
		}
		this.m_ListGrid.sorting = UIGrid.Sorting.None;
		this.m_ListGrid.onReposition = new UIGrid.OnReposition(this.OnRepositionGrid);
		this.m_ListGrid.repositionNow = true;
		this.m_ListGrid.Reposition();
	}
	private void OnRepositionGrid()
	{
	}
	/// <summary>
	/// Finds every widget by its path under this object, and stores it only when found, so later
	/// users of these fields must handle null. The two item rows are renamed and hidden because
	/// they serve only as templates to clone. Ends by setting the GetFriendList step, so the first
	/// updateControll starts the fetch.
	/// </summary>
	protected override void awakeControll()
	{
		Transform componentFromTarget = base.gameObject.GetComponentFromTarget<Transform>("item_00", false, false);
		if (null != componentFromTarget)
		{
			this.m_FriendListItemOrigin = componentFromTarget.gameObject;
			this.m_FriendListItemOrigin.name = "FriendListItemOrigin";
			NGUITools.SetActive(this.m_FriendListItemOrigin, false);
		}
		componentFromTarget = base.gameObject.GetComponentFromTarget<Transform>("item_01", false, false);
		if (null != componentFromTarget)
		{
			this.m_FriendApprovalItemOrigin = componentFromTarget.gameObject;
			this.m_FriendApprovalItemOrigin.name = "FriendApprovalItemOrigin";
			NGUITools.SetActive(this.m_FriendApprovalItemOrigin, false);
		}
		componentFromTarget = base.gameObject.GetComponentFromTarget<Transform>("scroll_view", false, false);
		if (null != componentFromTarget)
		{
			this.m_ListPanel = componentFromTarget.GetComponentInChildren<UIPanel>();
			if (null != this.m_ListPanel)
			{
				this.m_ListPanel.depth = 150;
			}
			this.m_ListGrid = componentFromTarget.GetComponentInChildren<UIGrid>();
			this.m_Scrollview = componentFromTarget.GetComponentInChildren<UIScrollView>();
		}
		componentFromTarget = base.transform.Find("popup_window/sort");
		if (null != componentFromTarget)
		{
			this.m_SortGo = componentFromTarget.gameObject;
		}
		componentFromTarget = base.transform.Find("popup_window/search");
		if (null != componentFromTarget)
		{
			this.m_SearchGo = componentFromTarget.gameObject;
		}
		componentFromTarget = base.transform.Find("popup_window/sort/Label_friend");
		if (null != componentFromTarget)
		{
			this.m_FriendLabel = componentFromTarget.GetComponent<UILabel>();
			if (null != this.m_FriendNumLabel)
			{
				// Sets a placeholder count of zero against the profile's friend limit until a list
				// is loaded.
				this.m_FriendNumLabel.text = "{0}/{1}".Replacement(new object[]
				{
					"0",
					ParameterUserProfile.OwnerProfile.maxFriend.ToString()
				});
			}
		}
		componentFromTarget = base.transform.Find("popup_window/sort/Label_friend_num");
		if (null != componentFromTarget)
		{
			this.m_FriendNumLabel = componentFromTarget.GetComponent<UILabel>();
			if (null != this.m_FriendNumLabel)
			{
				this.m_FriendNumLabel.text = "{0}/{1}".Replacement(new object[]
				{
					"0",
					ParameterUserProfile.OwnerProfile.maxFriend.ToString()
				});
			}
		}
		componentFromTarget = base.transform.Find("popup_window/sort/btn_updown/btn_Label");
		if (null != componentFromTarget)
		{
			this.m_UpDownButtonLabel = componentFromTarget.GetComponent<UILabel>();
			this.UpdateUpDownButtonLabel();
		}
		componentFromTarget = base.transform.Find("popup_window/sort/btn_LP/btn_Label");
		if (null != componentFromTarget)
		{
			this.m_SortButtonLabel = componentFromTarget.GetComponent<UILabel>();
		}
		componentFromTarget = base.transform.Find("popup_window/search/field");
		if (null != componentFromTarget)
		{
			this.m_SearchInput = componentFromTarget.GetComponent<UIInput>();
			if (null != this.m_SearchInput)
			{
				// Caps the typed search keyword at NAME_LENGTH_MAX characters.
				this.m_SearchInput.characterLimit = FriendMenu.NAME_LENGTH_MAX;
			}
		}
		componentFromTarget = base.transform.Find("popup_window/sort/btn_LP");
		if (null != componentFromTarget)
		{
			this.m_LPSortButton = componentFromTarget.gameObject.AddComponent<BRINENEX_UIButtonController>();
			// Sort toggle index 0 is the btn_LP toggle and index 1 is btn_login; ChangeSort reads
			// them by these indices.
			this.m_SortButtons[0] = componentFromTarget.gameObject.GetComponent<UIToggle>();
		}
		componentFromTarget = base.transform.Find("popup_window/sort/btn_login");
		if (null != componentFromTarget)
		{
			this.m_LoginSortButton = componentFromTarget.gameObject.AddComponent<BRINENEX_UIButtonController>();
			this.m_SortButtons[1] = componentFromTarget.gameObject.GetComponent<UIToggle>();
		}
		componentFromTarget = base.transform.Find("popup_window/sort/btn_updown");
		if (null != componentFromTarget)
		{
			this.m_UpDownSortButton = componentFromTarget.gameObject.AddComponent<BRINENEX_UIButtonController>();
			// Only the up/down button gets a click handler; the other two sort toggles are polled
			// in ChangeSort instead.
			this.AddEventTrigger(componentFromTarget.gameObject, this, "OnSortUpDownButton", "onClick");
		}
		componentFromTarget = base.transform.Find("left_area/null/grid/btn01");
		if (null != componentFromTarget)
		{
			// The menu toggles btn01 to btn03 fill indices 0 to 2, which ChangeMenu casts straight
			// to eMenuType, so their order must match FriendList, SerachAndRequest, Approval.
			this.m_MenuButtos[0] = componentFromTarget.gameObject.GetComponent<UIToggle>();
		}
		componentFromTarget = base.transform.Find("left_area/null/grid/btn02");
		if (null != componentFromTarget)
		{
			this.m_MenuButtos[1] = componentFromTarget.gameObject.GetComponent<UIToggle>();
		}
		componentFromTarget = base.transform.Find("left_area/null/grid/btn03");
		if (null != componentFromTarget)
		{
			this.m_MenuButtos[2] = componentFromTarget.gameObject.GetComponent<UIToggle>();
		}
		componentFromTarget = base.transform.Find("popup_window/search/btn_right");
		if (null != componentFromTarget)
		{
			this.AddEventTrigger(componentFromTarget.gameObject, this, "OnSearchButton", "onClick");
		}
		this.m_AnnounceLabel = base.gameObject.FindComponent<UILabel>("popup_window/announce/Label_announce");
		// Default completion delegate for the first fetch: it sorts the fetched data, goes to
		// InitFriendList and allows menu and sort changes from then on. Refresh replaces it for
		// later fetches.
		this.m_GetFriendListEndAct = delegate
		{
			this.SortList(this.m_FriendListData.friendList);
			this.m_Step = FriendMenu.eStep.InitFriendList;
			this.m_CanChangeMenu = true;
		};
		this.m_Step = FriendMenu.eStep.GetFriendList;
	}
	/// <summary>
	/// Toggles are polled before the step switch, so a menu or sort change made this frame sets a
	/// step that is handled in the same frame. Polling runs only after a fetch has finished.
	/// </summary>
	protected override void updateControll()
	{
		if (this.m_CanChangeMenu)
		{
			this.ChangeMenu();
			this.ChangeSort();
		}
		switch (this.m_Step)
		{
		case FriendMenu.eStep.None:
		case FriendMenu.eStep.Wait:
			break;
		case FriendMenu.eStep.GetFriendList:
			// Menu and sort changes stay blocked and the step parks in Wait until the coroutine's
			// completion delegate sets the next step.
			this.m_CanChangeMenu = false;
			this.m_Step = FriendMenu.eStep.Wait;
			base.StartCoroutine(this.GetFriendList());
			break;
		case FriendMenu.eStep.InitFriendList:
			this.InitFriendList();
			break;
		// Steps not listed (FriendList, SearchAndRequest, GetRequestFriend, SearchResult,
		// Approval) are display or unused states and do nothing here.
		default:
		{
			FriendMenu.eStep step = this.m_Step;
			switch (step)
			{
			case FriendMenu.eStep.InitRequestFriend:
				this.InitRequestFriend();
				break;
			case FriendMenu.eStep.InitSearchResult:
				this.InitSearchResult();
				break;
			case FriendMenu.eStep.InitApproval:
				this.InitApproval();
				break;
			}
			break;
		}
		}
	}
	/// <summary>
	/// The first toggle that is on decides the menu. If it differs from the current menu,
	/// ChangeMenu is tried, and the toggles are then reset to the current menu. If ChangeMenu
	/// returned early, this puts the toggles back on the menu that is really shown.
	/// </summary>
	private void ChangeMenu()
	{
		for (int i = 0; i < this.m_MenuButtos.Length; i++)
		{
			if (this.m_MenuButtos[i].value)
			{
				FriendMenu.eMenuType eMenuType = (FriendMenu.eMenuType)i;
				if (eMenuType != this.m_CurrentMenuType)
				{
					this.ChangeMenu(eMenuType);
					this.MuenuToggleActive((int)this.m_CurrentMenuType);
				}
				return;
			}
		}
	}
	/// <summary>
	/// If toggle 0 is on while the sort type is LP, it switches to the login or request sort. If
	/// toggle 1 is on while the sort type is not LP, it switches to the LP sort. In any other case
	/// the sort type already matches and nothing happens.
	/// </summary>
	private void ChangeSort()
	{
		for (int i = 0; i < this.m_SortButtons.Length; i++)
		{
			if (this.m_SortButtons[i].value)
			{
				int num = i;
				if (num != 0)
				{
					if (num == 1)
					{
						if (this.m_SortType != FriendMenu.eSortType.LP)
						{
							this.OnSortLeaguePointButton();
						}
					}
				}
				else if (this.m_SortType == FriendMenu.eSortType.LP)
				{
					this.OnSortLoginAndRequestButton();
				}
				return;
			}
		}
	}
	/// <summary>
	/// Clears the old data, then polls the loader once per frame until it reports loaded. It keeps
	/// only the first value of the returned dictionary. The completion delegate runs only when that
	/// value is present; otherwise the step stays at Wait.
	/// </summary>
	private IEnumerator GetFriendList()
	{
		this.m_FriendListData = null;
		LoadJsons_GetFriendList loadJson = base.gameObject.ReAddingComponent<LoadJsons_GetFriendList>();
		while (!loadJson.isLoaded())
		{
			yield return 0;
		}
		if (loadJson.GetAll() == null)
		{
			yield break;
		}
		Dictionary<string, FriendListData>.ValueCollection values = loadJson.GetAll().Values;
		this.m_FriendListData = values.First<FriendListData>();
		if (this.m_FriendListData == null)
		{
			yield break;
		}
		if (this.m_GetFriendListEndAct != null)
		{
			this.m_GetFriendListEndAct();
		}
		yield break;
	}
	/// <summary>
	/// With no rows, all three sort buttons are disabled and the announce label's parent is shown
	/// with an empty-list message whose key is built from the current menu type. With rows, the
	/// buttons are enabled again and the announcement is hidden.
	/// </summary>
	private void CheckEmptyFriendList()
	{
		if (this.m_ListItems == null || this.m_ListItems.Count == 0)
		{
			this.m_LoginSortButton.enabled = false;
			this.m_LPSortButton.enabled = false;
			this.m_UpDownSortButton.enabled = false;
			if (this.m_AnnounceLabel == null)
			{
				return;
			}
			this.m_AnnounceLabel.GetParent().SetActive(true);
			this.m_AnnounceLabel.text = Messages.get(LocationEntityBase<Lobby_FriendMenu>.getInstance().transform, "FriendMenu.{0}.EmptyList".Replacement(new object[]
			{
				this.m_CurrentMenuType
			}), new object[0]);
		}
		else
		{
			this.m_LoginSortButton.enabled = true;
			this.m_LPSortButton.enabled = true;
			this.m_UpDownSortButton.enabled = true;
			if (this.m_AnnounceLabel)
			{
				this.m_AnnounceLabel.GetParent().SetActive(false);
			}
		}
	}
	/// <summary>
	/// Rebuilds the rows from entries with Friend status, in the list's current sorted order. The
	/// index passed to Create is the entry's position in the full friendList, so with a non-friend
	/// at index 1, the rows get indices 0, 2 and so on.
	/// </summary>
	private void InitFriendList()
	{
		if (this.m_FriendListData == null)
		{
			return;
		}
		this.ClearListItems();
		for (int i = 0; i < this.m_FriendListData.friendList.Count; i++)
		{
			FriendData friendData = this.m_FriendListData.friendList[i];
			if (friendData.status == LoadJsons_GetFriendList.FriendStatus.Friend)
			{
				PanelVertexLimitet panelVertexLimitet = PanelVertexLimitet.Create(this, this.m_FriendListItemOrigin, this.m_ListGrid.gameObject, i);
				panelVertexLimitet.SetLayerRecursively(base.gameObject.layer);
				FriendListItem friendListItem = panelVertexLimitet.item.gameObject.AddComponent<FriendListItem>();
				friendListItem.SetFriendMenu(this);
				friendListItem.SetPanelVertexLimitet(panelVertexLimitet);
				friendListItem.SetFriendData(friendData, FriendListItem.eType.FriendList);
				this.m_ListItems.Add(friendListItem);
			}
		}
		// These steps run after all rows exist: empty check, labels, scroll reset, grid layout,
		// then scrollbars, so that the scrollbars measure the final layout.
		this.CheckEmptyFriendList();
		this.UpdateSortAreaLabel();
		this.UIScrollviewResetposition();
		this.UIGridReposition();
		this.UIScrollviewUpdatescrollbar();
		this.m_Step = FriendMenu.eStep.FriendList;
	}
	/// <summary>
	/// Destroys each row's wrapper object immediately instead of at frame end, so new rows built in
	/// the same frame don't sit beside old ones in the grid.
	/// </summary>
	private void ClearListItems()
	{
		List<FriendListItem> list = this.m_ListItems;
		list.ForEach(delegate(FriendListItem item)
		{
			UnityEngine.Object.DestroyImmediate(item.GetPanelVertexLimitet().gameObject);
		});
		this.m_ListItems.Clear();
	}
	/// <summary>
	/// Does nothing unless all three labels were found. The SerachAndRequest menu leaves the labels
	/// as they were. For example, with 12 rows and a maxFriend of 50, the friend count reads 12/50.
	/// </summary>
	private void UpdateSortAreaLabel()
	{
		if (null == this.m_FriendNumLabel || null == this.m_FriendLabel || null == this.m_SortButtonLabel)
		{
			return;
		}
		switch (this.m_CurrentMenuType)
		{
		case FriendMenu.eMenuType.FriendList:
			this.m_FriendLabel.text = "フレンド数";
			this.m_FriendNumLabel.text = "{0}/{1}".Replacement(new object[]
			{
				this.m_ListItems.Count.ToString(),
				ParameterUserProfile.OwnerProfile.maxFriend.ToString()
			});
			this.m_SortButtonLabel.text = "ログイン順";
			break;
		case FriendMenu.eMenuType.Approval:
			this.m_FriendLabel.text = "依頼数";
			this.m_FriendNumLabel.text = "{0}件".Replacement(new object[]
			{
				this.m_ListItems.Count.ToString()
			});
			this.m_SortButtonLabel.text = "依頼順";
			break;
		}
	}
	/// <summary>
	/// Selects the login sort for the friend menu or the request sort for the approval menu, and
	/// schedules that menu's rebuild. The sort then runs at once, so the rebuild in the next update
	/// shows the new order.
	/// </summary>
	private void OnSortLoginAndRequestButton()
	{
		if (this.m_IsExecutingSort)
		{
			return;
		}
		if (this.m_FriendListData == null)
		{
			return;
		}
		switch (this.m_CurrentMenuType)
		{
		case FriendMenu.eMenuType.FriendList:
			this.m_SortType = FriendMenu.eSortType.Login;
			this.m_Step = FriendMenu.eStep.InitFriendList;
			break;
		case FriendMenu.eMenuType.Approval:
			this.m_SortType = FriendMenu.eSortType.Request;
			this.m_Step = FriendMenu.eStep.InitApproval;
			break;
		}
		this.SortList(this.m_FriendListData.friendList);
	}
	/// <summary>
	/// Both menus use the LP sort; only the rebuild step differs.
	/// </summary>
	private void OnSortLeaguePointButton()
	{
		if (this.m_IsExecutingSort)
		{
			return;
		}
		if (this.m_FriendListData == null)
		{
			return;
		}
		switch (this.m_CurrentMenuType)
		{
		case FriendMenu.eMenuType.FriendList:
			this.m_SortType = FriendMenu.eSortType.LP;
			this.m_Step = FriendMenu.eStep.InitFriendList;
			break;
		case FriendMenu.eMenuType.Approval:
			this.m_SortType = FriendMenu.eSortType.LP;
			this.m_Step = FriendMenu.eStep.InitApproval;
			break;
		}
		this.SortList(this.m_FriendListData.friendList);
	}
	/// <summary>
	/// Flips the direction, re-sorts and schedules the current menu's rebuild. In the search menu
	/// the step is left alone, so the data is sorted but not redrawn.
	/// </summary>
	private void OnSortUpDownButton()
	{
		if (this.m_IsExecutingSort)
		{
			return;
		}
		if (this.m_FriendListData == null)
		{
			return;
		}
		this.m_IsSortDown = !this.m_IsSortDown;
		switch (this.m_CurrentMenuType)
		{
		case FriendMenu.eMenuType.FriendList:
			this.m_Step = FriendMenu.eStep.InitFriendList;
			break;
		case FriendMenu.eMenuType.Approval:
			this.m_Step = FriendMenu.eStep.InitApproval;
			break;
		}
		this.SortList(this.m_FriendListData.friendList);
		this.UpdateUpDownButtonLabel();
	}
	private void UpdateUpDownButtonLabel()
	{
		if (null != this.m_UpDownButtonLabel)
		{
			if (this.m_IsSortDown)
			{
				this.m_UpDownButtonLabel.text = "降順▼";
			}
			else
			{
				this.m_UpDownButtonLabel.text = "昇順▲";
			}
		}
	}
	/// <summary>
	/// m_IsExecutingSort is raised here and lowered at the end of each sort method, so the handlers
	/// that check it ignore input while a sort runs. Every branch sorts m_FriendListData.friendList
	/// in place.
	/// </summary>
	private void SortList(List<FriendData> list)
	{
		if (this.m_IsExecutingSort)
		{
			return;
		}
		this.m_IsExecutingSort = true;
		switch (this.m_SortType)
		{
		case FriendMenu.eSortType.Login:
			this.SortLoginDate(this.m_FriendListData.friendList);
			break;
		case FriendMenu.eSortType.LP:
			this.SortLP(this.m_FriendListData.friendList);
			break;
		case FriendMenu.eSortType.Request:
			this.SortRequestDate(this.m_FriendListData.friendList);
			break;
		}
	}
	/// <summary>
	/// With m_IsSortDown true, DateTime.Compare(a, b) puts earlier login dates first; with it false
	/// the order is reversed.
	/// </summary>
	private void SortLoginDate(List<FriendData> list)
	{
		if (list == null)
		{
			return;
		}
		list.Sort(delegate(FriendData a, FriendData b)
		{
			if (a.lastLoginDate.datetime == b.lastLoginDate.datetime)
			{
				return 0;
			}
			if (this.m_IsSortDown)
			{
				return DateTime.Compare(a.lastLoginDate.datetime, b.lastLoginDate.datetime);
			}
			return DateTime.Compare(b.lastLoginDate.datetime, a.lastLoginDate.datetime);
		});
		this.m_IsExecutingSort = false;
	}
	/// <summary>
	/// Entries without a request date go after all dated entries in both directions; dated entries
	/// are then ordered like the login sort.
	/// </summary>
	private void SortRequestDate(List<FriendData> list)
	{
		if (list == null)
		{
			return;
		}
		list.Sort(delegate(FriendData a, FriendData b)
		{
			if (a.requestDate == null && b.requestDate == null)
			{
				return 0;
			}
			if (a.requestDate == null)
			{
				return 1;
			}
			if (b.requestDate == null)
			{
				return -1;
			}
			if (a.requestDate.datetime == b.requestDate.datetime)
			{
				return 0;
			}
			if (this.m_IsSortDown)
			{
				return DateTime.Compare(a.requestDate.datetime, b.requestDate.datetime);
			}
			return DateTime.Compare(b.requestDate.datetime, a.requestDate.datetime);
		});
		this.m_IsExecutingSort = false;
	}
	/// <summary>
	/// With m_IsSortDown true, b minus a gives higher points first: for a at 100 and b at 300 the
	/// result is 200, so b comes before a.
	/// </summary>
	private void SortLP(List<FriendData> list)
	{
		if (list == null)
		{
			return;
		}
		list.Sort(delegate(FriendData a, FriendData b)
		{
			if (a.leaguePoint == b.leaguePoint)
			{
				return 0;
			}
			if (this.m_IsSortDown)
			{
				return b.leaguePoint - a.leaguePoint;
			}
			return a.leaguePoint - b.leaguePoint;
		});
		this.m_IsExecutingSort = false;
	}
	/// <summary>
	/// Sets exactly the toggle at activeIndex to on and all others to off.
	/// </summary>
	private void MuenuToggleActive(int activeIndex)
	{
		for (int i = 0; i < this.m_MenuButtos.Length; i++)
		{
			if (i == activeIndex && this.m_MenuButtos[i] != null)
			{
				this.m_MenuButtos[i].value = true;
			}
			else
			{
				this.m_MenuButtos[i].value = false;
			}
		}
	}
	/// <summary>
	/// Ignored during a sort, for the menu already shown, or if either popup panel is missing. The
	/// sort panel is shown for every menu except search, and the search panel only for search. Old
	/// rows are cleared at once, and Refresh schedules a new fetch whose delegate opens the new
	/// menu.
	/// </summary>
	private void ChangeMenu(FriendMenu.eMenuType menuType)
	{
		if (this.m_IsExecutingSort)
		{
			return;
		}
		if (this.m_CurrentMenuType == menuType)
		{
			return;
		}
		if (null == this.m_SortGo || null == this.m_SearchGo)
		{
			return;
		}
		this.m_CurrentMenuType = menuType;
		if (this.m_AnnounceLabel)
		{
			this.m_AnnounceLabel.GetParent().SetActive(false);
		}
		this.m_SortGo.SetActive(menuType != FriendMenu.eMenuType.SerachAndRequest);
		this.m_SearchGo.SetActive(menuType == FriendMenu.eMenuType.SerachAndRequest);
		this.ClearListItems();
		this.UpdateSortAreaLabel();
		this.Refresh();
	}
	/// <summary>
	/// Same as InitFriendList, but it takes ApplicationProgress entries, clones the approval
	/// template and ends in the Approval step.
	/// </summary>
	private void InitApproval()
	{
		if (this.m_FriendListData == null)
		{
			return;
		}
		this.ClearListItems();
		for (int i = 0; i < this.m_FriendListData.friendList.Count; i++)
		{
			FriendData friendData = this.m_FriendListData.friendList[i];
			if (friendData.status == LoadJsons_GetFriendList.FriendStatus.ApplicationProgress)
			{
				PanelVertexLimitet panelVertexLimitet = PanelVertexLimitet.Create(this, this.m_FriendApprovalItemOrigin, this.m_ListGrid.gameObject, i);
				FriendListItem friendListItem = panelVertexLimitet.item.gameObject.AddComponent<FriendListItem>();
				friendListItem.SetFriendMenu(this);
				friendListItem.SetPanelVertexLimitet(panelVertexLimitet);
				friendListItem.SetFriendData(friendData, FriendListItem.eType.Approval);
				this.m_ListItems.Add(friendListItem);
			}
		}
		this.CheckEmptyFriendList();
		this.UpdateSortAreaLabel();
		this.UIScrollviewResetposition();
		this.UIGridReposition();
		this.UIScrollviewUpdatescrollbar();
		this.m_Step = FriendMenu.eStep.Approval;
	}
	/// <summary>
	/// An empty keyword shows a dialog instead of searching. The Wait check stops a second search,
	/// or a search during a fetch, from starting. Rows are cleared before the coroutine starts.
	/// </summary>
	private void OnSearchButton()
	{
		if (this.m_IsExecutingSort)
		{
			return;
		}
		if (null == this.m_SearchInput || string.IsNullOrEmpty(this.m_SearchInput.value))
		{
			this.ShowCommonDialog("FriendMenu.NotInputPlayerName");
			return;
		}
		if (this.m_Step == FriendMenu.eStep.Wait)
		{
			return;
		}
		this.ClearListItems();
		this.m_Step = FriendMenu.eStep.Wait;
		base.StartCoroutine(this.SearchUser());
	}
	/// <summary>
	/// Sends the current input as the keyword and polls until loaded. A not-found result shows a
	/// dialog whose button moves to SearchAndRequest; otherwise the first result set is stored and
	/// InitSearchResult is scheduled.
	/// </summary>
	private IEnumerator SearchUser()
	{
		this.m_FindUserListData = null;
		LoadJsons_SearchUserFromUid loadJson = base.gameObject.ReAddingComponent<LoadJsons_SearchUserFromUid>();
		loadJson.Keyword = this.m_SearchInput.value;
		while (!loadJson.isLoaded())
		{
			yield return 0;
		}
		if (loadJson.IsNotFound)
		{
			this.ShowUserNotFoundDialog();
		}
		else
		{
			if (loadJson.GetAll() == null)
			{
				yield break;
			}
			Dictionary<string, FindUserListData>.ValueCollection values = loadJson.GetAll().Values;
			this.m_FindUserListData = values.First<FindUserListData>();
			if (this.m_FindUserListData == null)
			{
				yield break;
			}
			this.m_Step = FriendMenu.eStep.InitSearchResult;
		}
		yield break;
	}
	/// <summary>
	/// The localized message is split on commas. Its first two parts go to
	/// DialogController.setActive and the third labels the center button, so the message needs at
	/// least two commas or the indexing throws.
	/// </summary>
	private void ShowUserNotFoundDialog()
	{
		string[] array = Messages.get(LocationEntityBase<Lobby_FriendMenu>.getInstance().transform, "FriendMenu.UserNotFound", new object[0]).Split(new char[]
		{
			','
		});
		Dictionary<DialogController.selector, DialogController.Customize> dialogCustomize = new Dictionary<DialogController.selector, DialogController.Customize>
		{
			{
				DialogController.selector.CENTER,
				new DialogController.Customize
				{
					text = array[2],
					action = delegate()
					{
						// Leaves the Wait step set by OnSearchButton, so search can be used again.
						this.m_Step = FriendMenu.eStep.SearchAndRequest;
						DialogController.setActive(false, null);
					}
				}
			}
		};
		DialogController.setActive(array[0], array[1], dialogCustomize);
	}
	/// <summary>
	/// Same comma-split layout as the not-found dialog; the button only closes the dialog.
	/// </summary>
	private void ShowCommonDialog(string messageIndex)
	{
		string[] array = Messages.get(LocationEntityBase<Lobby_FriendMenu>.getInstance().transform, messageIndex, new object[0]).Split(new char[]
		{
			','
		});
		Dictionary<DialogController.selector, DialogController.Customize> dialogCustomize = new Dictionary<DialogController.selector, DialogController.Customize>
		{
			{
				DialogController.selector.CENTER,
				new DialogController.Customize
				{
					text = array[2],
					action = delegate()
					{
						DialogController.setActive(false, null);
					}
				}
			}
		};
		DialogController.setActive(array[0], array[1], dialogCustomize);
	}
	/// <summary>
	/// Builds rows from PastMatching entries in Request mode. Unlike the friend and approval
	/// builds, it does not run the empty check or update the sort labels.
	/// </summary>
	private void InitRequestFriend()
	{
		if (this.m_FriendListData == null)
		{
			return;
		}
		this.ClearListItems();
		for (int i = 0; i < this.m_FriendListData.friendList.Count; i++)
		{
			FriendData friendData = this.m_FriendListData.friendList[i];
			if (friendData.status == LoadJsons_GetFriendList.FriendStatus.PastMatching)
			{
				PanelVertexLimitet panelVertexLimitet = PanelVertexLimitet.Create(this, this.m_FriendListItemOrigin, this.m_ListGrid.gameObject, i);
				FriendListItem friendListItem = panelVertexLimitet.item.gameObject.AddComponent<FriendListItem>();
				friendListItem.SetFriendMenu(this);
				friendListItem.SetPanelVertexLimitet(panelVertexLimitet);
				friendListItem.SetFriendData(friendData, FriendListItem.eType.Request);
				this.m_ListItems.Add(friendListItem);
			}
		}
		this.UIScrollviewResetposition();
		this.UIGridReposition();
		this.UIScrollviewUpdatescrollbar();
		this.m_Step = FriendMenu.eStep.SearchAndRequest;
	}
	/// <summary>
	/// Shows every search result without a status filter; rows use Request mode and the friend
	/// template.
	/// </summary>
	private void InitSearchResult()
	{
		if (this.m_FindUserListData == null)
		{
			return;
		}
		this.ClearListItems();
		for (int i = 0; i < this.m_FindUserListData.searchUserList.Count; i++)
		{
			FriendData friendData = this.m_FindUserListData.searchUserList[i];
			PanelVertexLimitet panelVertexLimitet = PanelVertexLimitet.Create(this, this.m_FriendListItemOrigin, this.m_ListGrid.gameObject, i);
			FriendListItem friendListItem = panelVertexLimitet.item.gameObject.AddComponent<FriendListItem>();
			friendListItem.SetFriendMenu(this);
			friendListItem.SetPanelVertexLimitet(panelVertexLimitet);
			friendListItem.SetFriendData(friendData, FriendListItem.eType.Request);
			this.m_ListItems.Add(friendListItem);
		}
		this.UIScrollviewResetposition();
		this.UIGridReposition();
		this.UIScrollviewUpdatescrollbar();
		this.m_Step = FriendMenu.eStep.SearchResult;
	}
	/// <summary>
	/// Starts a new fetch on the next update and replaces the completion delegate. The delegate
	/// captures the Init step for the current menu, so the new list opens on the right menu after
	/// sorting.
	/// </summary>
	public void Refresh()
	{
		this.m_Step = FriendMenu.eStep.GetFriendList;
		FriendMenu.eStep nextStep = FriendMenu.eStep.None;
		switch (this.m_CurrentMenuType)
		{
		case FriendMenu.eMenuType.FriendList:
			nextStep = FriendMenu.eStep.InitFriendList;
			break;
		case FriendMenu.eMenuType.SerachAndRequest:
			nextStep = FriendMenu.eStep.InitRequestFriend;
			break;
		case FriendMenu.eMenuType.Approval:
			nextStep = FriendMenu.eStep.InitApproval;
			break;
		}
		this.m_GetFriendListEndAct = delegate
		{
			this.SortList(this.m_FriendListData.friendList);
			this.m_Step = nextStep;
			this.m_CanChangeMenu = true;
		};
	}
	/// <summary>
	/// Used as the search input's character limit.
	/// </summary>
	private static readonly int NAME_LENGTH_MAX = 9;
	private FriendMenu.eStep m_Step;
	/// <summary>
	/// The LP sort is the starting sort type.
	/// </summary>
	private FriendMenu.eSortType m_SortType = FriendMenu.eSortType.LP;
	private FriendMenu.eMenuType m_CurrentMenuType;
	private GameObject m_FriendListItemOrigin;
	private GameObject m_FriendApprovalItemOrigin;
	private BRINENEX_UIButtonController m_LoginSortButton;
	private BRINENEX_UIButtonController m_LPSortButton;
	private BRINENEX_UIButtonController m_UpDownSortButton;
	private UIPanel m_ListPanel;
	private UIGrid m_ListGrid;
	private UIScrollView m_Scrollview;
	private GameObject m_SortGo;
	private GameObject m_SearchGo;
	private UILabel m_FriendLabel;
	private UILabel m_FriendNumLabel;
	private UILabel m_SortButtonLabel;
	private UILabel m_UpDownButtonLabel;
	private UILabel m_AnnounceLabel;
	private UIInput m_SearchInput;
	/// <summary>
	/// Starts in the down direction, which the up/down label and all three sort comparers read.
	/// </summary>
	private bool m_IsSortDown = true;
	/// <summary>
	/// Holds the rows now shown; ClearListItems destroys them and empties it before each rebuild.
	/// </summary>
	private List<FriendListItem> m_ListItems = new List<FriendListItem>();
	private FriendListData m_FriendListData;
	private FindUserListData m_FindUserListData;
	/// <summary>
	/// Called by GetFriendList after a successful load; set in awakeControll and replaced by
	/// Refresh.
	/// </summary>
	private Action m_GetFriendListEndAct;
	private bool m_IsExecutingSort;
	private bool m_MuneChanging;
	/// <summary>
	/// False while a fetch is pending, so toggle polling cannot change menus mid-load.
	/// </summary>
	private bool m_CanChangeMenu;
	private UIToggle[] m_MenuButtos = new UIToggle[3];
	private UIToggle[] m_SortButtons = new UIToggle[2];
	public enum eMenuType
	{
		FriendList,
		SerachAndRequest,
		Approval
	}
	public enum eSortType
	{
		Login,
		LP,
		Request
	}
	public enum eStep
	{
		None,
		Wait,
		GetFriendList,
		InitFriendList,
		FriendList,
		SearchAndRequest,
		GetRequestFriend,
		InitRequestFriend,
		InitSearchResult,
		SearchResult,
		InitApproval,
		Approval
	}
}
