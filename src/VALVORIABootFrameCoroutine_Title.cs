using UnityEngine;

/// <summary>
/// Keeps the title of the boot frame hidden while the copyright screen is shown on the same
/// object, then shows it.
/// </summary>
public class VALVORIABootFrameCoroutine_Title : MonoBehaviour
{
	private GameObject target;
	private GameObject timer;

	public VALVORIABootFrameCoroutine_Title setTarget(GameObject obj)
	{
		target = obj;
		return this;
	}

	/// <summary>
	/// The object that hosts the timer.
	/// </summary>
	public VALVORIABootFrameCoroutine_Title setTimer(GameObject obj)
	{
		timer = obj;
		return this;
	}

	public void setNext()
	{
		target.SetActive(false);
		timer.AddComponent<Timer>().setTaskName("VALVORIABootFrameCoroutine_Title").WaitForCallback(
			() => GetComponent<VALVORIABootFrameCoroutine_Copyright>() != null,
			0.01f,
			() => {
				if (target != null)
				{
					target.SetActive(true);
				}
				Destroy(this);
			});
	}
}
