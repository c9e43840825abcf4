/*
 * Display definitions from master data. Each category has a raw text field ending in _string and,
 * under a similar name, a dictionary keyed by id or by name; there is also a maximum skill level
 * and a cost table. MstDefinesGetter.GetCommon returns the row stored under the key "0".
 */
using UnityEngine;
using System.Collections.Generic;
/// <summary>
/// 表示定義用の情報
/// </summary>
[System.Serializable]
public class MstDefines : ISetting
{
	/// <summary>
	/// Starts as false and holds whatever value is later assigned to it.
	/// </summary>
	public bool parsed = false;

	/// <summary>
	/// Raw text fields; each pairs by name with a dictionary below, e.g. rares_string with rare and
	/// cost_string with costs.
	/// </summary>
	public string attributes_string { get; set; }														//属性の様式
	public string rares_string { get; set; }															//レアリティの様式
	public string jobs_string { get; set; }																//職業
	public string attributes_sprite_string { get; set; }												//属性アイコン
	public string rares_sprite_string { get; set; }														//レアリティアイコン
	public string rares_tp_base_string { get; set; }													//レアリティのベースTP
	public string rares_spirits_string { get; set; }													//レアリティの最大精霊数
	public string card_bg_rare_sprite_string { get; set; }												//レアリティのカード背景
	public string card_frame_rare_sprite_string { get; set; }											//レアリティのフレーム
	public string equipment_bg_rare_sprite_string { get; set; }											//レアリティの素材フレーム
	public string rares_base_sprite_string { get; set; }												//レアリティの基本

	public string icon_type_sprite_string { get; set; }													//タイプアイコン
	public string icon_type_sprite_gauge_string { get; set; }											//タイプゲージのアイコン
	public string icon_type_string { get; set; }														//タイプの名前
	public string icon_skill_sprite_string { get; set; }												//スキルアイコンの名前
	public string icon_skill_string { get; set; }														//スキルアイコンの説明
	public string card_frame_big_sprite_string { get; set; }											//大きいフレームスプライトの名前
	public string icon_evolution_sprite_string { get; set; }											//進化素材マークMサイズ
	public string icon_rarity_sprite_string { get; set; }												//レアリティのアイコン
	public string icon_sub_sprite_string { get; set; }													//称号アイコン
	public string sort_button_string { get; set; }														//ソートボタンのボタン画像とラベル
	public string filter_button_string { get; set; }													//フィルタボタンのボタン画像とラベル
	public string cooperation_slot_string { get; set; }													//連携のスロット文字列
	public string invite_banner_string { get; set; }													//友達を招待する画像パス
	public string invite_urlid_string { get; set; }														//友達を招待する時のURLのID
	public string cost_string { get;set; }																// cost

	public int max_skill_level { get; set; }															//スキルレベルの最大値

	/// <summary>
	/// Most of these dictionaries are keyed by int ids; icon_sub_sprite, sort_button, filter_button
	/// and costs are keyed by string instead.
	/// </summary>
	public Dictionary<int, string> attribute { get; set; }												//属性
	public Dictionary<int, string> rare { get; set; }													//レアリティ
	public Dictionary<int, string> job { get; set; }													//職業
	public Dictionary<int, string> attribute_sprite { get; set; }										//属性アイコン
	public Dictionary<int, string> rare_sprite { get; set; }											//レアリティアイコン
	/// <summary>
	/// rares_tp_base, rares_spirits, cooperation_slot and costs hold int values, and all the others
	/// hold strings.
	/// </summary>
	public Dictionary<int, int> rares_tp_base { get; set; }												//レアリティのベースTP
	public Dictionary<int, int> rares_spirits { get; set; }												//レアリティの最大精霊数
	public Dictionary<int, string> card_bg_rare_sprite { get; set; }									//レアリティのカード背景
	public Dictionary<int, string> card_frame_rare_sprite { get; set; }									//レアリティのフレーム
	public Dictionary<int, string> equipment_bg_rare_sprite { get; set; }								//レアリティの素材フレーム
	public Dictionary<int, string> rares_base_sprite { get; set; }										//レアリティの基本

	public Dictionary<int, string> icon_type_sprite { get; set; }										//タイプアイコン
	public Dictionary<int, string> icon_type_sprite_gauge { get; set; }									//タイプゲージのアイコン
	public Dictionary<int, string> icon_type { get; set; }												//タイプの名前
	public Dictionary<int, string> icon_skill_sprite { get; set; }										//スキルアイコンの名前
	public Dictionary<int, string> icon_skill { get; set; }												//スキルアイコンの説明
	public Dictionary<int, string> card_frame_big_sprite { get; set; }									//大きいフレームスプライトの名前
	public Dictionary<int, string> icon_evolution_sprite { get; set; }									//進化素材マークMサイズ
	public Dictionary<int, string> icon_rarity_sprite { get; set; }										//レアリティのアイコン
	public Dictionary<string, string> icon_sub_sprite { get; set; }										//称号アイコン
	public Dictionary<string, string> sort_button { get; set; }											//ソートボタンのボタン画像とラベル
	public Dictionary<string, string> filter_button { get; set; }										//フィルタボタンのボタン画像とラベル
	public Dictionary<int, int> cooperation_slot { get; set; }											//連携のスロット文字列

	public Dictionary<string, int> costs { get; set; }													// コスト
}

/// <summary>
/// 本情報のキャッシュJsonData化
/// </summary>
public class MstDefinesGetter : ISettingGetter<MstDefines>
{
	#region キャッシュアクセッサ
	public static MstDefines GetCommon()
	{
		// The shared definitions live in one row under the key "0", read through the inherited
		// table lookup.
		return table("0");
	}
	#endregion
}
