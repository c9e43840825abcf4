/*
 * Writes activity lines to log files in a versioned folder under the persistent data path and
 * uploads them to a server. Static Write keeps only the types listed in LoaderSetting.LogAvtivity
 * and hands a "TYPE,value,timestamp;" line to the serializer on a ThreadAction job. SendLog with
 * no arguments first starts a new file name for later writes. It then attaches one
 * LoadJsons_ClientLogNotification per existing file, and each posts its file's text and deletes
 * the file through Flush once the post succeeds. SendLog with a type posts one line straight away
 * through LoadJsons_ClientShortLogNotification and writes no file. The static members depend on
 * Awake having stored the instance.
 */
using UnityEngine;

using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

public class Logger : MonoBehaviour
{ 
	/// <summary>
	/// Set in Awake, so the last Logger to wake is the one used. While it is null, Write and Flush
	/// do nothing and GetInstance logs an error and returns null.
	/// </summary>
	private static Logger instance;
	public string newfilename;
	/// <summary>
	/// Taken from the tick count when the component is created. newfilename starts equal to it and
	/// changes only in Send, and getFilePath uses that difference to pick the file to write.
	/// </summary>
	public string filename = DateTime.Now.Ticks.ToString();
	private LogSerializerText serializer = new LogSerializerText();

	public string persistentDataPath{
		get {
			return LoaderSetting.persistentDataPath;
		}
	}

	public static Logger GetInstance()
	{
		if (instance == null) {
			Debug.LogError("[Logger] ! NULL Instance of Logger");
		}
		return instance;
	}

	void Awake()
	{
		instance = this;
		newfilename = filename;
	}

	// Update is called once per frame
	void Update () {}

	void OnApplicationQuit() {
		Debug.Log("[Logger] Logger.OnApplicationQuit");
		Write(LoaderSetting.LoggerType.QUIT);
	}

	[ContextMenu("DebugWrite")]
	void DebugWrite() {
		Debug.Log("[Logger] Logger.DebugWrite");
		Write(LoaderSetting.LoggerType.LOG, "DebugWrite");
	}

	[ContextMenu("SendLogAll")]
	public void SendLog() {
		Debug.Log("[Logger] Logger.SendLog");
		StartCoroutine(this.Send() );
	}

	public void SendLog(LoaderSetting.LoggerType type, object val = null) {
		StartCoroutine(this.Send(type, val));
	}

	private string getDirectory() {
		// The folder name carries LOG_DATA_VERSION, so logs of different data versions stay apart.
		// The folder is created on first use.
		string _directory = string.Format("{0}/Log_v{1}", persistentDataPath, LoaderSetting.instance.LOG_DATA_VERSION);
		if(!Directory.Exists(_directory)) {
			Directory.CreateDirectory(_directory);
		}
		return _directory;
	}

	/// <summary>
	/// With write false, returns the first file listed. With write true, it reuses the last listed
	/// file until a send has renamed newfilename, and from then on it returns
	/// "&lt;dir&gt;/&lt;newfilename&gt;.log". It also returns that path when the folder is empty.
	/// </summary>
	private string getFilePath(bool write = true) {
		string[] files = Directory.GetFiles(getDirectory());
		if(!write) {
			if(files != null && files.Length > 0) {
				return files[0];
			}
		}else{
			if(filename == newfilename && files != null && files.Length > 0) {
				return files[files.Length-1];
			}
		}
		return string.Format("{0}/{1}.log", getDirectory(), newfilename);
	}

	private string[] getFilePathList () {
		return Directory.GetFiles(getDirectory());
	}

	public static void Write(LoaderSetting.LoggerType type, object val = null) {
		if(LoaderSetting.LogAvtivity.Contains(type) && instance != null) {
			instance.WriteLog(type, val);
		}
	}

	public static void SetLogEventTrigger(UIEventTrigger evt_trg, object val) {
		// Both delegates capture val, so each click or double click logs the same value given
		// here.
		evt_trg.onClick.Add(new EventDelegate(()=>{ Write(LoaderSetting.LoggerType.ONCLICK, val); }));
		evt_trg.onDoubleClick.Add(new EventDelegate(()=>{ Write(LoaderSetting.LoggerType.ONDOUBLECLICK, val); }));
	}

	private void WriteLog(LoaderSetting.LoggerType type, object val = null) {
		// Path and timestamp are taken on the calling thread, so the line records when the event
		// happened, not when the background job runs.
		string _path = getFilePath();
		string _TimeStamp = TimeStamp;
		ThreadAction.ThreadResult result = new ThreadAction.ThreadResult(type.GetType());
		result.job = ()=>{ 
			// A null val gives an empty middle field; Write(LOG, "DebugWrite") yields
			// "LOG,DebugWrite,<timestamp>;".
			serializer.createSaveData(_path, string.Format("{0},{1},{2};", type.ToString(), val==null ? null : val.ToString(), _TimeStamp)); 
		};
		// The job sets no result and the callback ignores its argument; it exists only to satisfy
		// StartCoroutineAsync.
		var callback = new Action<bool>((s)=>{ });
		ThreadAction.StartCoroutineAsync<bool>(typeof(Logger), result.job, callback, ref result);
	}

	private string MakeLog(LoaderSetting.LoggerType type, object val = null) {
		return string.Format("{0},{1},{2};", type.ToString(), val==null ? null : val.ToString(), TimeStamp); 
	}

	public static string TimeStamp {
		get{
			// Uses the owner profile's NowDateTime when a profile exists. Otherwise it uses local
			// device time prefixed with "*", so the two sources can be told apart in the log.
			if(ParameterUserProfile.OwnerProfile != null) {
				var dt = ParameterUserProfile.OwnerProfile.NowDateTime;
				return dt.ToString("yyyyMMddHHmmss");
			}
			return DateTime.Now.ToString("*yyyyMMddHHmmss");
		}
	}

	public byte[] ReadByte(string path) {
		return serializer.readBytes(path);
	}

	public string ReadString(string path) {
		return serializer.readSaveData(path);
	}

	public static void Flush(string path) {
		if(instance != null) {
			instance.serializer.deleteSaveData(path);
		}
	}

	private IEnumerator Send() {
		// The file list is taken before the rename on the next line. Files written after that go
		// under the new name and wait for the next send.
		string[] files = getFilePathList();
		newfilename = DateTime.Now.Ticks.ToString();
		int c=0;
		var l = this.gameObject.GetComponentInChildren<LoadJsons_ClientLogNotification>();
		if(l != null) {
			// Only the one component found by GetComponentInChildren is destroyed before the new
			// uploaders are added.
			Destroy(l);	
		}
		foreach(var path in files) {
			// Checked once per file, so logging out partway stops further uploaders, but those
			// already added stay. For three files, debug_message reads "1/3", "2/3", "3/3".
			if(!Account.isLogin) { 
				Debug.LogWarning("misstake! ...need LogIn");
				yield break;
			}
			var l2 = this.gameObject.AddComponent<LoadJsons_ClientLogNotification>();
			l2.filepath = path;
			l2.debug_message = string.Format("{0}/{1}", ++c, files.Length);
		}
	}
	private IEnumerator Send(LoaderSetting.LoggerType type, object val = null) { 
		// Uses the same type filter as Write, but the line is posted at once instead of being
		// stored.
		if(LoaderSetting.LogAvtivity.Contains(type)) {
			var log = instance.MakeLog(type, val);
			var l2 = this.gameObject.AddComponent<LoadJsons_ClientShortLogNotification>();
			l2.log = log;
			l2.debug_message = string.Format("{0}", log);
		}
		yield break;
	}
} 

public class LoadJsons_ClientShortLogNotification : ILoadJsonUserNlib<JsonData_ClientShortLogNotification, ClientShortLogNotification> {

	public string debug_message;
	public string filepath;
	public string log;

	public override string getMyApiName() { return ApiTarget.Name.ClientShortLogNotification.ToString(); }
	/// <summary>
	/// Sends the line as log_data with type 0, the user token and a fresh client timestamp. No file
	/// is involved, so nothing is deleted afterwards.
	/// </summary>
	protected override Dictionary<string, object> getNlibPostParameter() {
		var p = new Dictionary<string, object>();
		p.Add("token", Account.Param.user_token);
		p.Add("type", 0);
		p.Add("log_data", log);
		p.Add("client_date", Logger.TimeStamp);
		return p;
	}
	protected override bool accessCheck() { 
		return true;
	}
	protected override void OnMissmatched() {
	}

	public override void Load () {
		// Registers the result type once in HiddenLoadingList, and isLoadingDialogView returns
		// false, so these uploads show no loading dialog.
		if(!HiddenLoadingList.Contains(typeof(JsonData_ClientShortLogNotification))) {
			HiddenLoadingList.Add(typeof(JsonData_ClientShortLogNotification));
		}
		base.Load();
	}

	protected override bool isLoadingDialogView() {
		return false;
	} 

	public override void OnLoad() {
		if(error == null) {
			Debug.Log("[Logger] ...Logger.Send {0}: OK", debug_message);
		}
		base.OnLoad();
	}

	public override void OnError(object message) {
		Debug.LogWarning("[Logger] ...Logger.error\n path: {0}\n www.error: {1}", filepath, message);
		// Marks the load finished so it does not stay pending. The file is kept and goes out again
		// on the next full send.
		setLoaded(true);
	}

	public override bool isLoaded () { return _isLoaded; }
}

public class LoadJsons_ClientLogNotification : ILoadJsonUserNlib<JsonData_ClientLogNotification, ClientLogNotification> {

	public string debug_message;
	public string filepath;

	public override string getMyApiName() { return ApiTarget.Name.ClientLogNotification.ToString(); }
	protected override Dictionary<string, object> getNlibPostParameter() {
		var log_data = Logger.GetInstance().ReadString(filepath);
		if(log_data != null) {
			// Null characters in the file text are replaced with the character '0' before posting.
			log_data = log_data.Replace('\0', '0');
		}
		var p = new Dictionary<string, object>();
		p.Add("log_data", log_data);
		return p;
	}
	protected override bool accessCheck() { 
		return true;
	}
	protected override void OnMissmatched() {
	}

	public override void Load () {
		if(!HiddenLoadingList.Contains(typeof(JsonData_ClientLogNotification))) {
			HiddenLoadingList.Add(typeof(JsonData_ClientLogNotification));
		}
		base.Load();
	}

	protected override bool isLoadingDialogView() {
		return false;
	} 

	public override void OnLoad() {
		if(error == null) {
			Debug.Log("[Logger] ...Logger.Send {0}: OK", debug_message);
			// The file is deleted only when no error came back, so a failed upload keeps its data.
			Logger.Flush(filepath);
		}
		base.OnLoad();
	}

	public override void OnError(object message) {
		Debug.LogWarning("[Logger] ...Logger.error\n path: {0}\n www.error: {1}", filepath, message);
		setLoaded(true);
	}

	public override bool isLoaded () { return _isLoaded; }
}
