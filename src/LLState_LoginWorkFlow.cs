/*
 * Carries an optional target state type and a callback, both null by default.
 */
using System;
using UnityEngine;

public class LLState_LoginWorkFlow : LLState_Base<LoginWorkFlow> {

    public System.Action ToCallbacl;
    public Type ToState;

    public LLState_LoginWorkFlow(Type tostate=null, System.Action _callback=null){
        ToState = tostate;
        ToCallbacl = _callback;
    }
}
