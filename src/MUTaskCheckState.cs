/*
 * Calls the background frame's state check once per frame, in an endless coroutine.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;


/// <summary>
/// ローディングステートを常に監視し
/// propertyの更新を指示
/// </summary>
public class MUTaskCheckState : IMainframeUpdateTask
{
	public IEnumerator play ( params object[] args)
	{
		while( true )
		{
			BackGroundFrame.checkState ();

			yield return true;
		}
	}
}
