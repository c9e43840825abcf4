/*
 * Drives a gacha top-page panel. awakeControll finds buttons, labels and sprites by child name and
 * attaches click handlers. SetPageData stores a GachaTopMenu.PageData, and Set fills the title,
 * description, inventory count and draw-button labels from the once or the more gacha setting.
 * Subclasses override UpdateLottery, isEnough, BtnUpdate and the draw handlers; updateControll
 * calls UpdateLottery with force false, while Set and UpdateButtonEnable call it with force true.
 * A second part cross-fades a list of recommendation sprites every INTERVAL seconds in Update, and
 * a tap on the visible one opens a web page banner or a monster detail view, guarded by the static
 * mFlag_DetailSetMove; WVButtonAdd clones a hidden template button for each web view link.
 */
using UnityEngine;
using System.Linq;
using System.Collections ;
using System.Collections.Generic ;

public class GachaTopItem : UIControllBase
{
	public enum ButtonSprite
	{
		cmn_btn_lottery_red,
		cmn_btn_lottery_green,
	}

	public enum MarkSprite
	{
		mark_pt_no_charge,			// 無課金チケット
		mark_pt_charge,				// 課金チケット
		mark_pt_event,				// イベントチケット
		mark_pt_charge_ticket,		// おまけ付きチケット：金
		mark_pt_silver_ticket,		// おまけ付きチケット：銀
	}

	[SerializeField]
	protected GachaTopMenu gachaTopMenu ;
	[SerializeField]
	protected GameObject btn_once ;
	[SerializeField]
	protected GameObject btn_more_times ;
	[SerializeField]
	protected UILabel Label_ticket_name ;
	[SerializeField]
	protected UILabel Label_ticket ;
	[SerializeField]
	protected UILabel Label_token_name ;
	[SerializeField]
	protected UILabel Label_token ;
	[SerializeField]
	protected UILabel Label_possesses ;
	[SerializeField]
	protected UILabel Label_package ;
	[SerializeField]
	protected UILabel Label_title ;
	[SerializeField]
	protected UILabel Label_btn_once ;
	[SerializeField]
	protected UILabel Label_btn_more_times ;
	[SerializeField]
	protected UILabel Label_btn_once_num ;
	[SerializeField]
	protected UILabel Label_btn_more_times_num ;
	[SerializeField]
	protected UISprite Sprite_btn_once ;
	[SerializeField]
	protected UISprite Sprite_btn_more_times ;
	[SerializeField]
	protected UISprite Sprite_btn_once_mark ;
	[SerializeField]
	protected UISprite Sprite_btn_more_times_mark ;
	[SerializeField]
	protected UISprite Sprite_icon_token ;			// おまけで引けたらメダルを表示
	[SerializeField]
	protected Transform wv_grid ;					// WebView表示関連
	[SerializeField]
	protected Transform wv_btn_base ;				// Btn基本(RootのFind順なので、player_idには排他性が必要)

	/// <summary>
	/// Page currently shown. It is null until SetPageData runs, and while it is null Set and the
	/// UpdateLottery overrides return without doing anything.
	/// </summary>
	protected GachaTopMenu.PageData _pageData ;
	protected int old_point ;							// 所持資金(課金する以前のもの)

	/// <summary>
	/// Recommendation entries in rotation order. Only entries with a non-null mObj are added, and
	/// mOfs indexes the one currently visible.
	/// </summary>
	private List<baseRecommendData> RecommendDataList ;
	/// <summary>
	/// Seconds left before the next rotation. It is reset to INTERVAL after each switch and by
	/// initRecommendData.
	/// </summary>
	public float timer ;
	public int mGroup ;
	/// <summary>
	/// Index of the visible entry, wrapping with modulo; with 3 entries it goes 0, 1, 2, 0.
	/// </summary>
	public int mOfs ;
	/// <summary>
	/// Sprite of the entry fading out during a switch.
	/// </summary>
	public UISprite mFade_Src ;
	/// <summary>
	/// Sprite of the entry fading in during a switch.
	/// </summary>
	public UISprite mFade_Dis ;
	/// <summary>
	/// Fade progress, running from 1 down to 0. The outgoing sprite's alpha equals this value and
	/// the incoming sprite's alpha is one minus it.
	/// </summary>
	public float mFadeAflpa ;
	
	public static int coinid = 900;
	/// <summary>
	/// Item master id that the ticket property looks for in the owner's item list.
	/// </summary>
	public static int tickeid = 100;
	public static int costtype_ticket = 20 ;				// チケットの場合（下3桁）

	/// <summary>
	/// Loading handle name that _selectDetailSet passes to LoadBase.isLoading.
	/// </summary>
	private static string handleName = "_selectDetailSet_";
	
	/// <summary>
	/// gachaTopMenu receives the OnDetail and OnBuy messages sent by the detail and buy buttons.
	/// </summary>
	public void SetGachaTopMenu( GachaTopMenu topMenu )
	{
		gachaTopMenu = topMenu;
	}
	
	public void SetView(bool flag)
	{
		NGUITools.SetActive(this.gameObject, flag);
	}
	
	/// <summary>
	/// Rebuilds the labels and buttons right away through the virtual Set, so subclass overrides
	/// run as well.
	/// </summary>
	public void SetPageData( GachaTopMenu.PageData data )
	{
		_pageData = data ;
		Set() ;
	}
	
	/// <summary>
	/// Refreshes with force true, so the update happens even when the tracked point value has not
	/// changed.
	/// </summary>
	public void UpdateButtonEnable()
	{
		UpdateLottery(true);
	}
	
	/// <summary>
	/// Handlers are named as strings that match the methods below, so those method names and these
	/// strings must stay aligned.
	/// </summary>
	protected override void awakeControll()
	{
		UIButton button = getWidgetContainer<UIButton>("btn_detail");
		if( button )
		{					
			AddEventTrigger(button.gameObject, this, "OnButtonDetail", "onClick");
		}
		
		button = getWidgetContainer<UIButton>("btn_buy");
		if( button )
		{					
			AddEventTrigger(button.gameObject, this, "OnButtonBuy", "onClick");
		}
		
		// When btn_once is found, the serialized references to it and to its mark sprite, number
		// label and buy label are replaced by the found children.
		button = getWidgetContainer<UIButton>("btn_once");
		if( button )
		{
			btn_once = button.gameObject ;

			Sprite_btn_once = btn_once.GetComponent<UISprite>() ;
			Sprite_btn_once_mark = findMonoBehaviour<UISprite>(btn_once, "mark") ;
			Label_btn_once_num = findMonoBehaviour<UILabel>(btn_once, "Label_number") ;
			Label_btn_once = findMonoBehaviour<UILabel>(btn_once, "Label_buy") ;
			
			AddEventTrigger(button.gameObject, this, "OnButtonOnce", "onClick");
		}
		
		button = getWidgetContainer<UIButton>("btn_more_times");
		if( button )
		{
			btn_more_times = button.gameObject ;

			Sprite_btn_more_times = btn_more_times.GetComponent<UISprite>() ;
			Sprite_btn_more_times_mark = findMonoBehaviour<UISprite>(btn_more_times, "mark") ;
			Label_btn_more_times_num = findMonoBehaviour<UILabel>(btn_more_times, "Label_number") ;
			Label_btn_more_times = findMonoBehaviour<UILabel>(btn_more_times, "Label_buy") ;
			
			AddEventTrigger(button.gameObject, this, "OnButtonMoreTimes", "onClick");
		}
		
		Label_token_name = getWidget<UILabel>("Label_token_name") ;
		Label_token = getWidget<UILabel>("Label_token") ;
		if( Label_token_name.gameObject )
		{
			// The token icon is the first UISprite found under the token name label.
			Sprite_icon_token = Label_token_name.GetComponentInChildren<UISprite>() ;
		}
		
		// The ticket count label is a child of the ticket name label, also named Label_token, and
		// the ticket name row starts hidden.
		Label_ticket_name = getWidget<UILabel>("Label_ticket_name") ;
		if( Label_ticket_name )
		{
			Label_ticket = findMonoBehaviour<UILabel>(Label_ticket_name.gameObject, "Label_token")  ;
			Label_ticket_name.gameObject.SetActive(false) ;
		}
		
		Label_possesses = getWidget<UILabel>("Label_possesses") ;
		Label_package = getWidget<UILabel>("Label_package") ;
		Label_title = getWidget<UILabel>("Label_title") ;

		//-----

		wv_grid = transform.FindChild("grid");
		if( wv_grid )
		{
			// The grid's btn_0 is kept inactive as the template that WVButtonAdd clones.
			wv_btn_base = wv_grid.FindChild("btn_0");
			if( wv_btn_base )
			{
				NGUITools.SetActive(wv_btn_base.gameObject, false);
			}
		}

		//-----

		RecommendDataList = new List<baseRecommendData>();
		timer = INTERVAL;
	}

	protected override void updateControll()
	{
		// Unforced refresh: the subclasses return early unless their tracked point value has
		// changed.
		UpdateLottery(false) ;
	}
	
	protected virtual void Set()
	{
		// Returns early without an owner profile or page data. Subclasses call this first and then
		// do their own setup.
		UserProfile profile = ParameterUserProfile.OwnerProfile ;
		if( profile == null )
		{
			return ;
		}
		
		if( _pageData == null )
		{
			return ;
		}
		
		NGUITools.SetActive(btn_once,_pageData.onceGacha != null) ;
		
		// Shared labels use the once gacha when there is one, otherwise the more gacha. For
		// example, a page with only a more gacha whose dischargeNumber is 10 shows that setting's
		// name, and the once label reads 10回 followed by Define._excute_gacha.
		GachaSettingData gachaSetting = (_pageData.onceGacha != null) ? _pageData.onceGacha : _pageData.moreGacha ;
		if( gachaSetting != null )
		{
			if( Label_possesses )
			{
				// Shown as current/max, for example 45/100.
				Label_possesses.text = string.Format("{0}/{1}", profile.InventryNum.ToString(), profile.maxInventory.ToString()) ;
			}
			
			if( Label_title )
			{
				Label_title.text = gachaSetting.name ;
			}
			
			if( Label_package )
			{
				Label_package.text = _pageData.description ;
			}
			
			if( Label_btn_once )
			{
				Label_btn_once.text = string.Format("{0}回{1}", gachaSetting.dischargeNumber, Define._excute_gacha) ;
			}
		}
		
		NGUITools.SetActive(btn_more_times,_pageData.moreGacha != null) ;
		
		if( _pageData.moreGacha != null )
		{
			if( Label_btn_more_times )
			{
				Label_btn_more_times.text = string.Format("{0}回{1}", _pageData.moreGacha.dischargeNumber, Define._excute_gacha) ;
			}
		}

		// For each UIButton on a draw button, sets its normal sprite to the sprite its tween
		// target currently shows. Targets are matched in order: the once mark, the once body, the
		// more mark, and anything else is treated as the more body.
		System.Action<GameObject> ResetButton = delegate(GameObject obj)
		{
			foreach( UIButton button in obj.GetComponents<UIButton>() )
			{
				string spriteName ;
				
				if( button.tweenTarget == Sprite_btn_once_mark.gameObject )
				{
					spriteName = Sprite_btn_once_mark.spriteName ;
				}
				else if( button.tweenTarget == Sprite_btn_once.gameObject )
				{
					spriteName = Sprite_btn_once.spriteName ;
				}
				else if( button.tweenTarget == Sprite_btn_more_times_mark.gameObject )
				{
					spriteName = Sprite_btn_more_times_mark.spriteName ;
				}
				else
				{
					spriteName = Sprite_btn_more_times.spriteName ;
				}
				
				button.normalSprite = spriteName ;
			}
		} ;
		
		if( btn_once )
		{
			ResetButton(btn_once) ;
		}
		
		if( btn_more_times )
		{
			ResetButton(btn_more_times) ;
		}

		// 徐々に変わる状態でsprite変更されると表示がおかしくなるのでここでupdateControllを呼ぶのはやめる
		UpdateLottery(true) ;

		//-----ここからWebView関連の処理

		Transform btn_notice = this.transform.Find("btn_notice");
		// The notice button is optional; without it no notice handler is attached.
		if(btn_notice != null)
		{
			AddEventTrigger(btn_notice.gameObject, this, "OnWebViewNotice", "onClick");
		}
	}
	
	protected virtual bool isEnough(GachaSettingData setting)
	{
		return false ;
	}
	
	// 強制
	protected virtual void UpdateLottery( bool force )
	{
	}
	
	protected virtual void OnButtonOnce()
	{
	}
	
	protected virtual void OnButtonMoreTimes()
	{
	}
	
	public virtual void BtnUpdate()
	{
	}
	
	protected bool isOnceEnough()
	{
		if( _pageData != null && _pageData.onceGacha != null )
		{
		}
		
		return true ;
	}
	
	protected bool isMoreEnough()
	{
		if( _pageData != null && _pageData.moreGacha != null )
		{
		}
		
		return true ;
	}

	/// <summary>
	/// Unity SendMessage calls any OnDetail method on components of the menu's GameObject.
	/// </summary>
	private void OnButtonDetail()
	{
		gachaTopMenu.SendMessage("OnDetail") ;
	}
	
	private void OnButtonBuy()
	{
		gachaTopMenu.SendMessage("OnBuy") ;
	}
	/// <summary>
	/// Applies to every UIButton component on the object. The opposite value is written first, so
	/// the final write always changes the value from the one before it.
	/// </summary>
	public static void SetButtonEnable( GameObject gobj, bool value )
	{
		foreach( UIButton button in gobj.GetComponents<UIButton>() )
		{
			button.isEnabled = !value ;
			button.isEnabled = value ;
		}
	}
	#region ユーザデータ管理

	// 所有チケット数
	public static List<GetItemUserData> itemList
	{
		// Shared owner item list. It may be null, and the ticket lookups here and in the
		// subclasses check for that.
		get
		{
			return OwnerProfileManager.itemList ;
		}
	}

	// 所有チケットデータ
	private static GetItemUserData ticket
	{
		get
		{
			// Returns the first owned item whose mstId equals tickeid, or null when the list is
			// null or holds no such item.
			if( itemList != null && itemList.Where(c => c.mstId == tickeid).Count() > 0 )
			{
				return itemList.Find(c => c.mstId == tickeid) ;
			}
			return null ;
		}
	}

	// 所有チケット数
	public static int ticketnum
	{
		get
		{
			// Zero when the ticket item is not owned.
			return (ticket == null) ? 0 : ticket.num ;
		}
	}

	// チケットのガチャか
	public static bool isTicketGacha( GachaSettingData g )
	{
		return false ;
	}
	#endregion








	//-----ここからWebView関連の処理

	public class baseRecommendData
	{
		/// <summary>
		/// Required for the entry to be added. It is the sprite that fades in and out and the
		/// object that receives taps.
		/// </summary>
		public GameObject	mObj = null;
		/// <summary>
		/// Monster master id. A value above zero opens the detail view on tap, but only when
		/// mWebview is empty.
		/// </summary>
		public int			mCharId = 0;
		/// <summary>
		/// Web view category. When it is non-empty, a tap opens a web page banner instead of the
		/// detail view.
		/// </summary>
		public string		mWebview;
	}

	public float INTERVAL
	{
		get
		{
			// Read from the loader settings on every access, so a changed setting takes effect at
			// the next timer reset.
			return LoaderSetting.instance.GachaRecommendInterval;
		}
	}

	/// <summary>
	/// Rotation runs only with two or more entries. When the timer runs out, the current entry
	/// starts fading out and loses its collider, mOfs advances with wraparound, and the next entry
	/// fades in and gets its collider, so only the visible entry takes taps.
	/// </summary>
	void Update()
	{
		if(RecommendDataList.Count > 1)
		{
			timer -= Time.deltaTime;
			if(timer <= 0.0f)
			{
				mFade_Src = null;
				mFade_Dis = null;
				mFadeAflpa = 1.0f;

				if(RecommendDataList[mOfs].mObj != null)
				{
					mFade_Src = RecommendDataList[mOfs].mObj.GetComponent<UISprite>();

					BoxCollider col = RecommendDataList[mOfs].mObj.GetComponent<BoxCollider>();
					if(col != null)
					{
						col.enabled = false;
					}
				}

				// For example, with 3 entries and mOfs 2 the next index is (2+1)%3 = 0.
				mOfs = ((mOfs + 1) % RecommendDataList.Count);

				if(RecommendDataList[mOfs].mObj != null)
				{
					mFade_Dis = RecommendDataList[mOfs].mObj.GetComponent<UISprite>();

					BoxCollider col = RecommendDataList[mOfs].mObj.GetComponent<BoxCollider>();
					if(col != null)
					{
						col.enabled = true;
					}
				}

				timer = INTERVAL;
			}
		}
		else
		{
			// With one entry or none, no switch happens and no fade runs.
			mFadeAflpa = 0.0f;
		}

		// フェード処理
		if(mFadeAflpa > 0.0f)
		{
			// Alpha drops by 0.06 per frame, not per second. A full fade from 1 takes 17 frames:
			// 16 steps leave 0.04, and the 17th clamps to 0.
			mFadeAflpa -= 0.06f;
			if(mFadeAflpa < 0.0f)
			{
				mFadeAflpa = 0.0f;
			}
			if(mFade_Src != null)
			{
				mFade_Src.color = (new Color(1.0f,1.0f,1.0f,mFadeAflpa));
			}
			if(mFade_Dis != null)
			{
				mFade_Dis.color = (new Color(1.0f,1.0f,1.0f,(1.0f-mFadeAflpa)));
			}
		}
		else
		{
			// After the fade ends, the incoming sprite is held at full opacity every frame.
			if(mFade_Dis != null)
			{
				mFade_Dis.color = (new Color(1.0f,1.0f,1.0f,1.0f));
			}
		}
	}

	/// <summary>
	/// Null data, or data without mObj, is ignored. Duplicates are not checked, so an entry added
	/// twice appears twice per cycle.
	/// </summary>
	public void AddRecommendData(baseRecommendData aData)
	{
		if(aData == null)
		{
			return;
		}
		if(aData.mObj == null)
		{
			return;
		}
        RecommendDataList.Add(aData);
	}

	/// <summary>
	/// Shows the first entry fully with its collider on and hides the others at alpha 0 with
	/// colliders off. It makes sure each entry has a UIButton wired to OnTrg, then restarts the
	/// rotation at index 0.
	/// </summary>
	public void initRecommendData()
	{
    	GameCore.DebugUtility.Debug.Log("----->> initRecommendData() : [{0}] count[{1}]", mGroup, RecommendDataList.Count);

		for(int i=0;i<RecommendDataList.Count;i++)
		{
			UISprite	sp  = RecommendDataList[i].mObj.GetComponent<UISprite>();
			BoxCollider col	= RecommendDataList[i].mObj.GetComponent<BoxCollider>();
			if(sp == null)
			{
				// An entry without a UISprite gets no tap handler and keeps its collider state.
				continue;
			}
			if(i == 0)
			{
				sp.color = (new Color(1.0f,1.0f,1.0f,1.0f));
				if(col != null)
				{
					col.enabled = true;
				}
			}
			else
			{
				sp.color = (new Color(1.0f,1.0f,1.0f,0.0f));
				if(col != null)
				{
					col.enabled = false;
				}
			}
			UIButton button = RecommendDataList[i].mObj.GetComponent<UIButton>();
			if(button == null)
			{
				button = RecommendDataList[i].mObj.AddComponent<UIButton>();
			}
			AddEventTrigger(button.gameObject, this, "OnTrg", "onClick");
		}

		mOfs = 0;
		timer = INTERVAL;
		mFadeAflpa = 0.0f;
	}

	/// <summary>
	/// Static guard shared by all instances; while it is true, OnTrg ignores taps. It is set when a
	/// banner or detail transition starts and cleared by the banner callback or at the end of
	/// _selectDetailSet.
	/// </summary>
	public static bool mFlag_DetailSetMove
	{
		get;
		set;
	}

	public IEnumerator _selectDetailSet()
	{
		MonsterJoin mJoin = new MonsterJoin();
		// Looks up the monster master for the entry visible when the coroutine starts.
		mJoin.mst = ISettingGetter<LitJson.JsonData, MstMonster>.table(RecommendDataList[mOfs].mCharId.ToString());
		mJoin.lib = new TrnMonsterLibrary();

		if(mJoin != null && mJoin.mst != null)
		{
			// モデル変更
			GachaTop.getInstance().SetDetailView(GachaTop.DetailMode.CardInfo);

			// パートナーの情報を設定
			GachaTop.getInstance().SetGachaCardInfo2MonsterJoin(mJoin);
		}

		// Runs whether or not the monster was found, so the loading state for handleName is
		// cleared in both cases.
		LoadBase.isLoading(false, handleName);

		// Taps stay blocked for 0.2 seconds after the detail view is set.
		yield return new WaitForSeconds(0.2f );
		mFlag_DetailSetMove = false;
	}
	
	/// <summary>
	/// Acts on the entry at mOfs, not on the tapped object itself; this works because only the
	/// visible entry has its collider enabled. A non-empty mWebview takes priority over mCharId,
	/// and with neither set nothing happens.
	/// </summary>
	public void OnTrg()
	{
		if(mFlag_DetailSetMove)
		{
			return;
		}

		// WebView表示の処理
		if(!string.IsNullOrEmpty(RecommendDataList[mOfs].mWebview))
		{
			// A banner opens only when no web page banner state is already active. The guard is
			// cleared when the banner invokes its AddCallback.
			LLState_WebPageBanner banner = (LocationEntityBase<BackGroundFrame>.getInstance() as BackGroundFrame).getAdditionStateInstance<LLState_WebPageBanner>();
			if(banner == null)
			{
				mFlag_DetailSetMove = true;
				
				BannerList bannerInfo		= new BannerList();
				bannerInfo.SubCategory		= RecommendDataList[mOfs].mWebview;
				LLState_WebPageBanner aLLState_WebPageBanner = new LLState_WebPageBanner(bannerInfo , true);
				aLLState_WebPageBanner.AddCallback += delegate()
				{
					mFlag_DetailSetMove = false;
				};
				BackGroundFrame.additive_state 	= aLLState_WebPageBanner;
			}
		}

		// 詳細への遷移
		else if(RecommendDataList[mOfs].mCharId > 0)
		{
			mFlag_DetailSetMove = true;

			// The coroutine runs on the BackGroundFrame instance, so deactivating this item's
			// GameObject does not stop it.
			LocationEntityBase<BackGroundFrame>.getInstance().StartCoroutine(_selectDetailSet());
		}
	}

	#region 通知

	/// <summary>
	/// 通知
	/// 
	/// </summary>
	private void OnWebViewNotice()
	{
		// Opens the gacha_notice page only when no web page banner state is active. Unlike OnTrg,
		// it sets no tap guard.
		LLState_WebPageBanner banner = (LocationEntityBase<BackGroundFrame>.getInstance() as BackGroundFrame).getAdditionStateInstance<LLState_WebPageBanner>();
		if(banner == null)
		{
			BannerList bannerInfo	= new BannerList();
			bannerInfo.SubCategory	= "gacha_notice" ;
			BackGroundFrame.additive_state = new LLState_WebPageBanner(bannerInfo, false);
		}
	}

	#endregion

	public bool WVButtonCheck()
	{
		// True when a child named grid was found in awakeControll.
		return ((wv_grid) ? true : false);
	}
		
	/// <summary>
	/// Does nothing without the grid or the template. Otherwise it clones btn_0, activates the
	/// clone, moves it under the template's parent, attaches a GachaTopItemWebViewBtn holding
	/// aWebName and sets the Label child's text to aText.
	/// </summary>
	public void WVButtonAdd(string aText, string aWebName)
	{
		if(!WVButtonCheck())
		{
			return;
		}
		if(wv_btn_base == null)
		{
			return;
		}
		
		// The clone is created under the grid's parent first and then moved under the template's
		// parent by SetParent.
		GameObject addBtn = FactoryPrefab.Create(wv_btn_base.gameObject, wv_btn_base.parent.parent.gameObject);
		if(addBtn != null)
		{
			NGUITools.SetActive(addBtn, true);		// ここでオブジェクトが有効になる
			
			UIControllBase.SetParent(addBtn, wv_btn_base.parent);
			
			GachaTopItemWebViewBtn wvBtn = addBtn.AddComponent<GachaTopItemWebViewBtn>();
			if(wvBtn)
			{
				wvBtn.mWVOnWebview	= aWebName;

				LPDNGUI.AddEventTrigger(addBtn, wvBtn, "Event_Select_Btn", "onClick");
			}

			Transform trnsText = addBtn.transform.FindChild("Label");		// InspectorでLabelに変更しています
			if(trnsText != null)
			{
				UILabel uiLabel = trnsText.GetComponent<UILabel>();
				if(uiLabel != null)
				{
					uiLabel.text = aText;
				}
			}
		}
	}

	/// <summary>
	/// Call after the buttons have been added; the grid repositions 0.1 seconds later.
	/// </summary>
	public void WVButtonAlignment()
	{
		if(!WVButtonCheck())
		{
			return;
		}

		// Gridでリサイズするためには少し待機してから「repositionNow」を実施しなければならない
		UIGrid aGrid = wv_grid.gameObject.GetComponent<UIGrid>();
		if(aGrid != null)
		{
			// Each call adds another Timer component to the grid object.
			wv_grid.gameObject.AddComponent<Timer>().WaitForCallback(0.1f,
				delegate
			    {
					aGrid.repositionNow = true;
			    }
			);
		}
	}
}
