/// <summary>
/// Battle tab of the lobby.
/// </summary>
public class Lobby_Battle : Lobby_Basic<Lobby_Battle>
{
}
