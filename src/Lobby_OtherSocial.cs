/// <summary>
/// Social links screen of the other menu.
/// </summary>
public class Lobby_OtherSocial : Lobby_Basic<Lobby_OtherSocial>
{
}
