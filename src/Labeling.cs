/// <summary>
/// Labels handed out during a quest. Nothing hands one out in this build, so a new game has
/// nothing to clear.
/// </summary>
public static class Labeling
{
	public static void Reset()
	{
	}
}
