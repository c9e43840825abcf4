/*
 * Builds the regular login bonus stamp grid without a term label or goal marker. PostStart keeps
 * the panel transparent until MonsterManager reports its UI parts attached. callGetLoginBonus then
 * requests a panel refresh. In its callback it clones the template item once per stamp group from
 * the LoginBonus sheet, marks the current, next and past stamps, and re-lays the grid.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;


public class VALVORIALoginBonus : VALVORIADefault  {
		public VALVORIALoginBonus() : base() {
		}

		// | コンポーネント初期化後に呼び出されます 
		public override void PostAction() {
				base.PostAction ();

				// Runs the coroutine on the BackGroundFrame instance, so its lifetime follows that
				// object rather than this action.
				LocationEntityBase<BackGroundFrame>.getInstance().StartCoroutine(PostStart(newpref));
		}

		private static readonly string gold = "window_gold";
		/// <summary>
		/// Path below window_gold to the template item cloned for every bonus entry.
		/// </summary>
		private static readonly string item = "grid/item_01";

		IEnumerator PostStart(GameObject newpref) {
				Debug.Log("VALVORIALoginBonus.start");

				UIPanel panel = newpref.GetComponent<UIPanel>();
		
				panel.alpha = 0;
				while (true) {
						if (LocationEntityBase<MonsterManager>.getInstance() != null) {
								if (MonsterManager.CheckAttachUIParts()) {
										break;
								}
						}
						// Waits one frame per check, with no limit on how many frames.
						yield return true;
				}
				panel.alpha = 1;
		
				Debug.Log("VALVORIALoginBonus.end");

				// モンスター情報の取得等が終わったタイミングで処理を実行する
				callGetLoginBonus(newpref);
				yield break;
		}
	
		/* アイテムの設定を行う
	 */
		private void setItemIcon(GameObject aObj, StampData aStamp) {
				if(aObj == null) {
						return;
				}
				UILabel label = aObj.GetComponentInChildren<UILabel>();
				label.alignment = NGUIText.Alignment.Center;
				UnityEngine.Object.Destroy(aObj.GetComponent<UISprite>());

				//	スタンプの表示順を設定
				Transform tStamp = aObj.transform.FindChild("stamp");
				if((bool)tStamp) {
						UISprite sp = tStamp.gameObject.GetComponent<UISprite>();
						if(sp != null) {
								sp.depth = 55;
						}
				}
	
				aStamp.FactoryThumbnailAndFrame(aObj);
		

				label.text = aStamp.getLoginBonusPrizeName();

				// タッチを止める
				var listColli = aObj.GetComponentsInChildren<UIButton>();
				// GetComponentsInChildren without an argument skips inactive objects, so only
				// active buttons are disabled.
				if(listColli != null) {
						for (int i = 0; listColli.Length > i ; ++i) {
								listColli[i].enabled = false;
						}
				}

				//	フレームの点滅を停止
				{
						var disAlt = aObj.GetComponentInChildren<BRINENEX_DisplayAlternately>();
						if(disAlt != null) {
								disAlt.UpdateVisible(true);
								UnityEngine.Object.Destroy(disAlt);
						}
				}
		}
	
		private void callGetLoginBonus(GameObject obj){
				//パネル更新後に呼び出される処理
				Action repositionAction = (() => {	
						//sheetの取得
						if(LocationEntityBase<LoginBonus>.getInstance() == null){
								return ;
						}
						LoginBonusSheet sheet
								= LocationEntityBase<LoginBonus>.getInstance().GetSheet();
						if(sheet ==null){
								return ;
						}
						//アイテム取得情報
						var gold = obj.transform.FindChild(VALVORIALoginBonus.gold);
						var sItem = gold.FindChild(VALVORIALoginBonus.item).gameObject;
	
						//ボーナス配置
						int length = sheet.bonus_prize_list.Length;
						int now = sheet.now_stamp_number;
						int next = sheet.next_stamp_number;
						int temp =-1;
						// Skips only an entry that repeats the previous entry's stamp; stamps
						// 1,1,2 give bonus_1 and bonus_2.
						for (int count = 0; count < length; count++) {
								// すでに同じスタンプが生成されていた場合は省く
								if (temp == sheet.bonus_prize_list[count].stamp) {
										continue;
								}
								temp = sheet.bonus_prize_list[count].stamp;
								if (!sheet.bonus_prize_list[count].isValid()) {
										Debug.Log(" error ------> [temp {0}] category {1} : id {2} ",temp.ToString(),sheet.bonus_prize_list[count].category.ToString(),sheet.bonus_prize_list[count].itemId.ToString());
										// The fallback values are written into the sheet's own
										// array element, not a copy.
										sheet.bonus_prize_list[count].category = 4;
										sheet.bonus_prize_list[count].itemId = 1;
								}
								var tempObj = FactoryPrefab.Create(sItem,"bonus_"+ temp.ToString());
								setItemIcon(tempObj, sheet.bonus_prize_list[count]);

								// スタンプは取得済みを表示して、
								// ゴールドは本日付与を表示する。
								if (temp == now) {
										SetBonusData(sheet.bonus_prize_list, tempObj, now, count);
										SystemBase<LoginBonusController>.Instance.SetNowObject(tempObj,LoginBonus.GetReadOnlyFlg());
								} else if (temp == next) {
										SetBonusData(sheet.bonus_prize_list, tempObj, next, count);
										SystemBase<LoginBonusController>.Instance.SetNextObject(tempObj);
								} else if (temp < now) {
										// 過去獲得したもののみチェック
										tempObj.FindDeep("stamp", true).SetActive(true);
								}
								// タッチを止める 
								tempObj.GetComponentInChildren<Collider>().enabled = false;
						}
						SystemBase<LoginBonusController>.Instance.SetSheetName(sheet.bonusName);
						sItem.SetActive(false);

						parent_transform.GetComponentInChildren<UIGrid>().Reposition();
				});
				// The grid is built only inside this callback. If the LoginBonus instance or its
				// sheet is missing at that point, nothing is cloned and the template stays
				// visible.
				LPDNGUI.refreshUIPanelStatic(LoadUri.getRootTransform(parent_transform).gameObject,()=>{
						repositionAction();
				});
		}
	/*
			   * BonusDataにデータをセットする
			   * stamp_data　スタンプの情報
			   * obj ステージへ登録するオブジェクト
			   * stamp_number スタンプナンバー
			   * count 検索開始位置
			   */
		void SetBonusData(StampData[] stamp_data, GameObject obj, int stamp_number, int count =0)
		{
				// Collects every entry with stamp_number from count onward into a new BonusData on
				// obj; an entry before count with the same stamp is not included.
				BonusData data = obj.AddComponent<BonusData>();
				for (int i = count; i < stamp_data.Length; i++)
				{
						if (stamp_data[i].stamp == stamp_number)
						{
								data.Add(stamp_data[i]);
								
						}
				}
		}

}
