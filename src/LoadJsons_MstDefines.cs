/*
 * Lookup for MstDefines entries whose many definition columns arrive as "key=value|key=value"
 * strings. The first time an index is requested, Get parses each such string into a typed
 * dictionary, sets parsed and stores the entry back in data. Later calls return the cached
 * dictionaries. The private parsers differ only in key and value types; each splits on '|', then
 * on '=', and trims both sides.
 */
using System.Collections.Generic;
using System.Linq;

public class LoadJsons_MstDefines : ILoadJsonUserDefault<MstDefines>
{
	public static readonly char DELIMITER_CONTENT	= '|';
	public static readonly char DELIMITER_KEYVALUE	= '=';

	public override MstDefines Get(string index)
	{
		// A missing key logs an error and returns null, so callers must handle null.
		if (!this.data.ContainsKey(index))
		{
			Debug.LogError("missing key of MstDefine at {0}", index);
			return null;
		}

		var mstDefine = this.data[index];
		// parsed is set only after every column converts; if one parser throws, the entry stays
		// unparsed with any dictionaries already assigned, and the next Get tries again.
		if (!mstDefine.parsed)
		{
			Debug.Log("parse MstDefine index in {0}", index);

			mstDefine.attribute					= ParseDictionary(mstDefine.attributes_string);
			mstDefine.rare						= ParseDictionary(mstDefine.rares_string);
			mstDefine.attribute_sprite			= ParseDictionary(mstDefine.attributes_sprite_string);
			mstDefine.rare_sprite				= ParseDictionary(mstDefine.rares_sprite_string);
			mstDefine.card_bg_rare_sprite		= ParseDictionary(mstDefine.card_bg_rare_sprite_string);
			mstDefine.card_frame_rare_sprite	= ParseDictionary(mstDefine.card_frame_rare_sprite_string);
			mstDefine.equipment_bg_rare_sprite	= ParseDictionary(mstDefine.equipment_bg_rare_sprite_string);
			mstDefine.rares_base_sprite			= ParseDictionary(mstDefine.rares_base_sprite_string);
			mstDefine.icon_type_sprite			= ParseDictionary(mstDefine.icon_type_sprite_string);
			mstDefine.icon_type_sprite_gauge	= ParseDictionary(mstDefine.icon_type_sprite_gauge_string);
			mstDefine.icon_type					= ParseDictionary(mstDefine.icon_type_string);
			mstDefine.icon_skill_sprite			= ParseDictionary(mstDefine.icon_skill_sprite_string);
			mstDefine.icon_skill				= ParseDictionary(mstDefine.icon_skill_string);
			mstDefine.rares_spirits				= ParseDictionary_IntInt(mstDefine.rares_spirits_string);
			mstDefine.rares_tp_base				= ParseDictionary_IntInt(mstDefine.rares_tp_base_string);
			mstDefine.card_frame_big_sprite		= ParseDictionary(mstDefine.card_frame_big_sprite_string);
			mstDefine.icon_evolution_sprite		= ParseDictionary(mstDefine.icon_evolution_sprite_string);
			mstDefine.icon_rarity_sprite		= ParseDictionary(mstDefine.icon_rarity_sprite_string);
			mstDefine.icon_sub_sprite			= ParseDictionary_StrStr(mstDefine.icon_sub_sprite_string);
			mstDefine.sort_button				= ParseDictionary_StrStr(mstDefine.sort_button_string);
			mstDefine.filter_button				= ParseDictionary_StrStr(mstDefine.filter_button_string);
			mstDefine.job						= ParseDictionary(mstDefine.jobs_string);
			mstDefine.cooperation_slot			= ParseDictionary_IntInt(mstDefine.cooperation_slot_string);
			mstDefine.costs						= ParseDictionary_StrInt(mstDefine.cost_string);

			mstDefine.parsed = true;
			this.data[index] = mstDefine;
		}
		return mstDefine;
	}

	//------------------------------------------------------------------------------------------
	// 文字列データパーサ
	//------------------------------------------------------------------------------------------
	// int : str
	private Dictionary<int, string> ParseDictionary(string str)
	{
		// Example: "1=Fire|2=Water" yields {1:"Fire", 2:"Water"}, and "3=a=b" keeps only "a". An
		// empty string, a trailing '|' or a segment without '=' throws, as does a repeated key in
		// ToDictionary; the same holds for the parsers below.
		var splited = str.Split(LoadJsons_MstDefines.DELIMITER_CONTENT);
		return splited.ToDictionary((string c) =>
			{
				return int.Parse(c.Split(LoadJsons_MstDefines.DELIMITER_KEYVALUE)[0].Trim());
			},
			(string c)=>
			{
				return c.Split(LoadJsons_MstDefines.DELIMITER_KEYVALUE)[1].Trim();
			});
	}
	// int : int
	private Dictionary<int, int> ParseDictionary_IntInt(string str)
	{
		// Both sides must be integers, e.g. "1=10|2=20" gives {1:10, 2:20}.
		var splited = str.Split(LoadJsons_MstDefines.DELIMITER_CONTENT);
		return splited.ToDictionary((string c) =>
			{
				return int.Parse(c.Split(LoadJsons_MstDefines.DELIMITER_KEYVALUE)[0].Trim());
			},
			(string c)=>
			{
				return int.Parse(c.Split(LoadJsons_MstDefines.DELIMITER_KEYVALUE)[1].Trim());
			});
	}
	// str : float
	private Dictionary<string, float> ParseDictionary_StrFloat(string str)
	{
		// float.Parse uses the current culture, so the expected decimal separator depends on the
		// device locale.
		var splited = str.Split(LoadJsons_MstDefines.DELIMITER_CONTENT);
		return splited.ToDictionary((string c) =>
			{
				return c.Split(LoadJsons_MstDefines.DELIMITER_KEYVALUE)[0].Trim();
			},
			(string c)=>
			{
				return float.Parse(c.Split(LoadJsons_MstDefines.DELIMITER_KEYVALUE)[1].Trim());
			});
	}
	// str : str
	private Dictionary<string, string> ParseDictionary_StrStr(string str)
	{
		// The default comparer is case-sensitive, so "A" and "a" become separate keys.
		var splited = str.Split(LoadJsons_MstDefines.DELIMITER_CONTENT);
		return splited.ToDictionary((string c) =>
			{
				return c.Split(LoadJsons_MstDefines.DELIMITER_KEYVALUE)[0].Trim();
			},
			(string c)=>
			{
				return c.Split(LoadJsons_MstDefines.DELIMITER_KEYVALUE)[1].Trim();
			});
	}
	// str : int
	private Dictionary<string, int> ParseDictionary_StrInt(string str)
	{
		// Example: "low=1|high=3" gives {"low":1, "high":3}.
		var splited = str.Split(LoadJsons_MstDefines.DELIMITER_CONTENT);
		return splited.ToDictionary((string c) =>
			{
				return c.Split(LoadJsons_MstDefines.DELIMITER_KEYVALUE)[0].Trim();
			},
			(string c)=>
			{
				return int.Parse(c.Split(LoadJsons_MstDefines.DELIMITER_KEYVALUE)[1].Trim());
			});
	}
}
