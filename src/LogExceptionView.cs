using UnityEngine;

/// <summary>
/// Debug view of the exceptions logged; the title's debug button switches it on and off.
/// </summary>
public class LogExceptionView : SystemBase<LogExceptionView>
{
	public bool isActive;
}
