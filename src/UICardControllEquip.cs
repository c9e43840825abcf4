using UnityEngine;

/// <summary>
/// Part icon of the part lists. With FrameChangeType ShowTelmerioEquip, the parts the shown machine
/// wears carry the "equip" mark; All shows every part alike.
/// </summary>
public class UICardControllEquip : UICardControll
{
	public enum IconFrameChangeType
	{
		All,
		ShowTelmerioEquip,
	}

	private EquipJoin _equipJoin;
	private IconFrameChangeType _FrameChangeType = IconFrameChangeType.All;

	public EquipJoin equipJoin
	{
		get { return _equipJoin; }
		set
		{
			_equipJoin = value;
			if (card_base != null && _equipJoin != null && _equipJoin.mst != null)
			{
				UtilityUI.SetPartsIcon(card_base, _equipJoin.mst);
			}
			UpdateEquipMark();
		}
	}

	public IconFrameChangeType FrameChangeType
	{
		get { return _FrameChangeType; }
		set
		{
			_FrameChangeType = value;
			UpdateEquipMark();
		}
	}

	void UpdateEquipMark()
	{
		Transform mark = findTransform("equip");
		if (mark == null)
		{
			return;
		}
		bool equipped = _FrameChangeType == IconFrameChangeType.ShowTelmerioEquip
			&& SingletonByMonoBehaviour<LobbyCharacterManager>.HasInstance()
			&& SingletonByMonoBehaviour<LobbyCharacterManager>.Instance.ShowChar != null
			&& SingletonByMonoBehaviour<LobbyCharacterManager>.Instance.ShowChar.IsEquippedParts(_equipJoin);
		NGUITools.SetActive(mark.gameObject, equipped);
	}
}
