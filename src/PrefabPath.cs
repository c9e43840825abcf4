/// <summary>
/// プレハブパスのまとめ
/// </summary>
public static class PrefabPath
{
    #region 共通
    /// <summary>
    /// Ends in '/', so a panel name can be appended directly: ui_battle becomes
    /// "UILayer/Panel/UI_layout_battle_00".
    /// </summary>
    public static readonly string ui_panel = "UILayer/Panel/";
    #endregion

    #region バトルシーン用
    public static readonly string battle_panel = "UI_layout_battle_00";
    /// <summary>
    /// Static initializers run in textual order, so ui_panel and battle_panel must stay above this
    /// line. If they were moved below, both would still be null here, concatenation would treat
    /// them as empty, and ui_battle would be an empty string.
    /// </summary>
    public static readonly string ui_battle = ui_panel + battle_panel;
    public static readonly string mode_change = "Anchor_RT/command/base";
    public static readonly string time_change = "Anchor_RT/btn_auto";
    public static readonly string pause_btn = "Anchor_RT/btn_pause";
    public static readonly string camera_btn = "Anchor_RT/btn_camera";
    public static readonly string icon_mask = "Anchor_LT/collider";
    /// <summary>
    /// Unlike the neighbouring Anchor_RT paths, which are relative, this one is full from UILayer:
    /// ui_battle + "/Anchor_RT/btn_pause_menu".
    /// </summary>
    public static readonly string pausemenu_btn = ui_battle + "/Anchor_RT/btn_pause_menu";
    public static readonly string change_gauge = "charge_base/charge_gauge";
    public static readonly string change_status = "change_status";
    public static readonly string front_plate = "front/plate";
    public static readonly string rear_plate = "rear/plate";
    public static readonly string chr_icon = "chr";
    public static readonly string gauge_hp = "gauge_hp";
    public static readonly string gauge_hp_fore = "gauge_hp/Foreground";
    public static readonly string type_icon = "type_base/type_icon";
    public static readonly string name_string = "string";
    public static readonly string skill_cost = "skill_cost_base/Label_skill";
    public static readonly string skill_string = "skill_base";
    public static readonly string treasure_count = "treasurecount";
    public static readonly string coin_count = "coincount";
    /// <summary>
    /// Builds the same prefix as ui_battle from its own literal instead of ui_panel; the two stay
    /// equal only while that literal matches ui_panel.
    /// </summary>
    public static readonly string screen_parent = "UILayer/Panel/" + battle_panel + "/Anchor_C/marker";
    public static readonly string touch_parent = "UILayer/Panel/" + battle_panel + "/Anchor_C/touch";
    public static readonly string touch_ring = "ring";
    public static readonly string touch_before = "before";
    public static readonly string touch_enemy = "enemy";
    public static readonly string touch_child = "enemy/add";


    #endregion
}
