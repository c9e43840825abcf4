using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Security.Cryptography;
using System.Text;

#if UNITY_EDITOR
using UnityEditor;
#endif




/// <summary>
/// 数学計算用クラス.
/// </summary>
public static class MyMath
{
	//////////////////////
	// 定数定義
	//////////////////////

	/** 円周率 */
	public const float		PI			= 3.141592654f ;
	
	/** 円周率*２ */
	public const float		PI2			= 6.283185307f ;
	
	/** PI/180 */
	public const float		Deg2Rad		= 0.01745329251f ;
	
	/** 180/PI */
	public const float		Rad2Deg		= 57.29578049f ;
	
	//////////////////////
	// 数学関数系
	//////////////////////
	static public int Pow( int value, int n )
	{
		int result = 1;
		while (n > 0)
		{
			if (n % 2 == 0)
			{
				value *= value;
				n >>= 1;
			}
			else
			{
				result *= value;
				n--;
			}
		}

		return result;
	}

	static public float Pow(float value, int n)
	{
		float result = 1;
		while (n > 0)
		{
			if (n % 2 == 0)
			{
				value *= value;
				n >>= 1;
			}
			else
			{
				result *= value;
				n--;
			}
		}

		return result;
	}

	/// <summary>
	/// Simpleな比較関数
	/// </summary>
	static public int Max(int a, int b) {
		return a < b ? b : a;
	}

	/// <summary>
	/// XZ平面上で a から b への角度（度、0～360）を求める
	/// </summary>
	static public float Angle(Vector3 a, Vector3 b)
	{
		double angle = System.Math.Atan2(b.z - a.z, b.x - a.x);
		if (angle < 0d)
		{
			angle += PI2;
		}
		return (float)System.Math.Floor(angle * Rad2Deg);
	}

	/// <summary>
	/// MyUtility.ToRoundDown called on a float: 1.239f.ToRoundDown(2) gives 1.23
	/// </summary>
	static public double ToRoundDown(this float value, int iDigits) {
		return MyUtility.ToRoundDown(value, iDigits);
	}
}
/// <summary>
/// ゲームで使うユーティリティ
/// </summary>
[System.Serializable]
public class MyUtility
{

	/// <summary>
	/// イージー曲線
	/// </summary>
	public class EaseCurve
	{
		public EaseCurve(float point1, float point2)
		{
			mPoint1 = point1;
			mPoint2 = point2;
		}

		public static readonly EaseCurve EaseInOut = new EaseCurve(0.0f, 1.0f);
		public static readonly EaseCurve EaseIn = new EaseCurve(0.0f, 0.0f);
		public static readonly EaseCurve EaseOut = new EaseCurve(1.0f, 1.0f);
		public static readonly EaseCurve Linear = new EaseCurve(0.33333f, 0.66666f);

		public float Get(float t)
		{
			float c = 3.0f * mPoint1;
			float b = 3.0f * mPoint2 - 6.0f * mPoint1;
			float a = 3.0f * mPoint1 - 3.0f * mPoint2 + 1.0f;
			return t * c + t * t * b + t * t * t * a;
		}

		private float mPoint1;
		private float mPoint2;
	}
	/// <summary>
	/// 曲線
	/// </summary>
	public class BezierCurve
	{
		public BezierCurve(Vector3 _start , Vector3 _end){

		}

	}

	public const float Epsilon = 0.0001f;
	public const int EpsilonNum = 3;

    #region Utility

    /// <summary>
    /// フラグが立っているかどうか判定する.
    /// </summary>
    /// <param name="value">判定する値.</param>
    /// <param name="flags">フラグ</param>
    /// <returns>
    ///       true 立っている
    ///       false 立っていない</returns>
    public static bool tstFLAG(uint value, uint flags)
    {
        return (tstFLAG2(value,flags) != 0) ;
    }


    /// <summary>
    /// フラグが立っているかどうか判定(tstFLAG)用計算部分
    /// </summary>
    /// <param name="value">判定する値.</param>
    /// <param name="flags">フラグ</param>
    /// <returns>計算結果</returns>
    public static uint tstFLAG2(uint value, uint flags)
    {
        return value & flags;
    }

    /// <summary>
    /// いずれかのフラグが立っているかどうか判定.
    /// </summary>
    /// <param name="value">判定する値.</param>
    /// <param name="flags">フラグ</param>
    /// <returns>
    ///       true 立っている
    ///       false 立ってない場合</returns>
    public static bool tstorFLAG(uint value, uint flags)
    {
        return (tstorFLAG2(value, flags) != 0);
    }


    /// <summary>
    /// いずれかのフラグが立っているかどうか判定(tstorFLAG)用計算部分
    /// </summary>
    /// <param name="value">判定する値.</param>
    /// <param name="flags">フラグ</param>
    /// <returns>計算結果</returns>
    public static uint tstorFLAG2(uint value, uint flags)
    {
        return value & flags;
    }

    /// <summary>
    ///フラグを変更する
    /// </summary>
    /// <param name="value">変更する値.</param>
    /// <param name="flags">変更するフラグ</param>
    /// <returns>置き換えた後の値</returns>
    public static void setFLAG(ref uint value, uint flags)
    {
        value = flags;
    }

    /// <summary>
    /// フラグを変更する
    /// </summary>
    /// <param name="in_value">変更する値.</param>
    /// <param name="in_flags">変更するフラグ</param>
    /// <returns>置き換えた後の値</returns>
    public static void andFLAG(ref uint value, uint flags)
    {
        value = (value & flags);
    }

    /// <summary>
    /// フラグを追加する.
    /// </summary>
    /// <param name="value">追加する値.</param>
    /// <param name="flags">追加するフラグ</param>
    public static void orFLAG(ref uint value, uint flags)
    {
        value = (value | flags);
    }

    /// <summary>
    /// フラグを外す.
    /// </summary>
    /// <param name="value">追加する値.</param>
    /// <param name="flags">外すフラグ</param>
    public static void clrFLAG(ref uint value, uint flags)
    {
        value = (value & ~flags);
    }

    /// <summary>
    /// 排他的OR
    /// </summary>
    /// <param name="in_value"></param>
    /// <param name="in_flags"></param>
    public static void xorFLAG(ref uint value, uint flags)
    {
        value = (value ^ flags);
    }

    /// <summary>
    /// -π から πの値に変換する
    /// </summary>
    /// <param name="rot"></param>
    /// <returns></returns>
    public static float wrapPI(float rot)
    {
        const float PI2 = MyMath.PI + MyMath.PI;
        rot += MyMath.PI;
        rot -= Mathf.Floor(rot * (1.0f / PI2)) * PI2;
        rot -= MyMath.PI;
        return rot;
    }

	/// <summary>
	/// パーセンテージを０～１の範囲に変換する
	/// </summary>
	static public float PercentToCoef(float per)
	{
		return per / 100.0f;
	}
	/// <summary>
	/// Queによる段階処理
	/// </summary>
	/// <param name="quename">Quename.</param>
	/// <param name="isFinally">Is finally.</param>
	/// <param name="callback">Callback.</param>
	public static void ProgressQue(object obj , System.Func<QueEntityStocker, bool> isFinally , System.Action callback){
		string hash = obj.GetHashCode().ToString();
		ProgressQue(hash , isFinally , callback);
	}
	public static void ProgressQue(string quename , System.Func<QueEntityStocker, bool> isFinally , System.Action callback){
		QueboxCollection.createQuebox(quename , isFinally)
			.Add(new QueEntity_Default(callback));
	}

	public static void LocationProgressQue(ILocationEntity[] locationList , System.Action callback){
		string hash = typeof(MyUtility).GetHashCode().ToString();

		System.Func<QueEntityStocker, bool> isFinally
		= (QueEntityStocker q) =>
		{
			return LocationProgressFinish(locationList);
		}
		; 
		QueboxCollection.createQuebox(hash , isFinally)
			.Add(new QueEntity_Default(callback));
	}

	public static bool LocationProgressFinish(ILocationEntity[] locationList){
		bool p = true;
		foreach(ILocationEntity l in locationList){
			if(l!=null && !l.isProgressFinish){
				p = false;
			}
		}
		return p;
	}

	#endregion

	private static readonly string passwordChars = "0123456789abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ";

	/// <summary>
	/// 英数字のランダム文字列を生成する
	/// </summary>
	/// <returns>ランダム文字列</returns>
	/// <param name="length">文字数</param>
	public static string GetRandomString(int length)
	{
		StringBuilder sb = new StringBuilder(length);
		for (int i = 0; i < length; i++)
		{
			int index = UnityEngine.Random.Range(0, passwordChars.Length);
			char ch = passwordChars[index];
			sb.Append(ch);
		}
		return sb.ToString();
	}

	#region  データ暗号化クラス
	[System.Serializable]
	public class CryptValue<T> : System.ICloneable , ICryptValue where T : System.IEquatable<T> {
		[UnityEngine.SerializeField]
		private uint mSeed;
		[UnityEngine.SerializeField]
		private byte[] mParam;

        bool IsChangeFlag = false;
        byte[] ParamOld = null;

        byte[] mParamCopy;

		public T Param {
			get {
				return Xor(mParam);
			}
			set {
                ParamOld = mParam.Clone() as byte[];
                mParam = Xor(value);
                IsChangeFlag = true;
			}
		}
		
		/// <summary>
		/// Gets the seed.
		/// シード値
		/// </summary>
		/// <value>The seed.</value>
		public uint Seed {
			get {
				return mSeed;
			}
		}

		public byte[] getParam(){
			return mParam;
		}

		public CryptValue(T param , uint seed=0) {
			if (seed == 0)
			{
				seed = GetKey();
			}

			mSeed = seed;
			mParam = Xor(param);
            mParamCopy = mParam.Clone() as byte[];
            IsChangeFlag = true;

            ParamOld = mParam.Clone() as byte[];
		}

        public virtual bool CheckIllegal()
        {
            Action ok = () => {
                IsChangeFlag = false;
                ParamOld = mParam.Clone() as byte[];
            };

            Action ng = () => {
                if (IsChangeFlag)
                {
                    ParamOld = mParam.Clone() as byte[];
                    IsChangeFlag = false;    
                }
            };

            if (!IsChangeFlag)
            {
                if (!mParam.SequenceEqual(ParamOld))
                {
                    Debug.Log("<color=#9600FF>++++++++++++++++++++++ CheckIllegal 1 : mParam({0}), ParamOld({1})</color>", mParam, ParamOld);
                    ok();
                    return true;
                }
            }
            ng();
            return false;
        }
        public CryptValue() : this(default(T), 0) {
		}

		public object Clone(){
			return this.MemberwiseClone();
		}

		private static uint GetKey() {
            return (uint)UnityEngine.Random.Range(0, int.MaxValue);
		}
		
		private T Xor(byte[] n) {
            if (mParamCopy == null || mParamCopy.Length != n.Length) mParamCopy = new byte[n.Length];
            Array.Copy(n, mParamCopy, mParamCopy.Length);
            PackUtility.cryptXOR(mParamCopy, 0, mParamCopy.Length, mSeed);
            object o = bytesToObject(mParamCopy);
			if(o == null){
				return default(T);
			}else{
				return (T)o;
			}
		}

		private byte[] Xor(T n) {
			byte[] bytes = objectToBytes(n);
			if(bytes != null){
				PackUtility.cryptXOR(bytes , 0, bytes.Length, mSeed);
			}
			return bytes;
		}
		/// <summary>
		/// パラメタオブジェクトを暗号化用バイト配列へ変換
		/// </summary>
		/// <returns>バイト配列</returns>
		/// <param name="obj">対象のパラメタオブジェクト</param>
		private byte[] objectToBytes(object obj)
		{
			TypeCode typeCode = Convert.GetTypeCode(obj);
			switch (typeCode)
			{
			case TypeCode.Int32:
				return BitConverter.GetBytes((int)(object)obj);
			case TypeCode.UInt32:
				return BitConverter.GetBytes((uint)(object)obj);
			case TypeCode.Single:
				return BitConverter.GetBytes((float)(object)obj);
			case TypeCode.Int64:
				return BitConverter.GetBytes((long)(object)obj);
			case TypeCode.UInt64:
				return BitConverter.GetBytes((ulong)(object)obj);
			case TypeCode.Double:
				return BitConverter.GetBytes((double)(object)obj);
			case TypeCode.String:
				return Encoding.UTF8.GetBytes((string)(object)obj);
			}
			return null;
		}
		
		/// <summary>
		/// 暗号化済みのバイト配列をアンパック、オブジェクトへ変換
		/// </summary>
		/// <returns>パラメタのオブジェクト</returns>
		/// <param name="bytes">暗号化済みのバイト配列</param>
		private object bytesToObject(byte[] bytes)
		{
			TypeCode typeCode = Type.GetTypeCode(typeof(T));
			switch (typeCode)
			{
			case TypeCode.Int32:
				return BitConverter.ToInt32(bytes, 0);
			case TypeCode.UInt32:
				return BitConverter.ToUInt32(bytes, 0);
			case TypeCode.Single:
				return BitConverter.ToSingle(bytes, 0);
			case TypeCode.Int64:
				return BitConverter.ToInt64(bytes, 0);
			case TypeCode.UInt64:
				return BitConverter.ToUInt64(bytes, 0);
			case TypeCode.Double:
				return BitConverter.ToDouble(bytes, 0);
			case TypeCode.String:
				return Encoding.UTF8.GetString(bytes);
			}
			return null;
		}
	}

    public interface ICryptValue
    {
        bool CheckIllegal();
    }

    [System.Serializable]
	public class CryptInt : MyUtility.CryptValue<int>{
		public CryptInt(int param = 0) : base(param){}
	}

    [System.Serializable]
    public class CryptFloat : MyUtility.CryptValue<float>
    {
        public CryptFloat(float param = 0) : base(param) { }
    }

	public enum eAxis
	{
		X=0,
		Y,
		Z,
		W,
	};


	public static bool CheckCryptValueIllegal(List<ICryptValue> list)
	{
		if (list == null) return false;

		int Count = 0;
		foreach (ICryptValue cv in list)
		{
			if (cv.CheckIllegal())
			{
				++Count;
			}
		}

		return Count > 0;
	}

	#endregion

	public static double ToRoundDown(double dValue, int iDigits)
    {
        double dCoef = System.Math.Pow(10, iDigits);

        return dValue > 0 ? System.Math.Floor(dValue * dCoef) / dCoef :
                            System.Math.Ceiling(dValue * dCoef) / dCoef;
    }

	//JISAKU getsphere
	private static RaycastHit[] _SphereCastAll( UnityEngine.RaycastHit[] hitlist , UnityEngine.Vector3 origin, float radius, UnityEngine.Vector3 direction, float maxDistance , bool debug = false )
	{
		if( debug ){ 
			Debug.Log("<color=yellow>CheckSpehereCastAll...Begin / org:{0} / dir:{1} / rad:{2} / maxDist:{3}</color>",origin,direction,radius, maxDistance);
		}
		List<RaycastHit> newlist = new List<RaycastHit>();
		foreach(RaycastHit d in hitlist){
			if(float.IsNaN(d.point.x)||float.IsNaN(d.point.y)||float.IsNaN(d.point.z)
			   ||float.IsInfinity(d.point.x)||float.IsInfinity(d.point.y)||float.IsInfinity(d.point.z)
			   ||float.IsNegativeInfinity(d.point.x)||float.IsNegativeInfinity(d.point.y)||float.IsNegativeInfinity(d.point.z)
			   ){
				if( debug ){ 
					Debug.Log("<color=yellow> Data Error(pos) / obj:{0} / point:{1} / normal:{2} / dist:{3}</color>" , 
					          d.collider.name , d.point , d.normal , d.distance);
				}
				continue;
			}

			RaycastHit rh = d;
			rh.distance = (rh.point - origin).magnitude;
			if(float.IsInfinity( rh.distance ))
			{
				if( debug ){ 
					Debug.Log("<color=yellow> Data Error(infinit) / obj:{0} / point:{1} / normal:{2} / dist:{3}</color>" , 
					          d.collider.name , d.point , d.normal , d.distance);
				}
			}else if(d.distance <= float.Epsilon)
			{
				if( debug ){ 
					Debug.Log("<color=yellow> Data Error(Epsilon) / obj:{0} / point:{1} / normal:{2} / dist:{3}</color>" , 
					          d.collider.name , d.point , d.normal , d.distance);
				}
			}else{
				if( debug ){ 
					Debug.Log("<color=yellow> HitSuccess / obj:{0} / point:{1} / normal:{2} / dist:{3}</color>" , 
					          d.collider.name , d.point , d.normal , d.distance);
				}
				if(d.collider.tag == BattleDefine._wall_name){
					Vector3 v;
					
					v = new Vector3((float)ToRoundDown(rh.normal.x , 1)
					                , (float)ToRoundDown(rh.normal.y , 1)
					                , (float)ToRoundDown(rh.normal.z , 1));
					v.Normalize();
					rh.normal = v;
				}
				newlist.Add(rh);
			}
		}
		if( debug ){ 
			Debug.Log("<color=yellow>CheckSpehereCastAll...End</color>");
		}
		return newlist.ToArray();
		
	}
	public static RaycastHit[] SphereCastAll( Vector3 origin, float radius, Vector3 direction, float maxDistance, int layerMask, bool debug = false)
	{
		
		UnityEngine.RaycastHit[] hitlist = UnityEngine.Physics.SphereCastAll(origin, radius, direction.normalized, maxDistance, layerMask, QueryTriggerInteraction.Collide);
		return _SphereCastAll(hitlist , origin, radius, direction, maxDistance , debug );
	}
	public static RaycastHit[] SphereCastAll( Ray ray, float radius, float maxDistance, int layerMask)
	{
		UnityEngine.RaycastHit[] hitlist = UnityEngine.Physics.SphereCastAll(ray, radius, maxDistance, layerMask);
		return _SphereCastAll(hitlist , ray.origin, radius, ray.direction, maxDistance);
	}



}
