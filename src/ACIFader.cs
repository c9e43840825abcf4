/*
 * Fades a child UISprite's alpha with TweenAlpha when asked to fade in, fade out or reset. The
 * ActionOf* overrides only stop running coroutines and record the request in playing. Update then
 * starts the coroutine named after that enum member, so the enum member names and the private
 * method names must match.
 */
using System.Collections;
using UnityEngine;

public class ACIFader : ActionCoroutineInprementBase<ACIFader>
{
	public enum FadeType
	{
		none,
		_actionOfReset,
		_actionOfIn,
		_actionOfOut
	}

	public FadeType playing;

	public bool toChange;

	public float fadeval;

	/// <summary>
	/// Looked up again on each access, and null when no child UISprite exists.
	/// </summary>
	private UISprite sprite => base.transform.GetComponentInChildren<UISprite>();

	public override ACIFader setStepTime(float val)
	{
		fadeval = val;
		return this;
	}

	public float resettointime => fadeval;

	public bool isAlphaMatching(float check = 0f)
	{
		// Exact float comparison against check, which defaults to fully transparent.
		return sprite.alpha == check;
	}

	private TweenAlpha BeginTween(float duration, float alpha)
	{
		TweenAlpha result = null;
		UISprite uISprite = sprite;
		if (uISprite != null)
		{
			result = TweenAlpha.Begin(uISprite.gameObject, duration, alpha);
		}
		return result;
	}

	private void finishTween()
	{
		postAction();
	}

	protected override IEnumerator ActionOfWait()
	{
		yield break;
	}

	private void Update()
	{
		if (playing == FadeType.none)
		{
			return;
		}
		// A reset starts at once, but in and out wait until toChange is set or isTrigger() returns
		// true.
		if (toChange || isTrigger() || playing == FadeType._actionOfReset)
		{
			StartCoroutine(playing.ToString());
			playing = FadeType.none;
			toChange = false;
		}
	}

	protected override IEnumerator ActionOfIn()
	{
		StopAllCoroutines();
		playing = FadeType._actionOfIn;
		yield break;
	}

	protected override IEnumerator ActionOfOut()
	{
		StopAllCoroutines();
		playing = FadeType._actionOfOut;
		yield break;
	}

	protected override IEnumerator ActionOfReset()
	{
		StopAllCoroutines();
		playing = FadeType._actionOfReset;
		yield break;
	}

	private IEnumerator _actionOfIn()
	{
		preAction();
		TweenAlpha tween = BeginTween(fadeval, 0f);
		// With no sprite, finishTween runs at once, so postAction still follows preAction.
		if ((bool)tween)
		{
			tween.eventReceiver = base.gameObject;
			// NGUI sends this message by name to eventReceiver when the tween ends, so finishTween
			// must keep its name.
			tween.callWhenFinished = "finishTween";
			tween.PlayForward();
		}
		else
		{
			finishTween();
		}
		yield break;
	}

	private IEnumerator _actionOfOut()
	{
		preAction();
		TweenAlpha tween = BeginTween(fadeval, 1f);
		if ((bool)tween)
		{
			tween.eventReceiver = base.gameObject;
			tween.callWhenFinished = "finishTween";
			tween.PlayForward();
		}
		else
		{
			finishTween();
		}
		yield break;
	}

	private IEnumerator _actionOfReset()
	{
		preAction();
		TweenAlpha tween = BeginTween(resettointime, 1f);
		if ((bool)tween)
		{
			tween.eventReceiver = base.gameObject;
			tween.callWhenFinished = "finishTween";
			tween.PlayForward();
		}
		else
		{
			finishTween();
		}
		// Once the fade-to-1 time has passed, a fade-in is queued, and it then waits in Update for
		// toChange or isTrigger().
		yield return new WaitForSeconds(resettointime);
		playing = FadeType._actionOfIn;
		yield break;
	}
}
