/*
 * Scrolls a UILabel ticker with iTween until its text has run past the screen, then restores the
 * start position. target and initial_position are static and set in Awake, so the static helpers
 * act on whichever ticker woke last.
 */
using System.Collections;
using UnityEngine;

internal class ACITicker : ActionCoroutineInprementBase<ACITicker>
{
	protected static GameObject target;

	protected static Vector3 initial_position;

	protected float stepval = 0.1f;

	protected Vector3 stepsize = LoaderSetting.ticker_speed;

	public override ACITicker setStepTime(float val)
	{
		stepval = val;
		return this;
	}

	public override ACITicker SetMessage(string str)
	{
		target.GetComponent<UILabel>().text = str;
		return this;
	}

	protected override IEnumerator ActionOfWait()
	{
		yield break;
	}

	protected override IEnumerator ActionOfIn()
	{
		Reset();
		yield return new WaitForSeconds(LoaderSetting.ticker_start_wait);
		preAction();
		Vector3 localScale = target.transform.localScale;
		// Width in pixels is the label's scale times its relative size, e.g. a scale of 20 and a
		// relativeSize.x of 60 give 1200.
		float width = localScale.x * target.GetComponent<UILabel>().relativeSize.x;
		// Runs only when the label is wider than the screen, and stops once localPosition.x
		// reaches -width. A width of 1200 on a 1024-wide screen scrolls until x is at most -1200.
		while (width > (float)Screen.width && width > -1f * target.transform.localPosition.x)
		{
			iTween.MoveAdd(target, stepsize, stepval);
			yield return new WaitForSeconds(stepval);
		}
		yield return new WaitForSeconds(LoaderSetting.ticker_repeat_wait);
		postAction();
		yield break;
	}

	protected override IEnumerator ActionOfOut()
	{
		preAction();
		postAction();
		yield break;
	}

	protected override IEnumerator ActionOfReset()
	{
		preAction();
		Reset();
		postAction();
		yield break;
	}

	private void Awake()
	{
		initial_position = base.transform.localPosition;
		target = base.gameObject;
	}

	private static void Reset()
	{
		target.transform.localPosition = initial_position;
	}

	public static GameObject getTarget()
	{
		return target;
	}

	public void toActionOfEnd()
	{
		target.transform.localPosition = initial_position;
	}

	public static void unsetInfoBar()
	{
		getTarget().GetComponent<ACITicker>().SetMessage(string.Empty).toActionOfIn();
	}

	public static void setInfoBar(Transform tfm)
	{
		// The text comes from Messages.table(), keyed by the transform's name.
		getTarget().GetComponent<ACITicker>().SetMessage(Messages.table().get(tfm.name)).toActionOfIn();
	}
}
