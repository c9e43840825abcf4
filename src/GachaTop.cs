/*
 * Controls the gacha top screen. OnEnable hooks a gacha-setting loader whose callback keeps the
 * type 1 settings, writes the first two costs into detail_window_02 and starts a coroutine that
 * waits for master gacha data before showing the first setting's banner image. The static instance
 * is set in startControll and cleared in destroyControll, so other screens reach it through
 * getInstance. SetDetailView switches between the recommendation menu and the card info window,
 * using a static flag to keep the switch from running twice at once.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


/// <summary>
/// ガチャおすすめ
/// </summary>
public class  GachaTop : UIControllBase {
	public enum DetailMode : int {
		Normal = 0,
		CardInfo,
	}

	private UISprite     _GachaImage;

	//ガチャ背景
	private UISprite bgBase;

	#region SerializeField
	
	                                        // ガチャ設定一覧を取得処理
	private LoadJsons_Gachasetting      m_loadJsons;                 //!< メニュー設定初期化Json読み込んで

	#endregion

	private const int GACHA_TYPE_ID = 1;	//ガチャID
	public List<GachaSettingData>           m_GachaSettingList;                      //!< 通常のみレシピリスト

	#region UI GameObject
	public LoadJsons_MstGacha		 _MstGacha;

	public GachaSettingData 		 m_GachaSetting_L;
	public GachaSettingData 		 m_GachaSetting_C;
	public GachaSettingData 		 m_GachaSetting_R;

	/// <summary>
	/// ガチャ詳細情報ウィンドウ
	/// </summary>
	private GachaCardInfo cardInfo;

	#endregion
	#region Singleton
	public static GachaTop instance;
	#endregion

	/// <summary>
	/// 自オブジェクトが有効化されたとき
	/// </summary>
	void OnEnable()
	{
		if( m_loadJsons == null )
		{
			// The loader is added once and reused; onFinish is reassigned on every enable, so one
			// callback stays registered.
			m_loadJsons = this.gameObject.AddComponent<LoadJsons_Gachasetting>();
		}
		m_loadJsons.onFinish = OnCombineCampaign;
		//ゲーム全体の持ち物取得
		if( ! SingletonByMonoBehaviour< ContainerManager >.HasInstance() )
			SingletonByMonoBehaviour< ContainerManager >.AttachToObject( this.gameObject, false );
	}

	/// <summary>
	/// 管理クラス初期化完了時コールバックメソッド
	/// </summary>
	void OnCombineCampaign(List<GachaSettingData> value) {
		// At least two type 1 settings are needed: the first fills the single-pull cost and the
		// second the ten-pull cost, and fewer than two makes the indexing below throw.
		this.m_GachaSettingList = (from g in value where g.type == 1 select g).ToList();
		if (null == m_GachaSettingList) {
			Debug.Log ("m_GachaSetting non ---------------------------------------------");
		}
		Debug.Log ("m_GachaSetting set on");
		m_GachaSetting_L = m_GachaSettingList [0];
		m_GachaSetting_C = m_GachaSettingList [1];
		// No 2 formats to "detail_window_02" through the {0:00} pattern.
		ObjectSetting (2, m_GachaSetting_L, m_GachaSetting_C);
		//ガチャbanner
		StartCoroutine(SetGachaBanner(m_GachaSetting_L));
	}

	/// <summary>
	/// 起動時初期化処理
	/// </summary>
	override protected void awakeControll() {
		// _GachaImage must be found before SetGachaBanner can finish, since the banner coroutine
		// waits on it.
		_GachaImage = getWidget<UISprite>("image");

		//VI追加準備
		if( null == _MstGacha ) {
			_MstGacha = this.gameObject.AddComponent<LoadJsons_MstGacha>();
		}

		var animation = this.gameObject.GetComponent<APEvent_Lobby_Gasha>();
		if (null == animation) {
			animation = this.gameObject.AddComponent<APEvent_Lobby_Gasha>();
		}
	}

	/// <summary>
	/// Writes the single and ten-pull costs into the labels of the named detail window; a missing
	/// window or label is logged and leaves the labels unchanged.
	/// </summary>
	private void ObjectSetting(int No, GachaSettingData packData1, GachaSettingData packData10) {
		Transform    tf;
		GachaObject obj = new GachaObject();
		//---------- 購入価格 ---------- 2016_11_28h1 デフォ値確認
		    string name = string.Format("detail_window_{0:00}", No);
		tf = transform.Find(name);
		if (!tf) {
			Debug.LogError( "no "+name );
			return;
		}

		if (!obj.FindObject(tf)) {
			Debug.LogError("Label is not found");
			return;
		}
		obj.m_1PointLabel.text = packData1.cost.ToString();
		obj.m_10PointLabel.text = packData10.cost.ToString();
	}

	// Load Gachasettingの待機を処理
	override protected void startControll() {
		instance = this;
	}

	/// <summary>
	/// オブジェクト破棄
	/// </summary>
	override protected void destroyControll() {
		//自身
		instance = null;
	}
	/// <summary>
	/// GachaCardInfo情報更新
	/// </summary>
	/// <param name="window">ガチャ詳細情報ウィンドウ</param>
	public void SetGachaCardInfo(GachaCardInfo window)
	{
		cardInfo = window;
	}
	/// <summary>
	/// GachaCardInfoにMonsterJoin情報セット
	/// </summary>
	/// <param name="mj">MonsterJoin</param>
	public void SetGachaCardInfo2MonsterJoin(MonsterJoin mj)
	{
		if (cardInfo) cardInfo.SetMonsterJoin(mj);
	}
	/// <summary>
	/// ガチャ詳細情報から戻ってきたとき
	/// </summary>
	public void OnGachaCardInfoBack()
	{
		SetDetailView( DetailMode.Normal );
	}

	/// <summary>
	/// インスタンス取得
	/// </summary>
	/// <returns>The instance.</returns>
	public static GachaTop getInstance(){
		// Null before startControll runs and after destroyControll.
		return instance;
	}

	/// <summary>
	/// Static, so every GachaTop shares this guard.
	/// </summary>
	private static bool mBrock_SetDetailView = false;
	/// <summary>
	/// ガチャ宣伝・ガチャ詳細情報表示切替コルーチン
	/// </summary>
	/// <param name="aMode">表示モード</param>
	public IEnumerator coroutine_SetDetailView( DetailMode aMode )
	{
		switch( aMode ) {
		case DetailMode.Normal:
			if( cardInfo ) NGUITools.SetActive( cardInfo.gameObject, false );

			LobbyFooterController.SetVisibilty( true );
			if( GachaTopMenu.getInstance() ) {
				NGUITools.SetActive( GachaTopMenu.getInstance().gameObject, true );
				GachaTopMenu.getInstance().ResetRecommendInfo();
			}
			break;
		case DetailMode.CardInfo:
			if( GachaTopMenu.getInstance() ) NGUITools.SetActive( GachaTopMenu.getInstance().gameObject, false );

			if( cardInfo ) NGUITools.SetActive( cardInfo.gameObject, true );

			LobbyFooterController.SetVisibilty( false );
			break;
		}
		mBrock_SetDetailView = false;

		yield break;
	}

	/// <summary>
	/// ガチャ宣伝・ガチャ詳細情報表示切替（コルーチン多重実行防止用処理）
	/// </summary>
	/// <param name="aMode">表示モード</param>
	public void SetDetailView( DetailMode aMode )
	{
		// The coroutine has no yield before clearing the flag, and StartCoroutine runs a coroutine
		// up to its first yield at once, so the flag is false again by the time StartCoroutine
		// returns; it only blocks calls made while the switch itself is running.
		if( !mBrock_SetDetailView )
		{
			mBrock_SetDetailView = true;
			StartCoroutine( coroutine_SetDetailView( aMode ) );
		}
	}


	/// <summary>
	/// ガチャ宣伝情報登録
	/// </summary>
	/// <param name="gachaData">ガチャ設定データ</param>
	public IEnumerator SetGachaBanner( GachaSettingData gachaData )
	{

		// Polls once per frame until the master gacha loader exists and has loaded, and the image
		// widget is found.
		while( _MstGacha == null || !_MstGacha.isLoaded() || _GachaImage == null )
		{
			yield return 0;
		}

		MstGacha data = _MstGacha.Get( gachaData.gachaId.ToString() );

		if (data == null)
		{
			// An id with no master entry leaves the current sprite unchanged.
			yield break ;
		}

		_GachaImage.spriteName = data.Image;
	}

}

/// <summary>
/// ガチャ購入ウィンドウ内のオブジェクト
/// </summary>
public class GachaObject {
	public GameObject m_tr;                  //!< ウィンドウ
	public UISprite   m_sprite = null;       //!< 画像
	public GameObject m_1PackButton;         //!< 1回ボタン
	public GameObject m_10PackButton;        //!< 10回ボタン
	public UILabel    m_1PointLabel;         //!< 1回価格ラベル
	public UILabel    m_10PointLabel;        //!< 10回価格ラベル

	/// <summary>
	/// 子オブジェクトを検索
	/// </summary>
	/// <returns>すべて見つかればtrue</returns>
	public bool FindObject(Transform tf) {
		if (tf == null) {
			return false;
		}
		m_tr = tf.gameObject;
		m_1PackButton  = GameObjectExtension.FindDeep(m_tr, "btn_1pack", false);
		m_10PackButton = GameObjectExtension.FindDeep(m_tr, "btn_10pack", false);
		m_1PointLabel  = GameObjectExtension.FindComponent<UILabel>(m_tr, "1point_base/num");
		m_10PointLabel = GameObjectExtension.FindComponent<UILabel>(m_tr, "10point_base/num");
		// The fields are assigned even when the check fails, so a false result may leave some of
		// them set.
		if (m_1PackButton == null || m_10PackButton == null || m_1PointLabel == null || m_10PointLabel == null) {
			return false;
		}
		return true;
	}
}
