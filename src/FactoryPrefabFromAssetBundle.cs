/*
 * Uses the generic asset-bundle factory for GameObject prefabs and adds no members of its own.
 */
using UnityEngine;


public class FactoryPrefabFromAssetBundle : FactoryAssetFromAssetBundle<GameObject> {
}
