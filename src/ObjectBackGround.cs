/*
 * Lets any code swap the scene's background sprite. Awake registers the component that has a
 * SpriteRenderer as the static instance and records its current sprite name. ChangeBackGround
 * starts a coroutine that waits for that instance, then loads the new sprite from an asset bundle.
 * The last bundle and sprite names are kept so that repeat requests are skipped.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Objectクラスのコンポーネントとして設置
/// </summary>
public class ObjectBackGround : MonoBehaviour
{
	public static ObjectBackGround instance;
	private SpriteRenderer m_sprite_render = null;
	private string m_render_name = null;
	private string m_assetbundle_name = null;

	void Awake()
	{
		Debug.Log ("LoadUri.getLocation(gameObject).GetType()  {0}"  , LoadUri.getLocation (gameObject).GetType ());
		// When the object's location is a VSequence, every collider on it and its children is
		// destroyed.
		if( LoadUri.getLocation (gameObject).GetType () == typeof(VSequence) ){
			foreach( Collider obj in gameObject.GetComponentsInChildren<Collider>() ){
				Destroy( obj );
			}
		}

		m_sprite_render = gameObject.GetComponent<SpriteRenderer>();

		if( m_sprite_render == null ){
			return;
		}
		m_render_name = m_sprite_render.sprite.name;
		instance = this;
		Debug.Log("### Assign Instance at {0}", this);
	}

	void OnDestroy()
	{
		instance = null;
	}
	public static void ChangeBackGround(string assetbundle_name,string render_name ){
		LocationEntityBase<BackGroundFrame>.getInstance().StartCoroutine( setSprite (assetbundle_name,render_name));
	}

	public static IEnumerator setSprite(string assetbundle_name,string render_name) {
		// Yields once per frame until an ObjectBackGround with a SpriteRenderer has run Awake.
		while(instance == null ) {
			yield return true;
		}
		instance._ChangeBackGround(assetbundle_name,render_name);
	}


	private void _ChangeBackGround(string assetbundle_name,string render_name ){
		// m_assetbundle_name is null until the first swap, so the first call always loads. After
		// that, a call is ignored if either name is null, if the bundle name matches the current
		// one, or if the sprite name does.
		if( m_assetbundle_name != null &&  m_render_name != null ) {
			
			if( assetbundle_name == null || m_assetbundle_name.Equals( assetbundle_name )) return;
			if( render_name == null || m_render_name.Equals( render_name ) ) return;
		}

		Debug.Log("### Change BackGround from {0} to {1}", assetbundle_name, render_name);

		FactoryAssetFromAssetBundle <Sprite> factory = new FactoryAssetFromAssetBundle <Sprite>();

		Sprite sprite = factory.load(assetbundle_name, render_name);

		m_sprite_render.sprite = sprite;
		Debug.Log("### m_sprite {0}", sprite);

		m_assetbundle_name = assetbundle_name;
		m_render_name = render_name;
	}
}
