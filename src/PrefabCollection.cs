/*
 * Keeps loaded prefabs and the clones made from them in one component. It is added lazily to
 * ABundleHundler.caching_root and reached through getInstance. Loaded GameObjects go into three
 * lists: prefabs, keyed by bundle and resource; lockedprefabs, keyed by a match key; and reserves,
 * which only records pairs. Instantiate clones a GameObject or MonoBehaviour under an inactive
 * "panel" root and records every result in objectcache. RemoveCache later destroys the recorded
 * clones by name, and Clear empties the lists and destroys the root's children.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

[System.Serializable]
public class PrefabData
{
	public string bundle;
	public string resource;
	public string matchkey;
	public GameObject prefab;
	
	public bool isMatch( string k )
	{
		// A null or empty matchkey never matches, so such entries cannot be removed through
		// Remove_lockedprefabs.
		return string.IsNullOrEmpty( matchkey ) ? false : matchkey == k;
	}

	public bool isMatch( string b, string r )
	{
		// Compares the two pairs as formatted "bundle@resource" strings.
		return string.Format( "{0}@{1}", bundle, resource ) == string.Format( "{0}@{1}", b, r );
	}
}

public class PrefabCollection : MonoBehaviour
{
	static PrefabCollection instance;
	/// <summary>
	/// Created in Awake and deactivated, so clones parented under it stay inactive in the
	/// hierarchy.
	/// </summary>
	[SerializeField] GameObject prefab_root;
	[SerializeField] List<PrefabCollectionContainer> objectcache = new List<PrefabCollectionContainer>();
	[System.Serializable]
	public class PrefabCollectionContainer
	{
		[SerializeField] string name;
		[SerializeField] string _from;
		[SerializeField] MonoBehaviour _monobehavior;
		[SerializeField] object _obj;
		[SerializeField] GameObject _gameObject;
		[SerializeField] System.Type _type;
		[SerializeField] string _typestring;

#region PrefabCollectionContainer
		public GameObject gameObject { 
			get{ return _gameObject; }
			set{ 
				_gameObject = value;
				// The name follows whichever of gameObject, monobehavior or obj was assigned last,
				// using that value's ToString.
				name = value.ToString();
			}
		}
		public MonoBehaviour monobehavior { 
			get{ return _monobehavior; } 
			set{ 
				_monobehavior = value;
				name = value.ToString();
			}
		}
		public object obj { 
			get{ return _obj; }
			set{ 
				_obj = value;
				name = value.ToString();
			}
		}
		public System.Type type {
			get{ return _type; }
			set{ 
				_type = value;
				_typestring = value.ToString();
			}
		}
		public object from {
			// Write-only; a null source leaves _from unchanged.
			set { if( value != null ) _from = value.ToString(); }
		}
#endregion

	}
	[SerializeField] List<PrefabData> prefabs = new List<PrefabData>();
	[SerializeField] List<PrefabData> lockedprefabs = new List<PrefabData>();
	[SerializeField] List<PrefabData> reserves = new List<PrefabData>();

	public static bool isInstance{ get{ return instance != null; } }
	public static PrefabCollection getInstance()
	{ 
		// Returns null when there is no instance and caching_root is null; otherwise it adds the
		// component on first use.
		if( instance == null && ABundleHundler.caching_root != null ){ 
			instance = ABundleHundler.caching_root.AddComponent<PrefabCollection>();
		}
		return instance;
	}
	
	void Awake(){
		// Clear runs before prefab_root is created, so its child loop is skipped here.
		Clear( true );
		// user's cache root 
		prefab_root = FactoryPrefab.Initialize( new GameObject("panel"), gameObject );
		prefab_root.AddComponent<UIPanel>();
		prefab_root.SetActive( false );

	}

	void OnDestroy(){ 
		// Clearing the static field lets getInstance add a new component after this one is
		// destroyed.
		instance = null;
	}

	[ContextMenu("AllClear")]
	public void AllClear()
	{
		Clear( true );
	}

	[ContextMenu("Clear")]
	public void Clear( bool allclear=false )
	{
		// Clear
		Debug.Log( "<color=#fff000>.................PrefabCollection.prefabs.Clear</color>" );
		prefabs.Clear();
		reserves.Clear();
		// Without allclear, lockedprefabs survive; only AllClear, Awake or Clear(true) empty them.
		if( allclear ){ 
			Debug.Log( "<color=#fff000>.................PrefabCollection.lockedprefabs.Clear</color>" );
			lockedprefabs.Clear();
		}

		if( prefab_root ){
			// Destroy is deferred until the end of the frame, so childCount does not shrink during
			// this loop and each index stays valid.
			for( int i=0;i<prefab_root.transform.childCount;i++)
			{
				Destroy( prefab_root.transform.GetChild( i ).gameObject );
			}
		}

		// from(Obj) it make a instantiate..
		objectcache.Clear();
		AssetBundleDLFromXML.GCCollect( 2 );
	}


	public bool isReserve( string bundle, string resource )
	{
		foreach( PrefabData pd in reserves ){
			if( pd.bundle == bundle && pd.resource == resource )
				return true;
		}
		return false;
	}
	
	public void AddReserve( string bundle, string resource )
	{ 
		// Duplicates are not checked; isReserve just reports whether any matching entry exists.
		reserves.Add( new PrefabData{ bundle=bundle, resource=resource } );
	}

	public static bool isCollection( string bundle, string resource )
	{
		// Uses isInstance, so it returns false instead of creating a component.
		return PrefabCollection.isInstance ? getInstance().ContaintsKey( bundle, resource ) : false;
	}

	public bool ContaintsKey( string bundle, string resource )
	{
		foreach( PrefabData pd in prefabs ){ 
			if( pd.bundle == bundle && pd.resource == resource )
			{
				return true;
			}
		}
		return false;
	}

	public PrefabData GetPrefab( string matchkey  )
	{
		// Searches only lockedprefabs; the bundle and resource overload searches only prefabs.
		foreach( PrefabData pd in lockedprefabs ){ 
			if( pd.matchkey == matchkey )
			{
				return pd;
			}
		}
		return null;
	}


	public PrefabData GetPrefab( string bundle, string resource )
	{
		foreach( PrefabData pd in prefabs ){ 
			if( pd.bundle == bundle && pd.resource == resource )
			{
				return pd;
			}
		}
		return null;
	}

	public static bool isCollectable<T>( string bundle, string resource, T asset = default(T) )
	{ 
		System.Func<bool>  basecond = () => AssetBundleDLFromXML.instance != null ? ( ! AssetBundleDLFromXML.instance.ifOnetimeToUnload && AssetBundleDLFromXML.instance.hundle( bundle ).onetime ) : false;
		// True only when T is GameObject, AssetBundleDLFromXML.instance exists, ifOnetimeToUnload
		// is false and the bundle's handler is marked onetime.
		return typeof(T) == typeof(GameObject) && basecond(); // base AND
	}

	public void AddPrefabCollection<T>( string bundle, string resource, T asset )
	{
		if( isCollectable<T>( bundle, resource, asset ) )
		{
			Debug.Log( "<color=#fff000>* collection : {0}, {1}</color>", bundle, resource );
			// Duplicates are not checked, so GetPrefab returns the earliest matching entry.
			prefabs.Add( new PrefabData{
				bundle = bundle,
				resource = resource,
				prefab = asset as GameObject,
			});
		}
	}
	
	public void AddLockedPrefabCollection<T>( string bundle, string resource, T asset, string matchkey )
	{
		System.Func<bool>  basecond = () => AssetBundleDLFromXML.instance != null;
		if( typeof(T) == typeof(GameObject) && basecond() ){ // base AND
			Debug.Log( "<color=#fff000>* lock collection : {0}, {1}</color>", bundle, resource );
			// Replacing the old entry keeps each non-empty matchkey unique; an empty key matches
			// nothing, so duplicates of it can pile up.
			Remove_lockedprefabs( matchkey );
			lockedprefabs.Add( new PrefabData{
				bundle = bundle,
				resource = resource,
				prefab = asset as GameObject,
				matchkey = matchkey,
			});
		}
	}

	public void Remove_lockedprefabs( string matchkey )
	{
		for( int i=0;i<lockedprefabs.Count;i++){ 
			PrefabData pd = lockedprefabs.ElementAt( i );
			if( pd.isMatch(matchkey) ){ 
				// Only the first match is removed, followed by a collection pass.
				lockedprefabs.RemoveAt( i );
				AssetBundleDLFromXML.GCCollect( 2 );
				break;
			}
		}
	}

	public void Remove_prefabs( string bundle, string resource )
	{
		for( int i=0;i<prefabs.Count;i++){ 
			PrefabData pd = prefabs.ElementAt( i );
			if( pd.isMatch(bundle, resource) ){ 
				prefabs.RemoveAt( i );
				AssetBundleDLFromXML.GCCollect( 2 );
				break;
			}
		}
	}


	/// <summary>
	/// Returns null when obj is null or no root exists; getInstance may create the component on the
	/// way. Each successful call adds one container to objectcache, including the branch that
	/// returns obj without cloning.
	/// </summary>
	public static T Instantiate<T>( UnityEngine.Object obj, object from=null ) where T : class
	{
		if( obj == null )
			return null;

		if( ! getInstance() || ! getInstance().prefab_root ){ 
			Debug.LogError( "error skip as missin prefab_root!" );
			return null;
		}

		T created;
		PrefabCollectionContainer cacheitem = null;
		if( obj.GetType() == typeof(GameObject) )
		{
			created = FactoryPrefab.Create( obj as GameObject, getInstance().prefab_root ) as T;
			( created as GameObject ).name = ( obj as GameObject ).name;
			cacheitem = new PrefabCollectionContainer{ type=typeof(T), gameObject=created as GameObject, from=from };
		}else
		if( ( obj as MonoBehaviour ) != null )
		{ 
			var inst = obj ? UnityEngine.Object.Instantiate( obj ) as T :  null;
			// The clone is parented under prefab_root, and the component is looked up on it by the
			// type name of T.
			created = FactoryPrefab.Initialize( ( inst as MonoBehaviour ).gameObject, getInstance().prefab_root ).GetComponent( typeof(T).ToString() ) as T;
			( created as MonoBehaviour ).gameObject.name = ( obj as MonoBehaviour ).gameObject.name;
			cacheitem = new PrefabCollectionContainer{ type=typeof(T), monobehavior=inst as MonoBehaviour, from=from };
		}else
		{
			// Other object types are not cloned; the original is returned and recorded.
			created = obj as T;	
			cacheitem = new PrefabCollectionContainer{ type=typeof(T), obj=obj, from=from };
		}

		getInstance().objectcache.Add( cacheitem );
		return created;
	}

	public static Tnn UnInstantiate<Tnn>( Object target ) where Tnn : class
	{
		Tnn created;

		GameObject g = target as GameObject;
		// Only GameObjects holding a UIPanel, Camera or UILabel anywhere below get
		// VALVORIAFactoryAssetFromAssetBundle added to the clone, and only when the source has none of
		// its own.
		if( typeof(Tnn) == typeof( GameObject ) && 
		( g.GetComponentsInChildren<UIPanel>(true).Length > 0 ||
		g.GetComponentsInChildren<Camera>(true).Length > 0 ||
		g.GetComponentsInChildren<UILabel>(true).Length > 0 ) &&
		! g.GetComponent<VALVORIAFactoryAssetFromAssetBundle>() ){
			created = Instantiate<Tnn>( g );
			(created as GameObject).AddComponent<VALVORIAFactoryAssetFromAssetBundle>();
		}
		else
		{
			created = Instantiate<Tnn>( target );
		}
		return created;
	}

	public static void RemoveCache( string target, bool isMaterialDestroy=false )
	{
		// Does nothing when there is no instance or the name is null or empty.
		if( getInstance() && !string.IsNullOrEmpty( target ) ){
			for( int i=0; i<getInstance().objectcache.Count; i++ ){
				PrefabCollectionContainer group = getInstance().objectcache.ElementAt( i );
				// Because && binds tighter than ||, an item matches when either its GameObject or
				// its MonoBehaviour carries the target name.
				if( group.gameObject && group.gameObject.name == target || 
				    group.monobehavior && group.monobehavior.name == target ){ 
					GameObject obj = group.gameObject ?? ( group.monobehavior ? group.monobehavior.gameObject : null );
					if( isMaterialDestroy && obj ){ 
						foreach( UISprite uisprite in obj.GetComponentsInChildren<UISprite>(true) )
						{
							// The second argument allows destroying the material assets
							// themselves, not only runtime copies.
							Object.DestroyImmediate( uisprite.material, true );
						}
					}
					Object.DestroyImmediate( obj );
					getInstance().objectcache.RemoveAt( i );
					// Stepping back after RemoveAt keeps the next item from being skipped, so
					// every clone with the target name is removed.
					i--;
				}
			}
		}
	}
}
