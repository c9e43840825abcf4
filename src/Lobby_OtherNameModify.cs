/// <summary>
/// Nickname change screen of the other menu.
/// </summary>
public class Lobby_OtherNameModify : Lobby_Basic<Lobby_OtherNameModify>
{
}
