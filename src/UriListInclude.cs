/*
 * Loads an include configuration in the background. When it is ready, result holds a LoadPrefabs
 * whose child node is the element chosen by the content id. result stays unset until the
 * coroutine's final action runs, and the configuration entry is removed afterwards.
 */
using UnityEngine;
using System.Collections;

public class UriListInclude : UriPrefabs {

	public LoadPrefabs result;

	public UriListInclude(){}
	/// <summary>
	/// Checks isFinish once per frame and runs e only after it returns true.
	/// </summary>
	public IEnumerator CoroutineAction(System.Func<bool> isFinish, System.Action e){
		while(!isFinish()){
			yield return true;
		}
		e();
	}
	public UriListInclude Set(LoadPrefabs target, string includename, string contentId){
		// The key joins the include name, the content id and the target's hash, so loads for
		// different targets get separate configuration entries.
		string tmpname = includename + "@" + contentId + "."+ target.GetHashCode();
		LoaderAttatch.setConfig<LoadXmls_PrefabPartssetting>(tmpname).Load(includename)
			.StartCoroutine(
				CoroutineAction(
					()=>{
						return LoaderAttatch.checkConfigReady(tmpname);
					}, 
					()=>{
						result = target;
						result.childnode = UriPrefabs._setOnMnual( LoaderAttatch.getConfigData(tmpname) , contentId);
						LoaderAttatch.RemoveConfig(tmpname);
					}
				)
			)
		;
		return this;
	}
	public UriListInclude LoadConfigure ( UnityEngine.GameObject target, string includename, string contentId){
		LoaderAttatch.setConfig<LoadXmls_PrefabPartssetting>(includename).Load(includename)
			.StartCoroutine(
				CoroutineAction(
					()=>{
						// Readiness is checked under the target's location, not under includename.
						return LoaderAttatch.checkConfigReady(LoadUri.getLocation(target)) > 0;
					}, 
					()=>{
						result =
							LoaderAttatch.CreateAutoComponentObject(target, false, false)
								.AddComponent<LoadPrefabs>()
								.setCustomConfigure(includename)
								.setChildnodeFromIndex(contentId);
						LoaderAttatch.RemoveConfig(includename);
					}
				)
			)
		;
		return this;
	}
}
