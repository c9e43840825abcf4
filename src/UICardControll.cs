using UnityEngine;

/// <summary>
/// Small machine card: icon, rarity frame, type or rarity mark and the "new" mark, drawn from
/// monsterJoin. A click or long press is sent to the target given by SetButtonMethod, with the card
/// as argument. The card kinds of the other lists build on it.
/// </summary>
public class UICardControll : UIControllBase
{
	public enum SlayerMode
	{
		NONE,
	}

	/// <summary>
	/// Which mark the card shows: the machine's type or its rarity.
	/// </summary>
	public enum OnTypeMode
	{
		Type,
		Rare,
	}

	private MonsterJoin _monsterJoin;
	protected UISprite card_base;
	private UISprite card_frame;
	private UISprite icon_type;
	private UISprite icon_rarity;
	private Transform tf_new;

	private GameObject buttonTarget;	//ボタン押下/長押しをtarget.SendMessageで送る先
	private string clickMethod;			//ボタン押下をtarget.SendMessageで送る関数名
	private string longpressMethod;		//ボタン長押しをtarget.SendMessageで送る関数名

	public MstDefines mstDefines { get { return MstDefinesGetter.GetCommon(); } }

	public MonsterJoin monsterJoin
	{
		get { return _monsterJoin; }
		set
		{
			_monsterJoin = value;
			UpdateMark();
		}
	}

	public bool New
	{
		get { return tf_new ? NGUITools.GetActive(tf_new.gameObject) : false; }
		set { if (tf_new) NGUITools.SetActive(tf_new.gameObject, value); }
	}

	/// <summary>
	/// The asset bundle that holds a card icon and its series mark; every card icon sits in the
	/// menu icon bundle.
	/// </summary>
	public static string GetBundleName(string iconName)
	{
		return UtilityGame.GetIconAsset();
	}

	/// <summary>
	/// Puts spriteName on the sprite of target, and on the buttons of target that tween it, so a
	/// press does not bring the old sprite back. Null clears the sprite.
	/// </summary>
	public static void SetSprite(GameObject target, string spriteName)
	{
		if (target == null)
		{
			return;
		}
		UISprite sprite = target.GetComponent<UISprite>();
		if (sprite != null)
		{
			sprite.spriteName = spriteName;
		}
		foreach (UIButton button in target.GetComponents<UIButton>())
		{
			if (button.tweenTarget == target)
			{
				button.normalSprite = spriteName;
			}
		}
	}

	public void SetButtonMethod(GameObject target, string clickmethod, string longpressmethod)
	{
		buttonTarget = target;
		clickMethod = clickmethod;
		longpressMethod = longpressmethod;
	}

	/// <summary>
	/// Shows the type mark or the rarity mark, and hides the other.
	/// </summary>
	public void setTypeVisible(OnTypeMode mode)
	{
		if (icon_type != null)
		{
			NGUITools.SetActive(icon_type.gameObject, mode == OnTypeMode.Type);
		}
		if (icon_rarity != null)
		{
			NGUITools.SetActive(icon_rarity.gameObject, mode == OnTypeMode.Rare);
		}
	}

	/// <summary>
	/// Draws the icon, frame and marks from monsterJoin. A card without data or master row keeps
	/// what it shows.
	/// </summary>
	public void UpdateMark()
	{
		if (_monsterJoin == null || _monsterJoin.mst == null)
		{
			return;
		}
		MstMonster mst = _monsterJoin.mst;
		if (card_base != null)
		{
			UtilityUI.SetMstMonsterIcon(card_base, mst);
			SetButtonSetting(card_base);
		}
		if (card_frame != null && mstDefines.card_frame_rare_sprite.ContainsKey(mst.rare))
		{
			card_frame.spriteName = mstDefines.card_frame_rare_sprite[mst.rare];
		}
		if (icon_type != null && mstDefines.icon_type_sprite.ContainsKey(mst.type))
		{
			icon_type.spriteName = mstDefines.icon_type_sprite[mst.type];
		}
		if (icon_rarity != null && mstDefines.icon_rarity_sprite.ContainsKey(mst.rare))
		{
			icon_rarity.spriteName = mstDefines.icon_rarity_sprite[mst.rare];
		}
		// Normal machines show their type; the other kinds show their rarity.
		setTypeVisible(mst.IsTypeNormal ? OnTypeMode.Type : OnTypeMode.Rare);
	}

	protected void OnCardClick()
	{
		if (buttonTarget && !string.IsNullOrEmpty(clickMethod))
		{
			buttonTarget.SendMessage(clickMethod, this);
		}
	}

	protected void OnCardLongPress()
	{
		if (buttonTarget && !string.IsNullOrEmpty(longpressMethod))
		{
			buttonTarget.SendMessage(longpressMethod, this);
		}
	}

	protected override void awakeControll()
	{
		card_base	= getWidget<UISprite>("card_base");
		card_frame	= getWidget<UISprite>("card_frame");
		icon_type	= getWidget<UISprite>("icon_type");
		icon_rarity	= getWidget<UISprite>("icon_rarity");
		tf_new		= findTransform("new");
		if (tf_new != null)
			NGUITools.SetActive(tf_new.gameObject, false);

		// Click and long press are forwarded through SendMessage to the target set by
		// SetButtonMethod, with this card as argument.
		AddEventTrigger(gameObject, this, "OnCardClick", "onClick");
		AddEventTrigger(gameObject, this, "OnCardLongPress", "onLongPress");
	}
}
