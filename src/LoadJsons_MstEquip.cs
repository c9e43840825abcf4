/*
 * Equipment master data loaded through the default loader. caption and effect_explain_text are
 * computed on first read and cached, but an empty result is recomputed on every read.
 */
using System;
using LitJson;
using UnityEngine;

public class LoadJsons_MstEquip : ILoadJsonUserDefault<MstEquip>
{
}

[System.Serializable]
public class MstEquip : ISalebleItem
{
	public string equip_name;
	public int equip_rare;
	public int equip_level_max;
	public int equip_material_exp;
	public string equip_effect_type_name;
	public string equip_icon_name;
	public int equip_library_id;
	public int equip_character_id;
	public int equipType;

	private string _caption;
	private string _effect_explain_text;

	/// <summary>
	/// 表示用テキスト(説明)
	/// </summary>
	public string caption
	{
		get
		{
			if (string.IsNullOrEmpty(_caption))
			{
				_caption = CreateCaptionText();
			}
			return _caption;
		}
	}
	private string CreateCaptionText()
	{
		// Looks up the card explanation by this item's index; a missing entry gives an empty
		// caption.
		return CardExplaineGetter.GetCardExplaine(this.index);
	}

	/// <summary>
	/// 表示用テキスト(効果)
	/// </summary>
	public string effect_explain_text
	{
		get
		{
			if (string.IsNullOrEmpty(_effect_explain_text))
			{
				_effect_explain_text = CreateEffectExplainText();
			}
			return _effect_explain_text;
		}
	}
	private string CreateEffectExplainText()
	{
		// Always empty, so the getter calls this again on every read.
		return string.Empty;
	}

}

public class MstEquipGetter: ISettingGetter<MstEquip>
{
}
