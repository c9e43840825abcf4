/*
 * Base component for a page of gacha buttons, with one single-draw button and one multi-draw
 * button. On initialisation it finds the scene's GachaResult, collects each button's sprite, mark
 * sprite and labels, and routes clicks to the virtual OnButtonOnce and OnButtonMoreTimes. SetParam
 * shows each button only when the page data has a matching gacha entry, writes the draw-count
 * label, copies each button's current sprite into its normal state, and then calls the virtual
 * SetButton. Subclasses fill in SetButton, isEnough and the click handlers; here they do nothing.
 */
using System;
using UnityEngine;

public class GachaResultLotteryButton: UIControllBase {

	public enum ButtonSprite
	{
		cmn_btn_lottery_red = 0,
		cmn_btn_lottery_green = 1,
	}

	public enum MarkSprite
	{
		mark_pt_no_charge = 0,
		mark_pt_charge = 1,
		mark_pt_event = 2,
		mark_pt_charge_ticket = 3,
	    mark_pt_silver_ticket = 4,
	}

	protected GachaResult gachaResult = null;

	protected GameObject btn_once;
	protected GameObject btn_more_times;

    protected UILabel Label_btn_once = null;
    protected UILabel Label_btn_more_times = null;
	protected UILabel Label_btn_once_num = null;
	protected UILabel Label_btn_more_times_num = null;

    protected UISprite Sprite_btn_once = null;
    protected UISprite Sprite_btn_more_times = null;

    protected UISprite Sprite_btn_once_mark = null;
   protected UISprite Sprite_btn_more_times_mark = null;

	protected override void awakeControll()
	{

		gachaResult = GameObject.FindObjectOfType<GachaResult>(); // 自分から見て操作を実行した後に呼ばれるための関数

        UIButton once = getWidgetContainer<UIButton>("btn_once");
        if (once)
        {
            btn_once = once.gameObject;
            Sprite_btn_once = btn_once.GetComponent<UISprite>();
            Sprite_btn_once_mark = findMonoBehaviour<UISprite>(btn_once, "mark");
            // The mark and labels are searched under the button; any label not found stays null,
            // and SetParam writes to labels only when they are present.
            Label_btn_once_num = findMonoBehaviour<UILabel>(btn_once, "Label_number");
            Label_btn_once = findMonoBehaviour<UILabel>( btn_once, "Label_buy" );

            AddEventTrigger(once.gameObject, this, "OnButtonOnce", "onClick");
        }

        UIButton more_times = getWidgetContainer<UIButton>("btn_more_times");
        if (more_times)
        {
          btn_more_times = more_times.gameObject;
          Sprite_btn_more_times = btn_more_times.GetComponent<UISprite>();
          Sprite_btn_more_times_mark = findMonoBehaviour<UISprite>(btn_more_times, "mark");
            Label_btn_more_times_num = findMonoBehaviour<UILabel>(btn_more_times, "Label_number");
            Label_btn_more_times = findMonoBehaviour<UILabel>( btn_more_times, "Label_buy" );

          AddEventTrigger(more_times.gameObject, this, "OnButtonMoreTimes", "onClick");
        }
	}

	protected override void startControll()
	{

	}

	protected override void updateControll()
	{

	}

	protected override void destroyControll()
	{

	}

    /// <summary>
    /// ビューのセットをする
    /// </summary>
    /// <param name="flag">表示の真偽</param>
    public void SetView( bool flag ){
        NGUITools.SetActive( this.gameObject, flag );
    }

    /// <summary>
    /// 外部から情報をセットしてる
    /// </summary>
    /// <param name="data"></param>
    public void SetParam(GachaTopMenu.PageData data)
    {
        // Nothing changes without an owner profile or page data, so the buttons keep their
        // previous state.
        UserProfile userProfile = ParameterUserProfile.OwnerProfile;
        if ( userProfile == null )
        {
        	return ;
        }
		
		if ( data == null )
			return;

        // Each button is shown only when its gacha entry exists.
        NGUITools.SetActive(btn_once, data.onceGacha != null);
		if ( data.onceGacha != null )
       	{
			if ( Label_btn_once != null )
			{
				// Example: a dischargeNumber of 10 gives "10回" followed by Define._excute_gacha.
				Label_btn_once.text = string.Format("{0}回{1}", data.onceGacha.dischargeNumber, Define._excute_gacha );
			}
		}
        NGUITools.SetActive(btn_more_times, data.moreGacha != null);
		if ( data.moreGacha != null ) 
        {
			if ( Label_btn_more_times != null )
			{
				Label_btn_more_times.text = string.Format("{0}回{1}", data.moreGacha.dischargeNumber, Define._excute_gacha );
			}
		}

        // For each UIButton on the object, the normal sprite is set to the current spriteName of
        // the sprite it tweens, so its idle look matches what is shown now. A tweenTarget that
        // matches none of the first three falls to the multi-draw base sprite. The comparisons
        // read all four sprite fields, so each must have been found.
        Action<GameObject> loadButtonSprite = (obj)=>{
            foreach ( UIButton button in obj.GetComponents<UIButton>() )
            {
                string imgName = string.Empty;

                if (button.tweenTarget == Sprite_btn_once_mark.gameObject)
                {
                    imgName = Sprite_btn_once_mark.spriteName;
                }
                else if (button.tweenTarget == Sprite_btn_once.gameObject)
                {
                    imgName = Sprite_btn_once.spriteName;
                }
                else if (button.tweenTarget == Sprite_btn_more_times_mark.gameObject)
                {
                    imgName = Sprite_btn_more_times_mark.spriteName;
                }
                else
                {
                    imgName = Sprite_btn_more_times.spriteName;
                }
                button.normalSprite =  imgName;
            }
        };
        
        if (btn_once)
        {
          loadButtonSprite(btn_once);
        }
        if (btn_more_times)
        {
          loadButtonSprite(btn_more_times);
        }

       
		
       // Called last so that subclasses see the visibility and labels already set.
       SetButton ( data ) ;
    }
	
	protected virtual bool isEnough ( GachaSettingData setting ) {
		// The base answer is false; subclasses supply the real check.
		return false ;
	}

    protected virtual void SetButton(GachaTopMenu.PageData data)
    {
    }

    /// <summary>
    /// もう一度ボタンが押された時
    /// </summary>
    protected virtual void OnButtonOnce()
    {
    }

    /// <summary>
    /// さまざまな回数ボタンが押された時
    /// </summary>
    protected virtual void OnButtonMoreTimes()
    {
    }
}
