/*
 * Gacha display record of asset bundle, atlas, image and web-view names; the Image property
 * returns mainImage.
 */
using UnityEngine;


public class MstGacha : ISetting
{
	public string	assetbundle;
	public string	mainAtlas;
	public string	sideAtlas;
	public string	mainImage;
	public string	subImage;
	public string	WebViewURL;
	public string	Image { get { return mainImage; } }
}
