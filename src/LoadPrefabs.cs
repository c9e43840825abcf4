/*
 * Loads a list of URI elements one at a time inside a coroutine and builds each into a game
 * object. Each element is built through FactoryPrefabFromUriElement and then run through a
 * decorator. LoaderAwake registers the loader with its location entity's progress list, and
 * LoaderStart reads the configuration and builds a container that LoaderPostStart consumes and
 * clears, so those two must run in that order. ImplementLoad then runs Execute. Execute records
 * every element in LoadResult, and may start nested loaders for includes and child content.
 * isProgressFinish counts those records, and OnDestroy or OnDisable remove the loader from the
 * progress list.
 */
using UnityEngine;
using System.Linq;
using System.Xml;
using System.Collections;
using System.Collections.Generic;
using System;

public class LoadPrefabs : LoadBase
{
	/// <summary>
	/// Keyed by element; every skipped or loaded element adds one entry through Add, so an element
	/// may appear only once per run.
	/// </summary>
	Dictionary<object,LoadResultFormat> LoadResult = new Dictionary<object, LoadResultFormat>();
	
	[SerializeField]
	public bool processed;

	[SerializeField]
	string uri;

	public string basedirectory;

	public string decorator;

	public string assetbundle;

	public string guid;

	public XmlElement childnode;

	public Action callback = () => { };

	/// <summary>
	/// The default never blocks; Execute polls this before each element and waits while it returns
	/// true.
	/// </summary>
	Func<LoadPrefabs,UriElement,bool> customlimiter = (loader, item) => false;


	public string include_parameter;


	public XmlDocument custom_configure;

	/// <summary>
	/// One static lock object shared by every instance.
	/// </summary>
	private static object hundler = new object();

	public LoadPrefabs parent;

	public ILocationEntity location_component;

	public StepLoaderController.CustomLimiterSetting customLimiterSetting;

	public XmlDocument myConfigure;

	public string selectNodeString;

	public string selectNodeStringWildcard;

	public bool isParent;


	[SerializeField]
	public ILoadPrefabsDecorator valvoria;


	public string mathresultkey;

	/// <summary>
	/// With no elements this is true. Otherwise it compares the count of finished entries to the
	/// element count, so 3 elements with 2 finished gives false.
	/// </summary>
	public bool isProgressFinish{
		get{
			return elements == null ? true : elements.values.Count <= LoadResult.Where(c => c.Value.finished).Count();
		}
	}

	public LoadPrefabs setCustomLimier(StepLoaderController.CustomLimiterSetting setting)
	{
		customLimiterSetting = setting;
		// Only the setting's method is used as the limiter; the setting itself is kept for
		// reference.
		customlimiter = customLimiterSetting.method;
		return this;
	}

	public LoadPrefabs setCustomLimier(Func<LoadPrefabs,UriElement,bool> func)
	{
		customlimiter = func;
		return this;
	}

	public LoadPrefabs setChildnodeFromIndex(string index)
	{
		UriPrefabs.setChildnodeFromIndex(this, index);
		return this;
	}


	public LoadPrefabs setCustomConfigure(string filename)
	{
		custom_configure = FactoryUriList.get(filename);
		return this;
	}


	protected override void LoaderAwake ()
	{
		// Without a location entity the loader joins no progress list, and ImplementLoad later
		// destroys it without loading anything.
		uri = LoadUri.getUriName(transform);
		if (location_component == null){
			location_component = LoadUri.getLocation(gameObject);
		}
		if (location_component == null) {
			return;
		}
		location_component.AddProgressList(gameObject);
	}

	protected override void LoaderStart()
	{
		myConfigure = UriPrefabs.getConfigure(this);

		selectNodeString = LoadUri.getSelectNodeString(transform);
		selectNodeStringWildcard = LoadUri.getSelectNodeStringWildcard(transform);
		// Reflects only whether parent was set before start, as executeInclude and
		// executeChildcontent do.
		isParent = parent != null;

		UriPrefabs.loadSetting(myConfigure, this);


		uriPrefabsContainer = new UriPrefabsContainer(this);
	}

	protected override void LoaderPostStart ()
	{

		uriPrefabsContainer.getParams(this);
		// The container is used once and then dropped.
		uriPrefabsContainer = null;
		base.LoaderPostStart ();
	}

	protected override UriPrefabsContainer setUriPrefabsContainer()
	{
		return UriPrefabs.setUriPrefabsContainer(myConfigure,uriPrefabsContainer);
	}



	protected override IEnumerator ImplementLoad()
	{
		// Both early exits destroy the loader without loading any element.
		if (location_component == null) {
			ToDestroy();
			yield break;
		}
		if (elements == null){
			ToDestroy();
			yield break;
		}
		var myc = Execute(elements.values.ToArray());
		while (myc.MoveNext()) yield return true;
	}




	float maxframetime{
		get{
			// With a target of 60 and a factor of 2, the budget is 1/60 × 2 ≈ 0.033 s per frame.
			return (1f / Application.targetFrameRate) * LoaderSetting.loadprefabMaxFrametime;
		}
	}

	float deltatime {
		get{return Time.unscaledDeltaTime;}
	}



	public UriElement element{
		get{
			// Forwards to the current decorator, so it is only usable after Execute has assigned
			// valvoria.
			return valvoria.element;
		}
		set{
			valvoria.element = value;
		}
	}


	bool isActive{
		// Unity's overloaded comparison reports a destroyed component as null, so this turns false
		// once the loader is destroyed.
		get{return this != null && gameObject != null;}
	}



	IEnumerator Execute(UriElement[] values)
	{
		object hundle = hundler;
		lock(hundle){
			// Waits a frame at a time until the factory reports it is ready.
			while (!FactoryPrefabFromUriElement.isReady) {
				Debug.Log("....FactoryPrefabFromUriElement.isReady @ {0}",LoadUri.getUriName(transform));
				yield return true;
			}



			// A given guid is used as the filter key, otherwise a new index is created; the key is
			// reset after the loop.
			mathresultkey = string.IsNullOrEmpty(guid) ? SequenceMathResult.CreateIndex() : guid;

			var processcount = 0;

			foreach(var item in values)
			{
				// Elements above the debug level are marked finished without loading, so progress
				// can still complete.
				if (item.Debug > LoaderSetting.instance.Debug_LoadPrefab_Level) {
					LoadResult.Add(item, new LoadResultFormat{finished = true});
					continue;
				}
				while(isActive && customlimiter(this, item))
				{
					yield return true;
				}

				// If the loader was destroyed while the limiter held it, the run stops here.
				if (!isActive) {
					yield break;
				}
								
				if (SequenceMathResult.CheckItemFilterSkip(mathresultkey, item.filter)) {
					LoadResult.Add(item,new LoadResultFormat{finished = true});
					continue;
				}


				// A non-empty loader-level include_parameter overrides the item's own value.
				if (!string.IsNullOrEmpty (include_parameter)) {
					item.include_parameter = include_parameter; 
				}

				// A fresh decorator is created for each item, and its element becomes the one
				// loaded below.
				valvoria = getLPDecorate(item.decorat).Ready (transform.parent, item);

				valvoria.loadprefab = this;

				Action<ILoadPrefabsDecorator,UriElement> executeVALVORIA = (_valvoria, _element) => {
					nowexecuteVALVORIA(_valvoria,_element);
				};


				var factory = new FactoryPrefabFromUriElement();
				// Loading runs in its own coroutine, and this loop polls result.loaded each frame.
				StartCoroutine(factory.LoadFromUriElement(this.element, this));
				while(!factory.result.loaded)
				{
					yield return true;
				}
				GameObject result = factory.result.gameObject;
					
			
				var resultformat = new LoadResultFormat{ gameObject = result};
				// Must be added before the decorator runs, because nowexecuteVALVORIA looks the result
				// up by this same element.
				LoadResult.Add(element, resultformat);


				if (isAssetBundlePreload(element))
				{
					//dummy, assetbundle preload
				}
				else 
				if (isSequence(element))
				{
					// postVALVORIA may replace the element. The loop then waits, checking at a fixed
					// interval, until the sequence finishes.
					var sequece = ISequenceHundle.factoryOfSequence(this, element);
					// The sequencer is placed in a static field before the decorator runs.
					APEvent_VSequence_UI.sequencer = sequece;
					executeVALVORIA(valvoria, element);
					this.element = sequece.postVALVORIA(valvoria).element;
					while(!sequece.isFinish())
					{
						yield return new WaitForSeconds(LoaderSetting.loader_sequence_check_interval);
					}
					sequece.close();
					
				}
				else
				{
					executeVALVORIA(valvoria, element);
				}




				// The include list is awaited first, then a nested loader is started. This element
				// is not finished until that loader reports progress complete or its object is
				// deactivated.
				if (!string.IsNullOrEmpty(element.include_source_name)) {
					var includeLoader = new UriListInclude().Set(this,element.include_source_name,element.include_content_id);
					while(!includeLoader.result){
						yield return true;
					}
					var loadprefabscomponent = executeInclude(element, result,includeLoader.result);
					while(!loadprefabscomponent.isProgressFinish)
					{
						if (!loadprefabscomponent.gameObject.activeSelf){
							break;
						}
						yield return true;
					}
				}

				if (isInstiate(element) && element.childcontent != null)
				{
					// Unity's bool conversion treats a destroyed or missing object as false; child
					// content is then logged and skipped.
					if (result == false) {
						Debug.LogError("LoadPrefabs...result is null \n{0}\n {1}\n {2}\n {3}\n {4}",LoadUri.getUriName(transform),element.assetbundle, element.resource, element.name, element.find);
						Debug.LogError("LoadPrefabs...\n{0}, {1}", result, resultformat.gameObject);
					}
					else
					{
						var loadprefabscomponent = executeChildcontent(element, result, element.childcontent);
					}
				}


				// Only newly created, resource-only elements get auto components, attached to
				// active children named LoaderSetting.prefab.
				if (valvoria.newpref && location_component && location_component.gameObject && isNextAutoComponent(element)) {
					var childautos = valvoria.GetComponentsInChildren<Transform>(false).Where(c => c.name == LoaderSetting.prefab).ToArray();
					foreach(var child in childautos)
					{
						LoaderAttatch.AutoComponent(location_component.gameObject, child.gameObject);
					}
				}
				// This is set only after sequences, includes and children are handled, so
				// isProgressFinish waits for them.
				resultformat.finished = true;
				processcount++;

				// If the last frame took longer than the budget, the loop yields; otherwise the
				// next element runs in the same frame.
				if (deltatime > maxframetime) {
					Debug.LogWarning("LoadPrefabs is too slow...{0}/ {1}",deltatime,maxframetime);
					yield return true;
				}
			}




			SequenceMathResult.Reset(mathresultkey);




		}//lock

		// Once every element is processed, the loader destroys itself if it still exists.
		if (this != null && gameObject != null) {
						ToDestroy ();
		}



		yield break;
	}


	public static bool isNextAutoComponent(UriElement e)
	{
		// True only for instantiating elements with a resource and neither an asset bundle nor a
		// find target.
		return isInstiate(e) && !string.IsNullOrEmpty(e.resource) && string.IsNullOrEmpty(e.assetbundle) && string.IsNullOrEmpty(e.find);
	}




	LoadPrefabs executeInclude(UriElement element, GameObject result, LoadPrefabs _include)
	{
		// The nested loader is placed under the loaded object. Its parent is the include loader,
		// and it shares this loader's limiter, location and custom configure.
		var includeobj = new GameObject (":include");
		includeobj.transform.parent = result.transform;
		
		var root_include = includeobj.AddComponent<LoadPrefabs> ();

		root_include.childnode = _include.childnode;
		root_include.parent = _include;
		root_include.include_parameter = element.include_parameter;
		root_include.customlimiter = customlimiter;
		root_include.location_component = location_component;
		root_include.custom_configure = custom_configure;
		return root_include.Execute () as LoadPrefabs;
	}


	LoadPrefabs executeChildcontent(UriElement element, GameObject result, XmlElement childcontent)
	{
		// The same as executeInclude, but the child content comes from the element and this loader
		// is the parent.
		var includeobj = new GameObject (":child");
		includeobj.transform.parent = result.transform;
		
		var root_include = includeobj.AddComponent<LoadPrefabs> ();
		
		root_include.childnode = childcontent;
		root_include.parent = this;
		root_include.include_parameter = element.include_parameter;
		root_include.customlimiter = customlimiter;
		root_include.location_component = location_component;
		root_include.custom_configure = custom_configure;
		return root_include.Execute () as LoadPrefabs;
	}




	public static bool isAssetBundlePreload(UriElement element)
	{
		// Both values must match exactly.
		return element.name == "preload" && element.resource == "dummy";
	}

	public static bool isInstiate(UriElement element)
	{
		// Any value except exactly "false", null included, counts as instantiate.
		return element.instantiate != "false";
	}

	public static bool isSequence(UriElement element)
	{
		return element.seq != null;
	}


	IEnumerator startQue_LoadPrefabRoot()
	{
		// Waits for all results to finish, runs the callback once, then destroys the loader.
		while(!isProgressFinish)
		{
			yield return true;
		}

		callback();




		if (this != null && gameObject != null) {
			ToDestroy ();
		}

	}


	void OnDestroy()
	{
		// OnDisable calls this as well, so disabling a loader also removes it from the progress
		// list.
		processed = true;
		if (location_component != null) {
			location_component.RemoveProgressList(gameObject);
		}
	}

	void OnDisable()
	{
		OnDestroy();
	}



	/// <summary>
	/// The item's decorator name wins over the loader's. With neither, VALVORIADefault is used.
	/// </summary>
	ILoadPrefabsDecorator getLPDecorate(string current_decorat_name)
	{
		return 	MyRefretion.createInstance <ILoadPrefabsDecorator>
					(current_decorat_name == null ? (decorator == null ? typeof (VALVORIADefault).ToString() : decorator) : current_decorat_name);
	}

	ILoadPrefabsDecorator nowexecuteVALVORIA(ILoadPrefabsDecorator valvoria, object item)
	{
		// Returns null when the item has no recorded result; Execute records the result before the
		// decorator runs.
		if (LoadResult.ContainsKey(item))
		{
			return valvoria.Execute(LoadResult[item].gameObject);
		}
		else
		{
			return null;
		}
	}



	public static void CustomLoadPrefab(Transform parent, UriElement item)
	{
		// Wraps a single item in a new loader under the given parent and starts it.
		var loadUri = new GameObject (string.Format(":loader.CustomLoadPrefab@{0}", item.decorat));
		loadUri.transform.parent = parent;
		UriElements elements = new UriElements ();
		elements.values.Add (item);
		
		LoadPrefabs prefabs = loadUri.AddComponent<LoadPrefabs>();
		prefabs.elements = elements;
		prefabs.Execute();
	}


	/// <summary>
	/// gameObject stays null for skipped elements, which are stored already finished.
	/// </summary>
	class LoadResultFormat
	{

		public GameObject gameObject;

		public bool finished;

	}



}
