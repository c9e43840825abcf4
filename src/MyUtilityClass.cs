/*
 * Holds two helpers. MyDateTime wraps a JSON-shaped time record (date, timezone_type, timezone),
 * parsing the date into a DateTime as soon as it is set. It adds 9 hours when the zone is named
 * UTC, so it can be compared with ParameterUserProfile's current time. MyRefretion is a static
 * toolkit over stack traces and System.Reflection. It names calling methods, creates instances and
 * invokes methods by name, and copies fields or string-converted property values between objects,
 * parsing vectors and colours from comma-separated text.
 */
using System;
using LitJson;
using System.Reflection;
using UnityEngine;
using System.Diagnostics;

[Serializable]
public class MyDateTime
{
	private string _date;

	/// <summary>
	/// タイムゾーン.UTCはUnityServerTime用
	/// </summary>
	public enum E_JST_TIMEZONE_DIFF{
		/// <summary>
		/// Each value is the number of hours added to reach JST: 0 for JST, 9 for UTC.
		/// </summary>
		JST = 0,
		UTC = 9,
	}

	public MyDateTime(){
		// An empty timezone never equals "UTC", so GetJstTime adds no hours to this local time.
		datetime = DateTime.Now;
		timezone = string.Empty;
	}

	public MyDateTime(JsonData v){
		// Setting date parses it immediately, so a string DateTime.Parse rejects throws here, in
		// the constructor.
		this.date = (string)v["date"];
		this.timezone_type = (int)v["timezone_type"];
		this.timezone = (string)v["timezone"];
	}

	public string date
	{ 
		get{
			return this._date;	
		}
		set{
			this._date = value;
			// Every assignment re-parses, which keeps datetime in step with the string.
			this.datetime = DateTime.Parse(this._date);
		}
	}

	public int timezone_type{
		get;
		set;
	}

	public string timezone{
		get;
		set;
	}

	public DateTime datetime{
		get;
		private set;
	}

	/// <summary>
	/// 現在とこの時間を比較して経過した時間
	/// </summary>
	public TimeSpan elapsedTime{
		get{
			// Both sides are shifted to JST first, so zones cancel out. Example: a stored UTC
			// 03:00 becomes 12:00, and against a current JST 13:00 the result is one hour. It is
			// negative while this time is still ahead.
			return GetJstTime(ParameterUserProfile.NowDateTime, ParameterUserProfile.NowDateTimeZone) - GetJstTime();
		}
	}
	
	/// <summary>
	/// 現在とこの時間を比較して残り時間
	/// </summary>
	public TimeSpan remainTime{
		get {
			// Same difference reversed; it turns negative once this time has passed.
			return GetJstTime() - GetJstTime(ParameterUserProfile.NowDateTime, ParameterUserProfile.NowDateTimeZone);
		}
	}

	public override string ToString (){
		return string.Format("date={0},timezone_type={1},timezone={2}", 
			date, timezone_type, timezone);
	}

	public string ToJson(){
		var json  = @"""date"":""{0}"",""timezone_type"":{1},""timezone"":""{2}""".Replacement(date, timezone_type, timezone);
		// The outer braces are concatenated after the fill rather than written into the template.
		return "{"+json+"}";
	}

	public static DateTime GetJstTime(DateTime date_time,string time_zone){		
		float deff = 0;
		// Only an exact, case-sensitive "UTC" adds 9 hours; "JST", empty or any other name adds 0.
		// A null zone throws on Equals.
		if (time_zone.Equals(E_JST_TIMEZONE_DIFF.UTC.ToString())) {
			deff = (float)E_JST_TIMEZONE_DIFF.UTC;
		}
		
		return date_time.AddHours(deff);		
	}

	public static DateTime GetJstTime(DateTime date_time){
		// The input is always treated as UTC, so 9 hours are always added.
		return GetJstTime(date_time, E_JST_TIMEZONE_DIFF.UTC.ToString());
	}

	public DateTime GetJstTime(){
		return GetJstTime(this.datetime, timezone);
	}
}

public class MyRefretion
{
	public MyRefretion()
	{
	}

	/// <summary>
	/// スタックを遡ってメソッドを取る
	/// ただの　GetMethod(0) は 呼び出し元のメソッドを返す
	/// </summary>
	private static MethodBase GetMethod(int index = 0)
	{
		// The +1 skips GetMethod's own frame, so index 0 is the method that called GetMethod.
		return new System.Diagnostics.StackTrace(true).GetFrame(index+1).GetMethod();
	}

	
    /// <summary>
    /// このメソッドが属するメソッド名を返す
    /// </summary>
    public static string methodName(int index = 0){
		// Adds one more frame. In Foo, methodName() calls GetMethod(1), which reads frame 2 (0
		// GetMethod, 1 methodName, 2 Foo) and returns "Foo".
		return GetMethod(index+1).Name;
	}

    /// <summary>
    /// 指定するインデックスに該当するクラス名を返す
    /// 0で自身
    /// </summary>
    public static string className(int index = 0){
		// Same frame counting as methodName, but returns the declaring type's full name.
		return GetMethod(index+1).DeclaringType.ToString();
	}

    /// <summary>
    /// Enumを変換する
    /// </summary>
	public static T parseEnum<T>(string str)
	{
		// Null gives the first value Enum.GetValues yields (lowest underlying value). Otherwise
		// Enum.Parse is case-sensitive and throws on an unknown name.
		return (str == null) ? (T)Enum.GetValues(typeof(T)).GetValue(0) : (T)Enum.Parse(typeof(T), str);
	}

    /// <summary>
    /// インスタンス生成メソッド
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="typename"></param>
    /// <param name="args"></param>
    /// <returns></returns>
	public static T createInstance<T>(string typename, object[] args = null) where T : class
	{
		// An unresolved name gives a null Type; Activator then throws, which the overload below
		// catches, so null is returned.
		Type t = Type.GetType(typename);
		return createInstance(t,args) as T;
	}


	public static object createInstance(Type t, object[] args = null)
	{
		object r;
		try{			 
			// Null args selects the parameterless constructor; any failure is logged and null
			// returned.
			r = Activator.CreateInstance(t,args);		
		}catch(Exception e) {
			Debug.Log ("Exception! *******************\n"+" at... {0}\n arg at ...{1}\n e at ...{2}", t, args, e);
			r = null;
		}
		return r;
	}
	
	/// <summary>
	/// メソッドがない場合はnullが返されます
	/// </summary>
	/// <param name="methodname">Methodname.</param>
	/// <param name="instance">Instance.</param>
	/// <param name="args">Arguments.</param>
	/// <typeparam name="T">The 1st type parameter.</typeparam>
	public static T MethodInvoke<T>(string methodname = "GetInstance", T instance = null, object[] args = null) where T : class
	{
		// The result is cast to T, so the invoked method must return a T or null. A null instance
		// only suits static methods, such as the default GetInstance.
		return (T)MethodInvoke(typeof(T), instance, methodname, args);
	}
	
	
	/// <summary>
	/// メソッドがない場合はnullが返されます
	/// </summary>
	/// <param name="type">Type.</param>
	/// <param name="methodname">Methodname.</param>
	/// <param name="instance">Instance.</param>
	/// <param name="args">Arguments.</param>
	/// <typeparam name="T">The 1st type parameter.</typeparam>
	public static T MethodInvoke<T>(Type type,string methodname = "GetInstance", T instance = null, object[] args = null) where T : class
	{
		return (T)MethodInvoke(type, instance, methodname, args);
	}
	
	public static object MethodInvoke<T>(Type type, T instance, string methodname, object[] args){
		// Only public methods are looked up by name; an overloaded name makes GetMethod throw
		// AmbiguousMatchException.
		var meth  = type.GetMethod (methodname);
		if(meth == null){return null;}
		return meth.Invoke (instance, args);

	}

	public static PropertyInfo GetProperty<T>(T instance, string name){
		// Lookup uses the static type T, so properties that exist only on a derived runtime type
		// are not found.
		return typeof(T).GetProperty(name );
	}

	public static PropertyInfo[] GetPropertys<T>(T instance){
		return typeof(T).GetProperties();
	}

	/// <summary>
	/// 続く場合はリフレクションでフィールドを参照
	/// </summary>
	/// <returns>The fields.</returns>
	public static void setFields<Tto,Tfrom>(ref Tto to, Tfrom from){
		var fromsfs = typeof(Tfrom).GetFields();
		var max = fromsfs.Length;
		for(int i = 0 ;i<max; i++){
			var f = fromsfs[i];			
			// Public fields are matched by name; a null source value is replaced by an empty
			// string, so the target field must accept a string there.
			var fv = f.GetValue(from) == null ? string.Empty : f.GetValue(from);
			var tof = typeof(Tto).GetField(f.Name);
			// Source fields with no same-named field on Tto are skipped.
			if(tof != null )tof.SetValue (to,fv);
		}
	}




	/// <summary>
	/// リフレクションを使用して簡易データをコンバート
	/// </summary>
	/// <returns>The refrection.</returns>
	public static void convertRefrection<T,Tdata>(ref T element, Tdata d){

		var ps = MyRefretion.GetPropertys<Tdata>(d);
		for(int i = 0, max = ps.Length; i<max;i++){
			var p = ps[i];
			// Every value goes through ToString and is re-parsed by convert; null becomes an empty
			// string.
			object value =  p.GetValue(d,null) == null ? string.Empty : p.GetValue(d,null);
			convert<T> (ref element, p.Name, value.ToString());
		}
		
	}
	
	public static void convert<T>(ref T element, string name , string val){
		
		PropertyInfo pp = MyRefretion.GetProperty<T>(element, name); 
		// Properties missing on T are ignored silently.
		if(pp == null ){
			return;
		}
		// The property's type picks the parser. float, int and bool parsing throw on malformed
		// text; string and any other type get the raw text.
		if(pp.PropertyType == typeof(Vector2))
			pp.SetValue(element,MyRefretion.convertVector2(val) ,null);
		
		else if(pp.PropertyType == typeof(Vector3))
			pp.SetValue(element,MyRefretion.convertVector3(val) ,null);
		
		else if(pp.PropertyType == typeof(Vector4))
			pp.SetValue(element,MyRefretion.convertVector4(val) ,null);
		
		else if(pp.PropertyType == typeof(float))
			pp.SetValue( element, float.Parse(val),null );
		
		else if(pp.PropertyType == typeof(int))
			pp.SetValue( element, int.Parse(val),null );

		else if(pp.PropertyType == typeof(string))
			pp.SetValue(element, val,null );
		
		else if(pp.PropertyType == typeof(bool))
			pp.SetValue( element, bool.Parse(val),null);
		
		else
			pp.SetValue( element, val,null );
		
	}
	//--------------------------------------------------------//
    //
	// 変数変換
	//
	//--------------------------------------------------------//
	
	private static void getVectorString(ref string str)
	{
		if(string.IsNullOrEmpty(str)){
			// Null or empty text becomes four zeros, so every converter below gives an all-zero
			// result.
			str = "0,0,0,0";
		}
	}
	
	/// Vector2を返す
	public static Vector2 convertVector2(string str)
	{
		getVectorString(ref str);
		
		string [] v = (str).Split(',');
		// Extra components are ignored and too few throw: "1.5,2,9" gives (1.5, 2), while "1"
		// throws IndexOutOfRangeException.
		return new Vector2(float.Parse(v[0]),float.Parse(v[1]));
	}
	
	/// Vector3を返す
	public static Vector3 convertVector3(string str)
	{
		if(str.IsNullOrEmpty()){
			// Empty input returns zero here, before the four-zero default applies.
			return Vector3.zero;
		}
		getVectorString(ref str);
		
		string [] v = (str).Split(',');

		return new Vector3(float.Parse(v[0]),float.Parse(v[1]),float.Parse(v[2]));
	}
	
	/// Vector4を返す
	public static Vector4 convertVector4(string str)
	{
		getVectorString(ref str);
		
		string [] v = (str).Split(',');
		return new Vector4(float.Parse(v[0]),float.Parse(v[1]),float.Parse(v[2]),float.Parse(v[3]));
	}
	
	/// ColorのRGBAを返す
	public static Color convertColor(string str)
	{
		getVectorString(ref str);
		
		string [] v = (str).Split(',');
		// Needs four components in RGBA order, e.g. "1,0,0,1" gives opaque red.
		return new Color(float.Parse(v[0]),float.Parse(v[1]),float.Parse(v[2]),float.Parse(v[3]));
	}
	/// iTween.EaseTypeを返す
	public static iTween.EaseType convertiTweenEaseType(string str)
	{
		// Null text gives the enum's first value, via parseEnum.
		return parseEnum<iTween.EaseType>(str);
	}
	
	/// UITweenerを返す
	public static UITweener.Method convertUITweenerMethod(string str)
	{
		return parseEnum<UITweener.Method>(str);
	}
	
	
}
