using System;

/// <summary>
/// One row of the other menu, read from its JSON. Rows whose debug level is above the loader
/// setting, and pc_only rows, are not shown; button_item_name picks the row template.
/// </summary>
[Serializable]
public class LobbyOtherMenus : ISetting
{
	public string name { get; set; }
	public string label { get; set; }
	public string sprite_name { get; set; }
	public string button_item_name { get; set; }
	public string button_message { get; set; }
	public string url { get; set; }
	public string trigger { get; set; }
	public int debug { get; set; }
	public bool pc_only { get; set; }
}
