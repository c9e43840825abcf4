/*
 * Finds XML configuration elements for prefabs and copies their settings into containers. The
 * document comes from a LoadPrefabs' custom_configure, or else from FactoryUriList using the
 * transform's URI parent. The element is chosen by content id or by the container's selection
 * strings. setUriPrefabsContainer fills a container's elements and directory, decorator,
 * asset-bundle and guid values from the chosen element.
 */
using UnityEngine;
using System;
using System.CodeDom;
using System.Linq;
using System.Xml;

public class UriPrefabs : LoadUri {

	public static XmlElement getConfigure(Transform tf, object contentId){
		return _setOnMnual(FactoryUriList.get(getUriParent(tf)), contentId);
	}
	public static UriElements getUriElements(Transform tf, object contentId){
		XmlElement setting = _setOnMnual(FactoryUriList.get(getUriParent(tf)), contentId);
		return setting == null? null : convertElements(setting);
	}

	//設定書き換え 動的読込と静的
	protected static XmlElement _setOnMnual(XmlDocument list, object contentId){
		// Selects with the query built from the content id and returns the first match, or null
		// when nothing matches.
		XmlNodeList controller = list.SelectNodes(getSelectNodeString(contentId.ToString()));
		return (controller==null || controller.Count <= 0)? null: (XmlElement)controller.Item(0);
	}
	
	public static LoadPrefabs setChildnodeFromIndex(LoadPrefabs target, object contentId){
		target.childnode = _setOnMnual( getConfigure(target), contentId );
		return target;
	}
	
	public static XmlDocument getConfigure(LoadPrefabs target){
		// A custom configuration takes priority over the one looked up from the transform.
		return target.custom_configure == null ? FactoryUriList.get(getUriParent(target.transform)) : target.custom_configure;
	}
	public static XmlDocument getConfigure(GameObject target){
		return FactoryUriList.get(getUriParent(target.transform));
	}
	
	public static void loadSetting(XmlDocument list, LoadPrefabs target){
	}
	public static UriPrefabsContainer setUriPrefabsContainer(XmlDocument list, UriPrefabsContainer target){		

		XmlElement controller;
		if(target.childnode != null){
			// A child node that is already set is used directly and skips both queries.
			controller = target.childnode;
		}else{
			XmlNodeList cors = list.SelectNodes(target.selectNodeString);
			if (cors.Count == 0){
				// The wildcard query is tried only when the exact query matches nothing. Item(0)
				// on an empty list gives null.
				cors = list.SelectNodes(target.selectNodeStringWildcard);
			}		
			controller = (XmlElement)cors.Item(0);
		}
			
		if (controller != null) {
			XmlElement setting = MyXmls.XmlElement(controller, LoaderSetting.XmlKeys.elements.ToString());
			// Fields are overwritten only when the element has an "elements" child with child
			// nodes. Otherwise the target is returned unchanged.
			if (setting != null && (setting).ChildNodes.Count > 0){
				target.elements = LoadUri.convertElements(controller);
				// A missing attribute inherits the parent's value when isParent is set, and
				// becomes null otherwise. For example, with no basedir attribute and isParent
				// true, the parent's basedirectory is used. guid is never inherited.
				target.basedirectory = MyXmls.XmlAttributeValue(controller, LoaderSetting.XmlKeys.basedir.ToString(), 0) ?? (target.isParent? target.parent.basedirectory: null);
				target.decorator = MyXmls.XmlAttributeValue(controller, LoaderSetting.XmlKeys.decorat.ToString(), 0) ?? (target.isParent? target.parent.decorator: null);
				target.assetbundle = MyXmls.XmlAttributeValue(controller, LoaderSetting.XmlKeys.assetbundle.ToString(), 0) ?? (target.isParent? target.parent.assetbundle: null);
				target.guid = MyXmls.XmlAttributeValue(controller, LoaderSetting.XmlKeys.guid.ToString(), 0);
			}
		}
		return target;
	}
}
