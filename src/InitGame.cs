/// <summary>
/// Row of the game initialization reply; the reply itself only triggers a profile reload.
/// </summary>
[System.Serializable]
public class InitGame : ISetting
{
}
