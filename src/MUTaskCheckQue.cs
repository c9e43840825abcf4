using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Force;

public class MUTaskCheckQue : IMainframeUpdateTask
{
    public IEnumerator play ( params object[] _)
	{
        while( true )
		{
			// Runs QueboxCollection.Invoke once per frame, forever.
			QueboxCollection.Invoke();
            yield return true;
        }
    }
}
