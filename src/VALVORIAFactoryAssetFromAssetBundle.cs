/*
 * On Awake, prepares a UriElement with the factory flag set, gets a decorator from VALVORIADefault
 * and runs it.
 */
using UnityEngine;

public class VALVORIAFactoryAssetFromAssetBundle : MonoBehaviour {
	private string ThisComponentAs = "VALVORIADefault Execute On Don't Instantiate GameObject";
	void Awake()
	{
		VALVORIADefault default_ = new VALVORIADefault();
		ILoadPrefabsDecorator this_;
		UriElement param = new UriElement();

		param.find = "this 'find' is noInstantiate message";
		param.isVALVORIAFactoryAssetFromAssetBundle = true;
		// Ready gets null plus these parameters, and Execute then acts on this component's own
		// GameObject.
		this_ = default_.Ready(null, param);
		this_.Execute(gameObject);
	}
}
