/*
 * Shows one present-box entry: a name, a count, an icon, an acquisition note and dates taken from
 * a PresentBoxData. viewRecieved chooses the mode. With 0, the row shows a receive deadline and a
 * working receive button. With any other value, it shows the date received and hides the button.
 * awakeControll finds the widgets by child name, startControll sets the button and the mode
 * labels, and SetPresetnBoxData fills in the content. The static members wrap two dictionaries
 * held by the Lobby_PresentBox singleton, so every row and caller shares the same selection and
 * filter sets.
 */
using UnityEngine;
using System.Collections.Generic;
public class PresentListItem : UIControllBase
{

	[SerializeField]
	protected GameObject btn_release;
	[SerializeField]
	protected GameObject btn_select;
	[SerializeField]
	protected UILabel Label_num;
	[SerializeField]
	protected UILabel Label_present_name;
	[SerializeField]
	protected UILabel Label_receiving;
	[SerializeField]
	protected UILabel Label_receiving_limit;
	[SerializeField]
	protected UILabel Label_acquisition;
	[SerializeField]
	protected UILabel Label_text_receiving;
	//------------------
	//icon
	//------------------
	[SerializeField]
	protected Transform icon;

	[SerializeField]
	protected UICardControll uiCardControll;

	public PanelVertexLimitet panelVertex;

    /// <summary>
    /// 受け取った物と受取期限が着ている物
    /// </summary>
    public int viewRecieved;	// 0:受取期限が切れたのを含んでいない 1:受け取った

	[SerializeField]
	private PresentBoxData _presentBoxData;

	#region property
    /// <summary>
    /// Each access goes through the singleton instance, so these always refer to the dictionaries
    /// currently held by Lobby_PresentBox.
    /// </summary>
    static Dictionary<string, PresentBoxData> selectPresentBoxData
    {
        get{ return LocationEntityBase<Lobby_PresentBox>.getInstance().selectPresentBoxData; }
    }
    static Dictionary<string, PresentBoxData> filterPresentBoxData
    {
        get { return LocationEntityBase<Lobby_PresentBox>.getInstance().filterPresentBoxData; }
    }
	#endregion
	/// <summary>
	/// Wired only for rows in mode 0. The PresentBox is found by searching the scene on each click,
	/// and nothing happens, not even the sound, until data has been bound.
	/// </summary>
	private void OnReceiptPresent()
	{
		PresentBox prezentbox = FindObjectOfType<PresentBox>();
		if(_presentBoxData != null)
		{
			SystemBase<AudioManager2>.Instance.ReqSE( "SYS_ENTER", null );
			prezentbox.ReceiptPresent(_presentBoxData);
		}
	}

	private void OnSelectPresent()
    {
	}

	#region listapi

    //choose
    public static Dictionary<string, PresentBoxData> GetSelectPrezentBox()
    {
        return selectPresentBoxData;
    }

    public static void ReleaseSelectPrezentBox()
    {
        // Clears the shared dictionary for all rows, not just this one.
        selectPresentBoxData.Clear();
    }

    public void ReleaseSelected()
    {
    }

    //filter

    public static void AddFilterPrezentBox(string name, PresentBoxData data)
    {
        // A duplicate key is ignored, so the first data added under a name stays in place.
        if (!filterPresentBoxData.ContainsKey(name))
        {
            filterPresentBoxData.Add(name, data);
        }
    }

    public static Dictionary<string, PresentBoxData> GetFilterPrezentBox()
    {
        return filterPresentBoxData;
    }

    public static void ReleaseFilterPrezentBox()
    {
        filterPresentBoxData.Clear();
    }
	#endregion

	#region original Function
	private bool IsViewRecieved( int r )
	{
		return viewRecieved == r;
	}

	/// <summary>
	/// Returns true whenever data is given, even when there is no icon to build into. After the
	/// thumbnail and frame are created, only the first collider found under the icon is destroyed.
	/// </summary>
	public bool CreateIcon(PresentBoxData aPData)
	{
		if(aPData != null)
		{
			if(icon != null)
			{
				aPData.FactoryThumbnailAndFrame(icon.gameObject);
				
				Collider collider = icon.GetComponentInChildren<Collider>();
				Destroy(collider);
			}
			
			return true;
		}
		
		return false;
	}
	
	public bool DeleteIcon()
	{
		if(icon != null)
		{
			// GetComponentsInChildren includes the icon itself and inactive objects are skipped.
			// Any object whose name contains "UI" (case-sensitive) is destroyed along with its
			// children.
			Transform[] transforms = icon.GetComponentsInChildren<Transform>() as Transform[];
			foreach(Transform transform in transforms)
			{
				if(transform.name.Contains("UI"))
				{
					GameObject.Destroy(transform.gameObject);
				}
			}
			
			return true;
		}
		
		return false;
	}

	public void SetPresetnBoxData(PresentBoxData presentdata)
	{
        _presentBoxData = presentdata;

        if (null != icon)
		{
			// Disables the UIButtons on the icon's parent so the icon area does not respond as a
			// button.
			UIButton[] buttons = icon.parent.GetComponents<UIButton>() as UIButton[];
			foreach (UIButton btn in buttons)
			{
				btn.enabled = false;
			}
            
			presentdata.SetSpriteIcon(icon.gameObject);
		}
		
		// Only present[0] sets the name and count; an empty or null present array leaves both
		// labels unchanged.
		if(_presentBoxData.present != null && 0 < _presentBoxData.present.Length)
		{
			switch ((PrizeData.prize_type)_presentBoxData.present[0].category)
			{
			case PrizeData.prize_type.CATEGORY_INVENTORY:
			case PrizeData.prize_type.CATEGORY_HUGE_ZOID:
				// Unit-type rewards look the monster up by its itemId as a string. A nonzero
				// monster.type removes the alternating display from the card and fixes it to the
				// rare mode.
				MstMonster monster = ISettingGetter<LitJson.JsonData, MstMonster>.table(_presentBoxData.present[0].itemId.ToString());
				Label_present_name.text = monster.name;
				// Counted categories show a multiplier, for example a count of 5 shows "x5", while
				// the point, money and later cases below show the bare "5".
				Label_num.text = string.Format("x{0}",_presentBoxData.present[0].count);
				//---------------------
				//ユニットは青レア表示にする
				if(monster.type != 0)
				{
					if(icon.gameObject!= null)
					{
						var instanceCard = icon.gameObject.GetComponentInChildren<UICardControll>();
						
						if(instanceCard != null)
						{
							var disp =  instanceCard.gameObject.GetComponent<BRINENEX_DisplayAlternately>();
							if(disp != null) Destroy(disp);
							instanceCard.setTypeVisible(UICardControll.OnTypeMode.Rare);
						}
					}
				}
				break;

			case PrizeData.prize_type.CATEGORY_EQUIPMENT:
				Label_present_name.text = string.Format("{0}", presentdata.getMstItem<WeaponStatus>().Name);
				Label_num.text = string.Format("x{0}",_presentBoxData.present[0].count);
				break;
			case PrizeData.prize_type.CATEGORY_ITEM:
				Label_present_name.text = string.Format("{0}", presentdata.getMstItem<MstItem>().name);
				Label_num.text = string.Format("x{0}",_presentBoxData.present[0].count);
                if (uiCardControll != null)
				{
					// Cases other than unit rewards hide the card control and keep only the sprite
					// icon.
					NGUITools.SetActive(uiCardControll.gameObject, false);
				}
				break;
			case PrizeData.prize_type.CATEGORY_EVOLUTION_MATERIAL:
				Label_present_name.text = string.Format("{0}", presentdata.getMstItem<MstEvolutionMaterial>().name);
				Label_num.text = string.Format("x{0}",_presentBoxData.present[0].count);
                if (uiCardControll != null)
				{
					NGUITools.SetActive(uiCardControll.gameObject, false);
				}
				break;
			case PrizeData.prize_type.CATEGORY_PAIDPOINT: 
			case PrizeData.prize_type.CATEGORY_FREEPOINT: 
				Label_present_name.text = string.Format("{0}", presentdata.getMstItem<MstItem>().name);
				Label_num.text = string.Format("{0}",_presentBoxData.present[0].count);
				if (uiCardControll != null)
				{
					NGUITools.SetActive(uiCardControll.gameObject, false);
				}
				break;
			case PrizeData.prize_type.CATEGORY_MONEY: 
				Label_present_name.text = string.Format("{0}", presentdata.getMstItem<MstItem>().name);
				Label_num.text = string.Format("{0}",_presentBoxData.present[0].count);
				if (uiCardControll != null)
				{
					NGUITools.SetActive(uiCardControll.gameObject, false);
				}
				break;
			case PrizeData.prize_type.CATEGORY_FRIENDPOINT: 
				Label_present_name.text = string.Format("{0}", presentdata.getMstItem<MstItem>().name);
				Label_num.text = string.Format("{0}",_presentBoxData.present[0].count);
				if (uiCardControll != null)
				{
					NGUITools.SetActive(uiCardControll.gameObject, false);
				}
				break;
			case PrizeData.prize_type.CATEGORY_SPIRIT :
				Label_present_name.text = string.Format("{0}", presentdata.getMstItem<MstItem>().name);
				Label_num.text = string.Format("{0}",_presentBoxData.present[0].count);
				if (uiCardControll != null)
				{
					NGUITools.SetActive(uiCardControll.gameObject, false);
				}
				break;
			case PrizeData.prize_type.CATEGORY_SUBPILOT:
				Label_present_name.text = string.Format("{0}", presentdata.getMstItem<MstSubPilot>().name);
				Label_num.text = string.Format("{0}",_presentBoxData.present[0].count);
				if (uiCardControll != null)
				{
					NGUITools.SetActive(uiCardControll.gameObject, false);
				}
				break;
			case PrizeData.prize_type.CATEGORY_TITLE:
				Label_present_name.text = string.Format("{0}", presentdata.getMstItem<MstTitle>().name);
				Label_num.text = string.Format("{0}",_presentBoxData.present[0].count);
				if (uiCardControll != null)
				{
					NGUITools.SetActive(uiCardControll.gameObject, false);
				}
				break;
			case PrizeData.prize_type.CATEGORY_SKIN:
				Label_present_name.text = string.Format("{0}", presentdata.getMstItem<MstSkin>().name);
				Label_num.text = string.Format("{0}",_presentBoxData.present[0].count);
				if (uiCardControll != null)
				{
					NGUITools.SetActive(uiCardControll.gameObject, false);
				}
				break;
			case PrizeData.prize_type.CATEGORY_STAMP :
				Label_present_name.text = string.Format("{0}", presentdata.getMstItem<MstStamp>().name);
				Label_num.text = string.Format("{0}",_presentBoxData.present[0].count);
				if (uiCardControll != null)
				{
					NGUITools.SetActive(uiCardControll.gameObject, false);
				}
				break;
			}
		}

		// The marker ":Missing" is shown as an empty label; any other param is shown as it is.
		Label_acquisition.text =  (_presentBoxData.param != ":Missing") ?_presentBoxData.param  :string.Empty;
		// Times are converted to Japan time and shown as month, day and 24-hour time, so 5 March
		// 09:07 becomes "3月5日 09:07".
		Label_receiving.text = _presentBoxData.createDate.GetJstTime().ToString("M月d日 HH:mm");


		// Mode 0 shows the receive deadline; other modes show when the present was received.
		if(IsViewRecieved(0))
		{
			Label_receiving_limit.text = _presentBoxData.receiveLimitDate.GetJstTime().ToString("M月d日 HH:mm");
		}
		else{

			Label_receiving_limit.text = _presentBoxData.receiveDate.GetJstTime().ToString("M月d日 HH:mm");
		}
		
	}
	
	#endregion

    protected override void awakeControll()
	{
		// These lookups overwrite any values assigned in the inspector with widgets found by child
		// name.
		Label_num = getWidget<UILabel>("num");
		Label_present_name = getWidget<UILabel>("present_name");
		Label_receiving = getWidget<UILabel>("receiving");
		Label_acquisition = getWidget<UILabel>("acquisition");
		Label_text_receiving = getWidget<UILabel>("Label_receiving");
		icon = findTransform("icon");
        // The limit label is the "term_date" child of the "term" widget, whose own text is set in
        // startControll.
        Label_receiving_limit = getWidget<UILabel>("term").transform.FindChild("term_date").GetComponent<UILabel>();
		// Removes the BoxCollider from the icon's parent, so the icon area does not take clicks.
		icon.parent.RemoveComponent<BoxCollider>();
	}

    protected override void startControll()
	{
        Transform trnsfrm = getWidgetContainerTransform<UIButton>("btn_release");
        if (trnsfrm)
        {
            btn_release = trnsfrm.gameObject;
            // viewRecieved is read here once, so it must be set before startControll runs;
            // changing it later does not rewire or show the button.
            if (IsViewRecieved(0))
            {
                AddEventTrigger(btn_release, this, "OnReceiptPresent", "onClick");
            }
            else
            {
                btn_release.SetActive(false);
            }
        }

		// The fixed captions are "取得日" (date obtained) and, depending on mode, "受取期限" (receive
		// deadline) or "受取日" (date received).
		Label_text_receiving.text = "取得日";
        UILabel term = getWidget<UILabel>("term");
		if(IsViewRecieved(0))
		{
            term.text = "受取期限";
		}
		else
		{
            term.text = "受取日";
		}


	}

    protected override void updateControll()
    {

    }

    protected override void destroyControll()
	{

    }
}
