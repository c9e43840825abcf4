using System;
using UnityEngine;

/// <summary>
/// Opens the web page of a banner as an additive state. Closing it (close button, back button or
/// a link from the page) removes it and then runs AddCallback once.
/// </summary>
public class LLState_WebPageBanner : LLState_Base<WebPageBanner>
{
	public BannerList setting;

	/// <summary>
	/// False shows the page at once instead of playing its opening animation.
	/// </summary>
	public bool isBeginAnimate;

	public Action AddCallback;

	public LLState_WebPageBanner(BannerList setting, bool isBeginAnimate = true)
	{
		this.setting = setting;
		this.isBeginAnimate = isBeginAnimate;
		callback += () => {
			if (!this.isBeginAnimate && location_instance != null)
			{
				foreach (var animator in location_instance.GetComponentsInChildren<BRINENEX_Animator_Controll>(true))
				{
					animator.setBool(BRINENEX_Animator_Controll.types.VIEW);
				}
			}
		};
	}

	public override void ExecutePreAction()
	{
		playOpenSE();
		base.ExecutePreAction();
	}

	protected virtual void playOpenSE()
	{
		SystemBase<AudioManager2>.Instance.ReqSE(AudioClipsetting.CallSE.se_Window.ToString(), Singleton<AudioManager_DefineSetting>.GetInstance().assetBundleCmn);
	}

	/// <summary>
	/// The banner is handed to the location here, before its prefabs are built and read it.
	/// </summary>
	public override void ExecutePostAction()
	{
		WebPageBanner page = location_hundler as WebPageBanner;
		if (page)
		{
			page.setting = setting;
		}
		base.ExecutePostAction();
	}

	public override void callNonActive()
	{
		LocationEntityBase<BackGroundFrame>.RemoveLocation(this);
	}

	/// <summary>
	/// The lobby sends the back button while it walks the additive states, so the page is closed
	/// on the next queue run rather than at once.
	/// </summary>
	public override void OnBackButton()
	{
		QueboxCollection.createQueboxAndAddQue("LLState_WebPageBanner.OnBackButton." + GetHashCode(), () => true, callNonActive);
	}

	public override void Close()
	{
		base.Close();
		Action action = AddCallback;
		AddCallback = null;
		if (action != null)
		{
			action();
		}
	}
}
