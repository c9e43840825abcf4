/*
 * Holds delayed work items keyed by their hash code, each wrapped in a stocker with a countdown.
 * Invoke runs and removes the first item whose check passes. InvokeAll repeats this until no item
 * is ready. A custom check can replace the default per-frame countdown.
 */
using System;
using System.Collections.Generic;

using System.Linq;

using UnityEngine;

public class QueEntityStocker
{
    public float        time { get; set; }
    public IQueEntity   que { get; set; }
    /// <summary>
    /// Records the frame of the last countdown, so several checks in one frame subtract deltaTime
    /// only once.
    /// </summary>
    internal int        checkedFrame = -1;
}


public class Quebox
{
    Dictionary<object, QueEntityStocker> quelist = new Dictionary<object, QueEntityStocker>();

    Func<QueEntityStocker, bool> check_method;

    public Quebox()
    {
        this.construct( null );
    }

    public Quebox( Func<QueEntityStocker, bool> check )
    {
        this.construct( check );
    }


	string _setName{ get; set; }
    void construct( Func<QueEntityStocker, bool> check )
    {
        // The default check subtracts deltaTime at most once per frame and passes below zero. t=0 passes
        // on the first check, and t=0.5 at 60 fps passes after about 31 frames.
        check_method = check == null
            ? ( q =>
                {
                    if( q.checkedFrame != Time.frameCount )
                    {
                        q.checkedFrame = Time.frameCount;
                        q.time -= Time.deltaTime;
                    }
                    return q.time < 0;
                } )
            : check;
    }

	public Quebox setName ( string name )
	{
		_setName = name;

		return this;
	}

    /// <summary>
    /// Adding the same entity twice, or two entities with equal hash codes, throws, because the
    /// dictionary key must be unique. The returned key is what Remove takes.
    /// </summary>
    public int Add( IQueEntity q, float t, bool playing_timer = true )
    {
        return _Add( q, t );
    }
    public int Add( IQueEntity q )
    {
        return _Add( q, 0 );
    }
    int _Add( IQueEntity q, float t )
    {
        quelist.Add(q.GetHashCode(), new QueEntityStocker { time = t, que = q });
        return q.GetHashCode();
    }

    public void Remove( object key )
    {
        if( quelist.ContainsKey( key ) )
        {
            quelist.Remove( key );
        }
    }

    public void Clear()
    {
        quelist.Clear();
    }

    public int Count()
    {
        return quelist.Count();
    }
    public bool Any()
    {
        return quelist.Any();
    }

    public bool Invoke()
    {
        var c = findActiveQue();

        // The empty default pair has a null Value, which means no item was ready.
        if( c.Value != null )
        {
            // The item is removed before Execute, so an entity that adds itself again during
            // Execute does not collide with its own key.
            Remove(c.Key);
            c.Value.que.Execute();
            
            return true;
        }
        return false;

    }

    public bool InvokeAll()
    {
        // isFrameTime always returns true, so this keeps running items until Invoke finds none
        // ready.
        while( isFrameTime() ? Invoke() : false ){}

        return true;
    }

    KeyValuePair<object, QueEntityStocker> findActiveQue()
    {
        foreach( var q in quelist )
        {
            if( check_method.Invoke( q.Value ) )
            {
                return q;
            }
        }
        return new KeyValuePair<object, QueEntityStocker>();
    }


    public bool isFrameTime()
    {
        return true;
    }
}
