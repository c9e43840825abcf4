/*
 * After the base post-action runs, the UILabel found under newpref becomes BackGroundFrame's
 * progress view object.
 */
using UnityEngine;

public class VALVORIAProgress : VALVORIADefault
{
	public VALVORIAProgress ()
	{
	}
	public override void PostAction ()
	{
		base.PostAction ();
		var bgf = LocationEntityBase<BackGroundFrame>.getInstance ();
		bgf.progress_view_object = newpref.GetComponentInChildren<UILabel> ();
	}
}
