using System.Collections.Generic;

/// <summary>
/// エンチャントマスター. Range is the reach around the owner (-1 for no reach check), EffectName
/// the particle shown while it works and EfficacyList the effects it gives.
/// </summary>
[System.Serializable]
public class MstEnchant : ISetting
{
	public float Range { get; set; }
	public string EffectName { get; set; }
	public List<EnchantEfficacy> EfficacyList { get; set; }
}
