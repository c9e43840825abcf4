using System;
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// ストーリー一覧情報
/// </summary>
public class LoadJsons_StoryViewerList : ILoadJsonUserDefault<StoryViewerList>
{

}

/// <summary>
/// ストーリー一覧データ
/// </summary>
[Serializable]
public class StoryViewerList:ISetting
{
    /// <summary>
    /// マップID
    /// </summary>
    public string mapId;

    /// <summary>
    /// パートID
    /// </summary>
    public string partId;

    /// <summary>
    /// クエストID
    /// </summary>
    public string questId;

    /// <summary>
    /// クリア済みフラグ
    /// </summary>
    public int cleared;
}

public class StoryViewerListGetter : ISettingGetter<StoryViewerList>
{
    /// <summary>
	/// 指定をキーにデータを取得する
	/// </summary>
	/// <param name="mapid">key string</param>
	public static StoryViewerList[] GetStoryViewerList(string mapid)
    {
		// The mapId match is an exact string comparison, so "1" and "001" differ. An empty array
		// is returned when nothing matches.
		List<StoryViewerList> def = GetAll().Select(c => (c.Value)).ToList();
		return def.Where(c => (c.mapId == mapid)).ToArray();
	}
}
