/*
 * Moves the lobby between screen states for the UI event handlers that derive from this class. The
 * static entry points NextRootState, NextRootStateAdjustLocation and NextState start coroutines on
 * the BackGroundFrame instance. These wait for the 3D background and the footer to finish a
 * location change and then call changeState. changeState passes the state type into the
 * LLState_Lobby sub-state tree, records the from/to main types on the Lobby instance, and updates
 * the league-point display, the footer toggles and the lab camera. mStateNext holds the running
 * move, and while it is set NextRootState refuses new requests. The back button runs a callback
 * registered through SetBackButtonAction, or falls back to going home.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class APEvent_Lobby_ChildBase : AttachPrefabEvent_Base
{
	// 待つよ（に移動する時とか）
	public static bool nextWait = false;
	/// <summary>
	/// Last type accepted by NextRootState; the footer is locked only when a request differs from
	/// it, so repeating the same request does not lock again.
	/// </summary>
	private static System.Type _NextStateType = null;

	/// <summary>
	/// Gives the background LocationKind for each state type; ChangeRootStateNext and
	/// ChangeRootStateAdjustLocation index it with [], so a type missing here throws
	/// KeyNotFoundException, and several shop types share the lab location.
	/// </summary>
	static readonly Dictionary<System.Type, LocationKind> _LocationKind = new Dictionary<System.Type, LocationKind>(){
		{ typeof( LLState_Lobby_Home                ) , LocationKind.home},
		{ typeof( LLState_Lobby_Battle              ) , LocationKind.battle00 },
		{ typeof( LLState_Lobby_Lab                 ) , LocationKind.lab },
		{ typeof( LLState_Lobby_Shop                ) , LocationKind.lab },
		{ typeof( LLState_Lobby_MissionList         ) , LocationKind.home },
		{ typeof( LLState_Lobby_Gasha               ) , LocationKind.home },
		{ typeof( LLState_Lobby_Other               ) , LocationKind.home },
		{ typeof( LLState_Lobby_PresentBox          ) , LocationKind.home },
		{ typeof( LLState_Lobby_BattleRecord        ) , LocationKind.home },
		{ typeof( LLState_Lobby_FriendMenu          ) , LocationKind.home },
		{ typeof( LLState_Lobby_Container           ) , LocationKind.container },
		
		{ typeof( LLState_Purchase                  ) , LocationKind.lab },
		{ typeof( LLState_Lobby_ShopItem            ) , LocationKind.lab },
		{ typeof( LLState_Lobby_ShopPoint           ) , LocationKind.lab },
		{ typeof( LLState_Lobby_ShopParts           ) , LocationKind.lab },
		{ typeof( LLState_Lobby_ShopItemRecovery    ) , LocationKind.lab },
		{ typeof( LLState_Lobby_ShopTelmerio           ) , LocationKind.shop00 },
		{ typeof( LLState_Lobby_View	            ) , LocationKind.home },
	};


	// 遷移コルーチン
	static Coroutine mStateNext = null;
	// Set when ChangeRootStateNext or changeStateNext has run to its end, so that a move that ended inside
	// StartCoroutine is not kept as pending.
	static bool mStateNextEnded = false;

	// Starts the move as mStateNext, unless it ran to its end inside StartCoroutine.
	static void StartStateNext (IEnumerator move)
	{
		// StartCoroutine runs the iterator synchronously up to its first yield, so if the move
		// finishes without yielding (for example changeStateNext with nextWait false and all
		// progress done), the flag is already true and no handle is kept.
		mStateNextEnded = false;
		Coroutine next = LocationEntityBase<BackGroundFrame>.getInstance().StartCoroutine (move);
		mStateNext = mStateNextEnded ? null : next;
	}

	// 遷移中かどうか
	public static bool ChengingState
	{
		get {
            // True while a move handle is held; changeState, changeStateNext and the Stop calls in
            // NextState and NextRootStateAdjustLocation clear it.
            if (mStateNext == null) {
				return false;
			} else {
				return true;
			}
		}
	}

	// 戻り処理　継承して使ってください
	virtual protected System.Type backState()
	{
		return typeof(LLState_Lobby);
	}

	static bool isInside(System.Type t)
	{
		// A sub-state counts as expanded when BackGroundFrame holds an added state instance of
		// that type.
		return LocationEntityBase<BackGroundFrame>.getInstance().getAdditionStateInstance(t) != null;
	}

	// グラフィック待ち切り替え用
	public static System.Collections.IEnumerator _toChangeState()
	{
		// Shows loading under a handle keyed on the pending type, waits for the lobby to settle,
		// then completes the move that changeState deferred while it rebuilt a parent sub-state.
		string hundlestring = "Lobby.changeState." + toChangeStateType.ToString();

		LoadBase.isLoading( true, hundlestring);

		// Trace: startwait counts 5..0 without effect, so 6 frames pass first. After that, attime
		// counts down by frame time, but only on frames where all progress is finished. Then
		// endwait needs 16 more such frames before the loop breaks.
		int startwait = 5;
		int endwait = 15;

		float attime = LobbyMainPanelController.tween_movetime[0];

		while (true) {
			if (startwait-- < 0) {
				if (LLState_Lobby.isProgressFinishAll()) {
					// 遷移開始タイムを監視
					if((attime -= Time.deltaTime) <= 0.0f)		
					{
						// 終了待ち
						if(endwait-- < 0)
						{
							break;
						}
					}
				}
			}
			yield return true;
		}

		Debug.Log ("call changeSubState {0}", toChangeStateType );
		// Passing false skips the isChangeStateNow rejection and keeps the main from/to types
		// recorded by the outer call. If no Lobby instance exists, the type reads as null and
		// changeState only unlocks the footer.
		changeState (toChangeStateType, false );
		toChangeStateType = null;
		
		// Uses the same handle string as the isLoading(true) call above, so the two calls pair up.
		LoadBase.isLoading(false, hundlestring);
	}

	/// <summary>
	/// These three properties forward to the Lobby instance; the getter returns null and the setter
	/// does nothing when there is no Lobby.
	/// </summary>
	public static Type toChangeStateType
	{ 
		get{ 
			if (!LocationEntityBase<Lobby>.getInstance())
				return null;
			return LocationEntityBase<Lobby>.getInstance().toChangeStateType;
		}
		set
		{
			if(LocationEntityBase<Lobby>.getInstance())
			{
				LocationEntityBase<Lobby>.getInstance().toChangeStateType = value;
			}
		}
	}
	public static Type toChangeStateMainType
    { 
		get{ 
			if (!LocationEntityBase<Lobby>.getInstance())
				return null;
			return LocationEntityBase<Lobby>.getInstance().toChangeStateMainType;
		}
		set
		{
			if(LocationEntityBase<Lobby>.getInstance())
			{
				LocationEntityBase<Lobby>.getInstance().toChangeStateMainType = value;
			}
		}
	}
	public static Type fromChangeStateMainType
    { 
		get{ 
			if (!LocationEntityBase<Lobby>.getInstance())
				return null;
			return LocationEntityBase<Lobby>.getInstance().fromChangeStateMainType;
		}
		set
		{
			if(LocationEntityBase<Lobby>.getInstance())
			{
				LocationEntityBase<Lobby>.getInstance().fromChangeStateMainType = value;
			}
		}
	}


	/// <summary>
    /// 対象のステートへ処理
    /// </summary>
    /// <param name="t"></param>
    public static LLState_Lobby changeStageSubState(System.Type t)
	{
        // Fetches the LLState_Lobby held by BackGroundFrame and hands the type to its
        // changeSubState.
        LLState_Lobby st = LocationEntityBase<BackGroundFrame>.getInstance().getStateInstance<LLState_Lobby>();
        st.changeSubState(t);
        return st;
	}


	/// <summary>
	/// ステート変更
	/// </summary>
	/// <param name="t">変更するステートのType 基底ステートは除く</param>
	public static void changeState(System.Type t, bool isChangeStateNowCheck = true )
	{
		// ステート指定がなければなにもしない
		if (t == null) {
			// Even with nothing to do, the footer lock taken by NextRootState must be released.
			SystemBase<LobbyFooterController>.Instance.ExecuteUnLock();
			return;
		}

		// すでに持ち替え中ならなにもしない
		if (true == isChangeStateNowCheck && LLState_Lobby.isChangeStateNow (t)) {
			SystemBase<LobbyFooterController>.Instance.ExecuteUnLock();
			return;
		}

		// Any change drops the registered back action, so a screen that needs one must register it
		// again after the change. Clearing mStateNext below also makes ChengingState false, so
		// NextRootState accepts the next move.
		BackCallback = null;
		BackCallbackClearCancel = false;

		// マルチコルーチンをキャンセル
		mStateNext = null;

		// Only outer calls shift the main pair. Example: Home to Shop sets from=Home and to=Shop,
		// and the nested calls made with false leave that pair untouched.
		if( isChangeStateNowCheck )
		{
			fromChangeStateMainType = toChangeStateMainType;
			toChangeStateMainType = t;
		}

		Debug.Log ("<color=#00ff00>change state >> {0}</color>", t.ToString ());

		// ステートを切り替わった時処理
        LLState_Lobby st = changeStageSubState(t);
		APEvent_Lobby.InterPredicate = null;

		if (t == typeof(LLState_Purchase)){
			// When the target is Purchase, the Purchase addition already on BackGroundFrame is
			// removed after the sub-state change.
			LocationEntityBase<BackGroundFrame>.RemoveLocation (LocationEntityBase<BackGroundFrame>.getInstance().getAdditionStateInstance(typeof(LLState_Purchase)));
		}

		// 内包されているサブステートかどうか	
		foreach (ILocationLoaderOnState s in st.subStateArray()) {
			// サブステート内に検索ステートがあり、展開されていない場合
			if (s.subStateArray().Any(x => x.GetType() == t) && false == isInside (s.GetType())) {
				// サブステートを建て直し
				changeState (s.GetType(), false);
				// 継続歩状態 再度処理
				toChangeStateType = t;
				
				// Reached when the target sits under a child sub-state that is not expanded. The
				// child is built first, the target is stored as pending, and _toChangeState
				// finishes the move once loading settles. The break keeps later sub-states from
				// being switched now.
				LocationEntityBase<Lobby>.getInstance().StopCoroutine(_toChangeState ());
				LocationEntityBase<Lobby>.getInstance().StartCoroutine (_toChangeState ());   

				break;
			}
			// 展開されているなら対象のステートへ処理
			if (isInside (s.GetType())) {
				// For an expanded child, the target is forwarded so it can switch its own
				// sub-state.
				s.changeSubState (t);
			}

		}

		// The league-point rate is shown only on Home, Battle, BattleSetting and
		// CoopBattleSetting.
		if( t == typeof( LLState_Lobby_Home ) || 
		    t == typeof( LLState_Lobby_Battle ) ||
		    t == typeof( LLState_Lobby_BattleSetting ) ||
		    t == typeof( LLState_Lobby_CoopBattleSetting )
		)
		{
			// リーグマッチレートを表示
			ParameterUserProfile.SetActiveByLeaguePoint( true );
		}
		else
		{
			// リーグマッチレートを非表示
			ParameterUserProfile.SetActiveByLeaguePoint( false );
		}

		// The type is also forwarded to a Purchase state that is open on BackGroundFrame.
		if ((LocationEntityBase<BackGroundFrame>.getInstance().getAdditionStateInstance<LLState_Purchase>()) != null)
		{
			// BackFrame上にあるPurchaseへ送る
			LocationEntityBase<BackGroundFrame>.getInstance().getAdditionStateInstance<LLState_Purchase>().changeState( t );
        }

		if (LLState_Base<Lobby>.currentChildState != null)
		{
			// NOTE : UIToggleChanger がフッターのインスタンスを正確に捉えられないことがあったので強制表示して回避　（採掘・空中・情報を切替えた時のエレベーターは防げない…）
			GameObject footerL = LocationEntityBase<Lobby>.getInstance().FindGameObject("UILayerNonCamera/UI_layout_footer/null_L/footer_button_01");
			// The earlier active flags are saved and restored afterwards, so the forced display
			// lasts only for the ChangeLobbyFooterToggle call.
			var isFooterLActive = footerL.activeSelf;
			footerL.SetActive( true );
			GameObject footerR = LocationEntityBase<Lobby>.getInstance().FindGameObject("UILayerNonCamera/UI_layout_footer/null_R/footer_button_07");
			var isFooterRActive = footerR.activeSelf;
			footerR.SetActive( true );
			UIToggleChanger.ChangeLobbyFooterToggle(LLState_Base<Lobby>.currentChildState.ToString());
			footerL.SetActive(isFooterLActive);
			footerR.SetActive(isFooterRActive);
		}

		// 装備以外での装備パーツ周りにカメラがよっていた場合もどす
		if (t != typeof(LLState_Lobby_Lab) && t != typeof(LLState_Lobby_LabEquip)){
			LabEquipParts.ResetCameraAdjustType ();
		}

		// Releases the footer lock at the end of each change that got this far.
		SystemBase<LobbyFooterController>.Instance.ExecuteUnLock();

	}

	/// <summary>
	/// Unlike NextRootState, this checks no locks; it stops any pending move and replaces it with
	/// the given action.
	/// </summary>
	public static void NextState(System.Action act)
	{
		// ロード待つ
		if (mStateNext != null) {
			LocationEntityBase<BackGroundFrame>.getInstance().StopCoroutine (mStateNext);
			mStateNext = null;
		}
		StartStateNext (changeStateNext (act));
	}

	public static bool NextRootState(System.Type t)
	{
		// Returns false while the background is still moving, the footer is locked or a move is
		// pending; the caller can use the result to see whether the move started.
		if( !SingletonByMonoBehaviour<LobbyBackGround3D>.Instance.IsChenged )
			return false;
		if( SystemBase<LobbyFooterController>.Instance.IsLoeck ) 
			return false;
		if (mStateNext != null)
			return false;
		if( _NextStateType != t )
		    SystemBase<LobbyFooterController>.Instance.ExecuteLock();


		// Shop targets hide the character and battle strength. The later branches test
		// toChangeStateMainType, which at this point is still the screen being left, so they
		// restore what the shop, gasha or training screens hid.
		if (t == typeof(LLState_Lobby_Shop) ||
		    t == typeof(LLState_Lobby_ShopItem) ||
		    t == typeof(LLState_Purchase) ||
		    t == typeof(LLState_Lobby_ShopPoint) ||
		    t == typeof(LLState_Lobby_ShopParts) ||
		    t == typeof(LLState_Lobby_ShopItemRecovery)
		    )
		{
			// ショップトップ/ポイント精算/アイテム詳細/パーツ詳答
			SingletonByMonoBehaviour<LobbyCharacterManager>.Instance.HideCharacter();
			ParameterUserProfile.instance.HideBattleStrength();
		}
		else if( toChangeStateMainType == typeof(LLState_Lobby_Shop) ||
			     toChangeStateMainType == typeof(LLState_Lobby_ShopTelmerio) ||
		         toChangeStateMainType == typeof(LLState_Lobby_ShopItem) ||
		         toChangeStateMainType == typeof(LLState_Lobby_ShopPoint) ||
		         toChangeStateMainType == typeof(LLState_Lobby_ShopParts) ||
		         toChangeStateMainType == typeof(LLState_Purchase) ||
		         toChangeStateMainType == typeof(LLState_Lobby_ShopItemRecovery)
                )
		{
			// 遷移元がショップカテゴリだった場合
			SingletonByMonoBehaviour<LobbyCharacterManager>.Instance.ShowCharacter();
			SystemBase<LobbyFooterController>.Instance.ShowShopInfoIfNeeded();
			ParameterUserProfile.instance.ShowBattleStrength();
		}
		else if( toChangeStateMainType == typeof(LLState_Lobby_Gasha) )
		{
			// ガチャ画面だった場合
			// 戦闘力のみ表示する
			ParameterUserProfile.instance.ShowBattleStrength();
		}
		else if( toChangeStateMainType == typeof(LLState_Lobby_BattleTrainingInfo) )
		{
			// トレーニング画面だから
			// ※トレーニング画面に入る為に一時的に停止していた場合があるから処理を入れておくよ
			SingletonByMonoBehaviour<LobbyCharacterManager>.Instance.ShowCharacter();
			ParameterUserProfile.instance.ShowBattleStrength();
		}

		_NextStateType = t;

		// From here the footer stays locked until changeState or ChangeRootStateNext releases it.
		StartStateNext (ChangeRootStateNext (t));
		return true;
	}

	/// <summary>
	/// If nextWait is set, loading is polled every 0.1 s, then after 0.3 s it is checked again,
	/// repeating until loading stays off; the flag is then cleared.
	/// </summary>
	static System.Collections.IEnumerator changeStateNext(System.Action act)
	{
		// ネットワークトランザクションが終わるまで待つ
		if (nextWait) {
			// ロード中にとまりました
			// 直前に開始されたロードが終わった際にスキップされるのを防ぐため　終わるまで待つ
			do {
				// とりあえずロードが終わるまで待つ（間で開始したのはスキップする）
				while (LoadBase.isLoading ()) {
					yield return new WaitForSeconds (0.1f);
				}
				// インターバル的なのを入れてから再チェック
				yield return new WaitForSeconds (0.3f);
			} while(LoadBase.isLoading ());
			nextWait = false;
		}

		// Gives one 0.2 s grace when progress is unfinished or the screen mask is up; if that
		// persists, the action is dropped.
		if (!LLState_Lobby.isProgressFinishAll () || ScreenMaskController.getInstance ().gameObject.activeSelf) {
			yield return new WaitForSeconds (0.2f);
			if (!LLState_Lobby.isProgressFinishAll () || ScreenMaskController.getInstance ().gameObject.activeSelf) {
				// 実行されませんでした...
				mStateNext = null;
				yield break;
			}
		}
		// nextのActionを実施
		mStateNext = null;
		if (act != null) {
			act ();
		}
		// Tells StartStateNext that the move finished, in case it did so before the first yield.
		mStateNextEnded = true;

		yield break;
	}

	// ルートのステートを変更する（戻る処理以外）
	public static System.Collections.IEnumerator ChangeRootStateNext(System.Type t)
	{
		// If the background is still busy the move is abandoned, and the footer lock from
		// NextRootState is released.
		if( !SingletonByMonoBehaviour<LobbyBackGround3D>.Instance.IsChenged )
		{
			SystemBase<LobbyFooterController>.Instance.ExecuteUnLock();
			yield break;
		}
		LocationKind kind = _LocationKind [t];

		// ここから元の場所退場処理
		foreach (ILocationLoaderOnState s in LocationEntityBase<Lobby>.getInstance().state.subStateArray()) {
			// Every expanded sub-state other than the target is told to go inactive before the
			// location change.
			if (LocationEntityBase<BackGroundFrame>.getInstance().getAdditionStateInstance(s.GetType()) != null 
				&& s.GetType() != t )
			{
				s.callNonActive();
			}
		}

		// Starts the background move; the loops below wait one frame at a time until the
		// background and then the footer report they are done.
		SingletonByMonoBehaviour<LobbyBackGround3D>.Instance.ChangeLocation(kind);

		while( !SingletonByMonoBehaviour<LobbyBackGround3D>.Instance.IsChenged )
			yield return 0;

		while (!SystemBase<LobbyFooterController>.Instance.IsChenged)
			yield return 0;

		// ステートを変更
		changeState( t );
		mStateNextEnded = true;

	}

	/// <summary>
	/// ホームに一度戻っていったん押下したステートに切り替える
	/// </summary>
	/// <param name="t">押下したステートSystem.Type</param>
	public static void NextRootStateAdjustLocation(System.Type t)
	{
		// ロード待つ
		if (mStateNext != null) {
			// Unlike NextRootState, this takes no footer lock, ignores the footer and
			// _NextStateType, and stores the handle directly.
			LocationEntityBase<BackGroundFrame>.getInstance().StopCoroutine (mStateNext);
			mStateNext = null;
		}
		if( !SingletonByMonoBehaviour<LobbyBackGround3D>.Instance.IsChenged )
			return;
        mStateNext = LocationEntityBase<BackGroundFrame>.getInstance().StartCoroutine(ChangeRootStateAdjustLocation(t));
	}

	/// <summary>
	/// ホームに一度戻っていったん押下したステートに切り替える
	/// </summary>
	/// <param name="t">押下したステートSystem.Type</param>
	public static System.Collections.IEnumerator ChangeRootStateAdjustLocation(System.Type t)
	{
		if( !SingletonByMonoBehaviour<LobbyBackGround3D>.Instance.IsChenged )
			yield break;
		
		LocationKind kind = _LocationKind [t];
		
		foreach (ILocationLoaderOnState s in LocationEntityBase<Lobby>.getInstance().state.subStateArray()) {
			if (LocationEntityBase<BackGroundFrame>.getInstance().getAdditionStateInstance(s.GetType()) != null 
				&& s.GetType() != t )
			{
				s.callNonActive();
			}
		}

        // ホームに一度戻る
		SingletonByMonoBehaviour<LobbyBackGround3D>.Instance.UpdateLocationKind(LocationKind.home);

		while( !SingletonByMonoBehaviour<LobbyBackGround3D>.Instance.IsChenged )
			yield return 0;
		
		// 場所を切り替え
		SingletonByMonoBehaviour<LobbyBackGround3D>.Instance.ChangeLocation(kind);
		
		// アニメーションが終わるのを待って
		while( !SingletonByMonoBehaviour<LobbyBackGround3D>.Instance.IsChenged )
			yield return 0;
			
		// ステートを変更
		changeState( t );
	}

    /// <summary>
    /// When true, the callback survives the press that runs it.
    /// </summary>
    static bool BackCallbackClearCancel = false;
    static System.Action BackCallback = null;
    /// <summary>
    /// 戻るボタンの処理を設定する
    /// </summary>
    /// <param name="callback"></param>
    public static void SetBackButtonAction(System.Action callback, bool clearCancel = false)
    {
        BackCallback = callback;
        BackCallbackClearCancel = clearCancel;
    }

	
	protected void Event_Select_Back()
	{
		Debug.Log(this);

		// Trace with clearCancel true: the first press runs the callback and keeps it, and the
		// flag resets to false. The second press runs it again and clears it.
		if (BackCallback != null)
		{
			BackCallback();
            if (!BackCallbackClearCancel) {
                BackCallback = null;
            }
			BackCallbackClearCancel = false;
		}
        else
        {
            // With no callback registered, back behaves like the Home button.
            Debug.LogWarning("BackCallback null");

            // ヘッダーのみならイン
            if (ParameterUserProfile.IsHeaderOnly())
            {
                ParameterUserProfile.instance.ChangeParametor("IN");
            }

            if( LobbyFooterController.IsFooterBackAndHomeOnly() )
            {
                SystemBase<LobbyFooterController>.Instance.ChangeParametor("IN");
            }
            NextRootState(typeof(LLState_Lobby_Home));

            // Only starts home BGM when another track is playing, so the current track is not
            // restarted.
            if ("M02_home" != SystemBase<AudioManager2>.Instance.GetCurrentBGMName())
            {
                // 現在のBGMと違う場合かかる
                SystemBase<AudioManager2>.Instance.StopAndPlayBGM(
                    "M02_home",
                    isStartFadeIn: true,
                    duration: 60f,
                    finish: null,
                    onLoaded:null
                    );
            }
        }
	}


	/// <summary>
	/// Brings the header and footer back in when only back/home is shown, requests Home, and
	/// switches BGM even if NextRootState returned false.
	/// </summary>
	virtual protected void Event_Select_Home()
	{
		Debug.Log(this);

		// ヘッダーのみならイン
		if( ParameterUserProfile.IsHeaderOnly() )
		{
			ParameterUserProfile.instance.ChangeParametor("IN");
		}

		if( LobbyFooterController.IsFooterBackAndHomeOnly() )
		{
			SystemBase<LobbyFooterController>.Instance.ChangeParametor("IN");
		}

		NextRootState(typeof(LLState_Lobby_Home));
	    
        if ("M02_home" != SystemBase<AudioManager2>.Instance.GetCurrentBGMName())
        {
            // 現在のBGMと違う場合かかる
            SystemBase<AudioManager2>.Instance.StopAndPlayBGM(
                "M02_home",
                isStartFadeIn: true,
                duration: 60f,
                finish: null,
                onLoaded: null
                );
        }
	}
}

/// <summary>
/// The gasha screen's buttons call changeState directly, so no background location move or footer
/// lock takes place.
/// </summary>
class APEvent_Lobby_Gasha : APEvent_Lobby_ChildBase
{
	void Event_Select_Shop()
	{
		Debug.Log("<color=#ffffff>Event_Select_Shop</color>");
		changeState( typeof(LLState_Lobby_Shop) );
	}

	void Event_Select_Purchase()
	{
		Debug.Log("<color=#ffffff>Event_Select_Purchase</color>");
        changeState(typeof(LLState_Purchase));
	}

	void Event_Select_Probability()
	{
	}
}
