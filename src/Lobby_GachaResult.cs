/// <summary>
/// Gacha result screen; GachaResult and its animation live inside it.
/// </summary>
public class Lobby_GachaResult : Lobby_Basic<Lobby_GachaResult>
{
}
