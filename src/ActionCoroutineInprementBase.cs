using System.Collections;
using UnityEngine;

/// <summary>
/// Base of components that play their actions (wait, in, out, reset) as coroutines. An optional
/// delegater is called around each action and decides when a waiting action goes on; without one,
/// it goes on at once.
/// </summary>
public abstract class ActionCoroutineInprementBase<T> : MonoBehaviour where T : ActionCoroutineInprementBase<T>
{
	public IActionDelegate delegater;

	public virtual T setStepTime(float val)
	{
		return this as T;
	}

	public virtual T SetMessage(string str)
	{
		return this as T;
	}

	protected abstract IEnumerator ActionOfWait();
	protected abstract IEnumerator ActionOfIn();
	protected abstract IEnumerator ActionOfOut();
	protected abstract IEnumerator ActionOfReset();

	public void toActionOfIn()
	{
		StartCoroutine(ActionOfIn());
	}

	public void toActionOfReset()
	{
		StartCoroutine(ActionOfReset());
	}

	protected void preAction()
	{
		if (delegater != null) delegater.preAction();
	}

	protected void postAction()
	{
		if (delegater != null) delegater.postAction();
	}

	protected bool isTrigger()
	{
		return delegater == null || delegater.isTrigger();
	}
}
