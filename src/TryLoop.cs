using System;

/// <summary>
/// Drives a wait inside a coroutine: while (loop.Next()) yield return true;
/// Next stays true while the condition holds, up to max passes (0 means no limit). When the limit
/// ends the wait, the condition may still be true; callers check the state themselves.
/// </summary>
public class TryLoop
{
	/// <summary>Passes allowed when no maximum is given: far past any real load at 60 frames a second.</summary>
	public const int DEFAULT_MAX = 100000;

	public int max;
	public int count;
	Func<bool> method;

	public TryLoop(int max = DEFAULT_MAX)
	{
		this.max = max;
	}

	public TryLoop setMethod(Func<bool> method)
	{
		this.method = method;
		return this;
	}

	public bool Next()
	{
		if (max > 0 && count >= max) return false;
		if (!method()) return false;
		count++;
		return true;
	}
}
