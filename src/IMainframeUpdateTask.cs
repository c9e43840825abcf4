using System.Collections;

/// <summary>
/// A task that BackGroundFrame steps once a frame for as long as it runs.
/// </summary>
public interface IMainframeUpdateTask
{
	IEnumerator play(params object[] args);
}
