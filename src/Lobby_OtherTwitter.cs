/// <summary>
/// Twitter panel of the other menu.
/// </summary>
public class Lobby_OtherTwitter : Lobby_Basic<Lobby_OtherTwitter>
{
}
