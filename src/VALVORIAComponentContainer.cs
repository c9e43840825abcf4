/*
 * Pairs a component with its runtime type and lazily cached parent path for decorator lookups.
 */
using System;//Type
using UnityEngine;

[Serializable]
public class VALVORIAComponentContainer
{
	[SerializeField]private string _path;
	//----------------
	[SerializeField]public Type type;
	[SerializeField]public Component component;
	public VALVORIAComponentContainer ( Component c )
	{
		type=c.GetType();
		component = c;
	}
	public string parent_path
	{
		get
		{
			if(string.IsNullOrEmpty(_path)){
				_path = LoadUri.getUriName(component.transform.parent);
			}
			return _path;
		}
	}
	public bool IsTypeMatch(Type t)
	{
		// Matches only the exact type or its immediate base, not deeper ancestors.
		return type.BaseType == t || type == t;
	}
	public bool IsTypeMatch<T>(){
		return IsTypeMatch(typeof(T));
	}
	public bool IsTypeMatch(string t){
		return IsTypeMatch(Type.GetType(t));
	}
	public bool IsPathMatch(Transform from)
	{
		// Compares parent instance IDs, using 0 for no parent, so two root objects match.
		return (component.transform.parent ? component.transform.parent.GetInstanceID() : 0) == (from.parent ? from.parent.GetInstanceID() : 0) ;
	}
}
