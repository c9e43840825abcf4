using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// アイコンなどのリソース管理マネージャ
/// </summary>
public class IconResManager : SystemBase<IconResManager>
{
	/// <summary>
	/// Each member's integer value is the index into OptionPrefabName. Add, remove or reorder
	/// members only together with that array.
	/// </summary>
	public enum OptionPrefab
	{
		/// <summary>
		/// 編成決定
		/// </summary>
		CantSelect = 0,

		/// <summary>
		/// 協力中
		/// </summary>
		Cooperated,

		/// <summary>
		/// コスト超過
		/// </summary>
		CostOver,

		/// <summary>
		/// 編成上限
		/// </summary>
		Max,

		/// <summary>
		/// NEW
		/// </summary>
		New,

		/// <summary>
		/// 親装備
		/// </summary>
		Parent,

		/// <summary>
		/// 未編成
		/// </summary>
		Select,

		/// <summary>
		/// 編成済み
		/// </summary>
		Selected,

		/// <summary>
		/// 編成中
		/// </summary>
		Team,

		/// <summary>
		/// 編成中
		/// </summary>
		Teamed,

		/// <summary>
		/// 既選択
		/// </summary>
		Change,

		/// <summary>
		/// 進化済み
		/// </summary>
		Evolution,

		/// <summary>
		/// 鍵
		/// </summary>
		Lock,
		
		/// <summary>
		/// キラーステータス
		/// </summary>
		Slayer,
		
		/// <summary>
		/// ピックアップ
		/// </summary>
		Picup,

		/// <summary>
		/// 限界突破
		/// </summary>
		LimitBreak,
	}

	/// <summary>
	/// Indexed by (int)OptionPrefab, so order and length must match the enum one for one.
	/// Cooperated, Parent and Teamed have empty entries here.
	/// </summary>
	private static readonly string[] OptionPrefabName =
	{ 
		"UI_parts_card_cantselect",	//編成決定
		string.Empty,				//協力中
		"UI_parts_card_costover",	//コスト超過
		"UI_parts_card_max",		//編成上限
		"UI_parts_card_new",		//NEW
		string.Empty,				//親装備
		"UI_parts_card_select",		//未編成
		"UI_parts_card_selected",	//編成済み
		"UI_parts_card_team",		//編成中
		string.Empty,				//編成中
		"UI_parts_card_change",		//既選択
		"UI_parts_card_evolution",	//進化済み
		"UI_parts_card_lock",		//ロック
		"UI_parts_card_slayer",		//キラーバッジ
		"UI_parts_card_pickup",		//ピックアップ
		"UI_parts_card_limitbreak"	//限界突破
	};

	/// <summary>
	/// リソース読み込みリスト
	/// </summary>
	private List<string> mLoadedResourceList = new List<string>();

	/// <summary>
	/// アンロードを行う読み込み数の閾値
	/// </summary>
	private const int mUnloadNum = 3;
	public readonly string[] RollIconName = { "icon_fighter_00","icon_destroyer_00","icon_commander_00","icon_supporters_00" };

	/// <summary>
	/// 指定キャラのアイコンセットのアトラスを取得
	/// </summary>
	public UIAtlas GetIconAtlas(string atlasName, string target_asset = "")
	{
		string asset_name = UtilityGame.GetIconAsset(target_asset);

		AssetBundle bundle = AssetBundleDLFromXML.instance.table(asset_name);
		// Nothing is downloaded here. The bundle must already be loaded, otherwise the caller gets
		// null.
		if (bundle == null)
		{
			Debug.LogError("GetAtlas: not found bundle, please preload this bundle ( {0} )", asset_name);
			return null;
		}

		FactoryPrefabFromAssetBundle factory = new FactoryPrefabFromAssetBundle();

		UIAtlas uiatlas = factory.load<UIAtlas>(asset_name, atlasName);
		// Only new keys grow the list, and the list is cleared at 4 entries (Count > 3).
		// Resources.UnloadUnusedAssets is expensive, so it runs once per batch and not on every
		// load.
		AddLoadedList(asset_name, this.name);
		//一定数溜まったらアンロードする
		if (mLoadedResourceList.Count > mUnloadNum)
		{
			Resources.UnloadUnusedAssets();
			mLoadedResourceList.Clear();

			Debug.Log("GetAtlas: UnloadUnusedAssets");
		}

		//SR・UR用にシェーダーを切り替える
		if (!string.IsNullOrEmpty(atlasName))
		{
			// SR and UR atlases switch to a masked lighting shader. The material belongs to the
			// atlas, so every sprite drawn from it changes. If the shader is not in the build, the
			// atlas keeps its current shader.
			if (atlasName.IndexOf("_SR") != -1 ||
				atlasName.IndexOf("_UR") != -1)
			{
				Shader shader = Shader.Find("Custom/Premultiplied Colored Normal Lighting With Mask");
				if (shader != null)
				{
					uiatlas.spriteMaterial.shader = shader;
				}
			}
		}

		return uiatlas;
	}

	/// <summary>
	/// 指定キャラのアイコンセットのアトラスを取得
	/// </summary>
	/// <param name="mst_id"></param>
	public UIAtlas GetIconAtlas(int mst_id)
	{
		string asset_name = UtilityGame.GetIconAsset(string.Empty);

		AssetBundle bundle = AssetBundleDLFromXML.instance.table(asset_name);
		if (bundle == null)
		{
			Debug.LogError("GetAtlas: not found bundle, please preload this bundle ( {0} )", asset_name);
			return null;
		}

		// Only the atlas name depends on mst_id. The bundle is always the default icon bundle.
		string atlasName = UtilityGame.GetChrIconAtlas(mst_id);

		FactoryPrefabFromAssetBundle factory = new FactoryPrefabFromAssetBundle();

		UIAtlas uiatlas = factory.load<UIAtlas>(asset_name, atlasName);
		// Keyed by atlas name, so each different character atlas counts separately toward the
		// unload threshold.
		AddLoadedList(asset_name, atlasName);
		//一定数溜まったらアンロードする
		if (mLoadedResourceList.Count > mUnloadNum)
		{
			Resources.UnloadUnusedAssets();
			mLoadedResourceList.Clear();

			Debug.Log("GetAtlas: UnloadUnusedAssets");
		}

		return uiatlas;
	}

	/// <summary>
	/// カードのオプションプレハブを取得
	/// </summary>
	/// <param name="option"></param>
	public Object GetCardOption(OptionPrefab option)
	{
		string asset_name = "UI_Default";

		AssetBundle bundle = AssetBundleDLFromXML.instance.table(asset_name);
		if (bundle == null)
		{
			Debug.LogError("GetAtlas: not found bundle, please preload this bundle ( {0} )", asset_name);
			return null;
		}

		// An OptionPrefab value outside 0 to 15 throws IndexOutOfRangeException here.
		string prefabName = OptionPrefabName[(int)option];

		FactoryPrefabFromAssetBundle factory = new FactoryPrefabFromAssetBundle();

		Object prefab = factory.load<Object>(asset_name, prefabName);

		return prefab;
	}

	/// <summary>
	/// ロード済みリストに登録
	/// </summary>
	/// <param name="bundle"></param>
	/// <param name="name"></param>
	void AddLoadedList(string bundle,string name)
	{
		//データセットを作る
		string ss = string.Format("{0}_{1}", bundle, name);

		//重複チェック
		foreach (string item in mLoadedResourceList)
		{
			// A repeat load of the same bundle and name is not counted again toward the unload
			// threshold.
			if (ss == item)
			{
				return;
			}
		}

		//登録
		mLoadedResourceList.Add(ss);
	}

	/// <summary>
	/// サブパイロット用アイコンのアトラスを取得
	/// </summary>
	/// <param name="_name"></param>
	public UIAtlas GetSubPilotAtlas(string _name)
	{
		string asset_name = UtilityGame.GetCommonIconAsset();

		AssetBundle bundle = AssetBundleDLFromXML.instance.table(asset_name);
		if (bundle == null)
		{
			Debug.LogError("GetAtlas: not found bundle, please preload this bundle ( {0} )", asset_name);
			return null;
		}

		FactoryPrefabFromAssetBundle factory = new FactoryPrefabFromAssetBundle();

		UIAtlas uiatlas = factory.load<UIAtlas>(asset_name, _name);
		// The key includes _name, so each sub-pilot atlas counts toward the threshold that
		// triggers Resources.UnloadUnusedAssets.
		AddLoadedList(asset_name, _name);
		//一定数溜まったらアンロードする
		if (mLoadedResourceList.Count > mUnloadNum)
		{
			Resources.UnloadUnusedAssets();
			mLoadedResourceList.Clear();

			Debug.Log("GetAtlas: UnloadUnusedAssets");
		}

		return uiatlas;
	}
}
