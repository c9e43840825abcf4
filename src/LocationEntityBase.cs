using UnityEngine;
using AndroidActivityPlugin;
using System.Linq;

using System;

using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;

using System.Xml.Serialization;
#if !(NETFX_CORE || UNITY_METRO)
#endif

public abstract class LocationEntityBase<T>: LocationEntityBaseProc where T:class
{
	protected LocationEntityBase(){ }
	
	protected static List<T> instances = new List<T>();

	public static string methodname_LoadLocation = "LoadLocation";

	[SerializeField] int additive_state_collect_typename_framecount;
	[SerializeField] string current_state;
	[SerializeField] string next_state;
	[SerializeField] int _ChangeLocationCoroutinePlaystep;
	public List<ILocationLoaderOnState> additive_state_collect = new List<ILocationLoaderOnState>();
	[SerializeField] List<string> additive_state_names = new List<string>();
	[SerializeField] List<string> additive_state_collect_typename = new List<string>();
	public PlayebleDebugLog Log {get{return PlayebleDebugLog.getInstance();}}

	public ILocationLoaderOnState state;
	public ILocationLoaderOnState laststate;

	static string getName { get { return typeof(T).ToString();}}
	
	public ILanguage Messagetable;

	public bool isMessagetableReady() { return Messagetable != null && Messagetable.isLoaded();}

	public override string MessageFilename()
	{
		return Messagetable == null ? null : Messagetable.filename;
	}
	
	public static T LoadLocation(System.Action create_instance_callback)
	{
		return LoadLocation<LoadXmls_Prefabsetting>(create_instance_callback);
	}
	
	public static T LoadLocation<Tprefabsetting>(System.Action create_instance_callback) where Tprefabsetting : ILoadXmlUser
	{

		Debug.Log ("<b><color=#88008888>> LoadLocation　...{0}</color></b>",getName);
		var instance = new GameObject(getName).AddComponent(System.Type.GetType(getName)) as LocationEntityBaseProc;
		if(!instance)
		{
			Debug.LogError("LoadLocation Error. instance is null @ {0}",getName);
			return null;
		}

		var attach_gameobject = instance.gameObject;
		instance.AddProgressList(attach_gameobject);

		instances.Add(instance as T);
		instance.AutoComponentPreAction();
		instance.OnPrecall += () =>{

				LoaderAttatch.LoadConfigure<Tprefabsetting>(instance, () =>{
					instance.isEnd_LoadConfigure = true;
				});
				instance.AutoComponentPreActionLatency();
		};

		instance.OnMaincall += () =>{

			instance.AutoComponentPostAction();
				
			LoaderAttatch.CreateAutoComponentObject(attach_gameobject);
			if(create_instance_callback != null) create_instance_callback();
		};

		instance.OnPostcall += () =>{
			if(attach_gameobject != null)
			{
				instance.RemoveProgressList(attach_gameobject);
			}
		};

		instance.StartCoroutine(instance.MakeingProcessor());
		return instance as T;
	}

	protected virtual void OnDestroy()
	{
		Debug.Log ("OnDestroy ...Location Durty @ {0}",this);
		
		if(this != null && instances.Contains(this as T))
		{
			instances.Remove(this as T);
		}
	}

	public static T getInstance()
	{
		return instances.Count <= 0 ? null : instances.ElementAt(0);
	}

	public static void ClearLocation()
	{
		if(getInstance() != null 
			&& ((getInstance() as MonoBehaviour).gameObject))
		{
			DestroyImmediate((getInstance() as Component).gameObject);
		}

		if(getInstance() != null)
		{
			instances.Remove(getInstance());
		}

		Messages.Remove(getName);
		LoaderAttatch.RemoveConfig(getName);
	}
	
	public TState getStateInstance<TState>() where TState : class { return state as TState;}
	public TState getAdditionStateInstance<TState>() where TState : class { return getAdditionStateInstance(typeof(TState)) as TState;}
	
	public ILocationLoaderOnState getAdditionStateInstance(System.Type t)
	{
		int idx = additive_state_collect_typename.IndexOf(t.ToString());
		
		if(Time.frameCount != additive_state_collect_typename_framecount 
		  || additive_state_collect_typename.Count != additive_state_collect.Count
		  || (idx >= 0  && additive_state_collect[idx].GetType() != t))
		{
			additive_state_collect_typename = additive_state_collect
				.Select(c => c.GetType().ToString())
				.ToList();
			
			additive_state_collect_typename_framecount = Time.frameCount;
		}
		
		idx = additive_state_collect_typename.IndexOf(t.ToString());
		
		if(idx >= 0  && additive_state_collect[idx].GetType() == t)
		{
			return additive_state_collect[idx];
		}
		
		
		return null;
	}
	
				
	static BackGroundFrame mainentity {get{return BackGroundFrame.getInstance();}}
	
	[System.Serializable]
	public class CnangelocationEnumerator{
		public System.Type  type;
		public IEnumerator  enumlator;
		public ILocationLoaderOnState instance;
	}
	
	static List<CnangelocationEnumerator>  Changelocation_Enumerator_Collection = new List<CnangelocationEnumerator>();
	
	static IEnumerator addChangeLocationEnumrator(ILocationLoaderOnState s)
	{
		var chloc = new CnangelocationEnumerator{
			type = s.GetType(),
			instance = s,
			enumlator = mainentity._ChangeLocationCoroutinePlay(s)
		};
		
		Changelocation_Enumerator_Collection.Add(chloc);
		
		return chloc.enumlator;
	}
	
	static void removeChangeLoctaionEnumrator(ILocationLoaderOnState s, bool toClose = false)
	{
		for(int i = 0 ; i < Changelocation_Enumerator_Collection.Count() ; i ++)
		{
			var nown = Changelocation_Enumerator_Collection.ElementAt(i);
			Debug.Log ("LoctaionEnumrator ...check {0} x {1}"
				,s.GetType(),nown.type);
			if(nown.type == s.GetType())
			{
				Debug.Log ("LoctaionEnumrator  ...StopCoroutine {0} ",nown.type);
				mainentity.StopCoroutine(nown.enumlator);
				Changelocation_Enumerator_Collection.RemoveAt(i);
				if(toClose) nown.instance.Close();
			}
		}
	}
	
	protected static void ChangeLocation(string statename)
	{

		LocationEntityBase<BackGroundFrame>.ChangeLocation(MyRefretion.createInstance<ILocationLoaderOnState>(statename, null));
	}

	protected static void ChangeLocation(ILocationLoaderOnState s)
	{
		BackGroundFrame.isChangeLocation = true;

		removeChangeLoctaionEnumrator(s, true);
		var enumlator = addChangeLocationEnumrator(s);

		mainentity.StartCoroutine(enumlator);
	}

	protected static void AdditiveLocation(ILocationLoaderOnState s)
	{
		var loc = LocationEntityBase<BackGroundFrame>.getInstance ();
		
		loc._AdditiveLocationAdd(s);
	}
	
	protected static void AdditiveLocationSingle(ILocationLoaderOnState s)
	{
		var loc = LocationEntityBase<BackGroundFrame>.getInstance ();
		loc._AdditiveLocationClear();
		loc._AdditiveLocationAdd(s);
	}
	
	public static void RemoveLocation(ILocationLoaderOnState s)
	{
		
		var loc = LocationEntityBase<BackGroundFrame>.getInstance ();
		
		if(loc == null)
			return;
		
		loc._AdditiveLocationRemove(s);
	}

	protected IEnumerator _ChangeLocationCoroutinePlay(ILocationLoaderOnState s)
	{
		next_state = s.ToString();

		Debug.Log ("<b><color=#00ffffff>> next_state　...{0}</color></b>\ns.changeStateScreenType(): {1}/ s.changeStateScreenTime(): {2}",s,s.changeStateScreenType(),s.changeStateScreenTime());


		Debug.Log("***ScreenMaskController.setActive : LocationEntityBase._ChangeLocationCoroutinePlay 406 : true : key=" + s.GetHashCode().ToString());
		ScreenMaskController.setActive(true, s.GetHashCode().ToString());

		string loading_hundle = s.ToString() + "_ChangeLocationCoroutinePlay." + this.GetHashCode();

		LoadBase.ResetAndSetLoading(loading_hundle);

		var screen = BackGroundFrame.getScreenFader(s. changeStateScreenType());

		if(screen != null)
		{
			screen.setStepTime(s.changeStateScreenTime());
			screen.toActionOfReset();
		}

		_ChangeLocationCoroutinePlaystep = 1;

		if(s.isWaitChangeStateOfFadeTime())
			yield return new WaitForSeconds(s.changeStateScreenTime());

		_ChangeLocationCoroutinePlaystep = 2;

		BackGroundFrame.isChangeLocation = false;
			if (state != null)
			{
				laststate = state;
			}

			state = s;
			_AdditiveLocationClear();

			if (laststate != null)
			{
				laststate.Close();
			}

		yield return true;

		AssetBundleDLFromXML.instance.ifOnetimeToUnload = true;
		var clearstatus = AssetBundleDLFromXML.UnloadAllAndCacheClearEnumrator();

		_ChangeLocationCoroutinePlaystep = 3;
		while(clearstatus.MoveNext())
		{
			yield return true;
		}

		_ChangeLocationCoroutinePlaystep = 4;
		
		//初期化
		s.ExecutePreAction();


		s.Execute();

		s.ExecutePostAction();

		APEvent_PlayerGuide.Destroy ();

		_ChangeLocationCoroutinePlaystep = 5;

		var r = AssetBundleDLFromXML.GCCollect(2);

		while(!r.isFinish)
		{
			yield return true;
		}

		_ChangeLocationCoroutinePlaystep = 6;

		LoadBase.isLoading(false, loading_hundle);

		Debug.Log("***ScreenMaskController.setActive : LocationEntityBase._ChangeLocationCoroutinePlay 461 : false : key=" + s.GetHashCode().ToString());
		ScreenMaskController.setActive(false, s.GetHashCode().ToString());

		removeChangeLoctaionEnumrator(s);

		current_state = s.ToString();
		next_state = null;
		yield break;
	}

	void _AdditiveLocationClear()
	{
		if(additive_state_collect.Count > 0)
		{
			additive_state_collect.All(c => {c.Close();return true;});
			additive_state_collect.Clear();
			additive_state_names.Clear();
		}
	}

	void _AdditiveLocationRemove(ILocationLoaderOnState s)
	{
		if(additive_state_collect.Contains(s))
		{
			s.Close();
			additive_state_collect.Remove(s);
			additive_state_names.Remove (s.ToString () + ":" + s.GetHashCode ());
		}
	}

	void _AdditiveLocationAdd(ILocationLoaderOnState s)
	{
		Debug.Log ("<b><color=#aa00aaaa>>>  additive_state　add...{0}</color></b>",s);

		_AdditiveLocationRemove(s);
		
		additive_state_collect.Add(s);
		additive_state_names.Add (s.ToString () + ":" + s.GetHashCode ());



		s.ExecutePreAction();

		s.Execute();

		s.ExecutePostAction();
	}

	public override void repositionNow()
	{
		if(gameObject.activeSelf)
		{
			StopCoroutine("_reposition");
			StartCoroutine("_reposition");
		}
	}
	
	IEnumerator _reposition()
	{
		yield return true;

		LPDNGUI.refreshUIPanelStatic(gameObject, () =>{

			if(gameObject == null)
				return;

			var grids = GetComponentsInChildren<UIGrid>();
			if(grids.Length > 0)
			{
				foreach(var grid in grids)
				{
					grid.repositionNow = true;
					grid.enabled = true;
				}
			}
		});

		yield break;
	}
}
public class LocationEntityBaseProc: ILocationEntity
{
	// フェーズ定義
	public bool isEnd_Precall = false;
	public bool isEnd_Maincall = false;
	public bool isEnd_Postcall = false;
	public bool isEnd_Loaded = false;

	public Action OnPrecall = delegate() {};
	public Action OnMaincall = delegate() {};
	public Action OnPostcall = delegate() {};

	bool isDebug = false;

	public LocationEntityBaseProc()
	{

	}
	
	IEnumerator checkMethod(Func<bool> isFinish, Action callback)
	{
		while(!isFinish())
		{
			yield return true;
		}
		
		callback();
	}

	// メイン処理
	public IEnumerator MakeingProcessor()
	{
		if(isDebug) Debug.Log("<color=#995500>. . . . . MakeingProcessor.1 @ {0}</color>",this);
		OnPrecall += ()=>{isEnd_Precall = true;};

		var isFinish = new Func<bool> (
			() => 
			{ 
				return AutoComponentPreActionFinished();
			}
		);

		//XMLロード開始
		while(!isFinish())
		{
			yield return true;
		}

		OnPrecall();

		if(isDebug) Debug.Log("<color=#995500>. . . . . MakeingProcessor.2 @ {0}</color>",this);

		OnMaincall += ()=>{isEnd_Maincall = true;};

		//XMLコンフィグ読込処理確認
		isFinish = new Func<bool> (
			() => 
			{ 
				return isEnd_Precall && isEnd_LoadConfigure;
			}
		);
		
		while(!isFinish())
		{
			yield return true;
		}
		
		isFinish = new Func<bool> (
			() => 
			{ 
			return LoaderAttatch.checkConfigReady(this) > 0;
			}
		);
		
		//XMLコンフィグ構成処理確認
		while(!isFinish())
		{
			yield return true;
		}

		OnMaincall();

		if(isDebug) Debug.Log("<color=#995500>. . . . . MakeingProcessor.3 @ {0}</color>",this);

		OnPostcall += ()=>{isEnd_Postcall = true;};

		OnPostcall();

		if(isDebug) Debug.Log("<color=#995500>. . . . . MakeingProcessor.4 @ {0}</color>",this);

		OnLoaded += ()=>{isEnd_Loaded = true;};

		//ロード終わるまで待つ
		isFinish = new Func<bool> (
			() => { return  isEnd_Postcall 
							&& isEnd_AutoComponentPostAction 
							&& isProgressFinish;} 
			);

		while(!isFinish())
		{
			yield return true;
		}

		OnLoaded();

		if(isDebug) Debug.Log("<color=#995500>. . . . . MakeingProcessor.finish @ {0}</color>",this);

		yield break;
	}
}
public abstract class LocationDefault<T>: LocationEntityBase<T> where T:class
{
	protected LocationDefault(){ }

	protected virtual string getSaveDataVersion()
	{
		return LoaderSetting.instance.SAVEGAME_VERSION;
	}

	protected SaveGame save_instance {get; private set;}

	public static SaveGame getSaveInstance()
	{
		return (getInstance() as LocationDefault<T>).save_instance;
	}

	public override string AutoComponentName()
	{
		return base.name;
	}

	public virtual void setMessageTable()
	{
		Messagetable = Messages.table(typeof(T).ToString());
	}

	public override void AutoComponentPreAction()
	{
		save_instance = new SaveGame(name, getSaveDataVersion());
		
		if(getLSUserCollectionClass () != null) 
		{
			foreach(var item in getLSUserCollectionClass ().List())
			{
				gameObject.AddComponent(item);
			}
		}
		
		base.AutoComponentPreAction();
	}

	public override  void AutoComponentPreActionLatency()
	{
		setMessageTable();

		base.AutoComponentPreActionLatency();
	}
	
	public override bool AutoComponentPreActionFinished()
	{
		var col = getLSUserCollectionClass ();
		return col == null || col.isFinished ();
	}
	
	public override void AutoComponentPostAction()
	{
		
		if(isGuideSafeLocation())
		{
			Debug.Log ("<color=#ff0000>check CallPlayerGuide @ {0}</color>", this.GetType());
			APEvent_PlayerGuide.CallPlayerGuide(this);
		}

		base.AutoComponentPostAction();
	}
	
	protected virtual ILoadStreamUserCollection<T> getLSUserCollectionClass()
	{
		return null;
	}
	
	bool isGuideSafeLocation()
	{
		return !string.IsNullOrEmpty(AutoComponentName())
			&& LoaderSetting.playerguide_whitelist.Where(c => c == GetType()).Count() == 0;
	}
}
