/// <summary>
/// Adds no members of its own; all behavior comes from Lobby_Basic.
/// </summary>
public class Lobby_FriendMenu : Lobby_Basic<Lobby_FriendMenu>
{
}
