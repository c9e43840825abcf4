/// <summary>
/// Empty class body; behavior is entirely inherited from Lobby_Basic.
/// </summary>
public class Lobby_OtherIdConnectResult : Lobby_Basic<Lobby_OtherIdConnectResult>
{
}
