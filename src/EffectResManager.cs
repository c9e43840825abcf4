/*
 * Loads large card effect prefabs from an asset bundle that must already be held in the bundle
 * table. The effect is chosen by rarity and, for the non-aura effect, also by unit type. Each load
 * records a key built from bundle and name in a list, skipping duplicates.
 */
using UnityEngine;
using System.Collections.Generic;

public class EffectResManager : SystemBase<EffectResManager> {

	private List<string> mLoadedResourceList = new List<string>();

	public UnityEngine.Object GetCardBigEffect(int rare, int UnitType)
	{
		string strBundleFilePath = UtilityGame.GetCardBigEffectAsset();
		AssetBundle assetBundle = AssetBundleDLFromXML.instance.table (strBundleFilePath);
		Debug.Log( assetBundle );
        // Returns null without loading when the bundle has not been preloaded into the table.
        if (assetBundle == null)
        {
            Debug.LogError ("GetAtlas: not found bundle, please preload this bundle ( {0} )", strBundleFilePath);
			return null;
        }

        //  エフェクト名を作る
		string name = UtilityGame.GetCardBigEffectName( rare, UnitType );
        Debug.Log("rare={0} -> name={1}", rare, name);
		// An empty name means there is no effect for this rarity and unit type, so null is
		// returned.
		if (string.IsNullOrEmpty (name)) { return null;	}

		//  AssetBundleのAssetファイルを読み込むヘルパを作る
		FactoryPrefabFromAssetBundle factory;
		factory = new FactoryPrefabFromAssetBundle();

		//  エフェクトのprefabを引っ張ってくる
		Object obj = factory.load<Object>(strBundleFilePath, name);

		//  ロードしたリソースをリストに追加する
		Debug.Log("obj={0}", obj);
		// The key is recorded whether or not the load returned an object.
		AddLoadedList( strBundleFilePath, name ); 

		return obj;
	}

	public UnityEngine.Object GetCardBigAuraEffect(int rare)
	{
		string strBundleFilePath = UtilityGame.GetCardBigEffectAsset();
		AssetBundle assetBundle = AssetBundleDLFromXML.instance.table (strBundleFilePath);
        if (assetBundle == null)
        {
            Debug.LogError ("GetAtlas: not found bundle, please preload this bundle ( {0} )", strBundleFilePath);
			return null;
        }

        //  エフェクト名を作る
		string name = UtilityGame.GetCardBigAuraEffectName(rare);
		// Same checks as GetCardBigEffect, but the name depends on rarity alone.
		if (string.IsNullOrEmpty (name)) { return null;	}

		//  AssetBundleのAssetファイルを読み込むヘルパを作る
		FactoryPrefabFromAssetBundle factory;
		factory = new FactoryPrefabFromAssetBundle();

		//  エフェクトのprefabを引っ張ってくる
		Object obj = factory.load<Object>(strBundleFilePath, name);

		//  ロードしたリソースをリストに追加する
		AddLoadedList( strBundleFilePath, name ); 
		return obj;
	}

	//  ロードしたリソースをリストに追加する
	private void AddLoadedList(string bundle, string name)
	{
		// Keys join bundle path and asset name with an underscore: bundle "fx" and name "aura"
		// give "fx_aura".
		string key = string.Format( "{0}_{1}", bundle, name );

		//  すでに入ってないか、チェックする
		foreach (string s in this.mLoadedResourceList ) {
			// Linear scan; a key already in the list is not added twice.
			if( key == s ){ return; }
		}
		//  入ってなかったら追加する
		this.mLoadedResourceList.Add( key );
	}
}
