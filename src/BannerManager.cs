using System.Collections.Generic;

/// <summary>
/// Location that keeps the banner list for the whole session. The banner loader puts its rows in
/// banners and flags the home screen to rebuild (reloadui); reloadable_bannerinfo asks the home
/// banners to fetch the list again.
/// </summary>
public class BannerManager : LocationDefault<BannerManager>
{
	public Dictionary<string, BannerList> banners = new Dictionary<string, BannerList>();
	public bool reloadui;
	public bool reloadable_bannerinfo;

	/// <summary>
	/// Reads the state of every banner once the list has arrived.
	/// </summary>
	public void checkItOut()
	{
		foreach (var banner in banners.Values)
		{
			banner.Init();
		}
	}
}
