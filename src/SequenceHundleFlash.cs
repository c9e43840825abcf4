using UnityEngine;
using System.Collections;

/// <summary>
/// Flashes the character named by the step once: its "chr" sprite fades out and back in over
/// seq_time seconds.
/// </summary>
public  class SequenceHundleFlash : ISequenceHundle {
    public bool moved;
    public SequenceHundleFlash( MonoBehaviour from, UriElement item ) : base( from, item ) { }
    public override ISequenceHundle postVALVORIA( ILoadPrefabsDecorator valvoria ) { return this; }
    public override void close( ) { }

    public override bool isFinish( ) {
        return moved;
    }

    public override IEnumerator View( ) {
        GameObject _target = getCharacter( element );
        UISprite sp = _target.transform.FindChild( "chr" ).GetComponent<UISprite>( );
        float time = 0.0f;
        while( time < element.seq_time ) {
            // 1 at both ends and 0 halfway.
            sp.alpha = Mathf.Abs( 1.0f - 2.0f * time / element.seq_time );
            yield return null;
            time += Time.deltaTime;
        }
        sp.alpha = 1.0f;
        moved = true;
    }
}
