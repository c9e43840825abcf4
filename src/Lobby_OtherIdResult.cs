/// <summary>
/// Screen that shows the takeover ID and password just issued.
/// </summary>
public class Lobby_OtherIdResult : Lobby_Basic<Lobby_OtherIdResult>
{
}
