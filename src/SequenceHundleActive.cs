/*
 * Lights up or dims a character's "chr" sprite, depending on whether the step is active or rest,
 * and reports finished at once.
 */
using UnityEngine;
using System.Collections;


public  class SequenceHundleActive : ISequenceHundle {
    public SequenceHundleActive( MonoBehaviour from, UriElement item ) : base( from, item ) { }
    public override ISequenceHundle postVALVORIA( ILoadPrefabsDecorator valvoria ) { return this; }
    public override void close( ) { }
    public override bool isFinish( ) { return true; }

    public override IEnumerator View( ) {
        GameObject _target = getCharacter( element );
        act seq = getSeq( element );
        switch( seq ) {
        case act.active:
        // Any act other than rest lights the sprite.
        default:
            active( _target );
            break;
        case act.rest:
            rest( _target );
            break;
        }
        yield break;
    }

    void active( GameObject tgt ) {
        UISprite sp = tgt.transform.FindChild( "chr" ).GetComponent<UISprite>( );
        sp.color = new Color( 1.0f, 1.0f, 1.0f, 1.0f );
    }

    void rest( GameObject tgt ) {
        UISprite sp = tgt.transform.FindChild( "chr" ).GetComponent<UISprite>( );
        // Rest tints the sprite to 40% grey and keeps it fully opaque.
        sp.color = new Color( 0.4f, 0.4f, 0.4f, 1.0f );
    }
}
