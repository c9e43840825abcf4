/// <summary>
/// Adds nothing; all behaviour comes from Lobby_Basic.
/// </summary>
public class Lobby_OtherTicket : Lobby_Basic<Lobby_OtherTicket>
{
}
