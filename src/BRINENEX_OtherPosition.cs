/*
 * Each frame, copies the world position of a reference transform onto this object. If no reference
 * is assigned, it first looks one up by name among the parent's descendants.
 */
using UnityEngine;
using System; // Array.Find, Predicate
using System.Collections; // IEnumerator

/// <summary>
/// 別のオブジェクトを常に参照して、その座標へ移動する。
/// </summary>
public class BRINENEX_OtherPosition : MonoBehaviour {

	/// <summary>
	/// 参照するオブジェクト名（自身の親の同じ階層にあるオブジェクトから検索）
	/// </summary>
	public string referenceObjectName;

	/// <summary>
	/// 設定用のパブリック変数
	/// </summary>
	public Transform referenceObject;

	/// <summary>
	/// transformのキャッシュ
	/// </summary>
	private Transform _cacheTransform;

	// ------------------------------------------------------------
	/// <summary>
	/// Unity3D 起動時の初期化処理
	/// </summary>
	void Awake() {
		// The cache must be set before UpdatePosition, which reads its parent and writes its
		// position.
		_cacheTransform = transform;
		// とりあえずターゲットの座標を渡す
		UpdatePosition();
	}

	void Start() {
	}

	void Update() {
		UpdatePosition();
	}
	
	// ------------------------------------------------------------
	private void UpdatePosition() {
		// The lookup repeats every frame until a match is found. The search includes inactive
		// objects, the parent itself and this object, and it takes the first transform whose name
		// matches exactly.
		if (referenceObject == null && ! string.IsNullOrEmpty(referenceObjectName)) {
			Transform parentTransform = _cacheTransform.parent;
			if (parentTransform != null) {
				// parentTransformの子要素からオブジェクトを検索
				Transform[] childTransforms = parentTransform.GetComponentsInChildren<Transform>(true);
				referenceObject = Array.Find<Transform>(childTransforms, delegate(Transform child) {
					return child.name == referenceObjectName;
				});
			}
		}
		// Only position is copied; rotation and scale are left as they are.
		if (referenceObject != null) {
			// ターゲットの座標を渡す（とりあえず座標だけ）
			_cacheTransform.position = referenceObject.position;
		}
	}
}
