/// <summary>
/// Container tab of the lobby.
/// </summary>
public class Lobby_Container : Lobby_Basic<Lobby_Container>
{
}
