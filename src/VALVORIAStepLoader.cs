/*
 * Adds a step-based loading limiter to the element before the normal Execute runs. An element with
 * a step_id gets a checkStep limiter. Otherwise, when no step is playing and step_load_max is
 * positive, it gets a checkLimiter limiter. Each limit function also moves the loader's progress
 * list in and out of tmpProgressList, so held-back loaders do not count as pending progress.
 */
using UnityEngine;

using System;
using System.Collections.Generic;


public class VALVORIAStepLoader : VALVORIADefault
{
	/// <summary>
	/// Keyed by the LoadPrefabs loader. It holds the progress entries taken from that loader's
	/// location while the limiter holds it back.
	/// </summary>
	Dictionary<object, List<ILocationEntity.LocationProgressData>> tmpProgressList = new Dictionary<object, List<ILocationEntity.LocationProgressData>>();

	public override ILoadPrefabsDecorator Execute(GameObject _newpref)
	{
		if (!string.IsNullOrEmpty(element.step_id))
		{
			// step_id takes priority. When it is set, step_load_max is not checked.
			this.SetLimiter_CheckStepNum();
		}
		else if (!StepLoaderController.IsStepPlaying && element.step_load_max > 0)
		{
			this.SetLimiter_CheckMaxEnemy();
		}
		return base.Execute(_newpref);
	}

	void SetLimiter_CheckStepNum()
	{
		if (StepLoaderController.instance == null)
		{
			Debug.LogWarning("null at StepLoaderController.instance");
			return;
		}

		StepLoaderController.instance.SetUriElement(element);

		Func<LoadPrefabs, UriElement, bool> LimitFunc = (loader, e) =>
			{
				// 生存期間補正ハック
				if (LocationEntityBase<Quest>.getInstance() == null || LocationEntityBase<QuestMainMenu>.getInstance() == null || LocationEntityBase<QuestMainMenu>.getInstance().isBackToHome) return true;
				if (APEvent_PlayerGuide.IsPlayerGuideExec()) return true;

				// Only loaders under a StepLoaderController are limited. Others return false, and
				// their progress list is left alone.
				if (this.isHaveStepLoader(loader.transform))
				{
					bool result = !string.IsNullOrEmpty(e.step_id);
					this.progressListChange(ref result, ref tmpProgressList, ref loader);
					return result;
				}
				return false;
			};

		// Both limiters set element.Destroy to true before they register with
		// StepLoaderController.
		element.Destroy = true;
		StepLoaderController.instance.setEnemyLimiter(loadprefab, StepLoaderController.LimiterMode.checkStep, LimitFunc, parent_transform.gameObject);
	}

	void SetLimiter_CheckMaxEnemy()
	{
		if (StepLoaderController.instance == null)
		{
			Debug.LogWarning("null at StepLoaderController.instance");
			return;
		}

		Debug.LogWarning("SetLimiter_CheckMaxEnemy {0}", element.step_load_max);

		StepLoaderController.instance.SetUriElement(element);

		Func<LoadPrefabs, UriElement, bool> LimitFunc = (loader, e) =>
			{
				// 生存期間補正ハック
				if (LocationEntityBase<Quest>.getInstance() == null || LocationEntityBase<QuestMainMenu>.getInstance() == null || LocationEntityBase<QuestMainMenu>.getInstance().isBackToHome) return true;
				if (APEvent_PlayerGuide.IsPlayerGuideExec()) return true;

				if (this.isHaveStepLoader(loader.transform))
				{
					// A loader is held when it is tagged as enemies, has a seq, or has a positive
					// step_load_max.
					bool result = (e.Tag == Define._tag_enemys) || !string.IsNullOrEmpty(e.seq) || e.step_load_max > 0;
					this.progressListChange(ref result, ref tmpProgressList, ref loader);
					return result;
				}
				return false;
			};

		element.Destroy = true;
		StepLoaderController.instance.setEnemyLimiter(loadprefab, StepLoaderController.LimiterMode.checkLimiter, LimitFunc, parent_transform.gameObject);
	}

	/// <summary>
	/// When the result is true and the loader is not yet stashed, its progress list is copied and
	/// then cleared. When the result is false and the loader is stashed, the saved list is put back
	/// and the entry removed. For example, a result of true then false leaves the list as it was.
	/// Repeating true does not copy it again.
	/// </summary>
	void progressListChange(ref bool result, ref Dictionary<object, List<ILocationEntity.LocationProgressData>> tmpProgressList, ref LoadPrefabs loader)
	{
		if (!tmpProgressList.ContainsKey(loader) && result != false)
		{
			Debug.Log("<color=#ffffff>progressListChange: {0}</color>", LoadUri.getUriName(loader.transform));

			tmpProgressList.Add(loader, new List<ILocationEntity.LocationProgressData>(loader.location_component.ProgressList));
			loader.location_component.ProgressList.Clear();
		}
		else if (tmpProgressList.ContainsKey(loader) && !result)
		{
			loader.location_component.ProgressList = tmpProgressList[loader];
			tmpProgressList.Remove(loader);
		}
	}

	/// <summary>
	/// Walks up from tfm through each parent and returns true at the first StepLoaderController. It
	/// returns false at the root.
	/// </summary>
	bool isHaveStepLoader(Transform tfm)
	{
		if (tfm.GetComponent<StepLoaderController>() != null) return true;
		return tfm.parent != null ? this.isHaveStepLoader(tfm.parent) : false;
	}
}
