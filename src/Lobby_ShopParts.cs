/// <summary>
/// Empty body; it inherits all its behavior from Lobby_Basic.
/// </summary>
public class Lobby_ShopParts : Lobby_Basic<Lobby_ShopParts>
{
}
