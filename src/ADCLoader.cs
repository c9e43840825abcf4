/*
 * Starts an ADCLoader_Progress on the target when constructed and fires once LoadBase.isLoading()
 * is false. postAction then stops the progress.
 */
using UnityEngine;

internal class ADCLoader : ActionDelegaterCallbackBase
{
	public ADCLoader(GameObject obj)
		: base(obj)
	{
		target.AddComponent<ADCLoader_Progress>().Load();
		setTrigger(() => !LoadBase.isLoading());
	}

	public override void preAction()
	{
		base.preAction();
	}

	public override void postAction()
	{
		base.postAction();
		target.GetComponent<ADCLoader_Progress>().Stop();
	}
}
