/*
 * Keeps listener delegates per event type and vets candidate delegates.
 */
using System;
using System.Collections.Generic;

using System.Reflection;

public partial class CharacterEventHandler
{
    public Dictionary<Type,List<Delegate>> eventDictionary = new Dictionary<System.Type,List<Delegate>>();

    Type[] eventHandlerMethodParamType = new Type[1];

    public void RemoveAllListener(){
        _DelegateCache.Clear();
    }

    /// <summary>
    /// A delegate passes only when its method carries CharacterEventAttribute, searched with
    /// inheritance, and its first parameter type is exactly T, staged in the one-element array
    /// field.
    /// </summary>
    private bool CheckMethod<T>( EventDelegate<T> del ) where T : CharacterEvent
    {
        eventHandlerMethodParamType[0] = typeof(T);

        return del.Method.IsDefined( typeof(CharacterEventAttribute) , true )
            && del.Method.GetParameters().Is( x=> x[0].ParameterType == eventHandlerMethodParamType[0] );
    }
}
