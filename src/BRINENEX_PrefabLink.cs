/*
 * Spawns one copy of a linked prefab under this object on Awake. The copy keeps the prefab's own
 * local position, rotation and scale, and the component then disables itself. The isInstantiated
 * flag blocks a second spawn unless Execute resets it.
 */
using UnityEngine;

/// <summary>
/// プレハブとして紐づいているPrefabを
/// このオブジェクトのローカル座標に
/// 呼び出した場合プレハブの名前を呼び出す場合は
/// 指定された名前に変更する
/// </summary>
[System.Serializable]
public class BRINENEX_Prefab {
	[SerializeField]
	private GameObject _gameObject = null;
	
	public GameObject gameObject {
		get { return _gameObject; }
	}	
}


public class BRINENEX_PrefabLink : MonoBehaviour {

	public string InstanceName;
	public BRINENEX_Prefab prefab;

	[SerializeField]
	private bool isInstantiated = false; // Execute による複数回呼び出し制御フラグ
	
	[ContextMenu ("Execute")]
	void Execute () { 
		// Clearing the flag lets the context menu add another copy, even if one already exists.
		isInstantiated = false;
		PrefabLinkInstantiated();
	}
	
	void Awake () {
		PrefabLinkInstantiated();
	}
	
	private void PrefabLinkInstantiated ()
	{
		// With no prefab set, nothing is created, but the component is still disabled.
		if (prefab != null && prefab.gameObject != null && isInstantiated == false) {
			isInstantiated = true;
			
			GameObject inst = GameObject.Instantiate(prefab.gameObject) as GameObject;
			Transform prefabTra = prefab.gameObject.transform;
			
			// An empty or null InstanceName keeps the prefab's name.
			inst.name = ( string.IsNullOrEmpty( InstanceName ) ? prefab.gameObject.name : InstanceName );
			inst.transform.parent = transform;
			// These are set after parenting, so the prefab's values apply relative to this object.
			inst.transform.localScale = prefabTra.localScale;
			inst.transform.localPosition = prefabTra.localPosition;
			inst.transform.localRotation = prefabTra.localRotation;
		}
		// Prefab の埋め込み処理が終わったら自身は消えて行く
		enabled = false;
	}
	
	
}
