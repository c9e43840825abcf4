/*
 * Shows the drop-rate window for one gacha page. SetParam uses the page's prize list if it is
 * already present. Otherwise it attaches a loader for the page's gachaId, whose callback stores
 * the fetched list on the page and renders it. Rendering writes the title, a rarity-to-rate
 * summary line and one cloned row per card in the grid, then schedules a delayed scroll view
 * position update. The row template is found in awakeControll and kept inactive, so only its
 * clones appear.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

/// <summary>
/// 排出確率ウインドウ
/// </summary>
public class GachaTopDetail : UIControllBase {
	#region SerializeField
	GameObject          item_origin;            //!< 項目原紙
	#endregion

	#region UI GameObject
	GameObject                           btn_close;				//!< 閉じるボタンオブジェクト
	UILabel								 Label_probability;      //!< 排出確率ラベル
	UILabel                              Label_title;		     //!< タイトルラベル
	UIScrollView                         scrollview;             //!< スクロールビュー GUIオブジェクト
	UIGrid                               gridCardNameList;		 //!< カード名リストオブジェクト
	private List<GameObject>		     cardNames;			     //!< カード名インスタンスオブジェクト(gridCardNameListのchildにいるオブジェクト)
	#endregion

	GachaTopMenu.PageData                _pageData;

	/// <summary>
	/// 起動時初期化処理通知
	/// </summary>
	override protected void awakeControll() {

		//---------- GachaTopDetailと閉じるボタンを結び付け ----------
		var closeButton = getWidgetContainer<UIButton>("btn_close");
		if (closeButton) {
			btn_close = closeButton.gameObject;
			AddEventTrigger(btn_close, this, "OnClose", "onClick");
		}

		Label_probability = getWidget<UILabel>("Label_probability");
		Label_title		  = getWidget<UILabel>("Label_title");
		gridCardNameList  = getWidgetContainer<UIGrid>("offset_grid");

		// The scroll view is expected on the grid's parent, and gridCardNameList is used here
		// without a check, so the offset_grid widget must exist.
		scrollview = gridCardNameList.transform.parent.GetComponent<UIScrollView>();

		Transform _sample_tf = gridCardNameList.transform.FindChild("card_rarity_00");
		// Falls back to the grid's only child when the named template is absent; with several
		// children and no named template, item_origin stays null and no rows are built.
		if( (_sample_tf == null) && (gridCardNameList.transform.childCount == 1) ){
			_sample_tf = gridCardNameList.transform.GetChild( 0 );
		}

		if( _sample_tf ) {
			item_origin = _sample_tf.gameObject;
			NGUITools.SetActive( item_origin, false );
		}

		cardNames = new List<GameObject>();
	}

	/// <summary>
	/// 開始時処理通知
	/// </summary>
	override protected void startControll() {
	}

	/// <summary>
	/// 毎フレーム更新処理通知
	/// </summary>
	override protected void updateControll() {
	}

	/// <summary>
	/// オブジェクト破棄通知
	/// </summary>
	override protected void destroyControll() {
	}

	/// <summary>
	/// 戻るボタン押下時
	/// </summary>
	void OnBackButton() {
		OnClose();
	}

	/// <summary>
	/// 閉じる
	/// </summary>
	void OnClose() {
		Destroy( gameObject );
	}
		
	/**
	 * ★アイテムクリア（削除）処理
	 */
	private void ClearItemAll()
	{
		//クリア
		if (this.cardNames != null) {
			// Destroys each tracked row object.
			this.cardNames.ForEach(obj =>{
				GameObject.Destroy(obj);
			}
				);

		}
	}

	/**
	 * ★mstガチャ景品情報を表示に設定する。
	 */
	private void SetPrizeListParam( GachaTopMenu.PageData pageData ) {

		//---------- タイトル ----------
		if ((null != Label_title) && (null != pageData.onceGacha)) {
			// The single-pull setting's name wins; the ten-pull name is used only when there is no
			// single-pull setting.
			Label_title.text = pageData.onceGacha.name;

		}else if ((null != Label_title) && (null != pageData.moreGacha)) {
			Label_title.text = pageData.moreGacha.name;

		}

		//---------- 排出確率表示 ----------
		if ((null != Label_probability) && (null != pageData.gachaPrizeList)) {

			List<RarityInfo> rarutyInfos = pageData.gachaPrizeList.rarityInfo.ToList();
			// y - x sorts the highest rarity first.
			rarutyInfos.Sort((x, y) => {
				return (y.rarity - x.rarity);
			});

			string strRares = string.Empty;
			foreach (RarityInfo info in rarutyInfos) {
				if (string.IsNullOrEmpty( strRares )) {
					// Example: rarity 50 with ratio 125 prints the rare mark followed by
					// "5:12.5%"; later entries are joined with two spaces.
					strRares = string.Format("{0}{1}:{2}%"
					               , Define._rare_mark
					               , info.rarity/10
					               , (info.ratio / 10.0f));
				}else {
					strRares += string.Format("  {0}{1}:{2}%"
					               , Define._rare_mark
					               , info.rarity/10
					               , (info.ratio / 10.0f));
				}

			}
			Label_probability.text = strRares;
		}


		//---------- PrizeInfo テーブル表示 ----------
		if ( (null != item_origin) && (null != pageData.gachaPrizeList)) {

			//モンスターデータ情報を取得しておく
			var mstMonsterData = ISettingGetter<LitJson.JsonData, MstMonster>.GetAll();

			//景品表示のソートを作る
			List<PrizeInfo> ps = pageData.gachaPrizeList.prizeInfo.ToList();
			ps.Sort((x, y) => {
				return (y.rarity - x.rarity);
			});


			int nNumber = 0;
			foreach (PrizeInfo prizeInfo in ps) {
				foreach (RatioInfo rInfo in prizeInfo.ratioInfo) {

					GameObject instance = (GameObject)GameObject.Instantiate(item_origin);
					SetParent(instance, gridCardNameList.gameObject);
					// Zero-padded names such as "0000" and "0001" follow the sorted order of the
					// rows.
					instance.name = nNumber.ToString("0000");
					NGUITools.SetActive(instance, true);

					UILabel card_name = instance.GetComponentInChildren<UILabel>();
					// Each row shows the monster name looked up by the ratio entry's inventoryId,
					// then the prize's rarity divided by 10.
					card_name.text = System.String.Format("{0}({1}{2})"
					                                      , mstMonsterData[rInfo.inventoryId.ToString()].name
					                                      , Define._rare_mark
					                                      , prizeInfo.rarity/10);
					nNumber++;
				}
			}
			gridCardNameList.repositionNow = true;
		}

		//---------- スクロールビューUpdate ----------
		if (this.scrollview != null) {
			var x = this.gameObject.AddComponent<Timer>();
			// The scroll view position is refreshed after Define._update_scrollbar_waittime rather
			// than at once, after the grid has been flagged to reposition.
			x.WaitForCallback(Define._update_scrollbar_waittime, () => {
				this.scrollview.UpdatePosition();
			});
		}
	}

	/// <summary>
	/// APIモンスター及び排出比率情報取得完了通知
	/// </summary>
	void ApiResult( GetGachaPrizeList gachaPrizeList) {

		if (null != _pageData) {
			// The fetched list is kept on the page object, so a later SetParam with the same page
			// renders without loading again.
			_pageData.gachaPrizeList = gachaPrizeList;
			SetPrizeListParam(_pageData);
		}

	}

	/// <summary>
	/// ぺージ設定
	/// </summary>
	public void SetParam( GachaTopMenu.PageData pageData ) {
		_pageData = pageData;
		if(null !=_pageData.gachaPrizeList) {
			SetPrizeListParam(_pageData);
		} else if (0 <= _pageData.gachaId) {
			var x = this.gameObject.AddComponent<LoadJsons_GetGachaPrizeList>();
			Debug.Log("pageData.gachaId={0}", pageData.gachaId);
			x.gacha_id = pageData.gachaId;
			x.onFinish = ApiResult;
		}
	}
}
