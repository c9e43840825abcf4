/*
 * Delegated action whose trigger fires once LoadBase.isMasking() returns false. Its pre and post
 * actions add nothing to the base.
 */
using UnityEngine;

internal class ADCLoadWaiter : ActionDelegaterCallbackBase
{
	public ADCLoadWaiter(GameObject obj)
		: base(obj)
	{
		setTrigger(() => !LoadBase.isMasking());
	}

	public override void preAction()
	{
		base.preAction();
	}

	public override void postAction()
	{
		base.postAction();
	}
}
