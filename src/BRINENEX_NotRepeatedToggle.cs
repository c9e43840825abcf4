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

	/// <summary>
	/// The collider is left as it is: the component is turned off with its button
	/// (MatchingRoom's DisableRaedyButton, DisableLeaveButton), and turning the button on again
	/// turns its collider on.
	/// </summary>
	void OnDisable()
	{
		StopAllCoroutines();
	}
}
