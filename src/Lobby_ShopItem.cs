/// <summary>
/// Item shop screen.
/// </summary>
public class Lobby_ShopItem : Lobby_Basic<Lobby_ShopItem>
{
}
