/*
 * Stores an integer layer setting in a public field, with no behaviour of its own.
 */
using UnityEngine;

public class BRINENEX_Layer : MonoBehaviour {
	public int SettingLayer;
}
