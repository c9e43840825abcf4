/*
 * A UI controller that gathers references to five catalog entry objects and, for each, a notice
 * object and the first UILabel under it, one handler per object, each taking a telegram argument.
 * A per-frame state machine stays in the loading state until all five entry objects are set, then
 * advances. OnEnable resets that state, registers a static Instance if none exists, and fills a
 * pilot icon and two parts icons under a "chara" child. OnCombineCampaign lays out the grid stored
 * by Attach_Grid and moves to the waiting state. Instance is cleared when the controller is
 * destroyed.
 */
using System.Collections.Generic;
using UnityEngine;
using SRF;

public class OtherCatalogTop : UIControllBase
{
	private enum STATE_enum
	{
		STATE_LOAD_ASSAT, 
		STATE_SET_OBJECT, 
		STATE_WAIT_USER, 
		STATE_END
	}

	public static OtherCatalogTop Instance { get; private set; }

	public UISprite bgBase { get; private set; }

	/// <summary>
	/// True only when all five entry objects are set; the notice objects and labels are not part of
	/// this check.
	/// </summary>
	public bool IsLoadEnd
	{
		get
		{
			return this.object_Telmerio != null
				&& this.object_Parts != null
				&& this.object_Telmerio_B != null
				&& this.object_Caracter != null
				&& this.object_UpMaterial != null;
		}
	}

	public GameObject object_Telmerio { get; private set; }

	public GameObject object_Parts { get; private set; }

	public GameObject object_Telmerio_B { get; private set; }

	public GameObject object_Caracter { get; private set; }

	public GameObject object_UpMaterial { get; private set; }

	public GameObject notice_Telmerio { get; private set; }

	public GameObject notice_Parts { get; private set; }

	public GameObject notice_Telmerio_B { get; private set; }

	public GameObject notice_Caracter { get; private set; }

	public GameObject notice_UpMaterial { get; private set; }

	public UILabel label_Telmerio { get; private set; }

	public UILabel label_Parts { get; private set; }

	public UILabel label_Telmerio_B { get; private set; }

	public UILabel label_Caracter { get; private set; }

	public UILabel label_UpMaterial { get; private set; }

	/// <summary>
	/// Reset to the loading state on every enable, advanced to STATE_SET_OBJECT by updateControll,
	/// and set to STATE_WAIT_USER only by OnCombineCampaign; nothing shown sets STATE_END.
	/// </summary>
	private OtherCatalogTop.STATE_enum m_state;

	private UIGrid m_GridObj;

	private void Attach_Grid(VALVORIASendMessageTelegram arg)
	{
		Debug.Log("Attach_Grid");
		// GetComponentInChildren searches this object and its descendants and returns null when
		// none is found; OnCombineCampaign calls Reposition on the result, so this handler has to
		// run before it.
		this.m_GridObj = arg.gameObject.GetComponentInChildren<UIGrid>();
	}

	private void Attach_Item_Telmerio(VALVORIASendMessageTelegram arg)
	{
		this.object_Telmerio = arg.gameObject;
	}

	private void Attach_Count_Telmerio(VALVORIASendMessageTelegram arg)
	{
		this.notice_Telmerio = arg.gameObject;
		// The label is the first UILabel found in the notice object's hierarchy; the other Count
		// handlers follow the same pattern for their own entries.
		this.label_Telmerio = arg.gameObject.GetComponentInChildren<UILabel>();
	}

	private void Attach_Item_Parts(VALVORIASendMessageTelegram arg)
	{
		this.object_Parts = arg.gameObject;
	}

	private void Attach_Count_Parts(VALVORIASendMessageTelegram arg)
	{
		this.notice_Parts = arg.gameObject;
		this.label_Parts = arg.gameObject.GetComponentInChildren<UILabel>();
	}

	private void Attach_Item_Telmerio_B(VALVORIASendMessageTelegram arg)
	{
		this.object_Telmerio_B = arg.gameObject;
	}

	private void Attach_Count_Telmerio_B(VALVORIASendMessageTelegram arg)
	{
		this.notice_Telmerio_B = arg.gameObject;
		this.label_Telmerio_B = arg.gameObject.GetComponentInChildren<UILabel>();
	}

	private void Attach_Item_Caracter(VALVORIASendMessageTelegram arg)
	{
		this.object_Caracter = arg.gameObject;
	}

	private void Attach_Count_Caracter(VALVORIASendMessageTelegram arg)
	{
		this.notice_Caracter = arg.gameObject;
		this.label_Caracter = arg.gameObject.GetComponentInChildren<UILabel>();
	}

	private void Attach_Item_UpMaterial(VALVORIASendMessageTelegram arg)
	{
		this.object_UpMaterial = arg.gameObject;
	}

	private void Attach_Count_UpMaterial(VALVORIASendMessageTelegram arg)
	{
		this.notice_UpMaterial = arg.gameObject;
		this.label_UpMaterial = arg.gameObject.GetComponentInChildren<UILabel>(); 
	}

	private void OnEnable()
	{
		// Because the entry references survive a disable, a re-enabled screen that already has all
		// five passes the IsLoadEnd check on its next update.
		this.m_state = OtherCatalogTop.STATE_enum.STATE_LOAD_ASSAT;
		// An existing Instance is kept here, but startControll later overwrites it
		// unconditionally.
		if (Instance == null)
		{
			Instance = this;
		}

		Transform _chara = this.Find( "chara");
		if ( _chara != null)
		{
			string _pilot = "11";
			// The same pilot id feeds the main icon and both parts icons, which differ only in the
			// final argument, 1 or 2.
			UtilityUI.SetMstPilotIcon( _chara.GetComponent<UISprite>(), _pilot, 1);

			Transform _chara_parts = _chara.Find( "chara_parts");
			Transform _chara_parts_02 = _chara.Find( "chara_parts_02");
			// Both parts icons are set only when both children exist; if either is missing,
			// neither is set.
			if( _chara_parts != null && _chara_parts_02 != null)
			{
				UtilityUI.SetMstPilotPartsIcon( _chara_parts.GetComponent< UISprite>(), _pilot, 1);
				UtilityUI.SetMstPilotPartsIcon( _chara_parts_02.GetComponent< UISprite>(), _pilot, 2);
			}
		}
	}

	private void OnCombineCampaign(List<userTitleList> value)
	{
		// The list argument plays no part; the call re-lays out the grid and jumps to
		// STATE_WAIT_USER from whatever state it was in.
		this.m_GridObj.Reposition();
		this.m_state = OtherCatalogTop.STATE_enum.STATE_WAIT_USER;
	}

	protected override void awakeControll()
	{
		this.bgBase = base.getWidget<UISprite>("bg_base");
	}

	protected override void startControll()
	{
		Instance = this;
	}

	protected override void updateControll()
	{
		switch (this.m_state)
		{
		case OtherCatalogTop.STATE_enum.STATE_LOAD_ASSAT:
			if (this.IsLoadEnd)
			{
				this.m_state = OtherCatalogTop.STATE_enum.STATE_SET_OBJECT;
			}
			break;
		// STATE_SET_OBJECT and STATE_WAIT_USER do no per-frame work.
		case OtherCatalogTop.STATE_enum.STATE_SET_OBJECT:
			break;
		case OtherCatalogTop.STATE_enum.STATE_WAIT_USER:
			break;
		}
	}

	protected override void destroyControll()
	{
		Instance = null;
	}
}
