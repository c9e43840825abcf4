/// <summary>
/// Lab tab of the lobby.
/// </summary>
public class Lobby_Lab : Lobby_Basic<Lobby_Lab>
{
}
