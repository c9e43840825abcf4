/*
 * Click handler that GachaTopItem.WVButtonAdd attaches to each cloned web view button. It logs the
 * category and opens a web page banner for mWVOnWebview when no such banner state is already
 * active.
 */
using UnityEngine;

public class GachaTopItemWebViewBtn : MonoBehaviour
{
	public string mWVOnWebview;

	public void Event_Select_Btn()
	{
    	GameCore.DebugUtility.Debug.LogWarning("**** GachaTopItemWebViewBtn::Event_Select_Btn *** >>> [{0}]", mWVOnWebview);

		LLState_WebPageBanner banner = (LocationEntityBase<BackGroundFrame>.getInstance() as BackGroundFrame).getAdditionStateInstance<LLState_WebPageBanner>();
		if(banner == null)
		{
			BannerList bannerInfo	= new BannerList();
			bannerInfo.SubCategory	= mWVOnWebview;
			BackGroundFrame.additive_state = new LLState_WebPageBanner(bannerInfo, false);
		}
	}
}
