
/// <summary>
/// Hooks run around an action of an ActionCoroutineInprementBase, and the condition that lets it
/// go on.
/// </summary>
public interface IActionDelegate
{
	void preAction();
	void postAction();
	bool isTrigger();
}
