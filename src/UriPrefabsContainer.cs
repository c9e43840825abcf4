/*
 * Holds a copy of ten configuration fields of a LoadPrefabs. The constructor reads them out, and
 * getParams writes the same ten fields back.
 */
using UnityEngine;
using System;
using System.CodeDom;
using System.Xml;

[Serializable]
public class UriPrefabsContainer {
	public UriElements elements;
	public string basedirectory;
	public string decorator;
	public string assetbundle;
	public string guid;
	public XmlElement childnode;
	public LoadPrefabs parent;
	public string selectNodeString;
	public string selectNodeStringWildcard;
	public bool isParent ;
	/// <summary>
	/// References are copied as they are, so elements, childnode and parent are shared with the
	/// source.
	/// </summary>
	public UriPrefabsContainer(LoadPrefabs s){
		this.assetbundle = s.assetbundle;
		this.basedirectory = s.basedirectory;
		this.childnode = s.childnode;
		this.decorator = s.decorator;
		this.elements = s.elements;
		this.isParent = s.isParent;
		this.parent = s.parent;
		this.selectNodeString = s.selectNodeString;
		this.selectNodeStringWildcard = s.selectNodeStringWildcard;
		this.guid = s.guid;
	}
	/// <summary>
	/// Overwrites all ten fields of s, even with null, and returns s so calls can be chained.
	/// </summary>
	public LoadPrefabs getParams(LoadPrefabs s){
		s.assetbundle = this.assetbundle;
		s.basedirectory = this.basedirectory;
		s.childnode = this.childnode;
		s.decorator = this.decorator;
		s.elements = this.elements;
		s.isParent = this.isParent;
		s.parent = this.parent;
		s.selectNodeString = this.selectNodeString;
		s.selectNodeStringWildcard = this.selectNodeStringWildcard;
		s.guid = this.guid;
		return s;
	}
}
