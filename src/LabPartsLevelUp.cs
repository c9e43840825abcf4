/// <summary>
/// Lobby>研究所>改造>パーツ強化. Shows the part at the next level, with the gains over its
/// current level; the level-up button runs the level up.
/// </summary>
public class LabPartsLevelUp : LabPartsDetail
{
	protected override void UpdateEquipUI(EquipJoin equip, bool buttonOnly = true)
	{
		base.UpdateEquipUI(equip, buttonOnly);
		if (equip == null || equip.mst == null || equip.trn == null || equip.trn.level >= equip.trn.LevelMax)
		{
			return;
		}

		// The next level is shown against the current one.
		EquipJoin next = new EquipJoin {
			mst = equip.mst,
			lib = equip.lib,
			trn = new EquipUserData {
				id = equip.trn.id,
				mstId = equip.trn.mstId,
				equipId = equip.trn.equipId,
				level = equip.trn.level + 1,
				LevelMax = equip.trn.LevelMax,
				exp = equip.trn.exp,
				tuningValue = equip.trn.tuningValue,
				locked = equip.trn.locked,
				createDate = equip.trn.createDate,
			},
		};
		UpdateEquipUIParameter(next, equip);
	}

	protected override void OnLevelUpButtonClick()
	{
		SingletonByMonoBehaviour<LabEquipParts>.Instance.PartsLevelUp(CurrentEquip);
	}
}
