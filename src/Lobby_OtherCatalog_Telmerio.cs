/// <summary>
/// Declares nothing itself; its behavior is all from Lobby_Basic.
/// </summary>
public class Lobby_OtherCatalog_Telmerio : Lobby_Basic<Lobby_OtherCatalog_Telmerio>
{
}
