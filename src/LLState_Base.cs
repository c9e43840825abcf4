/*
 * Gives loader states a shared implementation bound to one entity type T. Execute loads T's
 * location and registers this state on the loaded entity, and Close clears that location. The
 * activation calls show or hide the loaded object. Pre and post actions, next state and sub states
 * are left empty for subclasses to fill in.
 */
using System;
using System.Collections.Generic;

using UnityEngine;


/// <summary>
/// LocationLoader を使ったある程度汎用性の高い State のクラス 
/// コンストラクタや、拡張メソッドを使い State での動作を調整することが可能
/// </summary>
public abstract class LLState_Base<T> : ILocationLoaderOnState
    where T : LocationEntityBase< T >
{

    /// <summary>
    /// This is static in a generic class, so each closed type T keeps its own value.
    /// </summary>
    public static Type currentChildState { get; protected set; }

    public Type parentState { get; protected set; }
    public List<Type> childStates { get; protected set; }

    public override void Close()
    {
        LocationEntityBase<T>.ClearLocation();
    }


    public override void Execute()
    {
        // Forces normal time speed, so a pause or slow motion left by an earlier state does not
        // carry into the loaded location.
        if( !Time.timeScale.Equals( 1.0f ) ) { Time.timeScale = 1.0f; }
        
        // callback is whatever a subclass assigned, and may be null. The entity's gameObject
        // becomes location_instance, which callActive, callNonActive and isActive rely on.
        location_hundler = LocationEntityBase<T>.LoadLocation( callback ) as ILocationEntity;
        location_instance = location_hundler.gameObject;
		LocationEntityBase<T>.getInstance().state = this;
    }


    public override void ExecutePreAction()
    {
    }
    public override void ExecutePostAction()
    {
    }


    protected System.Action callback { get; set; }

    public override void callActive()
    {
        if( location_instance == null ) return;
        location_instance.SetActive( true );
    }
    public override void callNonActive()
    {
        if( location_instance == null ) return;
        location_instance.SetActive( false );
    }
    public override bool isActive()
    {
        if( location_instance == null ) return false;
        return location_instance.activeSelf;
    }

    public override void OnBackButton()
    {
        Debug.Log( "on back button" );
        
        Debug.LogWarning( "NotImplementedException at {0}", typeof(T) );
    }
    public override void OnSetNextState()
    {}
    public override void changeSubState( Type t ){      }
    public override ILocationLoaderOnState[] subStateArray(){ return new ILocationLoaderOnState[0]; }
}
