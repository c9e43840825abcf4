/*
 * Gathers game-wide constants in one static class: sort and filter enums for unit and equipment
 * lists, item and equipment categories, Unity tag and layer names, resource folder paths, dialog
 * layout numbers, deck and material limits, rarity thresholds and platform keys. NoSettingMessage
 * is the only method; it fills the _no_setting template. Most fields are static readonly and fixed
 * once the class initializes. The advertising fields are plain statics that can be reassigned, and
 * the two constants at the end are compile-time aliases of ChrDefine.CHRF bits.
 */
using System;

/// <summary>
/// 定義など
/// </summary>
public static class Define
{
    /// <summary>
    /// Members count up from EquipType = 0, so Rare is 1, LiblaryId is 6, RareRev is 7 and
    /// LiblaryIdRev is 11. Inserting a member shifts every later value, which matters wherever a
    /// sort type is stored or passed as an int.
    /// </summary>
    public enum EquipSortType
    {
        /// <summary>
        /// EquipType and Lock have no Rev counterpart, so only five of the seven keys have a
        /// reversed form.
        /// </summary>
        EquipType = 0,
        Rare,
        Level,
        CreateDate,
        Lock,
        Price,
        LiblaryId,

        RareRev,
        LevelRev,
        CreateDateRev,
        PriceRev,
        LiblaryIdRev,
    }

    /// <summary>
    /// Values run 0 to 9 one by one rather than as powers of two, so they cannot be OR-combined:
    /// RUnit | HRUnit gives 1 | 2 = 3, which equals SRUnit.
    /// </summary>
    public enum FilterEquipFlag
    {
        NUnit = 0,
        RUnit,
        HRUnit,
        SRUnit,
        EquipEffectA,
        EquipEffectB,
        EquipEffectC,
        EquipEffectD,
        EquipEffectE,
        EquipEffectF
    }

    /// <summary>
    /// NUnit to SRUnit line up with FilterEquipFlag at 0 to 3. After that the two enums differ:
    /// URUnit is 4, the attack types are 5 to 9, the skill types 10 to 14, and StrengthSkillUnit is
    /// 18.
    /// </summary>
    public enum FilterFlag
    {
        NUnit = 0,
        RUnit,
        HRUnit,
        SRUnit,
        URUnit,
        AttackTypeA,
        AttackTypeB,
        AttackTypeC,
        AttackTypeD,
        AttackTypeE,
        SkillTypeA,
        SkillTypeB,
        SkillTypeC,
        SkillTypeD,
        SkillTypeE,
        CharaUnit,
        StrengthUnit,
        LimitbreakUnit,
        StrengthSkillUnit,
    }

    /// <summary>
    /// アイテム区分
    /// </summary>
    public enum ITEM_CATEGORY
    {
        /// <summary>
        /// Values are explicit and have gaps (0, 1, 2, 10, then 900 to 903), so reordering members
        /// keeps their numbers. Casting an unlisted int such as 3 yields an unnamed value instead
        /// of failing; Enum.IsDefined tells the two cases apart.
        /// </summary>
        NONE = 0,
        RECOVER_ENERGY = 1,
        BATTLE_CONTINUE = 2,
        GASHA_TICKET = 10,
        STORM_COIN = 900,
        TRANING_POINT = 901,
        NORMAL_COIN = 902,
        KIZUNA_POINT = 903,
    }

    //ソート
    public enum SortType
    {
        /// <summary>
        /// Implicit values give Type 0 through Attack 8, the Rev forms 9 to 15, MaterialRate 16 and
        /// MaterialRateRev 17. LiblaryId comes last at 18, while in EquipSortType it is 6, so the
        /// two enums do not convert into each other by number.
        /// </summary>
        Type = 0,
        Rare,
        Level,
        CreateDate,
        Lock,
        Price,
        Cost,
        HP,
        Attack,
        RareRev,
        LevelRev,
        CreateDateRev,
        PriceRev,
        CostRev,
        HPRev,
        AttackRev,
        MaterialRate,
        MaterialRateRev,
		LiblaryId,
    }

	/// <summary>
	/// 装備区分
	/// </summary>
    public enum EQUIP_TYPE
    {
        /// <summary>
        /// NONE is 0, which is also default(EQUIP_TYPE), so an unset field reads as NONE; WEAPON,
        /// BELT and BIKE are 1, 2 and 3.
        /// </summary>
        NONE = 0,
        WEAPON,     // 武器
        BELT,       // 防具
        BIKE,       // クラフト
    }

    public static readonly int _default_categ_number = 1;
    public static readonly int _default_stage_number = 1;

    /// <summary>
    /// ゲーム起動：各シーンにおける画面遷移時間
    /// </summary>
    public static readonly float[] _boot_scene_time_collection = { 
        0.5f,       // ゲーム起動：ブートシーンからゲームスタートシーンへの画面遷移
        1f,         // ゲーム起動：ゲームスタートシーンからメインメニューシーンへの画面遷移
        0.5f,         // ゲーム起動：ブートシーンからメインメニューシーンへの画面遷移
        0f,         // ゲーム起動：ブートシーンからゲームスタートシーンへの、画面表示移行
        0.8f,       // ゲーム起動：ブートシーンからゲームスタートシーンへの、メニュー表示
    };

    /// <summary>
    /// リソースフォルダパス
    /// </summary>
    public static readonly string _folder_character = "Prefabs/Enemy";
    /// <summary>
    /// These paths have no trailing slash, unlike PrefabPath.ui_panel, so a name joined to them
    /// needs a '/' in between.
    /// </summary>
    public static readonly string _folder_effect = "Prefabs/Effect/mm";
    public static readonly string _folder_sound = "Sound/BGM";

    /// <summary>
    /// ゲーム中で使用するタグ名
    /// </summary>
    public static readonly string _tag_players = "Players";
    /// <summary>
    /// Each string must match a tag defined in the Unity project, because CompareTag with an
    /// undefined tag logs an error. _tag_wall has the same text as BattleDefine._wall_name, and
    /// _tag_untag matches Unity's built-in Untagged tag.
    /// </summary>
    public static readonly string _tag_enemys = "Enemys";
    public static readonly string _tag_gimmick = "Gimmick";
    public static readonly string _tag_dead = "Dead";
    public static readonly string _tag_untag = "Untagged";
    public static readonly string _tag_wall = "Wall";
    public static readonly string _tag_shield_r = "Shield_R";
    public static readonly string _tag_shield_e = "Shield_E";
    public static readonly string _tag_telmerio = "Telmerio";
    public static readonly string _tag_soldiers = "Soldiers";
    public static readonly string _tag_base = "Base";
    public static readonly string _tag_bush = "Bush";

    public static readonly string _tag_Effect_Low = "Effect_Priority_Low";
    public static readonly string _tag_Effect_Middle = "Effect_Priority_Middle";
    public static readonly string _tag_Effect_High = "Effect_Priority_High";

    /// <summary>
    /// 共通設定を格納するファイルのキー
    /// </summary>
    public static readonly string _setting_common = "common";

    #region スクリプトから使用するレイヤー関係

    ///<summary>デフォルトレイヤー</summary>
    public static readonly int _layer_Default = 1;

    ///<summary>スクリーンレイヤー</summary>
    public static readonly int _layer_UINGUI = 8;

    ///<summary>スクリーンレイヤー</summary>
    public static readonly int _layer_Layer3D = 9;

    ///<summary>スクリーンレイヤー</summary>
    public static readonly int _layer_UIBack = 10;

    ///<summary>スクリーンレイヤー</summary>
    public static readonly int _layer_Layer3D_Tap = 18;

    ///<summary>スクリーンレイヤー</summary>
    public static readonly int _layer_Screen = 20;

    ///<summary>マップレイヤー</summary>
    public static readonly int _layer_Map = 21;

    ///<summary>フィールドレイヤー</summary>
    public static readonly int _layer_Field = 22;

    ///<summary>カットレイヤー</summary>
    public static readonly int _layer_Cutin = 23;

    ///<summary>キャラ表示用カメラ</summary>
    public static readonly int _layer_UINGUI3D = 25;

    #endregion

    ///<summary>スクロールバー更新待ち時間</summary>
    public static readonly float _update_scrollbar_waittime = 0.2f;

    /// <summary>
    /// テロップの透明度
    /// </summary>
    public static readonly float _telop_alpha_offscreen = 0.7f;


    /// <summary>
    /// ゲーム遷移自動調整：プログレスバー表示が開始されてから最初のゲームシーンが読み込まれるまでの最短滞空時間
    /// </summary>
    public static readonly float[] _gamestart_timers = { 
        2f,         // ユニットバトル：WEB API通信開始からシーンの切り替えまでの下限時間
        1f,         // ユニットバトル：下限時間が過ぎているとき、HIT表示を１フレーム残してからシーン遷移を待つ時間
        3.5f,       // ユニットバトル：ゲームスタートボタンが押されてから最短でシーンの切り替えが行われるまでの下限時間
        3f,       // ユニットバトル：下限時間が過ぎているとき、HIT表示を１フレーム残してからシーン遷移を待つ時間
    };



    /// <summary>
    /// ダイアログ（大）の表示データ_ヘッダー
    /// </summary>
    public static readonly string _dialog_head_text = "Information";

    /// <summary>
    /// ダイアログ（大）の表示データ_ヘッダー
    /// </summary>
    public static readonly string _dialog_head_message_format = "{0}";

    /// <summary>
    /// ダイアログ（大）の表示データ
    /// </summary>
    public static readonly string _dialog_message_format = "{0}";

    /// <summary>
    /// ダイアログ（大）の表示データ_高さ調節
    /// </summary>
    public static readonly int _dialog_margin_height = 50;

    /// <summary>
    /// ダイアログ（大）の表示データ_横
    /// </summary>
    public static readonly int _dialog_margin_width = 100;

    /// <summary>
    /// ダイアログ（大）の場合の最大行数
    /// </summary>
    public static readonly int _dialog_maxLineCount = 10;



    /// <summary>
    /// ダイアログ（小_通知用）の表示データ
    /// </summary>
    public static readonly string _information_message_format = "[6d6d6d]{0}";

    /// <summary>
    /// ダイアログ（小_通知用_高さ調節
    /// </summary>
    public static readonly int _information_margin_height = 0;

    /// <summary>
    /// ダイアログ（小_通知用）の表示データ_横
    /// </summary>
    public static readonly int _information_margin_width = 100;

    /// <summary>
    /// ダイアログ（小_通知用）の場合の最大行数
    /// </summary>
    public static readonly int _information_maxLineCount = 4;

    /// <summary>
    /// ダイアログ（通知用）の自動クローズ時間
    /// </summary>
    public static readonly float _information_message_closetime = 3.0f;


    /// <summary>
    /// The lobby settings repeat the information dialog numbers (margins 0 and 100, four lines, 3
    /// seconds). Only the format differs: it has no bracketed prefix before {0}.
    /// </summary>
    public static readonly string _lobby_information_message_format = "{0}";

    /// <summary>
    /// ダイアログ（小_通知用_高さ調節
    /// </summary>
    public static readonly int _lobby_information_margin_height = 0;

    /// <summary>
    /// ダイアログ（小_通知用）の表示データ_横
    /// </summary>
    public static readonly int _lobby_information_margin_width = 100;

    /// <summary>
    /// ダイアログ（小_通知用）の場合の最大行数
    /// </summary>
    public static readonly int _lobby_information_maxLineCount = 4;

    /// <summary>
    /// ダイアログ（通知用）の自動クローズ時間
    /// </summary>
    public static readonly float _lobby_information_message_closetime = 3.0f;

    /// <summary>
    /// デッキ数
    /// </summary>
    public static readonly int _deck_num = 5;

    /// <summary>
    /// デッキに入れられるゾイドの数
    /// </summary>
    public static readonly int _deck_unit_num = 5;

    /// <summary>
    /// デッキに入る装備数
    /// </summary>
    public static readonly int _deck_equip_num = 3;

    /// <summary>
    /// ゾイド進化に必要な最大の素材
    /// </summary>
    public static readonly int _evolution_material_max = 5;
    /// <summary>
    /// Strengthening takes up to 10 materials, twice the evolution limit of 5 above.
    /// </summary>
    public static readonly int _strengthening_material_max = 10;

    /// <summary>
    /// 高レア度の定義値
    /// </summary>
    public static readonly int _RareThreshold = 20;

    /// <summary>
    /// レアガシャの星数値定義
    /// </summary>
    public static readonly int _RareGacha = 30;
    /// <summary>
    /// The gacha star values climb in steps of 10 from _RareGacha at 30 to 50, all above
    /// _RareThreshold of 20.
    /// </summary>
    public static readonly int _RareHighGacha = 40;
    public static readonly int _RareUltraGacha = 50;

    /// <summary>
    /// ゾイド転成の素材数
    /// </summary>
    public static readonly int _rebirth_num = 4;

    /// <summary>
    /// 協力者の編成時の最大選択数
    /// </summary>
    public static readonly int _cooperation_max = 2;

    /// <summary>
    /// 1フレーム中に生成出来るアイテム数
    /// </summary>
    public static readonly int _create_item_per_frame = 1;

    /// <summary>
    /// ガシャセッティングをリロードさせるまでの時間
    /// </summary>
    public static readonly float _span_reload_Gachasetting = 60f;

    /// <summary>
    /// ガシャる文字
    /// </summary>
    public static readonly string _excute_gacha = "ガシャる";

    /// <summary>
    /// レア度表示文字 ★
    /// </summary>
    public static readonly string _rare_mark = "★";

    /// <summary>
    /// プレゼントボックスの取得数
    /// </summary>
    public static readonly int _display_limit_present_num = 50;

    /// <summary>
    /// フレンド申請の受け取り制限数
    /// </summary>
    public static readonly int _display_limit_friendRequest_num = 30;

    /// <summary>
    /// スクロールビューの制御行数
    /// </summary>
    public static readonly int _on_scroll_count = 2;

    /// <summary>
    /// モンスターリスト用データ作成値
    /// </summary>
    public static readonly int monsterlist_yieldnum = 3;
    /// <summary>
    /// No unit is stated for these counts here; 80 is ten times the sort interval of 8.
    /// </summary>
    public static readonly int monsterlist_mRecalculationInterval = 80;
    public static readonly int monsterlist_mSortRecalculationInterval = 8;

    /// <summary>
    /// PVPでユニットを何体選ばれるか
    /// </summary>
    public static readonly int _pvp_deck_unit_num = 3;

	/// <summary>
	/// スキルUIの最小値定義（ユニーク）
	/// </summary>
	public static readonly int _minimum_number_on_skill_strengthening_inventory = 700000000;		//ユニット強化用スキルUI最低項目
	/// <summary>
	/// The three bases sit 100,000,000 apart, so values counted up from one base stay below the
	/// next. 900,000,000 is well under int.MaxValue (2,147,483,647).
	/// </summary>
	public static readonly int _minimum_number_on_strengthening_inventory = 800000000;		//ユニット強化用UI最低項目
	public static readonly int _maximum_number_on_strengthening_inventory = 900000000;		//ユニット強化用UI最高項目

	/// <summary>
    /// スキル所持ボーナス値
    /// </summary>
    public static readonly int _SkillPossessionAdv = 50;

    /// <summary>
    /// スキルデフォルト値
    /// </summary>
    public static readonly int _skill_level_max_default = 4;


    /// <summary>
    /// 登録がない場合の文章
    /// </summary>
    public static readonly string _no_setting = "[FF0000]{0}の登録がありません。[-]";
    /// <summary>
    /// Fills {0} of _no_setting with target_name. String.Format formats a null argument as an empty
    /// string, so a null name yields the template with nothing before its suffix.
    /// </summary>
    public static string NoSettingMessage(string target_name)
    {
        return string.Format(_no_setting, target_name);
    }

    #region 各種キー情報

    /// <summary>
    /// ツイッターキー
    /// </summary>
    public static readonly string _twitter_key = "YOUR_TWITTER_CONSUMER_KEY";
    public static readonly string _twitter_secret = "YOUR_TWITTER_CONSUMER_SECRET";


    /// <summary>
    /// 広告計測用ID
    /// </summary>
    public static string _advertiser_id = "YOUR_ADVERTISER_ID";
    /// <summary>
    /// Unlike the readonly keys above, these three are plain static fields and can be reassigned at
    /// runtime.
    /// </summary>
    public static string _conversion_key = "YOUR_CONVERSION_KEY";
    /// <summary>
    /// Takes one argument: string.Format(_purchase_format, 120) gives "SC120SET".
    /// </summary>
    public static string _purchase_format = "SC{0}SET";

    #endregion

    #region 容量関係
    /// <summary>
    /// 必要な容量
    /// </summary>
    public static readonly int _need_storage_capacity_mb = 400;
    #endregion

    #region キャラ状態フラグ
    // The soldiers' names for the ChrDefine.CHRF bits: the damage reaction that a hit starts, and
    // the action lock that stops a unit (ChrDefine.MODEL_1_NON_MOVE).
    public const uint CHR_BIT_ATTACK_COL = ChrDefine.CHRF.DAMEGE;
    /// <summary>
    /// Being const, each use compiles to the number itself. CHR_FLAG_MOVE_STOP names the same bit
    /// as BattleDefine.CHR_FLAG_DISABLE, and CHR_BIT_ATTACK_COL the same bit as
    /// BattleDefine.CHR_FLAG_DAMAGE.
    /// </summary>
    public const uint CHR_FLAG_MOVE_STOP = ChrDefine.CHRF.ACTIONLOCK;
    #endregion
}
