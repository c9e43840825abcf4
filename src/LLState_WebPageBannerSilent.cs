using UnityEngine;

/// <summary>
/// The same web page as LLState_WebPageBanner, opened without the window sound.
/// </summary>
public class LLState_WebPageBannerSilent : LLState_WebPageBanner
{
	public LLState_WebPageBannerSilent(BannerList setting, bool isBeginAnimate = true) : base(setting, isBeginAnimate)
	{
	}

	protected override void playOpenSE()
	{
	}
}
