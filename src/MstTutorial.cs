/*
 * Loads tutorial rows and, on load, gathers every row's index parsed as a long into the static
 * tutorialIds array before calling base.OnLoad. With no data, the array keeps whatever value it
 * held before.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
/// <summary>
/// 本情報のキャッシュJsonData化
/// </summary>
public class LoadJsons_MstTutorial : ILoadJsonUserDefault<MstTutorial>
{
	public static long[] tutorialIds;

	public override void OnLoad()
	{
		if (null != data && 0 < data.Count)
		{
			// long.Parse throws on an index that is not a whole number, e.g. "12" works but "a"
			// ends OnLoad before base.OnLoad is called.
			tutorialIds = data.Select<KeyValuePair<string, MstTutorial>, long>(
				(c) => long.Parse(c.Value.index)).ToArray();
		}
		base.OnLoad();

	}
}

/// <summary>
/// 表示定義用の情報
/// </summary>
[System.Serializable]
public class MstTutorial : ISetting
{
}
