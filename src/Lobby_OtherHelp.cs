/// <summary>
/// Help panel of the other menu.
/// </summary>
public class Lobby_OtherHelp : Lobby_Basic<Lobby_OtherHelp>
{
}
