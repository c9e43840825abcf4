/*
 * Shows a lobby panel that lists event rewards under three tabs, filling a scroll grid with copies
 * of a hidden row template. Awake reads the tab captions from the button labels, removes the tab
 * that does not apply depending on LLState_Lobby_BattleSetting.rankingBattle, prepares the
 * template, wires the close button, and then starts loading. A coroutine fetches the reward lists
 * for the selected stage's event and renders the current tab. The ShowReward_ buttons switch tabs,
 * and each switch rebuilds the grid through CreateRankingRewardObject, which gets icons and names
 * from master data looked up per prize category.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class RankingRewardSetting : SingletonByMonoBehaviour<RankingRewardSetting>
{
	/// <summary>
	/// Tab captions copied in Awake from the button labels and shown as the title of the matching
	/// view; each stays empty if its label is not found.
	/// </summary>
	string mLabelTotal = string.Empty;
	string mLabelRanking = string.Empty;
	string mLabelAll = string.Empty;

	/// <summary>
	/// Picks which of the three reward lists is drawn; switched by the ShowReward_ buttons.
	/// </summary>
	enum ViewType
	{
		Total,
		Ranking,
		All,
	}
	GameObject mGrid;
	UIScrollView mScrollView;
	/// <summary>
	/// Inactive row template that is cloned once per reward entry.
	/// </summary>
	GameObject mRankingRewardObjOriginal;
	/// <summary>
	/// Starts at Total, the enum's default value, so the first render after loading shows the Total
	/// list.
	/// </summary>
	ViewType mNowViewType;

	/// <summary>
	/// Filled by LoadRewardInfoCoroutine and null until then; with a null list,
	/// CreateRankingRewardObject only clears the grid and sets the title.
	/// </summary>
	List<RewardInfo> mRewardInfo_Total;
	List<RewardInfo> mRewardInfo_Ranking;
	List<RewardInfo> mRewardInfo_All;

	protected override void Awake() {
		base.Awake();

		GameObject work = transform.FindDeepest("scroll_view");
		if(work != null){
			mGrid = work.FindDeepest("grid");
		}
		
		// If this base is missing, Awake stops here: the template, close button and loading are
		// never set up.
		Transform tfBase = transform.Find("left_area/null");
		if(tfBase == null){
			Debug.LogError("Parent Missing!! {0}", name);
			return;
		}

		// All three captions are read before any button is destroyed, so every caption is captured
		// in either battle mode.
		Transform work2 = tfBase.Find("grid/btn01/label_item_01");
		if(work2 != null){
			UILabel label = work2.GetComponent<UILabel>();
			if(label != null){
				mLabelTotal = label.text;
			}
		}

		work2 = tfBase.Find("grid/btn02/label_item_01");
		if(work2 != null){
			UILabel label = work2.GetComponent<UILabel>();
			if(label != null){
				mLabelRanking = label.text;
			}
		}

		work2 = tfBase.Find("grid/btn03/label_item_01");
		if(work2 != null){
			UILabel label = work2.GetComponent<UILabel>();
			if(label != null){
				mLabelAll = label.text;
			}
		}

		// Outside ranking battles the ranking tab (btn02) and parts_c03 are removed, then the
		// button grid is repositioned so the remaining tabs close the gap.
		if(LLState_Lobby_BattleSetting.rankingBattle == false){
			work2 = tfBase.Find("grid/btn02");
			if(work2 != null){
				DestroyImmediate(work2.gameObject);
			}

			work2 = tfBase.Find("parts_c03");
			if(work2 != null){
				DestroyImmediate(work2.gameObject);
			}

			work2 = tfBase.Find("grid");
			if(work2 != null){
				UIGrid uigrid = work2.GetComponent<UIGrid>();
				if(uigrid != null){
					uigrid.Reposition();
				}
			}
		}

		// In ranking battles the third tab (btn03) and parts_c03 are removed instead.
		if(LLState_Lobby_BattleSetting.rankingBattle == true){
			work2 = tfBase.Find("grid/btn03");
			if(work2 != null){
				DestroyImmediate(work2.gameObject);
			}

			work2 = tfBase.Find("parts_c03");
			if(work2 != null){
				DestroyImmediate(work2.gameObject);
			}
		}

		mScrollView = work.GetComponent<UIScrollView>();

		work = transform.FindDeepest("item_00");
		if(work != null){
			work.SetActive(false);
			
			mRankingRewardObjOriginal = work;
			
			// Button, scale and collider are stripped from the template's icon, so every cloned
			// row's icon is not tappable.
			GameObject iconRoot = mRankingRewardObjOriginal.FindDeepest("UI_parts_item_icon_noframe", 10, true);
			if(iconRoot){
				iconRoot.RemoveComponentImmediate<UIButton>();
				iconRoot.RemoveComponentImmediate<UIButtonScale>();
				iconRoot.RemoveComponentImmediate<BoxCollider>();
			}
		}

		work = transform.FindDeepest("btn_close");
		if(work != null){
			UIButton btn = work.GetComponent<UIButton>();
			if(btn != null){
				// On close, the footer gets "OUT" unless it only shows back and home, and then the
				// lobby switches to the battle event info state.
				EventDelegate ed = new EventDelegate(delegate(){
					if(LobbyFooterController.IsFooterBackAndHomeOnly() == false){
						SystemBase<LobbyFooterController>.Instance.ChangeParametor("OUT");	
					}
					APEvent_Lobby_ChildBase.changeState(typeof(LLState_Lobby_BattleEventInfo), true);
				} );
				btn.onClick.Add(ed);
			}
		}

		LoadRewardInfo();
	}

	// 合計報酬ボタン
	public void ShowReward_Total() {
		// Re-pressing the tab already shown returns without rebuilding the grid.
		if(mNowViewType == ViewType.Total){ return; }
		mNowViewType = ViewType.Total;
		CreateRankingRewardObject(mNowViewType);
	}
	// ランキング報酬ボタン
	public void ShowReward_Ranking() {
		if(mNowViewType == ViewType.Ranking){ return; }
		mNowViewType = ViewType.Ranking;
		CreateRankingRewardObject(mNowViewType);
	}
	// 全トロフィーボタン
	public void ShowReward_All() {
		if(mNowViewType == ViewType.All){ return; }
		mNowViewType = ViewType.All;
		CreateRankingRewardObject(mNowViewType);
	}

	void CreateRankingRewardObject(ViewType _view) {

		UIGrid uigrid = mGrid.GetComponent<UIGrid>();

		// Old rows are destroyed immediately rather than deferred, so they are gone from the
		// grid's child list before the new rows are repositioned.
		if(uigrid != null && uigrid.GetChildList().Any()){
			foreach(Transform child in uigrid.GetChildList()){ UnityEngine.Object.DestroyImmediate(child.gameObject); }
		}

		List<RewardInfo> rinfo = null;
		switch(_view){
			case ViewType.Total:   rinfo = mRewardInfo_Total; break;
			case ViewType.Ranking: rinfo = mRewardInfo_Ranking; break;
			case ViewType.All:     rinfo = mRewardInfo_All; break;
		}

		// The title is updated even when the list has not loaded yet.
		GameObject obj = transform.FindDeepest("label_title");
		if(obj != null){
			UILabel label = obj.GetComponent<UILabel>();
			if(label != null){
				switch(_view){
					case ViewType.Total:   label.text = mLabelTotal; break;
					case ViewType.Ranking: label.text = mLabelRanking; break;
					case ViewType.All:     label.text = mLabelAll; break;
				}
			}
		}

		if(rinfo == null){ return; }

		for(int i = 0; i < rinfo.Count; i++){

			RewardInfo info = rinfo[i];

			// One row is cloned under mGrid for each reward entry, in list order.
			GameObject itemObj = FactoryPrefab.Create(mRankingRewardObjOriginal, mGrid);

			// The "clear" marker is enabled only for cleared rewards.
			if(info.cleared){
				GameObject o = itemObj.FindDeepest("clear", 5, false);
				if(o != null){
					o.SetActive(true);
				}
			}

			GameObject numObj = itemObj.FindDeepest("num", 5, false);
			if(numObj != null){
				UILabel num = numObj.GetComponent<UILabel>();
				if(num != null){
					// For example, a count of 3 shows "×3".
					num.text = string.Format("×{0}" ,info.count);
				}
			}

			GameObject timeObj = itemObj.FindDeepest("acquisition", 5, false);
			if(timeObj != null){
				UILabel time = timeObj.GetComponent<UILabel>();
				if(time != null){
					time.text = info.conditions;
				}
			}

			GameObject icon = itemObj.FindDeepest("icon");
			if(icon != null){
				// The category integer is cast to prize_type, and the item id is passed as the
				// string key used by the master lookups.
				SetSpriteIcon( icon , (PrizeData.prize_type)info.category , info.itemId.ToString() );
			}

			GameObject name = itemObj.FindDeepest("present_name");
			if(name != null){
				UILabel nameL = name.GetComponent<UILabel>();
				if(nameL != null){
					nameL.text = getPrizeName( (PrizeData.prize_type)info.category , info.itemId.ToString() );
				}
			}

			if(info.cleared){
				GameObject o = itemObj.FindDeepest("clear");
				if(o != null){
					o.SetActive(true);
				}
			}

			// The grid is repositioned after each row is added; the layout is final after the last
			// row.
			if(uigrid != null){
				uigrid.Reposition();
			}

		}

		// Scrolls the list back to its start after a rebuild.
		if(mScrollView != null){
			mScrollView.ResetPosition();
		}

	}

	void SetSpriteIcon(GameObject icon , PrizeData.prize_type _type , string _id){
		// Uses the UISprite on a child named "icon" if there is one, otherwise a UISprite on the
		// given object.
		UISprite iconS = icon.GetComponentFromTarget<UISprite>("icon");
		if(iconS == null){
			iconS = icon.GetComponentSafe<UISprite>();
		}
		
		switch(_type){
			case PrizeData.prize_type.CATEGORY_INVENTORY: 
			case PrizeData.prize_type.CATEGORY_HUGE_ZOID:
			{
				// The monster's index is parsed as an int to choose the character icon atlas.
				MstMonster m = getMstItem<MstMonster>(_type,_id);
				iconS.atlas = IconResManager.Instance.GetIconAtlas(UtilityGame.GetChrIconAtlas(int.Parse(m.index)));
				iconS.spriteName = m.icon_name;
			}
			break;
			case PrizeData.prize_type.CATEGORY_SUBPILOT:
			{
				UtilityUI.SetMstPilotIcon(iconS, getMstItem<MstSubPilot>(_type,_id));
			}
			break;
			case PrizeData.prize_type.CATEGORY_EQUIPMENT:
			{
				UtilityUI.SetPartsIcon(iconS, getMstItem<WeaponStatus>(_type,_id));

			}
			break;
			case PrizeData.prize_type.CATEGORY_TITLE:
			{
				MstTitle m = getMstItem<MstTitle>(_type,_id);
				iconS.atlas = IconResManager.Instance.GetIconAtlas(UtilityGame.GetItemIconAtlas());
				iconS.spriteName = m.icon;
			}
			break;
			case PrizeData.prize_type.CATEGORY_SKIN:
			{
				MstSkin m = getMstItem<MstSkin>(_type,_id);
				iconS.atlas = IconResManager.Instance.GetIconAtlas(UtilityGame.GetChrIconAtlas());
				iconS.spriteName = m.model_id;
			}
			break;
			case PrizeData.prize_type.CATEGORY_STAMP:
			{
				MstStamp m = getMstItem<MstStamp>(_type,_id);
				iconS.atlas = IconResManager.Instance.GetIconAtlas(UtilityGame.GetItemIconAtlas());
				iconS.spriteName = m.img;
			}
			break;
			// Currency-like categories ignore _id and show a fixed MstItem entry.
			case PrizeData.prize_type.CATEGORY_PAIDPOINT:
			case PrizeData.prize_type.CATEGORY_FREEPOINT:
			{
				MstItem m = getMstItem<MstItem>(_type,"900");		// ジュエルは決め打ち
				iconS.atlas = IconResManager.Instance.GetIconAtlas(UtilityGame.GetItemIconAtlas());
				iconS.spriteName = m.img;
			}
			break;
			case PrizeData.prize_type.CATEGORY_MONEY:
			{
				MstItem m = getMstItem<MstItem>(_type,"901");		// マネーは決め打ち
				iconS.atlas = IconResManager.Instance.GetIconAtlas(UtilityGame.GetItemIconAtlas());
				iconS.spriteName = m.img;
			}
			break;
			case PrizeData.prize_type.CATEGORY_FRIENDPOINT:
			{
				MstItem m = getMstItem<MstItem>(_type,"902");		// フレポは決め打ち
				iconS.atlas = IconResManager.Instance.GetIconAtlas(UtilityGame.GetItemIconAtlas());
				iconS.spriteName = m.img;
			}
			break;
			case PrizeData.prize_type.CATEGORY_SPIRIT:
			{
				MstItem m = getMstItem<MstItem>(_type,"903");		// 魂は決め打ち
				iconS.atlas = IconResManager.Instance.GetIconAtlas(UtilityGame.GetItemIconAtlas());
				iconS.spriteName = m.img;	
			}
			break;
			case PrizeData.prize_type.CATEGORY_EVOLUTION_MATERIAL:
			{
				MstEvolutionMaterial m = getMstItem<MstEvolutionMaterial>(_type,_id);
				iconS.atlas = IconResManager.Instance.GetIconAtlas(UtilityGame.GetItemIconAtlas());
				iconS.spriteName = m.img;
			}
			break;
			// Any other category is looked up as a normal item using _id.
			default:
			{
				MstItem m = getMstItem<MstItem>(_type,_id);
				iconS.atlas = IconResManager.Instance.GetIconAtlas(UtilityGame.GetItemIconAtlas());
				iconS.spriteName = m.img;
			}
			break;
		}

	}

	/// <summary>
	/// Chooses the master table by category and casts the result with as, so asking for a T
	/// different from that table's type gives null. Example: CATEGORY_MONEY with "901" falls to the
	/// default branch and looks up "901" in the MstItem table. The monster branch returns a new
	/// empty MstMonster when nothing matches, instead of null.
	/// </summary>
	T getMstItem<T>(PrizeData.prize_type _type , string _id) where T : class{
		switch(_type){
			case PrizeData.prize_type.CATEGORY_INVENTORY: 
			case PrizeData.prize_type.CATEGORY_HUGE_ZOID:
				{
					var find = MonsterManager.FindMaster(f => f.index == _id, null, false);
					return (!(find != null && find.Count() > 0) ? new MstMonster() : find.First()) as T;
				}
			case PrizeData.prize_type.CATEGORY_SUBPILOT:
				return ILoadJsonUserDefault<MstSubPilot>.GetInstance().Get(_id) as T;
			case PrizeData.prize_type.CATEGORY_EQUIPMENT:
				return ILoadJsonUserDefault<WeaponStatus>.GetInstance().Get(_id) as T;
			case PrizeData.prize_type.CATEGORY_ITEM:
				return ILoadJsonUserDefault<MstItem>.GetInstance().Get(_id) as T;
			case PrizeData.prize_type.CATEGORY_EVOLUTION_MATERIAL:
				return ILoadJsonUserDefault<MstEvolutionMaterial>.GetInstance().Get(_id) as T;
			case PrizeData.prize_type.CATEGORY_TITLE:
				return ILoadJsonUserDefault<MstTitle>.GetInstance().Get(_id) as T;
			case PrizeData.prize_type.CATEGORY_SKIN:
				return ILoadJsonUserDefault<MstSkin>.GetInstance().Get(_id) as T;
			case PrizeData.prize_type.CATEGORY_STAMP:
				return ILoadJsonUserDefault<MstStamp>.GetInstance().Get(_id) as T;
			default:
				return ILoadJsonUserDefault<MstItem>.GetInstance().Get(_id) as T;
		}
	}

	/// <summary>
	/// Uses the same category-to-table mapping as SetSpriteIcon. For categories not listed here,
	/// the name of item "900" is returned, whereas SetSpriteIcon uses _id for them.
	/// </summary>
	string getPrizeName( PrizeData.prize_type _type , string _id ){
		switch(_type){
			case PrizeData.prize_type.CATEGORY_INVENTORY:
			case PrizeData.prize_type.CATEGORY_HUGE_ZOID:
				return getMstItem<MstMonster>(_type,_id).name;
			case PrizeData.prize_type.CATEGORY_SUBPILOT:
				return string.Format(getMstItem<MstSubPilot>(_type,_id).name);
			case PrizeData.prize_type.CATEGORY_EQUIPMENT:
				return string.Format(getMstItem<WeaponStatus>(_type,_id).Name);
			case PrizeData.prize_type.CATEGORY_ITEM:
				return getMstItem<MstItem>(_type,_id).name;
			case PrizeData.prize_type.CATEGORY_EVOLUTION_MATERIAL:
				return getMstItem<MstEvolutionMaterial>(_type,_id).name;
			case PrizeData.prize_type.CATEGORY_TITLE:
				return string.Format(getMstItem<MstTitle>(_type,_id).name);
			case PrizeData.prize_type.CATEGORY_SKIN:
				return string.Format(getMstItem<MstSkin>(_type,_id).name);
			case PrizeData.prize_type.CATEGORY_STAMP:
				return string.Format(getMstItem<MstStamp>(_type,_id).name);
			case PrizeData.prize_type.CATEGORY_MONEY:
				return getMstItem<MstItem>(_type,"901").name;
			case PrizeData.prize_type.CATEGORY_FRIENDPOINT:
				return getMstItem<MstItem>(_type,"902").name;
			case PrizeData.prize_type.CATEGORY_SPIRIT:
				return getMstItem<MstItem>(_type,"903").name;
			case PrizeData.prize_type.CATEGORY_PAIDPOINT:
			case PrizeData.prize_type.CATEGORY_FREEPOINT:
			default:
				return getMstItem<MstItem>(_type,"900").name;
		}
	}

	/// <summary>
	/// Does nothing once the data has been loaded; mLoaded is set only at the end of the coroutine.
	/// </summary>
	void LoadRewardInfo(){

		if(mLoaded){ return; }
		StartCoroutine(LoadRewardInfoCoroutine());
	}
	bool mLoaded = false;

	IEnumerator LoadRewardInfoCoroutine(){
		// Without a Lobby_CoopBattleConfig there is no event id, so loading ends, the lists stay
		// null and mLoaded stays false.
		if(SingletonByMonoBehaviour<Lobby_CoopBattleConfig>.HasInstance() == false){ yield break; }

		// The loader is attached to this object and given the event id of the selected stage, then
		// polled once per frame until it reports loaded.
		var loadJson = gameObject.ReAddingComponent<LoadJsons_GetEventRewardInfo>();
		loadJson.EventCode = SingletonByMonoBehaviour<Lobby_CoopBattleConfig>.Instance.SelectedStage.eventSubdueData.eventId; 
		while(loadJson.isLoaded() == false){
			yield return null;
		}

		// Only the first loaded entry is used.
		var d = loadJson.GetAll().First().Value;

		// The Total tab shows userRewardDataList, while the All tab shows totalRewardDataList.
		mRewardInfo_Total   = d.userRewardDataList;
		mRewardInfo_Ranking = d.rankingRewardDataList;
		mRewardInfo_All     = d.totalRewardDataList;

		// Renders whichever tab was selected when loading finished.
		CreateRankingRewardObject(mNowViewType);

		mLoaded = true;
	}

}
