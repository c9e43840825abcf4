using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;



public partial class FindRangeInTargetController
{
	#region variables

	/// <summary>
	/// Rigth is the member name as used by callers; keep the spelling.
	/// </summary>
	public enum FindDirection
	{
		Left = 0,
		Rigth,
		Forward,
		Back
	}

	/// <summary>
	/// Shared static state: every caller that sets Position or Range changes the result for all
	/// other callers until it is set again.
	/// </summary>
	private static Vector3 _Position = new Vector3();
	private static float _Range = 0;
	private static float _Distance = 0;

	public static Vector3 Position
	{
		set{ _Position = value;}
		get{return _Position;}
	}

	public static float Range
	{
		set{ _Range = value;}
		get{return _Range;}
	}

	#endregion

	#region methods

	/// <summary>
	/// Reset this instance.
	/// </summary>
	public static void Reset()
	{
		// Range 0 makes every _Range-based check below return false until Range is set again.
		_Position.Set (0.0f, 0.0f, 0.0f);
		_Range = 0.0f;
	}

	/// <summary>
	/// Determines whether this instance is in range the specified starting target range.
	/// </summary>
	/// <param name="starting">Starting.</param>
	/// <param name="target">Target.</param>
	/// <param name="range">Range.</param>
	public static bool IsInRange(Vector3 starting, Vector3 target, float range)
	{
		// Zero or negative range never matches anything.
		if (range <= 0.0f)
			return false;

		// Squared distances are compared to avoid a square root. The test is strict, so with range
		// 5 a target exactly 5 away (25 < 25) is out.
		_Distance = (starting - target).sqrMagnitude;
		
		if (_Distance < (range * range))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Determines whether this instance is on angle the specified starting target direction angle.
	/// </summary>
	/// <param name="starting">Starting.</param>
	/// <param name="target">Target.</param>
	/// <param name="direction">Direction.</param>
	/// <param name="angle">Angle.</param>
	public static bool IsOnAngle(Vector3 starting, Vector3 target, FindDirection direction, float angle)
	{
		// A zero-width cone never matches. Negative angles are not rejected here.
		if (angle == 0.0f)
			return false;

		float sa=0.0f;

		switch (direction)
		{
			case FindDirection.Left : 	sa = 0.0f; 	break;
			case FindDirection.Rigth : 	sa = 180.0f; 	break;
			case FindDirection.Forward : 	sa = 90.0f; 	break;
			case FindDirection.Back : 	sa = 270.0f; 	break;
			default : 															break;
		}
		
		// The window is centred on the direction base and spans angle degrees. For
		// example, Forward with angle 60 gives sa = 60 and fa = 120.
		sa -= angle/2.0f;
		sa = (sa < 0.0f)?(sa + 360.0f):sa;
		float fa = sa + angle;
		// Wraps fa once past 360. After wrapping, sa > fa means the window crosses 0 degrees.
		fa = (fa > 360.0f)?(fa - 360.0f):fa;
		
		float fat = Mathf.Atan2((target.z - starting.z), (target.x - starting.x));
		float fn = (fat*180)/Mathf.PI;
		// Atan2 gives -180..180 degrees, so adding 180 puts fangle in 0..360, the same space as sa
		// and fa.
		float fangle = fn + 180;
		
		if (sa < fa)
		{
			return ((sa <= fangle)&&(fa >= fangle))?true:false;	
		}
		else
		{
			// Wrapped window: the target counts if it is on either side of the 0/360 seam.
			return ((sa <= fangle)||(fa >= fangle))?true:false;
		}
	} 

	/// <summary>
	/// Determines whether this instance is on angle the specified targetAngle direction angle.
	/// </summary>
	/// <param name="targetAngle">Target angle.</param>
	/// <param name="direction">Direction.</param>
	/// <param name="angle">Angle.</param>
	public static bool IsOnAngle(float targetAngle, FindDirection direction, float angle)
	{
		if (angle == 0.0f)
			return false;
		
		// Same window rules as the position-based overload. targetAngle must already be in degrees
		// 0..360.
		float sa=0.0f;
		
		switch (direction)
		{
			case FindDirection.Left : 	sa = 0.0f; 	break;
			case FindDirection.Rigth : 	sa = 180.0f; 	break;
			case FindDirection.Forward : 	sa = 90.0f; 	break;
			case FindDirection.Back : 	sa = 270.0f; 	break;
			default : 															break;
		}
		
		sa -= angle/2.0f;
		sa = (sa < 0.0f)?(sa + 360.0f):sa;
		float fa = sa + angle;
		fa = (fa > 360.0f)?(fa - 360.0f):fa;
		
		if (sa < fa)
		{
			return ((sa <= targetAngle)&&(fa >= targetAngle))?true:false;	
		}
		else
		{
			return ((sa <= targetAngle)||(fa >= targetAngle))?true:false;
		}
	} 


	/// <summary>
	/// Determines whether this instance is position in range the specified position.
	/// </summary>
	/// <param name="position">Position.</param>
	public static bool IsPositionInRange(Vector3 position)
	{
		// Uses the static Position and Range, so set both before calling.
		if (_Range <= 0.0f)
			return false;

		float distance = (_Position - position).sqrMagnitude;

		if (distance < (_Range * _Range))
		{
			return true;
		}
		return false;
	}


	/// <summary>
	/// Finds the target in range.
	/// </summary>
	/// <returns><c>true</c>, if target in range was found, <c>false</c> otherwise.</returns>
	/// <param name="target">Target.</param>
	public static bool IsTargetInRange(GameObject target)
	{
		if (_Range <= 0.0f)
			return false;
		
		if (target == null)
			return false;
		
		float distance = (_Position - target.transform.position).sqrMagnitude;
		
		if (distance < (_Range * _Range))
		{
			return true;
		}
		return false;
	}

	public static bool IsTargetInRange(Vector3 position, GameObject target)
	{
		if (_Range <= 0.0f)
			return false;
		
		if (target == null)
			return false;
		
		float distance = (position - target.transform.position).sqrMagnitude;
		
		if (distance < (_Range * _Range))
		{
			return true;
		}
		return false;
	}

	public static bool IsTargetInRange(GameObject obj, GameObject target)
	{
		if (_Range <= 0.0f)
			return false;
		
		if (obj == null || target == null)
			return false;

		return IsInRange(obj.transform.position, target.transform.position, _Range);
	}

	public static bool IsTargetInRange(GameObject obj, GameObject target, float range)
	{
		if (range <= 0.0f)
			return false;
		
		if (obj == null || target == null)
			return false;
		
		return IsInRange(obj.transform.position, target.transform.position, range);
	}

	/// <summary>
	/// Determines whether this instance is target in range the specified target.
	/// </summary>
	/// <param name="target">Target.</param>
	public static bool IsTargetInRange<T>(T target)
		where T : Component
	{
		if (_Range <= 0.0f)
			return false;
		
		if (target == null)
			return false;

		return IsTargetInRange(target.gameObject);
	}


	/// <summary>
	/// Determines whether this instance is target in range the specified position target.
	/// </summary>
	/// <param name="position">Position.</param>
	/// <param name="target">Target.</param>
	public static bool IsTargetInRange<T>(Vector3 position, T target)
		where T : Component
	{	
		if (_Range <= 0.0f)
			return false;
		
		if (target == null)
			return false;
		
		float distance = (position - target.transform.position).sqrMagnitude;
		
		if (distance < (_Range * _Range))
		{
			return true;
		}
		return false;
	}


	public static bool IsTargetInRange<T>(Vector3 position, T target, float range)
		where T : Component
	{		
		if(target == null)
			return false;
		
		if (range <= 0.0f)
			return false;		

		float distance = (position - target.transform.position).sqrMagnitude;
		
		if (distance < (range * range))
		{
			return true;
		}
		return false;
	}


	public static bool IsTargetInRange<T>(T obj, T target)
		where T : Component
	{
		if (_Range <= 0.0f)
			return false;
		
		if (obj == null || target == null)
			return false;
		
		return IsInRange(obj.transform.position, target.transform.position, _Range);
	}

	public static bool IsTargetInRange<T>(T obj, T target, float range)
		where T : Component
	{		
		if (range <= 0.0f)
			return false;
		
		if (obj == null || target == null)
			return false;
		
		return IsInRange(obj.transform.position, target.transform.position, range);
	}

	/// <summary>
	/// Finds the target in range non alloc.
	/// </summary>
	/// <returns><c>true</c>, if target in range non alloc was found, <c>false</c> otherwise.</returns>
	/// <param name="result">Result.</param>
	/// <param name="targets">Targets.</param>
	public static bool FindTargetInRangeNonAlloc(ref List<GameObject> result, IEnumerable<GameObject> targets, Func<GameObject, bool> exclusion = null, Func<GameObject, GameObject> selector = null)
	{
		if (_Range <= 0.0f)
			return false;
		
		if (targets ==null)
			return false;

		if (result==null)
			return false;

		if (exclusion==null)
			exclusion = (_)=>false;

		if (selector==null)
			selector = (obj)=>obj;

		// Results are appended to the caller's list, which is not cleared first. Existing entries
		// also make the method return true.
		foreach (GameObject target in targets)
		{
			if (target == null)
				continue;

			// Excluded targets are skipped before the distance test, so the exclusion sees every
			// non-null target.
			if (exclusion(target))
				continue;

			float distance = (_Position - target.transform.position).sqrMagnitude;
			
			if (distance < (_Range * _Range))
			{
				result.Add(selector(target));
			}
		}
		
		if(result.Count == 0)
			return false;
		
		return true;
	}
	
	/// <summary>
	/// Finds the target in range.
	/// </summary>
	/// <returns><c>true</c>, if target in range was found, <c>false</c> otherwise.</returns>
	/// <param name="result">Result.</param>
	/// <param name="targets">Targets.</param>
	/// <param name="exclusion">Exclusion.</param>
	public static bool FindTargetInRange(ref GameObject result, IEnumerable<GameObject> targets, Func<GameObject, bool> exclusion = null, Func<GameObject, GameObject> selector = null)
	{
		if (_Range <= 0.0f)
			return false;
		
		if (targets ==null)
			return false;

		if (exclusion==null)
			exclusion = (_)=>false;

		if (selector==null)
			selector = (obj)=>obj;

		foreach (GameObject target in targets)
		{
			if (target == null)
				continue;
			
			if (exclusion(target))
				continue;

			float distance = (target.transform.position - _Position).sqrMagnitude;
			
			if (distance < (_Range * _Range))
			{
				// When several targets are in range, the last one in enumeration order wins.
				// result is not reset on entry.
				result = selector(target);
			}
		}
		
		if(result == null)
			return false;

		return true;
	}

	//--- linked
	
	/// <summary>
	/// Finds the targets in range.
	/// </summary>
	/// <returns>The targets in range.</returns>
	/// <param name="targets">Targets.</param>
	/// <param name="exclusion">Exclusion.</param>
	public static List<T> FindTargetsInRange<T>(IEnumerable<T> targets, Func<T, bool> exclusion = null, Func<T, T> selector = null)
		where T : Component
	{
		// A null source gives null, but a non-positive range gives an empty list; callers must
		// handle both.
		if (targets ==null)
			return null;
		var result = new List<T>();

		if (_Range <= 0.0f)
			return result;

		FindTargetInRangeNonAlloc(ref result, targets, exclusion, selector);
		
		return result;
	}
	
	public static List<GameObject> FindTargetsInRange(IEnumerable<GameObject> targets, Func<GameObject, bool> exclusion = null, Func<GameObject, GameObject> selector = null)
	{
		if (targets ==null)
			return null;
		var result = new List<GameObject>();
		
		if (_Range <= 0.0f)
			return result;
		
		FindTargetInRangeNonAlloc(ref result, targets, exclusion, selector);
		
		return result;
	}
	
	//──────────────────────────────────
	// 拠点の検索専用
	
	public static bool FindNearestTargetInRange(ref GameObject result, IEnumerable<GameObject> targets, Func<GameObject, bool> exclusion = null, Func<GameObject, GameObject> selector = null)
	{
		if (_Range <= 0.0f)
			return false;
		
		if (targets ==null)
			return false;
		
		// Starts at the largest float so the first in-range target is always taken.
		float temp = float.MaxValue;
		result = null;

		if (exclusion==null)
			exclusion = (_)=>false;

		if (selector==null)
			selector = (obj)=>obj;

		foreach (GameObject target in targets)
		{
			if (target == null)
				continue;
			
			if (exclusion(target))
				continue;

			float distance = (_Position - target.transform.position).sqrMagnitude;
			
			if (distance < (_Range * _Range))
			{
				// 仮に保持した距離より大きい場合はスキップ
				if ( distance > temp )
					continue;
				
				// 拠点後に距離情報の入れ替え
				result = selector(target);
				temp = distance;
			}
		}
		
		if(result == null)
			return false;
		
		return true;
	}

	#endregion
}
