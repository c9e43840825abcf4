using System;
using System.Collections.Generic;

using System.Reflection;

/// <summary>
/// Keeps listeners by event type and calls them through reflection.
/// </summary>
public class CharacterEventHandler
{
    public Dictionary<Type,List<Delegate>> eventDictionary = new Dictionary<System.Type,List<Delegate>>();

    public delegate void EventDelegate<T>( T e ) where T : CharacterEvent;
    Type[] eventHandlerMethodParamType = new Type[1];

    /// <summary>
    /// Dispatch uses the static type T, not the event's runtime type. Listeners run in the order
    /// they were added.
    /// </summary>
    public void Raise<T>(T e) where T : CharacterEvent
    {
        if( eventDictionary.ContainsKey( typeof(T) ) == false ) {
            return;
        }

        List<Delegate> delegates = eventDictionary[typeof(T)];
        for ( int i = 0; i < delegates.Count; i += 1 ) {

            Delegate del = delegates[i];

            if (del != null) {

                del.DynamicInvoke(e);
            }
        }
    }


    /// <summary>
    /// Only methods marked CharacterEventAttribute whose first parameter is exactly T are added.
    /// Others are silently dropped. The same delegate may be added twice.
    /// </summary>
    public void AddListener<T>(EventDelegate<T> del) where T : CharacterEvent
    {
        if( eventDictionary.ContainsKey( typeof(T) ) == false ) {
            eventDictionary[typeof(T)] = new List<Delegate>();
        }

        List<Delegate> delegates = eventDictionary[typeof(T)];

        if ( CheckMethod<T>(del) == false ) {
            return;
        }

        delegates.Add(del);
    }

    /// <summary>
    /// Removes only the first matching delegate.
    /// </summary>
    public void RemoveListener<T>(EventDelegate<T> del) where T : CharacterEvent
    {
        if (eventDictionary.ContainsKey(typeof(T)) == false) {
            return;
        }

        List<Delegate> delList = eventDictionary[typeof(T)];
        delList.Remove(del);
    }

    public void RemoveAllListener(){
        eventDictionary.Clear();
    }

    private bool CheckMethod<T>( EventDelegate<T> del ) where T : CharacterEvent
    {
        eventHandlerMethodParamType[0] = typeof(T);

        return del.Method.IsDefined( typeof(CharacterEventAttribute) , true )
            && del.Method.GetParameters().Is( x=> x[0].ParameterType == eventHandlerMethodParamType[0] );
    }
}
