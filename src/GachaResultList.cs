/*
 * Shows the list of gacha results. The two highest-rarity cards go to large left and right views,
 * and the rest are cloned from a hidden template card into a scrolling grid. On initialisation it
 * finds the scene's GachaResult, wires the back and home buttons, adds and hides the charge,
 * no-charge and event lottery-button pages, and prepares the large views with swipe rotation.
 * CreateList clears earlier cards, fills the views, then runs a coroutine that waits for the grid
 * layout; CreateListFinish turns true once that layout ends. Card presses and the once and
 * more-times buttons are forwarded to GachaResult.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public class GachaResultList : UIControllBase 
{
    private GachaResult gachaResult = null;   //ガチャトップメッセージ送信先
    private GachaResultLotteryButtonCharge page_charge = null;          //ページ切り替え
    private GachaResultLotteryButtonNoCharge page_no_charge = null;             //ページ切り替え
    private GachaResultLotteryButtonEvent page_event = null;             //ページ切り替え

  /// <summary>
  /// 大型表示、左右パネル
  /// </summary>
  private UICardControllBig           card_big_left           = null;
  private UICardControllBig           card_big_right          = null;

  /// <summary>
  /// カードリスト
  /// </summary>
  private List<UICardControll>        cardArray               = new List<UICardControll>();

  /// <summary>
  /// オリジナルのカード
  /// </summary>
  private UnityEngine.Object          card_origin             = null;

  /// <summary>
  /// スクロール
  /// </summary>
  private UIScrollView				  scroll_view				= null;

  /// <summary>
  /// グリッドオフセット
  /// </summary>
  private UIGrid grid           = null;

  /// <summary>
  /// 位置合わせ用フラグ
  /// </summary>
  private bool						  gridRepositionFinish	= false;

  /// <summary>
  /// 作成完了フラグ
  /// </summary>
  private bool                        createListFinish      = false;

  /// <summary>
  /// Lets callers poll until the grid has been laid out; it is false from the start of CreateList
  /// until OnRepositionGrid runs.
  /// </summary>
  public bool CreateListFinish
  {
    get { return createListFinish; }
  }



	protected override void awakeControll()
	{
    gachaResult = GameObject.FindObjectOfType<GachaResult>(); // 自分から見て操作を実行した後に呼ばれるための関数

    // ホームボタン
    UIButton gotoHome = getWidgetContainer<UIButton>("btn_back");
    if (gotoHome)
    {
      // The back press goes straight to GachaResult's OnListBack, not to this component.
      AddEventTrigger(gotoHome.gameObject, gachaResult, "OnListBack", "onClick");
    }

    UIButton home = getWidgetContainer<UIButton>("btn_home");
	if( home != null ){
    	// A lobby event component is added at runtime so that the home press reaches its
    	// OnSelect_Home.
    	APEvent_Lobby evt = home.gameObject.AddComponent<APEvent_Lobby>();
    	AddEventTrigger(home.gameObject, evt, "OnSelect_Home", "onClick");
	}
    
//----------------------------------------------------------
	//ページ切り替え
    Transform page_charge_obj = findTransform("page_charge");
	if( page_charge_obj ){
      page_charge = page_charge_obj.gameObject.AddComponent<GachaResultLotteryButtonCharge>();
      // Every page starts hidden; SetLotteryButton later shows one of them.
      page_charge.SetView(false);
	}
    
    Transform page_no_charge_obj = findTransform("page_no_charge");
	if( page_no_charge_obj ){
      page_no_charge = page_no_charge_obj.gameObject.AddComponent<GachaResultLotteryButtonNoCharge>();
      page_no_charge.SetView(false);
    }

    Transform page_event_obj = findTransform("page_event");
    if (page_event_obj)
    {
      page_event = page_event_obj.gameObject.AddComponent<GachaResultLotteryButtonEvent>();
      page_event.SetView(false);
    }
//----------------------------------------------------------


    //-------------------------------
    //スクロールパネル
    //-------------------------------
    scroll_view = gameObject.GetComponentInChildren<UIScrollView>();

    // スクロールグリッド取得
    grid = gameObject.GetComponentInChildren<UIGrid>();
    // カード
    UIButton card = findMonoBehaviour<UIButton>("card");
    if (card != null) {
    	card_origin = card.gameObject;
    	// The template stays hidden and is only copied by CreateCard.
    	NGUITools.SetActive(card.gameObject, false);
    }
    // 大型表示
    Transform   card_big_left_trans     = findTransform("card_big_left");
    if (card_big_left_trans != null) {
      Transform card_big_obj		= card_big_left_trans.Find("card_big");
      if (card_big_obj != null) {
      this.card_big_left			= card_big_obj.gameObject.AddComponent<UICardControllBig>();
      // Presses on the large card are routed to GachaResult's OnCardBigDetail.
      this.card_big_left.SetButtonMethod(gachaResult.gameObject, "OnCardBigDetail", "OnCardBigDetail");

      //////////////////////////////////
      // 横持ち回転
      //////////////////////////////////
      if ( this.card_big_left != null ) {
        // The rotation component goes on the card_big_left container rather than on the card, and
        // an existing one is reused.
        BRINENEX_SwipeRotation swipe = card_big_left_trans.gameObject.GetComponent<BRINENEX_SwipeRotation>();
        if ( swipe == null ) {
          swipe = card_big_left_trans.gameObject.AddComponent<BRINENEX_SwipeRotation>();
        }
        swipe.speed				= -1f;
        swipe.target_name		= "Y_null";
      }
      }
      
    }
    // 大型表示
    Transform   card_big_right_trans    = findTransform("card_big_right");
    if (card_big_right_trans != null) {
      Transform card_big_obj		= card_big_right_trans.Find("card_big");
      if (card_big_obj != null) {
      this.card_big_right			= card_big_obj.gameObject.AddComponent<UICardControllBig>();
      this.card_big_right.SetButtonMethod(gachaResult.gameObject, "OnCardBigDetail", "OnCardBigDetail");

      //////////////////////////////////
      // 横持ち回転
      //////////////////////////////////
      if ( this.card_big_right != null ) {
        BRINENEX_SwipeRotation swipe = card_big_right_trans.gameObject.GetComponent<BRINENEX_SwipeRotation>();
        if ( swipe == null ) {
          swipe = card_big_right_trans.gameObject.AddComponent<BRINENEX_SwipeRotation>();
        }
        swipe.speed				= -1f;
        swipe.target_name		= "Y_null";
      }
      }
      
    }

  }
  
  public void SetView( bool flag ){
    NGUITools.SetActive(gameObject, flag);
  }


    public void SetLotteryButton(GachaTopMenu.PageData pageData)
    {
        string typeStr = string.Empty;
        switch (typeStr) 
        {
            // Each branch uses all three page components, so all three page objects must have been
            // found in awakeControll.
            case "nocharge":
                page_charge.SetView(false);
                page_no_charge.SetView(true);
                page_event.SetView(false);
                page_no_charge.SetParam ( pageData ) ;
                break;
            case "charge":
                page_charge.SetView(true);
                page_no_charge.SetView(false);
                page_event.SetView(false);
                page_charge.SetParam ( pageData ) ;
                break;
            case "event":
            // Any type string other than "nocharge" and "charge" shows the event page.
            default:
                page_charge.SetView(false);
                page_no_charge.SetView(false);
                page_event.SetView(true);
                page_event.SetParam(pageData);
                break;
        }
    }


    public void ClearItemAll()
    {
       // Nothing is destroyed when the grid is missing or has no children.
       if (grid == null || grid.transform.childCount == 0 )
		   return;

		// Destroy takes effect at the end of the frame. Entries already destroyed compare equal to
		// null through Unity's overloaded equality, so later calls skip them.
		cardArray.ForEach(obj =>{
				if (obj != null) {
					Destroy(obj.gameObject);
				}
		});
    }

    /// <summary>
    /// 一覧追加
    /// </summary>
    /// <param name="resultList"></param>
    public void CreateList( List<GachaResult.ResultData> resultList)
    {
    	ClearItemAll();
    	// Sorts the caller's list in place by rarity, highest first; List.Sort is not stable, so
    	// equal rarities may change places. Example: rarities 2, 5, 3, 5, 1 become 5, 5, 3, 2, 1.
    	resultList.Sort( ( GachaResult.ResultData x, GachaResult.ResultData y ) =>
    	{
    		return y.monsterJoin.mst.rare - x.monsterJoin.mst.rare;
    	});

      createListFinish = false;
    	
		//左右に大きく表示されるカード
		for (int count = 0; count < 2 && count < resultList.Count; count++) {
			if( count == 0 && this.card_big_left != null ){

				// The static guide flag is set whenever a large view receives a card.
				APEvent_PlayerGuide.mUnitGuideResultFlag = true;

				this.card_big_left.monsterJoin = resultList [count].monsterJoin;
			        this.card_big_left.New = resultList [count].newFlag;
      	}
				if (count == 1 && this.card_big_right != null) {

					APEvent_PlayerGuide.mUnitGuideResultFlag = true;

					this.card_big_right.monsterJoin = resultList [count].monsterJoin;
				        this.card_big_right.New = resultList [count].newFlag;
				}
		}
    	
		//3枚目以降のカードを並びに表示する
		for( int count = 2; count < resultList.Count; count++ )
	  	{
				// The remaining results go to the grid, each clone named by its index in the
				// sorted list; in the example the cards are "2", "3" and "4", with rarities 3, 2
				// and 1.
				UICardControll card = CreateCard ();
				if (card != null) {
						SetParent(card.gameObject, grid.gameObject );
						NGUITools.SetActive(card.gameObject, true);
						card.monsterJoin = resultList [count].monsterJoin;
						card.gameObject.name = count.ToString();
						card.New		= resultList[ count ].newFlag;
						cardArray.Add (card);
      		}				
    	}
    	// Starts the layout wait that ends by setting createListFinish.
    	refreshUIPanelStatic();
  	}

    private UICardControll CreateCard()
	{
		// Without a template no card is made, and CreateList skips that result.
		if (card_origin == null)
			return null;

	    GameObject 	newObj 	= Instantiate(card_origin) as GameObject;
	    newObj.layer = gameObject.layer;//原因不明で何故かレイヤーが"UI"ではなく"Default"なので自力で直します
	    UICardControll outObj	= newObj.AddComponent<UICardControll>();
	    // Card presses are routed to GachaResult's OnCardDetail.
	    outObj.SetButtonMethod ( gachaResult.gameObject, "OnCardDetail", "OnCardDetail" );
	    
	    UIDragScrollView scroll	= newObj.GetComponent<UIDragScrollView>();
		if (scroll == null) {
			scroll 	= newObj.AddComponent<UIDragScrollView>();
		}
		// Dragging a card scrolls the list's scroll view.
		scroll.scrollView = scroll_view;
	
		return outObj;
	}


    /// <summary>
    /// パネルのスクロールの有効無効を切り替える
    /// </summary>
    /// <param name="value"></param>
    private void UIPanelStatic(bool value)
    {
    }

    /// <summary>
    /// パネル内の座標を整理する
    /// </summary>
    void UIReposition()
    {
      // ソートしない
      grid.sorting = UIGrid.Sorting.None;
      // 座標位置が終わったかのフラグ
      gridRepositionFinish = false;
      // The callback is replaced on each reposition, so only this component's handler runs.
      grid.onReposition = OnRepositionGrid;
      grid.repositionNow = true;
    }

    /// <summary>
    /// 位置合わせコールバック
    /// </summary>
    void OnRepositionGrid()
    {
      gridRepositionFinish = true;
      // This one callback marks both the layout and the whole list as finished.
      createListFinish	= true;
    }


    /// <summary>
	/// 一覧作成後に強制再描画(?)を行うメソッド
    /// </summary>
    public void refreshUIPanelStatic()
	  {
	    StartCoroutine(RepositionCoroutine());
	  }

	  public IEnumerator RepositionCoroutine()
	  {
      UIPanelStatic(false);
      // Each yield return 0 waits one frame, so the layout request comes a frame after the cards
      // were parented.
      yield return 0;
	    UIReposition();
      yield return 0;
      
      
	    // Polls once per frame until OnRepositionGrid has run.
	    while (gridRepositionFinish == false)
	    {
	      yield return 0;
	    }
	    yield return 0;
	    UIPanelStatic(true);
	    yield break;
	  }

    /// <summary>
    /// もう一度ボタンが押された時
    /// </summary>
    void OnOnceButton()
    {
      // Forwarded by SendMessage to the GachaResult method named OnButtonOnce.
      gachaResult.SendMessage("OnButtonOnce");
    }

    /// <summary>
    /// さまざまな回数ボタンが押された時
    /// </summary>
    void OnMoreTimesButton()
    {
      gachaResult.SendMessage("OnButtonMoreTimes");
    }

    public void UpdateButton(){
		if( page_no_charge ){ 
			// Only the no-charge page is refreshed, and it is passed null.
			page_no_charge.UpdateButton(null); 
		}
	}

    protected override void startControll()
	{
		
	}

    protected override void updateControll()  
	  {

    }

		/// <summary>
		/// キャラモデルを削除する
		/// </summary>
		public void RemoveCharaModel()
		{
			// Passes the removal on to each large view that exists.
			if( card_big_left != null )
			{
				card_big_left.RemoveCharaModel();
			}
			
			if( card_big_right != null )
			{
				card_big_right.RemoveCharaModel();
			}
		}

    protected override void destroyControll()
	{

	}

    /// <summary>
    /// 有効化
    /// </summary>
    private void OnEnable()
    {
    }
}
