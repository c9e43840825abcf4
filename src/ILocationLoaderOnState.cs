/*
 * Defines what every loader state must provide: the loaded entity and its scene object, how the
 * screen is filtered during a state change, and hooks for lifecycle, activation, back button, next
 * state and sub states.
 */
using UnityEngine;

/// <summary>
/// ステート スーパークラス
/// </summary>
public abstract class ILocationLoaderOnState
{
    public ILocationEntity location_hundler { get; set; }
    public GameObject location_instance { get; set; }

    /// <summary>
    /// By default a state change uses a black screen filter for the configured filter time, and
    /// does not wait for the fade.
    /// </summary>
    public virtual BackGroundFrame.ScreenFilter changeStateScreenType () { return BackGroundFrame.ScreenFilter.ScreenBlack; }
    public virtual float changeStateScreenTime () { return LoaderSetting.screenfilter_time; }
    public virtual bool isWaitChangeStateOfFadeTime () { return false; }

    public abstract void Execute ();
    public abstract void ExecutePreAction ();
    public abstract void ExecutePostAction ();
    public abstract void Close ();
    public abstract void callActive ();
    public abstract void callNonActive ();
    public abstract bool isActive ();
    public abstract void OnBackButton ();
    public abstract void OnSetNextState ();

    public virtual void SetConstructor ( object obj ) {}
    public virtual void OnStateEntry () {}

    public abstract ILocationLoaderOnState[] subStateArray ();
    public abstract void changeSubState ( System.Type t );
}
