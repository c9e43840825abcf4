/*
 * Saved record holding the AndApp storage path, empty until first stored.
 */
using UnityEngine;

public class Savedata_AndAppStorage : ISavedata 
{
	public string path = string.Empty;
}
