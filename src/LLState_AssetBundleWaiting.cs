using System;
using UnityEngine;

/// <summary>
/// Waiting screen over the current one while the asset bundles are brought up to date. When they
/// are, the screen is removed and finished runs; error runs if the list cannot be read.
/// isAllDownload also downloads every asset (with the gauge), isReload loads the assets and not
/// only the list.
/// </summary>
public class LLState_AssetBundleWaiting : LLState_Base<AssetBundleWaiting>
{
	private Action finished;
	private Action error;
	private bool isAllDownload;
	private bool isReload;

	public LLState_AssetBundleWaiting(Action finished, Action error = null, bool isAllDownload = false, bool isReload = false)
	{
		this.finished = finished;
		this.error = error;
		this.isAllDownload = isAllDownload;
		this.isReload = isReload;

		callback += () => {
			if (this.isAllDownload && DialogLoadingController.getInstance() != null)
			{
				DialogLoadingController.getInstance().isAllDownload = true;
			}

			Action done = () => {
				LocationEntityBase<BackGroundFrame>.RemoveLocation(this);
				if (this.finished != null)
				{
					this.finished();
				}
			};

			if (this.isReload)
			{
				UtilityAssetBundleLoading.ReloadAtDefaultOrTutorial(done, this.error);
			}
			else
			{
				UtilityAssetBundleLoading.UpdateAndReadyAtDefaultOrTutorial(done, this.error);
			}
		};
	}
}
