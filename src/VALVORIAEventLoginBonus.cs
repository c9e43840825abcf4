/*
 * Builds the event login bonus stamp grid for the loaded panel. PostAction starts PostStart, which
 * keeps the panel transparent and polls once per frame until MonsterManager exists and reports its
 * UI parts attached. callGetLoginBonus then requests a panel refresh on the root. In its callback
 * it reads the event sheet, writes the term label, clones the template item once per stamp group,
 * marks the current, next and past stamps, and re-lays the grid.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;


public class VALVORIAEventLoginBonus : VALVORIADefault  {
		public VALVORIAEventLoginBonus() : base() {
		}

		// | コンポーネント初期化後に呼び出されます 
		public override void PostAction() {
				base.PostAction ();

				// The coroutine runs on the BackGroundFrame object, not on this action, so it ends
				// if that object is destroyed or deactivated.
				LocationEntityBase<BackGroundFrame>.getInstance().StartCoroutine(PostStart(newpref));
		}

		private static readonly string gold = "window_gold";
		/// <summary>
		/// A slash path, resolved below window_gold, to the template item that every bonus entry is
		/// cloned from.
		/// </summary>
		private static readonly string item = "grid/item01";
		private static readonly string goal = "goal";
		private static readonly string label_term = "Label_term";

		IEnumerator PostStart(GameObject newpref) {
				Debug.Log("VALVORIAEventLoginBonus.start");

				UIPanel panel = newpref.GetComponent<UIPanel>();
		
				panel.alpha = 0;
				while (true) {
						if (LocationEntityBase<MonsterManager>.getInstance() != null) {
								if (MonsterManager.CheckAttachUIParts()) {
										break;
								}
						}
						// Each yield waits one frame. There is no limit on the number of frames,
						// so if the condition never holds, the panel stays at alpha 0.
						yield return true;
				}
				panel.alpha = 1;
		
				Debug.Log("VALVORIAEventLoginBonus.end");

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
				label.alignment = NGUIText.Alignment.Right;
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
				if(listColli != null) {
						for (int i = 0; listColli.Length > i ; ++i) {
								listColli[i].enabled = false;
						}
				}

				//	フレームの点滅を停止
				{
						var disAlt = aObj.GetComponentInChildren<BRINENEX_DisplayAlternately>();
						if(disAlt != null) {
								// Set visible before removal, so the object is left in its visible
								// state once the alternating component is gone.
								disAlt.UpdateVisible(true);
								UnityEngine.Object.Destroy(disAlt);
						}
				}
		}
	
		private void callGetLoginBonus(GameObject obj){
				//パネル更新後に呼び出される処理
				Action repositionAction = (() => {	
						//sheetの取得
						if(LocationEntityBase<EventLoginBonus>.getInstance() == null){
								return ;
						}
						EventLoginBonusSheet sheet
								= LocationEntityBase<EventLoginBonus>.getInstance().GetSheet();
						if(sheet ==null){
								return ;
						}
						//アイテム取得情報
						var gold = obj.transform.FindChild(VALVORIAEventLoginBonus.gold);
						var sItem = gold.FindChild(VALVORIAEventLoginBonus.item).gameObject;
						//期間用テキスト
						var label = gold.FindChild(VALVORIAEventLoginBonus.label_term).gameObject;
						string format = Messages.get(LocationEntityBase<BackGroundFrame>.getInstance().transform,"LoginBonusController.LabelFormat") ;
						string timeformat = Messages.get(LocationEntityBase<BackGroundFrame>.getInstance().transform,"LoginBonusController.TimeFormat") ;
						if (sheet.endDate != null) {
								// Written only when endDate is present; the text fills format with
								// the end date, converted by GetJstTime and printed with
								// timeformat.
								label.GetComponentInChildren<UILabel>().text = string.Format(format,sheet.endDate.GetJstTime().ToString(timeformat));
						}
						//ボーナス配置
						int length = sheet.bonus_prize_list.Length;
						int now = sheet.now_stamp_number;
						int next = sheet.next_stamp_number;
						int temp =-1;
						// An entry is skipped only when its stamp equals the previous entry's.
						// Stamps 1,1,2,3,3 create bonus_1, bonus_2 and bonus_3, while 1,2,1 would
						// create bonus_1 twice.
						for (int count = 0; count < length; count++) {
								// すでに同じスタンプが生成されていた場合は省く
								if (temp == sheet.bonus_prize_list[count].stamp) {
										continue;
								}
								temp = sheet.bonus_prize_list[count].stamp;
								if (!sheet.bonus_prize_list[count].isValid()) {
										Debug.Log(" error ------> [temp {0}] category {1} : id {2} ",temp.ToString(),sheet.bonus_prize_list[count].category.ToString(),sheet.bonus_prize_list[count].itemId.ToString());
										// The fallback category 4 and item id 1 are written into
										// the sheet's own array element, so any later reader of
										// the sheet sees the replaced prize.
										sheet.bonus_prize_list[count].category = 4;
										sheet.bonus_prize_list[count].itemId = 1;
								}
								var tempObj = FactoryPrefab.Create(sItem,"bonus_"+ temp.ToString());
								setItemIcon(tempObj, sheet.bonus_prize_list[count]);

								// スタンプは取得済みを表示して、
								// ゴールドは本日付与を表示する。
								if (temp == now) {
										// Tested before next, so when now equals next, only this
										// branch runs.
										SetBonusData(sheet.bonus_prize_list, tempObj, now, count);
										SystemBase<LoginBonusController>.Instance.SetNowObject(tempObj,EventLoginBonus.GetReadOnlyFlg());
								} else if (temp == next) {
										SetBonusData(sheet.bonus_prize_list, tempObj, next, count);
										SystemBase<LoginBonusController>.Instance.SetNextObject(tempObj);
								} else if (temp < now) {
										// 過去獲得したもののみチェック
										tempObj.transform.GetChild(0).gameObject.SetActive(true);
								}
								// タッチを止める 
								tempObj.GetComponentInChildren<Collider>().enabled = false;

								var tmp = tempObj.transform.FindChild(goal);
								if (tmp != null) {
										// Only the object made at the last list index shows its
										// goal marker; every other clone hides it.
										tmp.gameObject.SetActive(count.Equals(length - 1));
								}
						}
						SystemBase<LoginBonusController>.Instance.SetSheetName(sheet.bonusName);
						sItem.SetActive(false);

						parent_transform.GetComponentInChildren<UIGrid>().Reposition();
				});
				// repositionAction runs only when refreshUIPanelStatic invokes this callback. Its
				// early returns leave the template visible and the grid not re-laid.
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
				// Starts at count, the group's first index, and gathers every later entry with the
				// same stamp. For stamps 1,2,2,3 with number 2 from index 1, entries 1 and 2 are
				// added.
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
