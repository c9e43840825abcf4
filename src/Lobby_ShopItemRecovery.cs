/// <summary>
/// Defines nothing itself; all behavior comes from Lobby_Basic.
/// </summary>
public class Lobby_ShopItemRecovery : Lobby_Basic<Lobby_ShopItemRecovery>
{
}
