/// <summary>
/// Lobby>研究所>改造>パーツEX強化. Shows the part at the next EX level, with the gains over its
/// current one; the EX button spends one level-up item on it.
/// </summary>
public class LabPartsExLevelUp : LabPartsDetail
{
	protected override void UpdateEquipUI(EquipJoin equip, bool buttonOnly = true)
	{
		base.UpdateEquipUI(equip, buttonOnly);
		if (equip == null || equip.mst == null || equip.trn == null || equip.trn.tuningValue >= StatusCalculation.ExLevelLimit)
		{
			return;
		}

		// The next EX level is shown against the current one.
		EquipJoin next = new EquipJoin {
			mst = equip.mst,
			lib = equip.lib,
			trn = new EquipUserData {
				id = equip.trn.id,
				mstId = equip.trn.mstId,
				equipId = equip.trn.equipId,
				level = equip.trn.level,
				LevelMax = equip.trn.LevelMax,
				exp = equip.trn.exp,
				tuningValue = equip.trn.tuningValue + 1,
				locked = equip.trn.locked,
				createDate = equip.trn.createDate,
			},
		};
		UpdateEquipUIParameter(next, equip);
	}

	protected override void OnExLevelUpButtonClick()
	{
		// Without a level-up item there is nothing to spend.
		int itemId = GetLevelUpItemId();
		if (itemId == 0)
		{
			return;
		}
		SingletonByMonoBehaviour<LabEquipParts>.Instance.PartsExLevelUp(CurrentEquip, itemId);
	}
}
