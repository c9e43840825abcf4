using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Loads a quest list master and its transaction for one category, one after the other.
/// </summary>
public static class QuestDataUtility
{
	/// <summary>
	/// The category and quest of the last list load; the merge of the lists filters by it.
	/// </summary>
	public static QuestDataCombine lastQuestDataCombine;

	/// <summary>
	/// Adds the master loader to hundle, then the transaction loader, each set to comb, and runs
	/// callback once both have loaded.
	/// </summary>
	public static void LoadToMasterAndTransaction<TMaster, TTrn>(GameObject hundle, QuestDataCombine comb, Action callback)
		where TMaster : ILoadStreamUser
		where TTrn : ILoadStreamUser
	{
		lastQuestDataCombine = comb;
		TMaster master = hundle.AddComponent<TMaster>();
		master.SendMessage("setCategory", comb);
		master.StartCoroutine(LoadTransaction<TTrn>(hundle, master, comb, callback));
	}

	static IEnumerator LoadTransaction<TTrn>(GameObject hundle, ILoadStreamUser master, QuestDataCombine comb, Action callback)
		where TTrn : ILoadStreamUser
	{
		while (!master.isLoaded())
		{
			yield return true;
		}

		TTrn trn = hundle.AddComponent<TTrn>();
		trn.SendMessage("setCategory", comb);
		while (!trn.isLoaded())
		{
			yield return true;
		}

		if (callback != null)
		{
			callback();
		}
	}
}
