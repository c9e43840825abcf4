using System;

/// <summary>
/// One row of the debug menu, read from its JSON. param carries the value the row's button uses
/// (for example a container type).
/// </summary>
[Serializable]
public class LobbyOtherMenusDebug : ISetting
{
	public string name { get; set; }
	public string label { get; set; }
	public string sprite_name { get; set; }
	public string button_item_name { get; set; }
	public string button_message { get; set; }
	public string url { get; set; }
	public string trigger { get; set; }
	public int debug { get; set; }
	public string param { get; set; }
}
