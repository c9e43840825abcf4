/*
 * Provides the shared lifecycle of lobby child screens, each tied to a location entity of type T.
 * Construction adds callbacks that wait until the location has finished its progress and then
 * clear the loading flag set in Execute. The bool constructor also adds a callback that, under a
 * screen mask, activates or deactivates the screen according to is_startup_setactive. callActive
 * and callNonActive run as coroutines on the Lobby instance, one at a time per screen, waiting for
 * the location and for fade times read from DevelopPlayerSettings at construction.
 */
using UnityEngine;
using System;
using System.Collections;

public abstract class LLState_Lobby_Base<T> : LLState_Base<T> where T : LocationEntityBase<T>  {

    public bool is_startup_setactive;
    private bool IsCallNonActiveCoroutine = false;

    public float fadetime = DevelopPlayerSettings.instance.lobbyBaseUIPanelFader.fadetime;
	public float start_fadetime = DevelopPlayerSettings.instance.lobbyBaseUIPanelFader.start_fadetime;
	public float close_fadetime = DevelopPlayerSettings.instance.lobbyBaseUIPanelFader.close_fadetime;

	public LLState_Lobby_Base(object e){
		callback += getDefaultCallback();
	}
    /// <summary>
    /// Callbacks run in the order added: first the loading-flag queue, then the startup activation.
    /// The object constructor adds only the first.
    /// </summary>
    public LLState_Lobby_Base(bool startup_setactive = false){
        is_startup_setactive = startup_setactive;
		callback += getDefaultCallback();
        callback += () => {
            startAction(() => {
				if (is_startup_setactive){
					callActive();
				}else{
					callNonActive();
				}
			});
		};
	}
	/// <summary>
	/// Parses the argument's text, so true and "True" both work; any other text makes bool.Parse
	/// throw.
	/// </summary>
	public override void SetConstructor(object obj){
		is_startup_setactive = bool.Parse(obj.ToString());
        Debug.Log("is_startup_setactive: {0}", is_startup_setactive);
		base.SetConstructor(obj);
	}
	/// <summary>
	/// Pairs the loading flag set in Execute with the one cleared by the default callback; both
	/// build the key from this instance's text and hash.
	/// </summary>
	private string loadingkey{
		get{return this.ToString() + "@" + this.GetHashCode() + "@contructer";}
	}

	private Action getDefaultCallback(){
		return
		()=>{
			QueboxCollection.createQueboxAndAddQue(
				"LLState.callback." + loadingkey,
				()=>{return location_hundler.isProgressFinish;},
				()=>{
					LoadBase.isLoading(false, loadingkey);
				});
		};
	}
    public override void Execute(){
	    LoadBase.isLoading(true, loadingkey);
        base.Execute();
	}

	/// <summary>
	/// The mask release is appended after the caller's action, so the mask stays until the
	/// activation call has run.
	/// </summary>
	public void startAction(Action callback){
        Debug.Log("***ScreenMaskController.setActive : LLState_Lobby_Base.startAction 89 : true : key=LLState_Lobby_Base.startAction");
		ScreenMaskController.setActive(true, "LLState_Lobby_Base.startAction");
		callback += ()=>{
            Debug.Log("***ScreenMaskController.setActive : LLState_Lobby_Base.startAction 93 : false : key=LLState_Lobby_Base.startAction");
			ScreenMaskController.setActive(false, "LLState_Lobby_Base.startAction");
			};
		var t = LocationEntityBase<T>.getInstance();
		t.CheckProgressFinish(callback);
	}


	public static void createProgressListQue(Transform from, Action e){
		var location = LoadUri.getLocation(from.gameObject);
		createProgressListQue(location, e);
	}
	/// <summary>
	/// The queue key is T's type hash, so all calls for the same T share one queue. The cast makes
	/// the null check use UnityEngine.Object, so a destroyed location counts as missing.
	/// </summary>
	public static void createProgressListQue(ILocationEntity location, Action e){
		string hash = typeof(T).GetHashCode().ToString();//注意! @ここはT型が書いてある! 間違えないように注意すること
		Func<QueEntityStocker, bool> f = (QueEntityStocker q)=>{return (UnityEngine.Object)location != null && location.isProgressFinish;};
		QueboxCollection.createQuebox(hash, f).Add(new QueEntity_Default(e));
	}


	private UnityEngine.Coroutine _callActiveCoroutine;
	/// <summary>
	/// Stopping a pending coroutine lets only the latest activation or deactivation finish; because
	/// the mask key is shared, the replacement's final unmask lifts the mask the stopped one set.
	/// </summary>
	override public void callActive(){
		if (!LocationEntityBase<Lobby>.getInstance())return;
		if (_callActiveCoroutine!=null){
			LocationEntityBase<Lobby>.getInstance().StopCoroutine(_callActiveCoroutine);
		}	
		_callActiveCoroutine = LocationEntityBase<Lobby>.getInstance().StartCoroutine(callActiveCoroutine());
	}

	override public void callNonActive(){
		if (!LocationEntityBase<Lobby>.getInstance())return;
		if (_callActiveCoroutine!=null){
			LocationEntityBase<Lobby>.getInstance().StopCoroutine(_callActiveCoroutine);
		}	
		_callActiveCoroutine = LocationEntityBase<Lobby>.getInstance().StartCoroutine(callNonActiveCoroutine());
	}


	private IEnumerator callActiveCoroutine(){
        setScreenMask (true);
        while (!location_hundler || !location_instance) {
			yield return true;
		}
		// A deactivation stopped mid-fade leaves IsCallNonActiveCoroutine set; the screen is then
		// fully deactivated before it is activated again.
		if (
			location_hundler.gameObject
			 && location_hundler.gameObject.activeInHierarchy
			&& IsCallNonActiveCoroutine
        ){
			IsCallNonActiveCoroutine = false;
			base.callNonActive();
		}
		base.callActive();
		float _fadetime = fadetime;
        // Counts down by frame time; with fadetime 0.25 at 60 frames per second this waits about
        // 15 frames.
        while (0 < (_fadetime -= Time.deltaTime)) {
		    yield return true;
        }
        setScreenMask (false);
		_callActiveCoroutine = null;
		yield break;
	}
	private IEnumerator callNonActiveCoroutine(){
		setScreenMask (true);
        while (!location_hundler || !location_instance) {
			yield return true;
		}

		IsCallNonActiveCoroutine = true;
		var faders = location_hundler.GetComponentsInChildren<Attach_UIPanel_Fader>();
		if (faders.Length>0){
			 System.Linq.Enumerable.ToList(faders).ForEach((c)=>{c.Close();});
		}
		// Waits through all three fade phases; if the settings hold LobbyBaseUIPanelFader's
		// defaults of 0.25, 0.25 and 0, this is about half a second before the screen is
		// deactivated.
		float _fadetime = fadetime + start_fadetime + close_fadetime;
        while (0 < (_fadetime -= Time.deltaTime)) {
		    yield return true;
        }
		base.callNonActive();
		IsCallNonActiveCoroutine = false;
        setScreenMask (false);
        _callActiveCoroutine = null;
		yield break;
	}
	void setScreenMask(bool flag){
        ScreenMaskController.setActive (flag, "LLStaete_Lobby_Base@" + typeof(T).ToString() + "." + this.GetHashCode());
	}
}

[Serializable]
public class LobbyBaseUIPanelFader{
	public float fadetime = 0.25f;
	public float start_fadetime = 0.25f;
	public float close_fadetime;
}
