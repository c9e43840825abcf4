using UnityEngine;

/// <summary>
/// Web page shown over the current screen. Its page is named by the banner in setting, which the
/// state sets before the prefabs are built.
/// </summary>
public class WebPageBanner : LocationDefault<WebPageBanner>
{
	public BannerList setting;
}
