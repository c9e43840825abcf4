/// <summary>
/// Screen of the issued takeover ID.
/// </summary>
public class Lobby_OtherIdIssued : Lobby_Basic<Lobby_OtherIdIssued>
{
}
