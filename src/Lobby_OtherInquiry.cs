/// <summary>
/// Inquiry screen of the other menu.
/// </summary>
public class Lobby_OtherInquiry : Lobby_Basic<Lobby_OtherInquiry>
{
}
