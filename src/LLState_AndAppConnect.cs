using UnityEngine;

/// <summary>
/// Account link screen opened over the title; no behaviour beyond LLState_Base.
/// </summary>
public class LLState_AndAppConnect : LLState_Base<AndAppConnect>
{
	public LLState_AndAppConnect()
	{
	}
}
