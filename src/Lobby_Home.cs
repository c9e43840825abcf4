using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Home tab of the lobby. The home screen's parts (notices, battle button, banner line) are
/// attached here as its prefabs are built, and the hide-menu mode is kept here.
/// </summary>
public class Lobby_Home : Lobby_Basic<Lobby_Home>
{
	public UILabel GiftLabel;
	public GameObject Notice;
	public UILabel FriendRequestLabel;
	public GameObject FriendRequestNotice;

	public GameObject mBattleBtn;
	public GameObject mNewsMessage;

	/// <summary>
	/// Panels that stay visible while the menu is hidden.
	/// </summary>
	public List<string> HideMenuBlacklist = new List<string>();
	public bool isHideMenu;
	public GameObject hide_back_ui;

	/// <summary>
	/// Template of a home banner, copied for each banner and destroyed once all are built.
	/// </summary>
	public GameObject originbannerline;

	/// <summary>
	/// Runs after the banners are built and sorted.
	/// </summary>
	public Action finishLoadDungeonBannerAction = () => {};

	public BRINENEX_WrapView wrapview
	{
		get { return GetComponentInChildren<BRINENEX_WrapView>(true); }
	}

	/// <summary>
	/// The object holding the banners (the wrap view), or the home itself while there is none.
	/// </summary>
	public GameObject currentbanner
	{
		get { return wrapview ? wrapview.gameObject : gameObject; }
	}
}
