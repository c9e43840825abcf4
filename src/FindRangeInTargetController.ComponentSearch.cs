using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// The searches of FindRangeInTargetController for lists of components (characters, units,
/// turrets): the same tests as the GameObject forms, on each component's transform.
/// </summary>
public partial class FindRangeInTargetController
{
	#region methods

	/// <summary>
	/// Adds every target in range to result, which is not cleared first.
	/// </summary>
	public static bool FindTargetInRangeNonAlloc<T>(ref List<T> result, IEnumerable<T> targets, Func<T, bool> exclusion = null, Func<T, T> selector = null)
		where T : Component
	{
		if (_Range <= 0.0f)
			return false;

		if (targets == null)
			return false;

		if (result == null)
			return false;

		if (exclusion == null)
			exclusion = (_) => false;

		if (selector == null)
			selector = (obj) => obj;

		foreach (T target in targets)
		{
			if (target == null)
				continue;

			if (exclusion(target))
				continue;

			float distance = (_Position - target.transform.position).sqrMagnitude;

			if (distance < (_Range * _Range))
			{
				result.Add(selector(target));
			}
		}

		if (result.Count == 0)
			return false;

		return true;
	}

	/// <summary>
	/// The last target in range in enumeration order; result is not reset on entry.
	/// </summary>
	public static bool FindTargetInRange<T>(ref T result, IEnumerable<T> targets, Func<T, bool> exclusion = null, Func<T, T> selector = null)
		where T : Component
	{
		if (_Range <= 0.0f)
			return false;

		if (targets == null)
			return false;

		if (exclusion == null)
			exclusion = (_) => false;

		if (selector == null)
			selector = (obj) => obj;

		foreach (T target in targets)
		{
			if (target == null)
				continue;

			if (exclusion(target))
				continue;

			float distance = (target.transform.position - _Position).sqrMagnitude;

			if (distance < (_Range * _Range))
			{
				result = selector(target);
			}
		}

		if (result == null)
			return false;

		return true;
	}

	/// <summary>
	/// The nearest target in range, or null.
	/// </summary>
	public static bool FindNearestTargetInRange<T>(ref T result, IEnumerable<T> targets, Func<T, bool> exclusion = null, Func<T, T> selector = null)
		where T : Component
	{
		if (_Range <= 0.0f)
			return false;

		if (targets == null)
			return false;

		float temp = float.MaxValue;
		result = null;

		if (exclusion == null)
			exclusion = (_) => false;

		if (selector == null)
			selector = (obj) => obj;

		foreach (T target in targets)
		{
			if (target == null)
				continue;

			if (exclusion(target))
				continue;

			float distance = (_Position - target.transform.position).sqrMagnitude;

			if (distance < (_Range * _Range))
			{
				if (distance > temp)
					continue;

				result = selector(target);
				temp = distance;
			}
		}

		if (result == null)
			return false;

		return true;
	}

	#endregion
}
