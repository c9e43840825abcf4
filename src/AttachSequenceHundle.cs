/*
 * A component whose public method, named by callback_methodname so it can be targeted by name,
 * logs and then runs every action added to callback.
 */
using UnityEngine;
using System;

public  class AttachSequenceHundle : MonoBehaviour {
    public static readonly string callback_methodname = "setMovindFromAnime";
    public Action callback = () => { };
    public void setMovindFromAnime() {
        Debug.Log( "call setMovindFromAnime" );
        callback();
    }
}
