/*
 * Invokes the shared queue collection once per frame, in an endless coroutine.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;


public class MUTaskCheckQue : IMainframeUpdateTask
{
    public IEnumerator play ( params object[] _)
	{
        while( true )
		{
			QueboxCollection.Invoke();
            yield return true;
        }
    }
}
