/// <summary>
/// Hint screen of the other menu.
/// </summary>
public class Lobby_OtherHint : Lobby_Basic<Lobby_OtherHint>
{
}
