/*
 * Wraps a target GameObject with overridable pre- and post-action hooks and a replaceable trigger
 * predicate, which returns true until setTrigger swaps it.
 */
using UnityEngine;
using System;



public class ActionDelegaterCallbackBase : IActionDelegate
{
	//
	// Fields
	//
	protected GameObject target;
	public Func<bool> trigger = () => true;
	
	
	//
	// Constructors
	//
	public ActionDelegaterCallbackBase(GameObject obj)
	{
		target = obj;
	}
	
	//
	// Methods
	//
	public virtual void preAction()
	{
	}
	
	public virtual void postAction()
	{
	}

	public bool isTrigger ()
	{
		return trigger ();
	}
	public void setTrigger(Func<bool> func)
	{
		trigger = func;
	}
}
