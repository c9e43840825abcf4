/// <summary>
/// Declares no members; it relies only on Lobby_Basic.
/// </summary>
public class Lobby_OtherKeyConfig : Lobby_Basic<Lobby_OtherKeyConfig>
{
}
