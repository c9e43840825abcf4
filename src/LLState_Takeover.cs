/*
 * State bound to Takeover, adding nothing beyond what LLState_Base supplies.
 */
using UnityEngine;

public class LLState_Takeover : LLState_Base<Takeover>
{
	public LLState_Takeover( )
		{
		}
}
