/*
 * Static helpers that attach loader components and keep configuration loaders. Each loader is an
 * ILoadXmlUser component on its own object under a persistent root made on demand, stored in
 * stack_configs under "Configure_" plus a name. setConfig creates loaders, the getters and checks
 * read them, and RemoveConfig and Reset destroy them. LoadConfigure replaces a container's loader
 * and calls back once it has loaded.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Linq;


public class LoaderAttatch
{

	public static readonly string CONFIG_PATH = "Configure";

    public class ConfigureDebugMonitor : MonoBehaviour
    {
        [System.Serializable]
        public class Configure
        {
            public string key;
            public ILoadXmlUser value;
        }

        public ILocationEntity container;
        public int result;

        public List<ConfigureDebugMonitor.Configure> confs = new List<ConfigureDebugMonitor.Configure>();
    }

	
	static GameObject config_root = null;
	static Dictionary<string, ILoadXmlUser> stack_configs = new Dictionary<string, ILoadXmlUser>();

	
	/// <summary>
	/// With attach actions on, each setting adds its component type to the first active object
	/// under go, go included, whose name matches the key; the lambda always returns true, so All
	/// visits every setting. Otherwise only a non-null target gets a running LoadPrefabs.
	/// </summary>
	public static void AutoComponent(GameObject go, GameObject target = null)
	{

		if (LoaderSetting.AttatchActionsUse) {
			LoaderSetting.AttatchActions.All (setting => {
				var t = go.GetComponentsInChildren<Transform> ().FirstOrDefault (c => {
					return c.name == (string)setting.Key;
				}
				);
				if (t == null)
				{
					return true;
				}
				var component = t.gameObject.AddComponent ((System.Type)setting.Value);
				if (typeof(LoadPrefabs) == component.GetType ()) {
					(component as LoadPrefabs).location_component = LoadUri.getLocation (go);
				}
				return true;
			});
			
		} else if (target != null) {
			var loadprefabs = target.AddComponent<LoadPrefabs>();
			loadprefabs.location_component = LoadUri.getLocation (go);
			loadprefabs.Execute();
		}
		
		
	}

	public static UriListInclude CreateAutoComponentObjectFromIndex(GameObject target, string xmlname, string index)
	{

		return new UriListInclude ().LoadConfigure(target, xmlname, index);
	}


	public static LoadPrefabs CreateAutoComponentObjectFromIndex(GameObject target, string index)
	{
		return CreateAutoComponentObject (target, false)
			.AddComponent<LoadPrefabs> ()
				.setChildnodeFromIndex (index)
				.Execute() as LoadPrefabs;
	}


	public static LoadPrefabs CreateAutoComponentObjectFromIndex(GameObject target,ILocationEntity targetLocation, string index, bool world = false)
	{
		var loader = CreateAutoComponentObject (target, false).AddComponent<LoadPrefabs> ();
		loader.location_component = targetLocation;
		return loader
					.setCustomConfigure (targetLocation.GetRoot().name)
					.setChildnodeFromIndex (index)
					.Execute() as LoadPrefabs;
	}


	public static GameObject CreateAutoComponentObject(GameObject obj)
	{
		return CreateAutoComponentObject(obj, true);
	}

	/// <summary>
	/// A null obj returns null and attaches nothing.
	/// </summary>
	public static GameObject CreateAutoComponentObject(GameObject obj, bool EnableAutocomponent, bool world = false)
	{
		GameObject prefab = null;
		if (obj != null) {
			prefab = new GameObject(LoaderSetting.prefab);
			prefab.SetParent(obj, world);
			if (EnableAutocomponent) AutoComponent(obj,prefab);
		}
		return prefab;
	}
	
	/// <summary>
	/// Destroys every loader and the root; getConfigRootObject recreates the root when next asked.
	/// </summary>
	public static void Reset()
	{
		
		foreach(KeyValuePair<string, ILoadXmlUser> hash in stack_configs)
		{
			if (hash.Value != null) {
				GameObject.Destroy(hash.Value.gameObject);
			}
		}
		stack_configs.Clear();
		GameObject.Destroy(config_root);
	}


	static string private_configname(string name)
	{
		return CONFIG_PATH + "_" + name;
	}

	public static GameObject getConfigRootObject()
	{
		var configname = private_configname(CONFIG_PATH);
		if (config_root == null) {
				config_root = new GameObject(CONFIG_PATH);
			GameObject.DontDestroyOnLoad(config_root);
		}
		
		return config_root;
	}

	/// <summary>
	/// Returns 1 when the container is missing or destroyed. Returns 2 when no loader matching its
	/// message file or name is still loading, and 0 otherwise; one unloaded match gives 0.
	/// </summary>
	public static int checkConfigReady(ILocationEntity hundle)
	{
		var result = 0;
		var container = hundle;
				
		if (container == null || container.gameObject == null)
		{
			result = 1;
		}
		else
		if (stack_configs.Where(c => ((!string.IsNullOrEmpty(container.MessageFilename())  && c.Key == private_configname(container.MessageFilename()))
						|| ( c.Key == private_configname(container.name))) && !c.Value.isLoaded()).Count() == 0){ // all of config load finish.
			result = 2;
		}


				return result;
	}

	public static bool checkConfigReady(string name = null)
	{
		var result = false;

		// False when no loader exists under that name.
		var loader = getLoader(name);
		if (loader != null && loader.isLoaded ()) {
			result = true;
		}
		return result;
	}

	public static ILoadXmlUser setConfig<T>(string n) where T : ILoadXmlUser
	{
		var name = private_configname(n) ;
		
		// An existing loader under the name is returned as is, whatever T is.
		if (getLoader(n) == null) {
			stack_configs[name] = (ILoadXmlUser) FactoryPrefab.Initialize(new GameObject(name), getConfigRootObject()).AddComponent<T>();
		}
		return stack_configs[name];
	}

	public static XmlDocument getConfigData(string setting_name)
	{
		var loader = getLoader(setting_name);
		// An empty document stands in for a missing loader or missing data.
		return loader != null && loader.data != null ? loader.data : new XmlDocument();
	}

	static ILoadXmlUser getLoader(string setting_name)
	{
		var name = private_configname(setting_name);
		return !stack_configs.ContainsKey(name) ? null : stack_configs[name];
	}

	public static void RemoveConfig(string setting_name)
	{
		var name = private_configname(setting_name);
		if (stack_configs.ContainsKey(name))
		{
			GameObject.Destroy(stack_configs[name].gameObject);
			stack_configs.Remove(name);
		}
	}

	
	
	public static ILocationEntity LoadConfigure<T>(ILocationEntity containar, System.Action callback) where T : ILoadXmlUser
	{
		
		// When there is no container or no auto-component name, the callback runs at once.
		if (containar == null || !containar.gameObject) {
			Debug.LogWarning("empty containar");//containar is destroyed
			callback();
			return containar;
		}
				
		if (string.IsNullOrEmpty(containar.AutoComponentName())) {
			callback();
			return containar;
		}

		
		var name = containar.gameObject.name;
		
		// The old loader leaves the table at once while its object is destroyed, so setConfig
		// builds a fresh one.
		RemoveConfig (name);
		var filename = containar.AutoComponentName();
		
		var loader = setConfig<T> (name)
						.setAction (containar.OnLoadedConfig, containar.OnMissingConfig)
						.Load(filename);

		// Checked again after Load, so the callback still runs if the container has gone by then.
		if (containar == null || !containar.gameObject) {
			Debug.LogWarning("empty configure close");//containar is destroyed
			callback();
			return containar;
		}

		containar.StartCoroutine (checkCoroutine(() => loader.isLoaded (),  callback));
		
		return containar;

	}



	public static IEnumerator checkCoroutine(System.Func<bool> isFinish, System.Action callback)
	{
		// Polls each frame; if already finished, the callback runs on the first step.
		while (!isFinish())
		{
			yield return true;
		}
		callback();
				yield break;
	}

}
