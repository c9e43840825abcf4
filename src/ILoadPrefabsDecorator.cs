/*
 * Base for prefab-loading decorators that index a prefab's components into two lists, Components
 * for the current transform and ComponentsInChildren for the hierarchy, then answer Unity-style
 * lookups from those lists instead of the live objects. InitComponents fills the lists from a new
 * GameObject. SetComponents shares them with another decorator, and SetComponentsChildren rescopes
 * them to a child transform. Subclasses implement Ready and Execute.
 */
using UnityEngine;
using System;//for Type.GetType
using System.Collections.Generic;
using System.Linq;
/// <summary>
/// Interface
/// </summary>
/// <seealso cref="LoadPrefabs"/>
public abstract class ILoadPrefabsDecorator
{
	//public
	public IActionsOfVALVORIA ActionClass;
	public GameObject newpref;
	public Transform parent_transform;
	public UriElement element;
	public LoadPrefabs loadprefab;
	
	public Transform mTransform;
	public List<VALVORIAComponentContainer> ComponentsInChildren = new List<VALVORIAComponentContainer>();
	public List<VALVORIAComponentContainer> Components = new List<VALVORIAComponentContainer>();
	
	public abstract ILoadPrefabsDecorator Ready(Transform _parent_transform, UriElement _element);
	public abstract ILoadPrefabsDecorator Execute(GameObject newpref);
	
	protected ILoadPrefabsDecorator(){}
	
	protected void InitComponents(GameObject t)
	{
		if(t){
			this.newpref = t;
			this.mTransform = t.transform;
			// Passing true includes inactive objects; IsPathMatch against the root keeps in
			// Components only containers sharing the root's parent, which means the root's own
			// components.
			Component[] comps = t.GetComponentsInChildren<Component>(true);
			foreach(Component c in comps){
				if(c){
					VALVORIAComponentContainer LPDc = (new VALVORIAComponentContainer(c));
					ComponentsInChildren.Add(LPDc);
					if(LPDc!=null && LPDc.component){
						if(LPDc.IsPathMatch(mTransform)){
							Components.Add(LPDc);
						}
					}
				}
			}
		}
	}
	
	public ILoadPrefabsDecorator SetComponents(ILoadPrefabsDecorator valvoria)
	{
		this.loadprefab = valvoria.loadprefab;
		this.mTransform = valvoria.mTransform;
		// Lists are assigned by reference, so both decorators see later additions to them.
		this.Components = valvoria.Components;
		this.ComponentsInChildren = valvoria.ComponentsInChildren;
		return this;
	}
	
	public ILoadPrefabsDecorator SetComponentsChildren(Transform _transform, ILoadPrefabsDecorator valvoria)
	{
		this.mTransform = _transform;
		string path = LoadUri.getUriName(mTransform.parent);
		// ToList snapshots the source, which matters when this decorator already shares that list
		// and adds to it in the loop; entries are appended, never cleared.
		foreach(VALVORIAComponentContainer c in valvoria.ComponentsInChildren.ToList()){
			// Keeps containers whose parent path string is at least as long as this child's parent
			// path, for example a path of length 10 keeps lengths 10 and up.
			if(c.parent_path.Length >= path.Length){this.ComponentsInChildren.Add(c);}
			if(c.IsPathMatch(mTransform))
			{
				this.Components.Add(c);
			}
		}
		return this;
	}
	
	public Component GetComponent(string type)
	{
		var cs = Components.Where(delegate(VALVORIAComponentContainer c){
			return c.IsTypeMatch(type);
		});
		return (cs.Count() > 0) ? cs.First().component : null;
	}
	public T AddComponent<T>() where T : Component
	{
		// Needs newpref from InitComponents; the result goes into Components only, not
		// ComponentsInChildren.
		T c = this.newpref.AddComponent<T>();
		this.Components.Add(new VALVORIAComponentContainer(c));
		return c;
	}
	public Component AddComponent(string componentname)
	{
		Component c = this.newpref.AddComponent(Type.GetType(componentname));
		this.Components.Add(new VALVORIAComponentContainer(c));
		return c;
	}
	
	public T GetComponent<T>() where T : Component
	{
		var cs = Components.Where(c=>c.IsTypeMatch<T>());
		return (cs == null || cs.Count() <= 0) ? null : (cs.First().component as T);
	}
	public Component GetComponentInChildren(string type)
	{
		var cs = ComponentsInChildren.Where(delegate(VALVORIAComponentContainer c){
			return c.IsTypeMatch(type);
		});
		return (cs == null || cs.Count() <= 0) ? null : cs.First().component;
	}
	public T GetComponentInChildren<T>() where T : Component
	{
		var cs = ComponentsInChildren.Where(c=>c.IsTypeMatch<T>());
		return (cs == null || cs.Count() <= 0) ? null : (cs.First().component as T);
	}
	public Component[] GetComponentsInChildren(string type)
	{
		var cs = ComponentsInChildren.Where(delegate(VALVORIAComponentContainer c){
			return c.IsTypeMatch(type);
		});
		return cs.Select(c => c.component).ToArray();
	}
	public T[] GetComponentsInChildren<T>(bool flag = false) where T : Component
	{
		var cs = ComponentsInChildren.Where(c=>c.IsTypeMatch<T>());
		return cs.Select(c => c.component as T).ToArray();
	}
	//
	//static	use here(call at another class)
	//
	public static T GetComponent<T>(GameObject target, string key) where T : Component
	{
		// With no argument only active objects are searched; the first whose GameObject name
		// equals key is returned.
		T[] Components = target.GetComponentsInChildren<T>();
		if(Components.Count() > 0){
			Components = Components.Where(c => c.name == key).ToArray();
			if(Components.Count() > 0){
				return Components[0];
			}
		}
		return null;
	}
	
}
