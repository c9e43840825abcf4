/// <summary>
/// Adds nothing; all behaviour comes from Lobby_Basic.
/// </summary>
public class Lobby_BattleRecord : Lobby_Basic<Lobby_BattleRecord>
{
}
