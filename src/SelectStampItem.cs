using UnityEngine;

/// <summary>
/// One slot of the stamp setting. A tap selects the slot; Stamp is the stamp it holds (null for
/// empty) and shows on the slot's sprite.
/// </summary>
public class SelectStampItem : MonoBehaviour
{
	MstStamp _Stamp;
	bool _IsSelected;
	UISprite _Sprite;

	public MstStamp Stamp
	{
		get { return _Stamp; }
		set
		{
			_Stamp = value;
			if (_Sprite == null)
			{
				_Sprite = GetComponentInChildren<UISprite>(true);
			}
			if (_Sprite == null)
			{
				return;
			}
			if (_Stamp != null)
			{
				NGUITools.SetActive(_Sprite.gameObject, true);
				UtilityUI.SetStamp(_Sprite, _Stamp);
			}
			else
			{
				NGUITools.SetActive(_Sprite.gameObject, false);
			}
		}
	}

	/// <summary>
	/// The selected slot shows its "select" mark.
	/// </summary>
	public bool IsSelected
	{
		get { return _IsSelected; }
		set
		{
			_IsSelected = value;
			Lobby.SetIconSelect(gameObject, _IsSelected, true);
		}
	}

	void OnSelect()
	{
		var setting = LocationEntityBase<Lobby_OtherStampSetting>.getInstance();
		if (setting == null)
		{
			return;
		}
		setting.OnSelectStamp(this);
		IsSelected = true;
	}

	void Awake()
	{
		LPDNGUI.AddEventTrigger(gameObject, this, "OnSelect", "onClick");
	}
}
