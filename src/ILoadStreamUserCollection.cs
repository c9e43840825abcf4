/*
 * Lists component types expected on one GameObject and reports whether all of them have finished
 * loading; subclasses supply the types.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public abstract class ILoadStreamUserCollection<T> : ILoadStreamUserCollection
{
}

public abstract class ILoadStreamUserCollection
{
    public GameObject gameObject;

    public abstract Type[] List();

    public bool isFinished()
    {
        foreach (Type type in List())
        {
            GameObject go = gameObject;
            ILoadStreamUser comp = go!=null?go.GetComponent(type) as ILoadStreamUser:null;
            // A null GameObject or a missing component is skipped and counts as finished, so an
            // empty list also returns true.
            if (go!=null && comp!=null && !(comp).isLoaded())
            {
                return false;
            }
        }

        return true;
    }
}
