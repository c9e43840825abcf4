/// <summary>
/// An empty subclass; everything it does comes from Lobby_Basic.
/// </summary>
public class Lobby_OtherCatalog_Telmerio_B : Lobby_Basic<Lobby_OtherCatalog_Telmerio_B>
{
}
