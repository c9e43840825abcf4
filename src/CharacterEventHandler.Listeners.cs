/*
 * Keeps one multicast delegate per event type so that a raised character event reaches every
 * listener registered for that exact type. Listeners arrive either as typed EventDelegate<T>
 * instances or by scanning a type for static methods marked with CharacterEventAttribute. Both
 * paths read and write the shared _DelegateCache, keyed by the event type. Raise looks up only
 * typeof(T), so a handler registered for a base event type is not called when an event is raised
 * as a derived T.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public partial class CharacterEventHandler
{
    public enum CharacterEventType
    {
        Damage
    }

    /// <summary>
    /// Removal drops a key once its combined delegate becomes null.
    /// </summary>
    private readonly Dictionary<Type, Delegate> _DelegateCache = new Dictionary<Type, Delegate>();
    public delegate void EventDelegate<T>(T e) where T : CharacterEvent;
    public CharacterEventHandler()
    {
    }

    public void AddListener<T>(EventDelegate<T> listener) where T : CharacterEvent
    {
        Delegate delegateValue;
        Type eventType = typeof(T);
        // Combine appends, so listeners run in registration order, and adding the same listener
        // twice makes it run twice.
        if (_DelegateCache.TryGetValue(eventType, out delegateValue))
        {
            _DelegateCache[eventType] = Delegate.Combine(delegateValue, listener);
        }
        else
        {
            _DelegateCache[eventType] = listener;
        }
    }

    public void AddListener(Type listener)
    {
        CharacterEventAttribute characterEventAttribute = null;
        ParameterInfo[] methodParameters = null;
        Delegate delegateValue = null;
        Delegate newDelegateValue = null;
        Type delegateType = null;
        Type eventArgType = null;
        Type delegateGenericType = typeof(EventDelegate<>);

        // There is no Instance flag, so only static methods are scanned, public or not;
        // CreateDelegate below binds them without a target object.
        foreach (MethodInfo method in listener.GetMethods(BindingFlags.Public | BindingFlags.Static | BindingFlags.NonPublic))
        {
            foreach (object customAttribute in method.GetCustomAttributes(typeof(CharacterEventAttribute), true))
            {
                characterEventAttribute = customAttribute as CharacterEventAttribute;
                if (characterEventAttribute == null)
                {
                    continue;
                }

                methodParameters = method.GetParameters();
                // Methods with zero or several parameters are skipped even when they carry the
                // attribute.
                if (methodParameters == null || methodParameters.Length != 1)
                {
                    continue;
                }

                eventArgType = methodParameters[0].ParameterType;
                // A marked method taking, say, an int is skipped here.
                if (!typeof(CharacterEvent).IsAssignableFrom(eventArgType))
                {
                    continue;
                }

                // For a parameter of some CharacterEvent subtype E, this builds EventDelegate<E>,
                // and the delegate is stored under key E.
                delegateType = delegateGenericType.MakeGenericType(new Type[]{eventArgType});
                // A marked method whose return type is not void cannot bind to EventDelegate and
                // throws here.
                delegateValue = Delegate.CreateDelegate(delegateType, method);

                if (_DelegateCache.TryGetValue(eventArgType, out newDelegateValue))
                {
                    _DelegateCache[eventArgType] = Delegate.Combine(newDelegateValue, delegateValue);
                }
                else
                {
                    _DelegateCache[eventArgType] = delegateValue;
                }
            }
        }
    }

    public void RemoveListener<T>(EventDelegate<T> listener) where T : CharacterEvent
    {
        Delegate delegateValue;
        Type eventType = typeof(T);

        if (_DelegateCache.TryGetValue(eventType, out delegateValue))
        {
            // Remove takes out the last matching occurrence; if the listener is absent, the
            // delegate comes back unchanged.
            Delegate currentDelegate = Delegate.Remove(delegateValue, listener);

            if (currentDelegate == null)
            {
                _DelegateCache.Remove(eventType);
            }
            else
            {
                _DelegateCache[eventType] = currentDelegate;
            }
        }
    }

    public void RemoveListener(Type listener)
    {
        CharacterEventAttribute characterEventAttribute = null;
        ParameterInfo[] methodParameters = null;
        Delegate delegateValue = null;
        Delegate newDelegateValue = null;
        Type delegateType = null;
        Type eventArgType = null;
        Type delegateGenericType = typeof(EventDelegate<>);

        // Rebuilds the same delegates that AddListener(Type) registered; delegates over the same
        // static method compare equal, which lets Delegate.Remove match them.
        foreach (MethodInfo method in listener.GetMethods(BindingFlags.Public | BindingFlags.Static | BindingFlags.NonPublic))
        {
            foreach (object customAttribute in method.GetCustomAttributes(typeof(CharacterEventAttribute), true))
            {
                characterEventAttribute = customAttribute as CharacterEventAttribute;
                if (characterEventAttribute == null)
                {
                    continue;
                }

                methodParameters = method.GetParameters();
                if (methodParameters == null || methodParameters.Length != 1)
                {
                    continue;
                }

                eventArgType = methodParameters[0].ParameterType;
                if (!typeof(CharacterEvent).IsAssignableFrom(eventArgType))
                {
                    continue;
                }

                delegateType = delegateGenericType.MakeGenericType(new Type[]{eventArgType});
                delegateValue = Delegate.CreateDelegate(delegateType, method);

                if (_DelegateCache.TryGetValue(eventArgType, out newDelegateValue))
                {
                    Delegate currentDelegate = Delegate.Remove(newDelegateValue, delegateValue);
                    _DelegateCache[eventArgType] = Delegate.Combine(newDelegateValue, delegateValue);

                    // If the removed method was the only listener left, the key is dropped.
                    if (currentDelegate == null)
                    {
                        _DelegateCache.Remove(eventArgType);
                    }
                    else
                    {
                        _DelegateCache[eventArgType] = currentDelegate;
                    }
                }
            }
        }
    }
    public void Raise<T>(T e) where T : CharacterEvent
    {
        // A null event throws rather than being delivered.
        if (e == null)
        {
            throw new ArgumentNullException("e is null");
        }

        Delegate delegateValue;
        if (_DelegateCache.TryGetValue(typeof(T), out delegateValue))
        {
            var del = delegateValue as EventDelegate<T>;
            if (del != null)
            {
                // Listeners run in order; an exception from one stops those after it.
                del(e);
            }
        }
    }
}
