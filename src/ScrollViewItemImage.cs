/*
 * A scroll-view item that shows only a card image: on initialisation it disables its buttons,
 * button-scale effects and alternating display, hides the type, rarity and label widgets, and
 * keeps the "card_base" sprite. The Set overloads and EnabledBase then change that sprite, and do
 * nothing while it is unset.
 */
using UnityEngine;

public class ScrollViewItemImage : UIControllBase
{
    protected UISprite spr_base;
    
    public bool EnabledBase 
    {
        get{ return null != spr_base && spr_base.enabled; }
        set{ if ( null != spr_base ){ spr_base.enabled = value; } }
    }

    // Set sprite
    public void Set( string spriteName )
    {
        if ( null == spr_base ){ return; }
        
        // Unlike the two-argument overload, no atlas is assigned here; UICardControll.SetSprite
        // gets the sprite's GameObject and the name.
        UICardControll.SetSprite(spr_base.gameObject, spriteName);
    }
    
    public void Set(UIAtlas atlas, string spriteName)
    {
        if ( null == spr_base ){ return; }
        
        // The atlas is assigned before the name so the name refers to the given atlas.
        spr_base.atlas = atlas;
        spr_base.spriteName = spriteName;
    }
    
	/// <summary>
	/// widget表示・非表示
	/// </summary>
	public void SetWidgetEnable<T>(string itemname, bool isenable)
		where T : UIWidget
	{
		// オブジェクト取得
		T target = this.getWidget<T>(itemname);
		
		// A widget that isn't found is silently skipped.
		if ( target != null )
		{
			target.enabled = isenable;
		}
	}

	// objectの初期化
	protected override void awakeControll()
	{
		// ボタン類は殺しておく（本当は親で上手く立ち回ってやるべきです）
		UIButton[] btn = gameObject.GetComponentsInChildren<UIButton>();
		// GetComponentsInChildren also searches this item's own GameObject, so its buttons are
		// disabled as well.
		if (btn != null)
		{
			foreach (UIButton b in btn)
			{
				b.enabled = false;
			}
		}

		// ボタン類は殺しておく（本当は親で上手く立ち回ってやるべきです）
		UIButtonScale[] btnScale = gameObject.GetComponentsInChildren<UIButtonScale>();
		if (btnScale != null)
		{
			foreach (UIButtonScale b in btnScale)
			{
				b.enabled = false;
			}
		}

		BRINENEX_DisplayAlternately displayAlternately = gameObject.GetComponent<BRINENEX_DisplayAlternately>();
		if ( displayAlternately != null )
		{
			displayAlternately.enabled = false;
		}
		
		// Until this runs, spr_base is null, so the Set methods and EnabledBase do nothing.
		this.spr_base = this.gameObject.transform.FindChild( "card_base" ).GetComponent<UISprite>();
			
		// 非表示
		this.SetWidgetEnable<UISprite>("type", false);
		this.SetWidgetEnable<UISprite>("type_base", false);
		this.SetWidgetEnable<UISprite>("rare", false);
		this.SetWidgetEnable<UILabel>("Label", false);
	}
}
