/// <summary>
/// Prefab events for the web page banner. Closing deactivates the banner location's state.
/// Attaching a page passes the banner's configured subcategory on to ViewSelectScreen.
/// </summary>
public class APEvent_WebPageBanner : AttachPrefabEvent_Base
{
	public APEvent_WebPageBanner ()
	{
	}

	// ============================================
	//! @brief 閉じるボタンユーザー操作によるイベント.
	// ============================================
	void Event_Select_Close()
	{
		LocationEntityBase<WebPageBanner>.getInstance().state.callNonActive();
	}

	// ============================================
	//! @brief サブカテゴリ画面連邦
	// ============================================
	void Attach_Page(VALVORIASendMessageTelegram args)
	{
		args.Parameter = LocationEntityBase<WebPageBanner>.getInstance().setting.SubCategory;
		// SendMessage calls ViewSelectScreen on every component of this GameObject, and by default
		// it logs an error if none has it.
		this.gameObject.SendMessage("ViewSelectScreen", args);
	}
}
