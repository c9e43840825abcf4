/// <summary>
/// No members of its own; Lobby_Basic provides all behavior.
/// </summary>
public class Lobby_ShopPoint : Lobby_Basic<Lobby_ShopPoint>
{
}
