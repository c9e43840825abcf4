/*
 * Adds one scene at a time to the loaded scenes, one per frame, for each configured element name;
 * the static helpers start asynchronous loads without waiting for them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadScenes : LoadBase
{
	protected override void LoaderAwake ()
	{}

	protected override void  LoaderStart()
	{
		UriScenes.loadSetting(this);
	}

	protected override IEnumerator ImplementLoad ()
	{
		if (elements == null) {
			yield break;
		}
		foreach(UriElement item in elements.values)
		{
			LoadAdditive(item.name);
			yield return true;
		}
	}

	public static void Load(string name)
	{
		SceneManager.LoadSceneAsync (name);
	}

	public static void LoadAdditive(string name)
	{
		SceneManager.LoadSceneAsync (name, LoadSceneMode.Additive);
	}
}
