/*
 * Adds an empty constructor and overrides setMessageTable with an empty body.
 */
using UnityEngine;

public class VSequence_UI : LocationDefault<VSequence_UI>
{
	public VSequence_UI()
	{
	}

	public override void setMessageTable()
	{
	}
}
