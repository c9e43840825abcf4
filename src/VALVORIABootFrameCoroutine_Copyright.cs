using UnityEngine;

/// <summary>
/// Shows the copyright screen of the boot frame for the logo view time, then hides it and goes;
/// the title waits for it to be gone.
/// </summary>
public class VALVORIABootFrameCoroutine_Copyright : MonoBehaviour
{
	private GameObject target;
	private GameObject timer;

	public VALVORIABootFrameCoroutine_Copyright setTarget(GameObject obj)
	{
		target = obj;
		return this;
	}

	/// <summary>
	/// The object that hosts the timer.
	/// </summary>
	public VALVORIABootFrameCoroutine_Copyright setTimer(GameObject obj)
	{
		timer = obj;
		return this;
	}

	public void Action()
	{
		target.SetActive(true);
		timer.AddComponent<Timer>().setTaskName("VALVORIABootFrameCoroutine_Copyright").WaitForCallback(OnBoot.instance.log_viewTime, () => {
			if (target != null)
			{
				target.SetActive(false);
			}
			Destroy(this);
		});
	}
}
