/*
 * Tweens a lobby main panel in and out using settings taken per index from its static arrays, and
 * registers each instance in a shared dictionary keyed by the URI parent of its transform. Start
 * queues a check that hides the panel once its location entity has finished progressing, unless
 * the current lobby child state names this panel's root. setActive stores a callback and plays
 * Enable or Disable through Play. Play freezes the panel, raises the screen mask under this
 * object's hash key and starts the tween, and OnPlayCallBack runs the accumulated callback when
 * the tween finishes.
 */
using UnityEngine;
using System.Collections;

public class LobbyMainPanelController : DialogController {
    public static float[] tween_movetime = new float[]{ 0.3f,0.3f };
    public static float[] tween_alpha = new float[]{ 1f,0f };
    public static Vector3[] tween_scale = new Vector3[]{ Vector3.one,Vector3.one };
    public static Vector3[] pos = new Vector3[]{ Vector3.zero, Vector3.zero };
    public static iTween.EaseType[] tween_type = new iTween.EaseType[]{ iTween.EaseType.easeInOutCubic,iTween.EaseType.easeInOutCubic };
    private GameObject tween_target { get; set; }
    private System.Action CallbackAction { get; set; }
    private GameObject panelObject { get; set; }
    /// <summary>
    /// Getting through the instance property uses the dictionary indexer, which throws if this URI
    /// parent was never registered.
    /// </summary>
    public static System.Collections.Generic.Dictionary<string,LobbyMainPanelController> instance_collection = new System.Collections.Generic.Dictionary<string, LobbyMainPanelController> ();
    public LobbyMainPanelController instance {
        get{ return instance_collection[LoadUri.getUriParent(this.transform)]; }
        set{ instance_collection[LoadUri.getUriParent(this.transform)] = value; }
    }
    /// <summary>
    /// Looks up the type's full name string, so it finds an entry only when a URI parent equals
    /// that name.
    /// </summary>
    public static LobbyMainPanelController getInstance<T>() where T : class{
        return (instance_collection.ContainsKey (typeof(T).ToString ())) ? instance_collection [typeof(T).ToString ()] : null;
    }
    void Awake(){
        instance = this;
    }

    void OnDestroy(){
        // The key stays in the dictionary with a null value, so later gets return null instead of
        // throwing.
        instance = null;
    }
    void Start(){
        int counter = 0;
        int countok = 10;
        ILocationEntity target = LoadUri.getRootTransform (this.transform).GetComponent (LoadUri.getUriParent (this.transform)) as ILocationEntity;
        System.Action action = () => {
            // The panel hides unless the name of the current lobby child state ends with this
            // panel's root name.
            if (!LLState_Base<Lobby>.currentChildState.ToString().EndsWith(LoadUri.getRootTransform(this.transform).name)) {
                hidden ();
            }
        };
        System.Func<bool> wait = () =>{
            if(target.isProgressFinish){
                // With countok at 10, the wait first succeeds on the twelfth finished check, when
                // counter is 11.
                if(counter++ > countok){
                    return true;
                }
            }
            return false;
        };
        QueboxCollection.createQueboxAndAddQue (this.GetHashCode ().ToString (),wait,action);
    }
    public void hidden() {
        if (LoadUri.getRootTransform(this.transform).gameObject.activeSelf) {
            StartCoroutine (Play (Hidden ()));
        }
    }

    public void setActive(bool bl, System.Action callback = null){
        lock (instance_collection) {
            // The callback is always replaced, with an empty action standing in for null, so the
            // steps that Play appends have a delegate to join.
            CallbackAction = callback ?? (() => {
            });
            if (instance == null || !instance.gameObject.activeSelf || !LoadUri.getRootTransform (instance.transform).gameObject.activeSelf) {
                Debug.LogWarning ("setActive stoped ...{0}", this);
                return;
            }
            instance.gameObject.SetActive (true);
            // false plays Disable and true plays Enable; the flag is also passed on as tomasking.
            instance.StartCoroutine (instance.Play (bl == false ? instance.Disable () : instance.Enable (), bl));
        }
    }
    protected override IEnumerator Play(NGUIUtil_TweenController.Setting setting,bool tomasking=false){
        // Appended after the caller's callback, so the caller's code runs first, then the panel is
        // made static again and the mask for this hash key is lowered.
        CallbackAction += () => {
            LPDNGUI.UIPanelStatic (tween_target,true);
			Debug.Log("***ScreenMaskController.setActive : LobbyMainPanelController.Play 132 : false : key="+this.GetHashCode().ToString());
            ScreenMaskController.setActive (false,this.GetHashCode().ToString());
        };
        tween_target = LoadUri.getRootTransform (setting.target.transform).gameObject;
        LPDNGUI.UIPanelStatic (tween_target,false);
		Debug.Log("***ScreenMaskController.setActive : LobbyMainPanelController.Play 147 : true : key="+this.GetHashCode().ToString());
        ScreenMaskController.setActive (true,this.GetHashCode().ToString());
        NGUIUtil_TweenController.Begin (setting, "OnPlayCallBack");
        yield break;
    }
    void OnPlayCallBack(){
        if (CallbackAction != null) {
            CallbackAction.Invoke ();
        }
    }
    protected override DialogSetting GetSetting(int index){
        DialogSetting setting = new DialogSetting ();

        setting.target = gameObject;
        // Uses the root object while panelObject is unset.
        setting.alpha_target = this.panelObject??LoadUri.getRootTransform (transform).gameObject;
        setting.tween_movetime = tween_movetime [index];
        setting.tween_scale = tween_scale [index];
        setting.tween_alpha = tween_alpha [index];
        setting.pos = pos [index];
        setting.tween_type = tween_type [index];
        return setting;
    }
}
