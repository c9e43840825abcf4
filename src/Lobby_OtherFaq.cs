/// <summary>
/// FAQ panel of the other menu.
/// </summary>
public class Lobby_OtherFaq : Lobby_Basic<Lobby_OtherFaq>
{
}
