// Stand-in for the iTween tweening library: tweens driven by a Hashtable of arguments, stepped each frame.
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// One running tween, added as a component to the object it moves, rotates or scales. Arguments (keys in any case): time (1), delay (0), easetype (easeOutExpo,
/// an EaseType or its name), looptype (none), islocal, space (Self, for the add tweens), and
/// onstart/onupdate/oncomplete with their target (default: the tweened object) and params; the
/// methods are called by SendMessage. The component removes itself when the tween ends.
/// </summary>
public class iTween : MonoBehaviour
{
	public enum EaseType
	{
		easeInQuad,
		easeOutQuad,
		easeInOutQuad,
		easeInCubic,
		easeOutCubic,
		easeInOutCubic,
		easeInQuart,
		easeOutQuart,
		easeInOutQuart,
		easeInQuint,
		easeOutQuint,
		easeInOutQuint,
		easeInSine,
		easeOutSine,
		easeInOutSine,
		easeInExpo,
		easeOutExpo,
		easeInOutExpo,
		easeInCirc,
		easeOutCirc,
		easeInOutCirc,
		linear,
		spring,
		easeInBounce,
		easeOutBounce,
		easeInOutBounce,
		easeInBack,
		easeOutBack,
		easeInOutBack,
		easeInElastic,
		easeOutElastic,
		easeInOutElastic,
		// the curve of punch tweens, which are not written here; it runs as linear
		punch
	}

	public enum LoopType
	{
		none,
		loop,
		pingPong
	}

	enum Kind
	{
		MoveTo,
		MoveAdd,
		RotateTo,
		RotateAdd,
		ScaleTo
	}

	Kind _Kind;
	Hashtable _Args;
	float _Time;
	float _Delay;
	float _Elapsed;
	EaseType _EaseType;
	LoopType _LoopType;
	bool _IsLocal;
	Space _Space;
	bool _Started;
	bool _Stopped;
	bool _Reverse;
	// start and end (positions, angles or scales), or the amount of an add tween
	Vector3 _From;
	Vector3 _To;
	// eased share of the amount that an add tween has applied in this run
	float _Applied;

	public static Hashtable Hash(params object[] args)
	{
		if (args.Length % 2 != 0)
		{
			Debug.LogError("Tween Error: Hash requires an even number of arguments!");
			return null;
		}
		Hashtable hash = new Hashtable(args.Length / 2);
		for (int i = 0; i < args.Length; i += 2)
			hash.Add(args[i], args[i + 1]);
		return hash;
	}

	/// <summary>
	/// To "position" (a Vector3 or Transform) or to the given x, y, z.
	/// </summary>
	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, Kind.MoveTo); }

	public static void MoveTo(GameObject target, Vector3 position, float time) { MoveTo(target, Hash("position", position, "time", time)); }

	/// <summary>
	/// Translates by "amount" (or x, y, z) in "space".
	/// </summary>
	public static void MoveAdd(GameObject target, Hashtable args) { Launch(target, args, Kind.MoveAdd); }

	public static void MoveAdd(GameObject target, Vector3 amount, float time) { MoveAdd(target, Hash("amount", amount, "time", time)); }

	/// <summary>
	/// To the Euler angles "rotation" (a Vector3 or Transform) or the given x, y, z, the short way round.
	/// </summary>
	public static void RotateTo(GameObject target, Hashtable args) { Launch(target, args, Kind.RotateTo); }

	/// <summary>
	/// Rotates by the Euler angles "amount" (or x, y, z) in "space".
	/// </summary>
	public static void RotateAdd(GameObject target, Hashtable args) { Launch(target, args, Kind.RotateAdd); }

	/// <summary>
	/// To the local scale "scale" (a Vector3 or Transform) or the given x, y, z.
	/// </summary>
	public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, args, Kind.ScaleTo); }

	/// <summary>
	/// Stops every tween on the object where it is.
	/// </summary>
	public static void Stop(GameObject target)
	{
		foreach (iTween tween in target.GetComponents<iTween>())
		{
			tween._Stopped = true;
			Destroy(tween);
		}
	}

	static void Launch(GameObject target, Hashtable args, Kind kind)
	{
		if (target == null || args == null) return;
		Hashtable clean = new Hashtable();
		foreach (DictionaryEntry entry in args)
			clean[entry.Key.ToString().ToLowerInvariant()] = entry.Value;

		iTween tween = target.AddComponent<iTween>();
		tween._Kind = kind;
		tween._Args = clean;
		tween._Time = ReadFloat(clean["time"], 1f);
		tween._Delay = ReadFloat(clean["delay"], 0f);
		tween._EaseType = ReadEnum(clean["easetype"], EaseType.easeOutExpo);
		tween._LoopType = ReadEnum(clean["looptype"], LoopType.none);
		tween._IsLocal = clean["islocal"] is bool && (bool)clean["islocal"];
		tween._Space = clean["space"] is Space ? (Space)clean["space"] : Space.Self;
	}

	void Update()
	{
		if (_Stopped) return;
		if (!_Started)
		{
			_Delay -= Time.deltaTime;
			if (_Delay > 0f) return;
			Begin();
		}
		else
		{
			_Elapsed += Time.deltaTime;
		}

		float t = _Time > 0f ? Mathf.Clamp01(_Elapsed / _Time) : 1f;
		Step(Ease(_EaseType, t));
		if (t < 1f) return;

		switch (_LoopType)
		{
			case LoopType.loop:
				_Elapsed -= _Time;
				_Applied = 0f;
				break;
			case LoopType.pingPong:
				_Elapsed -= _Time;
				_Applied = 0f;
				_Reverse = !_Reverse;
				break;
			default:
				_Stopped = true;
				Destroy(this);
				break;
		}
		CallBack("oncomplete");
	}

	// Reads where the tween starts and ends once its delay is over.
	void Begin()
	{
		_Started = true;
		Transform t = transform;
		switch (_Kind)
		{
			case Kind.MoveTo:
				_From = _IsLocal ? t.localPosition : t.position;
				_To = ReadVector("position", _From, tr => _IsLocal ? tr.localPosition : tr.position);
				break;
			case Kind.RotateTo:
				_From = _IsLocal ? t.localEulerAngles : t.eulerAngles;
				_To = ReadVector("rotation", _From, tr => _IsLocal ? tr.localEulerAngles : tr.eulerAngles);
				_To = new Vector3(_From.x + Mathf.DeltaAngle(_From.x, _To.x), _From.y + Mathf.DeltaAngle(_From.y, _To.y), _From.z + Mathf.DeltaAngle(_From.z, _To.z));
				break;
			case Kind.ScaleTo:
				_From = t.localScale;
				_To = ReadVector("scale", _From, tr => tr.localScale);
				break;
			case Kind.MoveAdd:
			case Kind.RotateAdd:
				_From = ReadVector("amount", Vector3.zero, null);
				break;
		}

		// A new tween to a place takes over from one of the same kind already running here.
		if (_Kind == Kind.MoveTo || _Kind == Kind.RotateTo || _Kind == Kind.ScaleTo)
		{
			foreach (iTween other in GetComponents<iTween>())
			{
				if (other == this || other._Kind != _Kind || !other._Started || other._Stopped) continue;
				other._Stopped = true;
				Destroy(other);
			}
		}
		CallBack("onstart");
	}

	void Step(float eased)
	{
		Transform t = transform;
		Vector3 from = _Reverse ? _To : _From;
		Vector3 to = _Reverse ? _From : _To;
		switch (_Kind)
		{
			case Kind.MoveTo:
				if (_IsLocal) t.localPosition = Vector3.LerpUnclamped(from, to, eased);
				else t.position = Vector3.LerpUnclamped(from, to, eased);
				break;
			case Kind.RotateTo:
				if (_IsLocal) t.localEulerAngles = Vector3.LerpUnclamped(from, to, eased);
				else t.eulerAngles = Vector3.LerpUnclamped(from, to, eased);
				break;
			case Kind.ScaleTo:
				t.localScale = Vector3.LerpUnclamped(from, to, eased);
				break;
			case Kind.MoveAdd:
			case Kind.RotateAdd:
				Vector3 delta = _From * ((_Reverse ? -1f : 1f) * (eased - _Applied));
				_Applied = eased;
				if (_Kind == Kind.MoveAdd) t.Translate(delta, _Space);
				else t.Rotate(delta, _Space);
				break;
		}
		CallBack("onupdate");
	}

	// Sends the named callback's method (if one was given) to its target with its params.
	void CallBack(string name)
	{
		string method = _Args[name] as string;
		if (string.IsNullOrEmpty(method)) return;
		GameObject target = _Args[name + "target"] as GameObject;
		if (target == null) target = gameObject;
		object parameter = _Args[name + "params"];
		if (parameter == null) target.SendMessage(method, SendMessageOptions.DontRequireReceiver);
		else target.SendMessage(method, parameter, SendMessageOptions.DontRequireReceiver);
	}

	// The vector under key (a Vector3 or a Transform read by fromTransform), with any of x, y, z given alone replacing its part.
	Vector3 ReadVector(string key, Vector3 fallback, Func<Transform, Vector3> fromTransform)
	{
		Vector3 v = fallback;
		object value = _Args[key];
		if (value is Vector3) v = (Vector3)value;
		else if (value is Transform && fromTransform != null) v = fromTransform((Transform)value);
		v.x = ReadFloat(_Args["x"], v.x);
		v.y = ReadFloat(_Args["y"], v.y);
		v.z = ReadFloat(_Args["z"], v.z);
		return v;
	}

	static float ReadFloat(object value, float fallback)
	{
		if (value == null || value is string) return fallback;
		if (value is IConvertible) return Convert.ToSingle(value);
		return fallback;
	}

	static T ReadEnum<T>(object value, T fallback) where T : struct
	{
		if (value is T) return (T)value;
		T parsed;
		if (value is string && Enum.TryParse((string)value, true, out parsed)) return parsed;
		return fallback;
	}

	// Share of the way from start to end at time share t (0..1); some curves overshoot.
	static float Ease(EaseType type, float t)
	{
		const float Back = 1.70158f;
		const float BackInOut = Back * 1.525f;
		switch (type)
		{
			case EaseType.easeInQuad: return InPower(t, 2);
			case EaseType.easeOutQuad: return OutPower(t, 2);
			case EaseType.easeInOutQuad: return InOutPower(t, 2);
			case EaseType.easeInCubic: return InPower(t, 3);
			case EaseType.easeOutCubic: return OutPower(t, 3);
			case EaseType.easeInOutCubic: return InOutPower(t, 3);
			case EaseType.easeInQuart: return InPower(t, 4);
			case EaseType.easeOutQuart: return OutPower(t, 4);
			case EaseType.easeInOutQuart: return InOutPower(t, 4);
			case EaseType.easeInQuint: return InPower(t, 5);
			case EaseType.easeOutQuint: return OutPower(t, 5);
			case EaseType.easeInOutQuint: return InOutPower(t, 5);
			case EaseType.easeInSine: return 1f - Mathf.Cos(t * Mathf.PI / 2f);
			case EaseType.easeOutSine: return Mathf.Sin(t * Mathf.PI / 2f);
			case EaseType.easeInOutSine: return (1f - Mathf.Cos(t * Mathf.PI)) / 2f;
			case EaseType.easeInExpo: return t <= 0f ? 0f : Mathf.Pow(2f, 10f * t - 10f);
			case EaseType.easeOutExpo: return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
			case EaseType.easeInOutExpo:
				if (t <= 0f || t >= 1f) return t;
				return t < 0.5f ? Mathf.Pow(2f, 20f * t - 10f) / 2f : (2f - Mathf.Pow(2f, -20f * t + 10f)) / 2f;
			case EaseType.easeInCirc: return 1f - Mathf.Sqrt(1f - t * t);
			case EaseType.easeOutCirc: return Mathf.Sqrt(1f - (t - 1f) * (t - 1f));
			case EaseType.easeInOutCirc:
				return t < 0.5f ? (1f - Mathf.Sqrt(1f - 4f * t * t)) / 2f : (Mathf.Sqrt(1f - Mathf.Pow(2f - 2f * t, 2f)) + 1f) / 2f;
			case EaseType.spring:
				// a damped swing that overshoots and settles on the end
				return 1f - Mathf.Cos(2.5f * Mathf.PI * t) * Mathf.Pow(1f - t, 2.2f);
			case EaseType.easeInBounce: return 1f - BounceOut(1f - t);
			case EaseType.easeOutBounce: return BounceOut(t);
			case EaseType.easeInOutBounce: return t < 0.5f ? (1f - BounceOut(1f - 2f * t)) / 2f : (1f + BounceOut(2f * t - 1f)) / 2f;
			case EaseType.easeInBack: return t * t * ((Back + 1f) * t - Back);
			case EaseType.easeOutBack: return 1f + (t - 1f) * (t - 1f) * ((Back + 1f) * (t - 1f) + Back);
			case EaseType.easeInOutBack:
				return t < 0.5f
					? (2f * t) * (2f * t) * ((BackInOut + 1f) * 2f * t - BackInOut) / 2f
					: ((2f * t - 2f) * (2f * t - 2f) * ((BackInOut + 1f) * (2f * t - 2f) + BackInOut) + 2f) / 2f;
			case EaseType.easeInElastic:
				if (t <= 0f || t >= 1f) return t;
				return -Mathf.Pow(2f, 10f * t - 10f) * Mathf.Sin((10f * t - 10.75f) * (2f * Mathf.PI / 3f));
			case EaseType.easeOutElastic:
				if (t <= 0f || t >= 1f) return t;
				return Mathf.Pow(2f, -10f * t) * Mathf.Sin((10f * t - 0.75f) * (2f * Mathf.PI / 3f)) + 1f;
			case EaseType.easeInOutElastic:
				if (t <= 0f || t >= 1f) return t;
				return t < 0.5f
					? -(Mathf.Pow(2f, 20f * t - 10f) * Mathf.Sin((20f * t - 11.125f) * (2f * Mathf.PI / 4.5f))) / 2f
					: Mathf.Pow(2f, -20f * t + 10f) * Mathf.Sin((20f * t - 11.125f) * (2f * Mathf.PI / 4.5f)) / 2f + 1f;
			default:
				return t;
		}
	}

	static float InPower(float t, int power) { return Mathf.Pow(t, power); }

	static float OutPower(float t, int power) { return 1f - Mathf.Pow(1f - t, power); }

	static float InOutPower(float t, int power)
	{
		return t < 0.5f ? Mathf.Pow(2f, power - 1) * Mathf.Pow(t, power) : 1f - Mathf.Pow(2f - 2f * t, power) / 2f;
	}

	static float BounceOut(float t)
	{
		const float n = 7.5625f, d = 2.75f;
		if (t < 1f / d) return n * t * t;
		if (t < 2f / d) { t -= 1.5f / d; return n * t * t + 0.75f; }
		if (t < 2.5f / d) { t -= 2.25f / d; return n * t * t + 0.9375f; }
		t -= 2.625f / d;
		return n * t * t + 0.984375f;
	}
}
