/*
 * Turn-controller contract that BattleTurnController implements; its SetTurnMax returns this
 * interface for chaining.
 */
using System;
using UnityEngine;

public interface IBattleTurnController {
	void Next<T>( T menu, IActionTelop telop, System.Action action );
	void CallTelop( IActionTelop telop, TelopDefines.Telop type, System.Action action );
	void setInfoMessage( params object[] args );
	void setCurrentTurnChangeCallbackAction( Action action );
}
