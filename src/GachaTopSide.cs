using UnityEngine;

/// <summary>
/// One side banner of the gacha list. A tap selects it and opens its enclosure in the main panel;
/// the swipe on the main panel moves the selection to the banner before or after the selected one.
/// </summary>
public class GachaTopSide : UIControllBase
{
	GachaTopMenu _TopMenu;
	GachaEnclosureData _Data;
	UISprite _Banner;
	bool _Selected;

	public GachaTopMenu TopMenu
	{
		get { return _TopMenu; }
		set { _TopMenu = value; }
	}

	public GachaEnclosureData Data
	{
		get { return _Data; }
		set { _Data = value; }
	}

	/// <summary>
	/// The selected banner shows its "select" mark.
	/// </summary>
	public bool Selected
	{
		get { return _Selected; }
		set
		{
			_Selected = value;
			Lobby.SetIconSelect(gameObject, _Selected, true);
		}
	}

	/// <summary>
	/// The banner's size on screen; the side list scrolls by it.
	/// </summary>
	public Vector2 Size
	{
		get
		{
			UIWidget widget = GetComponent<UIWidget>();
			if (widget == null) widget = GetComponentInChildren<UIWidget>(true);
			return widget == null ? Vector2.zero : new Vector2(widget.width, widget.height);
		}
	}

	/// <summary>
	/// Loads the side banner image of Data and binds the tap.
	/// </summary>
	public void Initialize()
	{
		_Banner = gameObject.GetComponentInChildren<UISprite>(true);
		if (_Banner != null && _Data != null)
		{
			LocationEntityBase<Lobby_Gasha>.getInstance().StartCoroutine(SetBannerCoroutine());
		}
		AddEventTrigger(gameObject, this, "OnClickSide", "onClick");
	}

	public void OnButtonLeft()
	{
		SelectNeighbour(-1);
	}

	public void OnButtonRight()
	{
		SelectNeighbour(1);
	}

	void OnClickSide()
	{
		Select(this);
	}

	/// <summary>
	/// Selects the banner step places from the selected one, in list order; the ends do not wrap.
	/// </summary>
	void SelectNeighbour(int step)
	{
		GachaTopSide[] sides = transform.parent.GetComponentsInChildren<GachaTopSide>();
		int current = System.Array.FindIndex(sides, s => s.Selected);
		if (current < 0)
		{
			current = System.Array.IndexOf(sides, this);
		}
		int next = current + step;
		if (next < 0 || sides.Length <= next)
		{
			return;
		}
		Select(sides[next]);
	}

	void Select(GachaTopSide target)
	{
		if (target.Selected || _TopMenu == null)
		{
			return;
		}
		foreach (var side in transform.parent.GetComponentsInChildren<GachaTopSide>())
		{
			side.Selected = side == target;
		}
		_TopMenu.OnClickSideGacha(target.Data);
	}

	System.Collections.IEnumerator SetBannerCoroutine()
	{
		FactoryAssetFromAssetBundle<UIAtlas> loader = new FactoryAssetFromAssetBundle<UIAtlas>();
		LocationEntityBase<BackGroundFrame>.getInstance().StartCoroutine(loader.loadAsync(_Data.AssetBundleName, _Data.SideBannerAtlas, false, false));

		while (!loader.isLoaded)
		{
			yield return 0;
		}

		_Banner.atlas = loader.LoadAsyncResult;
		_Banner.spriteName = _Data.SideBannerImage;
	}
}
