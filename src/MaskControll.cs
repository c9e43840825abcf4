using System.Collections;
using UnityEngine;

/// <summary>
/// One mask of OneTimeMaskManager. InMask fades its widgets in and OutMask fades them out and then
/// destroys the mask; onFinish runs when the fade ends. A color given with either call tints the
/// mask first. A new fade replaces one still running.
/// </summary>
public class MaskControll : MonoBehaviour
{
	UIRect[] rects { get { return GetComponentsInChildren<UIRect>(true); } }

	public void InMask(float fade_time, EventDelegate onFinish)
	{
		Fade(1.0f, fade_time, onFinish, false);
	}

	public void InMask(float fade_time, Color color, EventDelegate onFinish)
	{
		SetColor(color);
		InMask(fade_time, onFinish);
	}

	public void OutMask(float fade_time, EventDelegate onFinish)
	{
		Fade(0.0f, fade_time, onFinish, true);
	}

	public void OutMask(float fade_time, Color color, EventDelegate onFinish)
	{
		SetColor(color);
		OutMask(fade_time, onFinish);
	}

	void SetColor(Color color)
	{
		foreach (UIWidget widget in GetComponentsInChildren<UIWidget>(true))
		{
			widget.color = new Color(color.r, color.g, color.b, widget.color.a);
		}
	}

	void Fade(float to, float fade_time, EventDelegate onFinish, bool destroy)
	{
		gameObject.SetActive(true);
		StopAllCoroutines();
		StartCoroutine(FadeCoroutine(to, fade_time, onFinish, destroy));
	}

	IEnumerator FadeCoroutine(float to, float fade_time, EventDelegate onFinish, bool destroy)
	{
		UIRect[] targets = rects;
		float[] from = new float[targets.Length];
		for (int i = 0; i < targets.Length; i++)
		{
			from[i] = targets[i].alpha;
		}

		// A time of 0 or less sets the end alpha at once, within this frame.
		float time = 0.0f;
		while (time < fade_time)
		{
			for (int i = 0; i < targets.Length; i++)
			{
				targets[i].alpha = Mathf.Lerp(from[i], to, time / fade_time);
			}
			yield return null;
			time += Time.deltaTime;
		}
		for (int i = 0; i < targets.Length; i++)
		{
			targets[i].alpha = to;
		}

		if (onFinish != null)
		{
			onFinish.Execute();
		}
		if (destroy)
		{
			Destroy(gameObject);
		}
	}
}
