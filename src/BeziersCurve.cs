/// <summary>
/// Stores a start point, an end point and an ordered list of control points, all serialized by
/// Unity, and evaluates the Bézier curve through them. Get clamps the rate, then sums the start,
/// the control points in insertion order and the end, each weighted by its binomial coefficient
/// times MyMath.Pow of s = 1 - t and of t.
/// </summary>
[System.Serializable]
public class BeziersCurve {
	[UnityEngine.SerializeField]
	UnityEngine.Vector3 _StartPosition;
	public UnityEngine.Vector3 StartPos {
		get {
			return _StartPosition;
		}
		set {
			_StartPosition = value;
		}
	}
		
	[UnityEngine.SerializeField]
	UnityEngine.Vector3 _EndPosition;
	public UnityEngine.Vector3 EndPos {
		get {
			return _EndPosition;
		}
		set {
			_EndPosition = value;
		}
	}
		
	/// <summary>
	/// Rows of Pascal's triangle indexed by degree; rows 0 to 6 exist, so Get handles at most five
	/// control points.
	/// </summary>
	readonly int[][] _Coefficient = new int[][]{
		new int[]{ 1 },
		new int[]{ 1, 1 },
		new int[]{ 1, 2, 1 },
		new int[]{ 1, 3, 3, 1 },
		new int[]{ 1, 4, 6, 4, 1 },
		new int[]{ 1, 5, 10, 10, 5, 1 },
		new int[]{ 1, 6, 15, 20, 15, 6, 1 }
	};

	[UnityEngine.SerializeField]
	System.Collections.Generic.List<UnityEngine.Vector3> _ControlPosition = new System.Collections.Generic.List<UnityEngine.Vector3> ();

	public int ControlCount {
		get {
			return _ControlPosition.Count;
		}
	}
	/// <summary>
	/// The curve degree: start, end and control points give ControlCount + 2 points, one more than
	/// the degree.
	/// </summary>
	public int Dsimension {
		get {
			return ControlCount + 1;
		}
	}

	public void AddControlPosition (UnityEngine.Vector3 pos) {
		_ControlPosition.Add (pos);
	}
	public void ClearControl () {
		_ControlPosition.Clear ();
	}


		
		
	public UnityEngine.Vector3 Get (float rate) {
		// Rates outside 0 to 1 are clamped to the nearer bound.
		float t = (rate > 1) ? 1 : (rate < 0) ? 0 : rate;
		float s = 1 - t;
		UnityEngine.Vector3 result = UnityEngine.Vector3.zero;
		UnityEngine.Vector3 baseVec;

		float ss = 0;
		float tt = 0;
		for (int c = 0; c <= Dsimension; c++) {
			baseVec = (c == 0) ? _StartPosition : (c == Dsimension) ? _EndPosition : _ControlPosition [c - 1];
			ss = MyMath.Pow (s, Dsimension - c);
			tt = MyMath.Pow (t, c);

			// Example: one control point gives degree 2 and row 1, 2, 1; at rate 0.5 the weights
			// are Pow(0.5, 2), 2 · Pow(0.5, 1) · Pow(0.5, 1) and Pow(0.5, 2).
			result.x += _Coefficient[Dsimension][c] *ss*tt * baseVec.x;
			result.y += _Coefficient[Dsimension][c] *ss*tt * baseVec.y;
			result.z += _Coefficient[Dsimension][c] *ss*tt * baseVec.z;
		}
		return result;
	}

}
