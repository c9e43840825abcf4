/*
 * Each frame, unless the battle is paused or the character has DowningFlag or StopAttackFlag,
 * fires the first weapon in WeaponList while an AttackTarget is set, calling Reload first when its
 * ReloadTime is above zero.
 */
using UnityEngine;

public class CharacterAIAttack : CharacterAIBase
{
	private const uint DowningFlag		= 4096u;
	private const uint StopAttackFlag	= 128u;

	public override void UpdateMain()
	{
		// ポーズ中なら
		if (BattleSystemManager.IsPause)
		{
			return;
		}

		// ダウン中なら
		if (MasterPlayerCore.CheckChrFlag(DowningFlag))
		{
			return;
		}

		if (MasterPlayerCore.CheckChrFlag(StopAttackFlag))
		{
			return;
		}

		if (MasterPlayerCore.AttackTarget != null)
		{
			WeaponBase weapon = MasterPlayerCore.WeaponList[0];
			if (weapon.ReloadTime > 0f)
			{
				weapon.Reload();
			}

			weapon.Exec(null);

			MasterPlayerCore.CurrentWeapon = weapon;
		}
	}
}
