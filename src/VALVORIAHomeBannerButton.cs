/*
 * Builds the home-screen banner strip from the banner list data. PostAction hides the template
 * banner, which is held on Lobby_Home, and then waits for the banner JSON through
 * attachBannerJsonToWait. Once the JSON is ready, checkBannerFinish starts one getBanner coroutine
 * per banner. Each getBanner clones the template, loads its atlas and then removes its key from
 * banner_loading. checkBannerFinish polls that list until it is empty, then destroys the template
 * and repositions the wrap view. The static Step field moves through these phases so other code
 * can read how far loading has got.
 */
using UnityEngine;

using System;
using System.IO;
using System.Linq;
using System.Collections;
using System.Collections.Generic;


public class VALVORIAHomeBannerButton : VALVORIADefault
{
	public enum BannerStep
	{
		Step1,
		Step2,
		Step3,
		Step4,
		Step5,
	}
	/// <summary>
	/// Shared across all instances and set from inside coroutines, so it always reflects the most
	/// recent banner load.
	/// </summary>
	public static BannerStep Step;

	/// <summary>
	/// Stored on Lobby_Home rather than on this object. When Lobby_Home is absent, reads return
	/// null and writes are dropped.
	/// </summary>
	GameObject origin
	{
		get
		{
			return !Lobby_Home.getInstance() ? null : Lobby_Home.getInstance().originbannerline;
		}
		set
		{
			if (Lobby_Home.getInstance())
				Lobby_Home.getInstance().originbannerline = value;
		}
	}

	/// <summary>
	/// Filled from Lobby.getInstance(), whose object runs every coroutine started here.
	/// </summary>
	ILocationEntity hundle;

	/// <summary>
	/// Holds one "Bundle@Atlas" key per banner still loading. Duplicate keys are allowed, because
	/// each getBanner removes a single occurrence, so two banners sharing a bundle and atlas add
	/// two keys and clear two.
	/// </summary>
	public List<string> banner_loading = new List<string>();
	int assetLoadedCount;
	int assetLoadMaxCount = 1;

	public override void PostAction ()
	{
		base.PostAction();

		hundle = Lobby.getInstance();
		origin = newpref;

		// Reading origin back yields null when Lobby_Home is missing, so the set on the line above
		// also serves as that check.
		if (origin == null)
			return;
		if (hundle == null)
		{
			origin.SetActive(false);
			return;
		}

		if (Lobby_Home.getInstance())
		{
			var tmp = newpref.GetComponentInParent<BRINENEX_WrapView>();
			if (tmp == null)
				tmp.RemoveSelfImmediate();
		}

		// Hides the template so that only its clones show on screen.
		origin.SetActive(false);
		Step = BannerStep.Step2;
		LatePostAction();
	}

	static public void attachBannerJsonToWait(string quename, Action e, ILocationEntity from = null)
	{
		// Decides whether the cached banner-list loader is reused or rebuilt, and then runs e at
		// once or when loading ends. The loader is dropped when the home screen has flagged the
		// banner info as reloadable. It is also dropped when it finished loading more than
		// BannerReloadInterval seconds ago. For example, with an interval of 300, a loader started
		// at 100s is replaced at 401s. A replacement is added to BannerManager's object.
		if (ILoadJsonUserNlib<JsonData_BannerList, BannerList>.GetInstance())
			from = LoadUri.getLocation(ILoadJsonUserNlib<JsonData_BannerList, BannerList>.GetInstance().gameObject);
		if (!from)
			from = Lobby.getInstance();

		var obj = ILoadJsonUserNlib<JsonData_BannerList, BannerList>.GetInstance() as LoadJsons_BannerList;
		
		if ((Lobby_Home.getInstance() && BannerManager.getInstance().reloadable_bannerinfo) || (obj && obj.isLoaded() && (Time.realtimeSinceStartup - obj.starttime) > LoaderSetting.instance.BannerReloadInterval))
		{
			// Clearing the flag here stops the next call from discarding the fresh loader again.
			UnityEngine.Object.DestroyImmediate(obj);
			obj = null;
			if (BannerManager.getInstance()) BannerManager.getInstance().reloadable_bannerinfo = false;
		}

		if (!obj && BannerManager.getInstance())
		{
			obj = BannerManager.getInstance().gameObject.AddComponent<LoadJsons_BannerList>();
			obj.callFrom = LoadJsons_BannerList.CallFromType.attachBannerJsonToWait;
		}

		if (obj.isLoaded())
		{
			e();
		}
		else
		{
			// A loader that is not yet loaded invokes e later through its OnLoadAction event.
			obj.OnLoadAction += e;
		}
	}

	void LatePostAction()
	{
		// Registers the template as pending work on the home screen. checkBannerFinish unregisters
		// it once every banner is built.
		Lobby_Home.getInstance().AddProgressList(origin);
        attachBannerJsonToWait(this.GetHashCode().ToString(), () =>
			{
				Step = BannerStep.Step3;

				hundle = Lobby.getInstance();

				hundle.StopCoroutine(checkBannerFinish());
				hundle.StartCoroutine(checkBannerFinish());
			});
	}

	IEnumerator checkBannerFinish()
	{
		// Waits until no LoadPrefabs component remains under the template, so cloning starts from
		// a fully built template.
		Func<bool> isReady = () => origin.GetComponentInChildren<LoadPrefabs>() == null;
		while (!isReady())
			yield return true;

		var list = LoadJsons_BannerList.getBannerList(BannerList.CategoryEnum.Home);
		assetLoadMaxCount = list.Count();

		banner_loading.Clear();

		int bannerNum = 0;
		foreach (BannerList i in list)
		{
			// Entries with a null State get no key and no clone.
			if (i.State == null)
				continue;

			banner_loading.Add(i.Bundle + "@" + i.Atlas);
			hundle.StartCoroutine(getBanner(bannerNum++, i, origin));
		}

		while (banner_loading.Count > 0)
		{
			// Reports Step5 only while keys are still outstanding. When the list is already empty,
			// the state goes straight to Step4.
			Step = BannerStep.Step5;
			yield return true;
		}
        
		Step = BannerStep.Step4;
		while (!hundle.gameObject.activeInHierarchy)
		{
			yield return true;
		}

		if (Lobby_Home.getInstance() && Lobby_Home.getInstance().wrapview)
		{
			Lobby_Home.getInstance().RemoveProgressList(origin);
			// The template is destroyed only when the wrap view exists. Without a wrap view, it
			// stays hidden in the hierarchy.
			UnityEngine.Object.DestroyImmediate(origin);
			Debug.LogWarning("reposition now banner");
			Lobby_Home.getInstance().wrapview.SortAlphabetically();
		}
		Lobby_Home.getInstance().repositionNow();
        // Unloads every listed bundle, including ones skipped for a null State, and then asks for
        // a collection.
        AssetBundleDLFromXML.Unload(list.Select(c => c.Bundle).ToArray(), false);
        AssetBundleDLFromXML.GCCollect(2);
        Step = BannerStep.Step5;
		// One frame passes before the finish action and the scroll update run.
		yield return true;

		Lobby_Home.getInstance().finishLoadDungeonBannerAction();

		UIScrollView scrollview;
		if (scrollview = Lobby_Home.getInstance().currentbanner.GetComponent<UIScrollView>())
			scrollview.UpdatePosition();

		// Paging and pausing auto-scroll happen only when there are at least two banners to scroll
		// between.
		if (Lobby_Home.getInstance().wrapview && Lobby_Home.getInstance().wrapview.childrenCount > 1)
		{
			Lobby_Home.getInstance().wrapview.NextPage();
			Lobby_Home.getInstance().wrapview.PuseAutoScroll();
		}
	}

	public IEnumerator getBanner(int bannerNum, BannerList banner, GameObject origin_sprite)
	{
		string keyname = banner.Bundle + "@" + banner.Atlas;
		// Names each clone "{index}.{template name}.{image}". For example, index 0, template
		// "banner" and image "ev01" give "0.banner.ev01".
		var copy = FactoryPrefab.Create(origin, String.Format("{0}.{1}.{2}", bannerNum, origin.name, banner.Image));
		var home = copy.GetComponent<APEvent_Lobby_Home>();
		if (home == null) home = copy.AddComponent<APEvent_Lobby_Home>();
		home.myBanner = banner;
		UtilityGame.AddDefaultSE(copy);

		var loader = new FactoryAssetFromAssetBundle<UIAtlas>();

		Lobby.getInstance().StartCoroutine(loader.loadAsyncIfExists(banner.Bundle, banner.Atlas));

		TryLoop loop = new TryLoop().setMethod(() => !loader.isLoaded);
		while (loop.Next())
		{
			yield return true;
		}

		// If either object was destroyed while the atlas loaded, the key is still removed so that
		// checkBannerFinish does not wait forever.
		if (!copy || !origin_sprite)
		{
			if (banner_loading.Contains(keyname))
				banner_loading.Remove(keyname);
			yield break;
		}

		// Finds the child of the clone that has the same name as origin_sprite, and uses it as the
		// banner image.
		Transform sprite = copy.transform.Find(origin_sprite.name);
		var sp = sprite.GetComponent<UISprite>();
		if (sp == null)
		{
			sp = sprite.gameObject.AddComponent<UISprite>();
		}
		sp.atlas = PrefabCollection.Instantiate<UIAtlas>(loader.LoadAsyncResult, sp);
		sp.spriteName = banner.Image;
		sp.gameObject.AddComponent<DestroyEventTrigger>();

		var aa = copy.GetComponentsInChildren<UIButton>(true);
		foreach (var a in aa)
		{
			// Only buttons that tween this sprite get the image for all four states, so the banner
			// looks the same when pressed, hovered or disabled.
			if (a.tweenTarget == sprite.gameObject)
			{
				a.disabledSprite = banner.Image;
				a.hoverSprite = banner.Image;
				a.pressedSprite = banner.Image;
				a.normalSprite = banner.Image;
			}
		}

		if (banner_loading.Contains(keyname))
			banner_loading.Remove(keyname);
		else
			Debug.LogWarning("not containts @ banner  ...{0}", keyname);
	}
}
