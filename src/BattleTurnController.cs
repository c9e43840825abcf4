/*
 * Runs one MonoBehaviour per scene as the battle turn keeper: Awake registers it as the static
 * instance and resets the turn count and side, and OnDestroy clears the instance. Next advances
 * only from the Player or Enemy state, counting a turn against the maximum. Next then plays the
 * banner for the side about to move and, after a short Timer delay, swaps the side. The stored
 * callback runs on each swap, and the action passed in is kept for the following swap. A separate
 * wait status is set by the step loader and read as a readiness check.
 */
using System;
using UnityEngine;

// バトル時のターン管理

public class BattleTurnController : MonoBehaviour, IBattleTurnController {
	// =================================================================
	#region インスタンス関連
	public static BattleTurnController instance {
		get;
		private set;
	}
	public static BattleTurnController GetInstance( ){
		return BattleTurnController.instance;
	}
	#endregion
	/// <summary>
	/// Seconds between playing a turn banner and swapping the side.
	/// </summary>
	private const float turn_wait_time = 0.5f;
	public enum Turn {
		Start, // 開始直後
		Player, // プレイヤーのターン
		Enemy, // 敵のターン
		Wait,
		Exit,
	}
	public enum WaitStatus {
		initialize,
		stepLoaderInit,
		stepLoaderReady,
		ready,
		moving,
		checkinfo,
		afterwait,
		finish,
	}
	/// <summary>
	/// Side that Reset restores.
	/// </summary>
	private static Turn default_turn = Turn.Player;

	/// <summary>
	/// Starts as a no-op so the first swap has nothing to call. Each swap runs this and then
	/// replaces it with the action given to Next, so that action runs one swap later.
	/// </summary>
	private System.Action turn_change_callback_action = ( ) => { };
	public Turn turn_state_current; // 現在のターン
	public int turn_number_current; // 現在のターン数
	public int turn_number_max; // 最大ターン数
	[SerializeField]
	public WaitStatus currentWaitStatus;
	/// <summary>
	/// Goes through GetInstance, so the instance must already be set. Sets the maximum to 99 turns.
	/// </summary>
	public static void Reset( ){
		GetInstance( ).turn_number_current = 0;
		GetInstance( ).turn_number_max = 99;
		GetInstance( ).turn_state_current = default_turn;
	}
	/// <summary>
	/// Returns the controller so calls can be chained.
	/// </summary>
	public IBattleTurnController SetTurnMax( int num ){
		this.turn_number_max = num;
		this.setInfoMessage( );
		return this;
	}
	void Awake( ){
		// Must come before Reset, which reads the instance.
		BattleTurnController.instance = this;
		Reset( );
		BattleTurnController.GetInstance( ).setInfoMessage( 0, 0 );
	}
	void OnDestroy( ){
		BattleTurnController.instance = null;
	}

	// ターン開始
	public void CallTelop( IActionTelop telop, TelopDefines.Telop telopname, Action action ){
		// With None, no banner plays and the action never runs.
		if( telopname != TelopDefines.Telop.None ){
			// type 0 = none
			telop.Play( telopname.ToString( ) );
			// Adds a new Timer component on each call and runs the action after the delay.
			this.gameObject.AddComponent<Timer>( ).WaitForCallback( BattleTurnController.turn_wait_time, action );
		}
	}

	public void Next<T>( T m, IActionTelop telop, Action action ) {
		TelopDefines.Telop type = TelopDefines.Telop.None;
		Action next_action = ( ) => { };
		// Start, Wait and Exit leave the type as None, so nothing happens for them.
		switch( turn_state_current ) {
			case Turn.Player: // プレイヤー -> エネミー
			case Turn.Enemy: // エネミー -> プレイヤー
			if( ! AddTurnNumber() ) {
				type = TelopDefines.Telop.GameOver;
				// The limit was reached and AddTurnNumber has raised game over, so no banner plays
				// and the side stays the same.
				return;
			}
			// The banner names the side whose turn starts.
			type = ( turn_state_current != Turn.Player ) ? TelopDefines.Telop.Player : TelopDefines.Telop.Enemy;
			// The side flips only when the delayed callback fires, not at once.
			next_action = ( ) => {
				turn_state_current = ( turn_state_current != Turn.Player ) ? Turn.Player : Turn.Enemy;
				turn_change_callback_action( );
				turn_change_callback_action = action;
			};
			break;
		}
		
		CallTelop( telop, type, next_action );
	}
	/// <summary>
	/// With current 98 and max 99, current becomes 99 and the method returns true. On the next
	/// call, 99 is not below 99, so game over is raised and the method returns false.
	/// </summary>
	protected bool AddTurnNumber( ) {
		if( turn_number_current < turn_number_max ) {
			turn_number_current++;
			setInfoMessage( );
		}else{
			APEvent_QuestMainMenu.Event_Game_Over( );
			return false;
		}
		return true;
	}

	public void setCurrentTurnChangeCallbackAction( Action action ){
		this.turn_change_callback_action = action;
	}
	public void setInfoMessage( ){
		this.setInfoMessage( this.turn_number_current, this.turn_number_max );
	}
	public void setInfoMessage( params object[] args ){
	}
	/// <summary>
	/// True for both ready and stepLoaderReady.
	/// </summary>
	public bool WaitstatusIsReady {
		get {
			return ( currentWaitStatus == WaitStatus.ready )
			||
			( currentWaitStatus == WaitStatus.stepLoaderReady );
		}
	}
	public static void steploaderWait( bool bl ){
		if( GetInstance( ) != null ) {
				// True sets stepLoaderInit and false sets stepLoaderReady.
				GetInstance( ).currentWaitStatus = (!bl) ? WaitStatus.stepLoaderReady : WaitStatus.stepLoaderInit;
		}else{
			Debug.LogError( "Missing BattleTurnContr. Instance!" );
		}
	}
}
