/*
 * Holds two string-keyed PresentBoxData dictionaries, for selected and filtered entries; it has no
 * logic.
 */
using System.Collections.Generic;
public class Lobby_PresentBox : Lobby_Basic<Lobby_PresentBox>
{
	public Dictionary<string, PresentBoxData> selectPresentBoxData = new Dictionary<string, PresentBoxData>();
	public Dictionary<string, PresentBoxData> filterPresentBoxData = new Dictionary<string, PresentBoxData>();
}
