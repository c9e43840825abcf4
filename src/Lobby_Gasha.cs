/// <summary>
/// Gacha tab of the lobby; its coroutines and messages host the gacha screens.
/// </summary>
public class Lobby_Gasha : Lobby_Basic<Lobby_Gasha>
{
}
