/*
 * Supplies the animation name pattern, numbered from the character's current weapon level.
 */
using System;

using UnityEngine;

/// <summary>
/// Character motion controller.
/// </summary>
[Serializable]
public class CharacterMotionController : MotionController<CharacterCore>
{
    /// <summary>
    /// Animation用(3段目の数値が1からになっています）
    /// </summary>
    public override string Replacement
    {
        get
        {
            // Weapon Level 2 gives "{0}_Lv3"; with no target or weapon, the pattern is Lv1.
            if (Target == null || Target.CurrentWeapon == null)
            {
                return "{0}_Lv1";
            }
            return "{0}_Lv" + (Target.CurrentWeapon.Level + 1);
        }
    }
}
