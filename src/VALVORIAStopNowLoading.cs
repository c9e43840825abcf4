/*
 * Ends the loading state for the element's key, defaulting to "MainGame", then destroys the
 * instantiated prefab.
 */
using System;

public class VALVORIAStopNowLoading : VALVORIADefault
{
	public override void PostAction ()
	{
		base.PostAction();

        LoadBase.isLoading(false, element.VALVORIAStopNowLoadingKey != null ? element.VALVORIAStopNowLoadingKey : "MainGame");
		UnityEngine.Object.Destroy(newpref);
	}
}
