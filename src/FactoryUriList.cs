/*
 * Exposes a static get that passes a config name to LoaderAttatch.getConfigData and returns its
 * XmlDocument.
 */
using UnityEngine;
using System.Xml;


/// <summary>
/// ローダ本体(かなり多くの機能がこっちになだれ込んでいる。 
/// 辞書元君 
/// ほんとはインスタンスにすべきなのかもだが、めんどいからシングルトンですこのままでいくです 
/// </summary>
public class FactoryUriList : Singleton<FactoryUriList>
{
	public static XmlDocument get(string name){
		return LoaderAttatch.getConfigData (name);
	}
}
