/// <summary>
/// Declares no members; its behavior comes entirely from Lobby_Basic.
/// </summary>
public class Lobby_OtherDegree : Lobby_Basic<Lobby_OtherDegree>
{
}
