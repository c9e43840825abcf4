/*
 * Holds serializable string defaults used as keys or labels for asset bundle content; values
 * serialized by Unity replace these field initializers.
 */
using System;
using UnityEngine;

[System.Serializable]
public class AssetBundleContentsStrings  {

    public string assetbundle_content_major_version = "Bundle_Major_Version";
    public string assetbundle_content_cache_key = "CacheKey";
    public string assetbundle_content_preloadid = "Preload";

    public string assetbundle_content_builtinid = "Builtin";

    public string assetbundle_content_tutorialid = "Tutorial";

    public string assetbundle_content_id = "Default";

    /// <summary>
    /// Node name, kept apart from the content identifiers above it.
    /// </summary>
    public string assetbundle_node = "item";

}
