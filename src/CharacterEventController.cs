/*
 * Raises typed character events and reuses one instance per event type. The first Raise<T> creates
 * the instance, stamps it with the sender given to Initialize, and caches it. Each call lets the
 * caller fill the instance through process, then passes it to the handler.
 */
using System;
using System.Collections.Generic;

public class CharacterEventController {

    private CharacterCore _Sender = null;
    private CharacterEventHandler _EventHandler = new CharacterEventHandler();
    private Dictionary<Type,CharacterEvent> _EventCache = new Dictionary<Type, CharacterEvent>();

    public CharacterEventHandler Handler { get { return _EventHandler; } }

    public void Raise<T>( Action<T> process ) where T : CharacterEvent,new() {

        var type = typeof(T);
        T e = null;

        // Sender is set only when the instance is created, so Initialize must run before the first
        // Raise of each type.
        if ( _EventCache.ContainsKey(type) == false ) {
            e = new T();
            e.Sender = _Sender;
            _EventCache.Add( type , e );
        }
        else {
            e = (T)_EventCache[type];
        }

        process( e );
        _EventHandler.Raise( e );
    }

    public void Initialize( CharacterCore chara ){
        _Sender = chara;
    }
}
