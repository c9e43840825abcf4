
/// <summary>
/// Base of the lobby screens: a location with its own save data, message table and loaders.
/// </summary>
public abstract class Lobby_Basic<T> : LocationDefault<T> where T : class
{
}
