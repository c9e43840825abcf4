/*
 * Tweens a lobby panel in and out, sliding it one screen width to the right when it is hidden, and
 * registers each instance in a static dictionary by URI parent. Start hides the panel at once.
 * setActive picks Enable or Disable, and Play wraps the stored callback and starts the tween with
 * OnPlayCallBack as the completion message.
 */
using UnityEngine;
using System.Collections;

public class LobbyPanelController : DialogController {
    public static float[] tween_movetime = new float[]{ 0.3f,0.3f };
    public static float[] tween_alpha = new float[]{ 1f,0f };
    public static Vector3[] tween_scale = new Vector3[]{ Vector3.one,Vector3.one };
    /// <summary>
    /// Screen.width is read only once, when the static arrays are initialised, so the hidden offset
    /// does not follow later resolution changes.
    /// </summary>
    public static Vector3[] pos = new Vector3[]{ Vector3.zero, Vector3.right*Screen.width };
    public static iTween.EaseType[] tween_type = new iTween.EaseType[]{ iTween.EaseType.easeInOutCubic,iTween.EaseType.easeInOutCubic };
    private GameObject tween_target { get; set; }
    private System.Action CallbackAction { get; set; }
    /// <summary>
    /// Keyed by LoadUri.getUriParent; getting through the instance property throws if the key is
    /// absent.
    /// </summary>
    public static System.Collections.Generic.Dictionary<string,LobbyPanelController> instance_collection = new System.Collections.Generic.Dictionary<string, LobbyPanelController> ();
    public LobbyPanelController instance {
        get{ return instance_collection[LoadUri.getUriParent(this.transform)]; }
        set{ instance_collection[LoadUri.getUriParent(this.transform)] = value; }
    }
    /// <summary>
    /// Finds an entry only when a URI parent equals the full name of type T.
    /// </summary>
    public static LobbyPanelController getInstance<T>() where T : class{
        return (instance_collection.ContainsKey (typeof(T).ToString ())) ? instance_collection [typeof(T).ToString ()] : null;
    }
    void Awake(){
        instance = this;
    }
    void Start(){
        // Runs the Hidden tween directly, without a completion message or the freeze that Play
        // applies.
        hidden ();
    }
    public void hidden(){
        NGUIUtil_TweenController.Begin (instance.Hidden (), string.Empty);
    }

    public void setActive(bool bl, System.Action callback = null){
        lock (instance) {
            // A null callback becomes an empty action, so the wrapper in Play always has something
            // to call.
            CallbackAction = callback ?? (() => {
            });
            if (instance == null || !instance.gameObject.activeSelf || !LoadUri.getRootTransform (instance.transform).gameObject.activeSelf) {
                return;
            }
            instance.gameObject.SetActive (true);
            // false plays Disable and true plays Enable.
            instance.StartCoroutine (instance.Play (bl == false ? instance.Disable () : instance.Enable (), bl));
        }
    }
    protected override IEnumerator Play(NGUIUtil_TweenController.Setting setting,bool tomasking=false){
        // This wraps the callback set by setActive, so the panel is made static again and then
        // the caller's callback runs at the end.
        System.Action prior_callback = CallbackAction;
        CallbackAction = () => {
            LPDNGUI.UIPanelStatic (tween_target,true);
            if (prior_callback != null) {
                prior_callback.Invoke ();
            }
        };
        tween_target = LoadUri.getRootTransform (setting.target.transform).gameObject;
        LPDNGUI.UIPanelStatic (tween_target,false);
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
        setting.alpha_target = gameObject;
        // Index 0 and index 1 each pick a matching entry from every static array, so the arrays
        // must stay the same length.
        setting.tween_movetime = tween_movetime [index];
        setting.tween_scale = tween_scale [index];
        setting.tween_alpha = tween_alpha [index];
        setting.pos = pos [index];
        setting.tween_type = tween_type [index];
        return setting;
    }
}
