/*
 * Queue entry that stores one Action and runs it when Execute is called.
 */
using System;


public class QueEntity_Default : IQueEntity
{

	public QueEntity_Default(Action e) {
		this.action = e;
	}

	System.Action action {
		get;
		set;
	}


	public void Execute ()
	{
		action.Invoke ();
	}	

}
