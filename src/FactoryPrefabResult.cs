/*
 * Pairs a GameObject with a flag recording whether it was loaded.
 */
using UnityEngine;
public class FactoryPrefabResult 
{
	public GameObject gameObject;
	public bool loaded;
}
