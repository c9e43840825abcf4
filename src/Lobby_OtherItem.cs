/// <summary>
/// Item list of the other menu.
/// </summary>
public class Lobby_OtherItem : Lobby_Basic<Lobby_OtherItem>
{
}
