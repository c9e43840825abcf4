/// <summary>
/// Screen that issues a takeover ID when none is valid.
/// </summary>
public class Lobby_OtherIdUnissued : Lobby_Basic<Lobby_OtherIdUnissued>
{
}
