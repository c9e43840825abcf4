/*
 * Holds one gacha enclosure: up to three per-group settings plus display data from the gacha
 * master. SetGachaSetting files each setting into the slot that matches its group id and
 * overwrites the enclosure type and id from every setting passed. It also copies the asset bundle,
 * atlas, banner and URL fields from the MstGacha record for the setting's gacha id. That copy
 * happens once: after the asset bundle name is set, later calls skip the lookup. A missing or
 * unloaded master leaves the name null, so a later call tries again.
 */
using System;
using UnityEngine;


/// <summary>
/// ガチャエンクロージャのデータを保持するクラスです.
/// </summary>
[Serializable]
public class GachaEnclosureData {

	/// <summary>
	/// エンクロージャの種類
	/// </summary>
	public enum GachaEnclosureType{
		/// <summary>なし</summary>
		Normal		= 1,
		/// <summary>天井</summary>
		StepUp		= 5,
	}


	/// <summary>
	/// ガチャグループのIDです
	/// </summary>
	public enum GachaGroupIdType{
		/// <summary>単発</summary>
		Normal		= 1,
		/// <summary>連続</summary>
		Continuous	= 2,
		/// <summary>禊ガチャ</summary>
		Compensation = 3,
	}

	#region SerializeField
	[SerializeField]
	private GachaSettingData	_Compensation;
	[SerializeField]
	private GachaSettingData	_Normal;
	[SerializeField]
	private GachaSettingData	_Continuous;
	[SerializeField]
	private int					_EnclosureId;
	[SerializeField]
	private string				_AssetBundleName;//MasterDataToScenarioで作成したAssetBundle名 deckreprices を設定用
	[SerializeField]
	private string				_MainAtlasName;//ガチャ一覧で使用するAtlasの名前
	[SerializeField]
	private string				_SideAtlasName;//ガチャボタンの横で使用するAtlasの名前
	[SerializeField]
	private string				_MainBannerImage;//ガチャ一覧で使用する背景の画像
	[SerializeField]
	private string				_SideBannerImage;//ガチャボタンの横で使用する背景の画像
	[SerializeField]
	private string				_URL;
	[SerializeField]
	private GachaEnclosureType	_EnclosureType;
	#endregion//SerializeField


	#region property
	/// <summary>単発ガチャセッティングデータ</summary>
	public GachaSettingData Normal{
		get{ return _Normal;}
	}

	/// <summary>連続ガチャセッティングデータ</summary>
	public GachaSettingData Continuous{
		get{ return _Continuous;}
	}
	
	/// <summary>禊ガチャセッティングデータ</summary>
	public GachaSettingData Compensation{
		get{ return _Compensation;}
	}

	/// <summary>エンクロージャＩＤ</summary>
	public int EnclosureId{
		get{ return _EnclosureId;}
	}

	/// <summary>アセットバンドル名</summary>
	public string AssetBundleName{
		get{ return _AssetBundleName;}
	}

	/// <summary>ガチャ一覧で使用するAtlasの名前を取得します</summary>
	public string MainBannerAtlas{
		get{ return _MainAtlasName;}
	}

	/// <summary>ガチャボタンの横で使用するAtlasの名前を取得します</summary>
	public string SideBannerAtlas{
		get{ return _SideAtlasName;}
	}

	/// <summary>ガチャ一覧で使用する背景の画像を取得します</summary>
	public string MainBannerImage{
		get{ return _MainBannerImage;}
	}
	
	/// <summary>ガチャボタンの横で使用する背景の画像を取得します</summary>
	public string SideBannerImage{
		get{ return _SideBannerImage;}
	}

	/// <summary>URLを取得する</summary>
	public string URL{
		get{ return _URL;}
	}

	/// <summary>エンクロージャタイプ「ガチャの種類」</summary>
	public GachaEnclosureType EnclosureType{
		get{ return _EnclosureType;}
	}
	#endregion property

	/// <summary>
	/// ガチャのセッティングデータをセットします
	/// </summary>
	/// <param name="data"></param>
	/// <exception cref="System.ArgumentNullException">例外を発生させます</exception>
	public void SetGachaSetting(GachaSettingData data)
	{
		// Null data throws before any field changes.
		if(data==null){
			throw new System.ArgumentNullException("data is null");
		}

		// A group id outside 1 to 3 is logged and stored nowhere, but the type and id below are
		// still overwritten.
		switch( (GachaGroupIdType)data.groupId){
		case GachaGroupIdType.Normal:
			_Normal = data;
			break;
			
		case GachaGroupIdType.Continuous:
			_Continuous = data;
			break;

		case GachaGroupIdType.Compensation:
			_Compensation = data;
			break;
		default:
			Debug.LogError("The specified group ID is not supported. ID:"+ data.groupId);
			break;
		}
		
		// The cast does not validate; a type value other than 1 or 5 becomes an unnamed enum
		// value.
		_EnclosureType				= (GachaEnclosureType)data.type;
		_EnclosureId				= data.enclosureId;
		if( _AssetBundleName != null ){
			return;
		}

		if( ILoadJsonUserDefault<MstGacha>.GetInstance()==null
		 || !ILoadJsonUserDefault<MstGacha>.GetInstance().isLoaded()){
			return;
		}

		MstGacha mstGacha = ILoadJsonUserDefault<MstGacha>.GetInstance().Get(data.gachaId.ToString());
		if(mstGacha == null){
			return;
		}
		_AssetBundleName			= mstGacha.assetbundle;
		_MainAtlasName				= mstGacha.mainAtlas;
		_SideAtlasName				= mstGacha.sideAtlas;
		_MainBannerImage			= mstGacha.mainImage;
		_SideBannerImage			= mstGacha.subImage;
		_URL 						= mstGacha.WebViewURL;
	}
}
