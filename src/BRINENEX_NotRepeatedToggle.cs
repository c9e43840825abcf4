using System.Collections;
using UnityEngine;

/// <summary>
/// Stops a button from being pressed again straight away: after a click its collider is off for
/// Interval milliseconds. Disabling the component stops the guard.
/// </summary>
public class BRINENEX_NotRepeatedToggle : MonoBehaviour
{
	public int Interval = 0;

	void OnClick()
	{
		if (!enabled)
		{
			return;
		}
		Collider collider = GetComponent<Collider>();
		if (collider == null || !collider.enabled)
		{
			return;
		}
		StartCoroutine(Guard(collider));
	}

	IEnumerator Guard(Collider collider)
	{
		collider.enabled = false;
		yield return new WaitForSeconds(Interval / 1000f);
		if (collider != null)
		{
			collider.enabled = true;
		}
	}

	void OnDisable()
	{
		// A guard cut short leaves the button usable.
		StopAllCoroutines();
		Collider collider = GetComponent<Collider>();
		if (collider != null)
		{
			collider.enabled = true;
		}
	}
}
